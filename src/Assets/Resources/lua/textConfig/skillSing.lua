-- Cast bar texts: SKILL_NAME_<skill>, SKILL_SING_<skill> / SKILL_DO_<skill> (cast and channel
-- time, ms), SKILL_SHUTDOWN_<skill> (1 = cannot be interrupted); SECOND is the seconds suffix.
return {
    SECOND = "s",
    SKILL_NAME_5001 = "Bite",
    SKILL_SING_5001 = "600",
}
