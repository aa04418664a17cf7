/*
 * Exposes three enumerations to Lua scripts as tables that map names to integers. Each class has a
 * static reg method that takes a Lua state pointer. It gets or creates the table at the dotted
 * name through SLua's getEnumTable, writes each name and value into it with addMember, and then
 * pops the table. The classes share no state, so their reg methods can run in any order, but they
 * must run before Lua code reads these tables.
 */
using System;
using SLua;
using LuaInterface;
public class Lua_PublicConst_FingerLayer : LuaObject {
	public Lua_PublicConst_FingerLayer() {}
	/// <summary>
	/// Lua code sees only the integers written here, so each one must equal the value the C# side
	/// uses for the same name.
	/// </summary>
	public static void reg(IntPtr l) {
		// addMember takes no table index, so it writes into whatever is on top of the stack.
		// Pushing anything before the pop would send the later members into the wrong table.
		LuaObject.getEnumTable(l,"PublicConst.FingerLayer");
		LuaObject.addMember(l,1,"UIRaycast");
		LuaObject.addMember(l,10,"MFUI");
		LuaObject.addMember(l,30,"Rocker");
		LuaObject.addMember(l,35,"SKillBTN");
		LuaObject.addMember(l,36,"RockerSkill");
		LuaObject.addMember(l,40,"SkillTouch");
		LuaObject.addMember(l,100,"BattleScene");
		LuaObject.addMember(l,110,"PowerSaving");
		// Removes the table that getEnumTable left on the stack; without this, each registration
		// would leave one extra value behind.
		LuaDLL.lua_pop(l, 1);
	}
}
public class Lua_PublicConst_LayerSetting : LuaObject {
	public Lua_PublicConst_LayerSetting() {}
	public static void reg(IntPtr l) {
		LuaObject.getEnumTable(l,"PublicConst.LayerSetting");
		// Values skip 3, 6 and 7, and only the listed names exist in the table, so in Lua any
		// other name gives nil.
		LuaObject.addMember(l,0,"Default");
		LuaObject.addMember(l,1,"TransParentFX");
		LuaObject.addMember(l,2,"IgnoreRaycast");
		LuaObject.addMember(l,4,"Water");
		LuaObject.addMember(l,5,"UI");
		LuaObject.addMember(l,8,"Player");
		LuaObject.addMember(l,9,"ShowPlayer");
		LuaObject.addMember(l,10,"ColliderObject");
		LuaObject.addMember(l,11,"HideLayer");
		LuaObject.addMember(l,12,"IconGenerator");
		LuaObject.addMember(l,13,"SelectableUnit");
		LuaObject.addMember(l,14,"STAGE_NAV");
		LuaDLL.lua_pop(l, 1);
	}
}
public class Lua_PublicConst_SceneType : LuaObject {
	public Lua_PublicConst_SceneType() {}
	public static void reg(IntPtr l) {
		LuaObject.getEnumTable(l,"PublicConst.SceneType");
		// The values are sparse (1–17, 21–25, 32, 78–84, 96–100, then 200–401), so Lua code must
		// not treat them as a contiguous range or as array indices.
		LuaObject.addMember(l,1,"Normal");
		LuaObject.addMember(l,2,"MainCity");
		LuaObject.addMember(l,3,"Story");
		LuaObject.addMember(l,4,"Dungeon");
		LuaObject.addMember(l,5,"LADDER");
		LuaObject.addMember(l,6,"Dungeon_Team");
		LuaObject.addMember(l,7,"PVP");
		LuaObject.addMember(l,8,"MoKu");
		LuaObject.addMember(l,9,"ShiJian");
		LuaObject.addMember(l,10,"JiangShi");
		LuaObject.addMember(l,11,"ShiJian_Local");
		LuaObject.addMember(l,12,"ShiJian_Local_WeiMian");
		LuaObject.addMember(l,13,"Moba_Local");
		LuaObject.addMember(l,14,"Fam_Local");
		LuaObject.addMember(l,15,"CaiHong");
		LuaObject.addMember(l,16,"MiJIng");
		LuaObject.addMember(l,17,"LocalTeam");
		LuaObject.addMember(l,21,"TRYING");
		LuaObject.addMember(l,22,"Fam_Local_Pvp");
		LuaObject.addMember(l,23,"HeroShiLian");
		LuaObject.addMember(l,24,"CrazyAnswer");
		LuaObject.addMember(l,25,"CrazyAnswer_Local");
		LuaObject.addMember(l,32,"HeroShiLian_New");
		LuaObject.addMember(l,78,"MARRY_SPACE");
		LuaObject.addMember(l,79,"FOUR_People_Scene");
		LuaObject.addMember(l,80,"GUILD_MANOR");
		LuaObject.addMember(l,81,"GUILD_Anquan");
		LuaObject.addMember(l,82,"GUILD_PVP");
		LuaObject.addMember(l,83,"GUILD_POINTS");
		LuaObject.addMember(l,84,"GUILD_FLAG");
		LuaObject.addMember(l,96,"NET_PVP_96");
		LuaObject.addMember(l,97,"NET_PVP_97");
		LuaObject.addMember(l,98,"YeWaiShiJianPK");
		LuaObject.addMember(l,99,"YeWaiPk");
		LuaObject.addMember(l,100,"ShiJian_New");
		LuaObject.addMember(l,200,"LEAGON_MATCH");
		LuaObject.addMember(l,250,"LEAGON_MATCH_WAIT");
		LuaObject.addMember(l,260,"ARENA_HALL");
		LuaObject.addMember(l,270,"ARENA_ROOM");
		LuaObject.addMember(l,280,"ARENA_BATTLE");
		LuaObject.addMember(l,300,"Moba_Net");
		LuaObject.addMember(l,400,"Local_Replay");
		LuaObject.addMember(l,401,"Local_TeamReplay");
		LuaDLL.lua_pop(l, 1);
	}
}
