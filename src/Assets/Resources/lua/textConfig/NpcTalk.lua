-- NPC talk settings (luaFunction.getLuaString("textConfig/NpcTalk", key)).
return {
    -- Template ids, comma-separated, of NPCs that open no talk when the actor walks up.
    NO_TALK_NPC = "",
}
