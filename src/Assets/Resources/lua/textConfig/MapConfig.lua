-- Map panel settings (luaFunction.getLuaString("textConfig/MapConfig", key)).
return {
    -- The world map's city buttons mk1..mkN (their user data holds the city's scene id).
    world_map_node_num = "2",
    worldmap_name = "World Map",
    -- worldmap_<scene id>: the world-map city a scene belongs to.
}
