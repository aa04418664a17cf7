-- The game's Lua entry (luaFunction.StartMain runs it once): the functions whose answers the C#
-- side reads. The game's Lua UI scripts (bag, mall, talk, gate and guild panels) are not part of
-- this project; a call to one of them stays logged as missing.

-- The text under key in the text table require(tableName) returns (nil when it has none).
function getTextFormLua(tableName, key)
    return require(tableName)[key]
end

-- The dungeon the gate panel opens at; 0 until set.
local openDungeonId = 0

function GetOpenDungeonId()
    return openDungeonId
end

function SetOpenDungeonId(id)
    openDungeonId = id
end

-- Calls the config function name with the rest of the arguments and returns its answer.
function LoadConfig(name, ...)
    return _G[name](...)
end

-- The template id of the scene's dark-matter unit, as text ("0": none).
function GetDarkMatterTempleteId(sceneId)
    return require("textConfig/DarkMatterConfig")[sceneId] or "0"
end
