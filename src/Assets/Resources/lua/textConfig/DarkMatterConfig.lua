-- Dark matter in offline dungeons (LoadConfig "GetDarkMatterTempleteId"), per scene id: the
-- template id of the unit that takes the dark matter the scene's monsters drop ("0": none).
return {
    [10001] = "0",
    [20001] = "0",
}
