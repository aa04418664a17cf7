-- Story props moved once a story step is done, per scene template id:
-- CONFIG_NUMBER_<id> = step count; OBJECT_<id>_<i> = the props (comma-separated);
-- OBJECT_ROOT_<id>_<i> = the map node holding them. A scene without a count has none.
return {
}
