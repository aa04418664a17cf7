-- Game rules (getTextFormLua("textConfig/GameConfig", key)).
return {
    -- The level from which a battle's auto button is unlocked.
    Auto_Lv = "18",
}
