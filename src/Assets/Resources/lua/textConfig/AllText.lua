-- Texts the C# side reads with luaFunction.getLuaString("textConfig/AllText", key).
return {
    -- Login: 1 applies the music and sound switches below (1 on, 0 off).
    GameSet_is_open = "1",
    GameSet_Music = "1",
    GameSet_Sound = "1",
    -- Potions: "<activityBuy_shengyu><seconds><redtips18>".
    activityBuy_shengyu = "Time left: ",
    redtips18 = " s",
    COMMON_CANT_OPEN = "This is not open yet.",
    -- Drops: gold piles are "<amount><MONEY>"; the formats get the amount or the item name.
    MONEY = " gold",
    BATTLE_DROP_MONEY = "{0} gold",
    BATTLE_DROP_GOODS = "Got {0}",
    BATTLE_DROP_AP = "{0} AP",
    -- Voice chat.
    chat_tips2 = "Sending your voice message...",
    chat_tips6 = "Voice messages are not available now.",
    -- Stories and notices.
    STORY_SKIP = "Skip",
    STORY_SKIP_TIP = "Tap to skip",
    noticeMessageTip = "The game is under maintenance. Quit now?",
    -- Battle overlay: the floor ({0}), the end of the time, revives left ({0}), the exit confirms,
    -- a level ({0}) and the trial's count ({0} of {1}).
    mokucengshu = "Floor {0}",
    jijiangtuichu = "Time is up",
    fuhuocishu = "Revives left: {0}",
    gatequittip = "Leave the dungeon?",
    gatequittip_team = "Leave the dungeon and go back to the city?",
    COMMON_TEXT_LV1 = "Lv.{0}",
    hero_count = "{0}/{1}",
    GongHuiBaoxiang = "The guild chest has appeared. Enter the guild battle?",
    -- pet_head_<pet template id>: the pet's head tile in the chongwu atlas.
    pet_head_30101 = "1",
    -- Monster bubbles: fleeing, angry, calling for help, charging, frenzied.
    qipao_taopao = "Run!",
    qipao_fennu = "You made me angry!",
    qipao_hujiu = "Help me!",
    qipao_chongfeng = "Charge!",
    qipao_fakuang = "Aaargh!",
}
