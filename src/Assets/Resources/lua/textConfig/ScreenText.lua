-- First-visit scene texts, per scene template id: the camera tour (0 turns it off), its voice,
-- caption lines TEXT_<id>_1..TEXT_LINE_<id> and the two title lines; the dream cameras
-- (Camera01 ..) use TEXT_DREAM_<n>_*, and the first dream TITLE_DREAM_*.
-- The tour needs the map's "Move" camera path and Lua's novice guide (IsDoneNoviceGuide), which
-- this build has not: it is off ("0"); the scene 10001 entries are what it shows when on.
return {
    IS_OPEN_LOOK_SCENE = "0",
    SOUND_DELAYTIME_10001 = "1.5",
    SOUND_PATH_10001 = "/res/sound/dynamic/voice/scene_10001.assetBundles",
    TEXT_LINE_10001 = "2",
    TEXT_FONTSIZE_10001 = "28",
    TEXT_LINESPACE_10001 = "12",
    TEXT_10001_1 = "The city gates stand open at dawn.",
    TEXT_10001_2 = "Your journey begins here.",
    TITLE_10001_1 = "Chapter One",
    TITLE_10001_2 = "The Main City",
    TEXT_DREAM_LINE_1 = "2",
    TEXT_FONTSIZE_1 = "28",
    TEXT_LINESPACE_1 = "12",
    TEXT_DREAM_1_1 = "A voice calls your name in the dark.",
    TEXT_DREAM_1_2 = "When you wake, the dream is gone.",
    TITLE_DREAM_1 = "The Dream",
    TITLE_DREAM_2 = "Prologue",
}
