-- Story props moved once a story step is done, per scene template id:
-- CONFIG_NUMBER_<id> = step count; OBJECT_<id>_<i> = the props (comma-separated);
-- OBJECT_ROOT_<id>_<i> = the map node holding them. A scene without a count has none.
return {
    -- The city's gate: the closed gate goes once the story step 10001_1 is done.
    CONFIG_NUMBER_10001 = "1",
    OBJECT_10001_1 = "gate_closed",
    OBJECT_ROOT_10001_1 = "story_props",
}
