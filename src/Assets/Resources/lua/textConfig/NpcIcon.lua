-- NPC function icons: NPCFUNID_<NPC function id> is the tile in the npc_icon atlas.
return {
    NPCFUNID_800 = "auction",
    NPCFUNID_1400 = "reward",
    NPCFUNID_1500 = "smithy",
    NPCFUNID_3201 = "shop",
    NPCFUNID_3202 = "shop",
    NPCFUNID_3203 = "shop",
    NPCFUNID_3204 = "shop",
    NPCFUNID_3205 = "shop",
    NPCFUNID_3206 = "shop",
    NPCFUNID_3207 = "shop",
}
