// Stand-in for the game server's shared zone plug-in (TianyuCommon.Plugins, TianyuCommon.Message,
// TianyuCommon.PlayerVisibleData, TianyuCommon.Scene): the game's properties of units, skills, buffs,
// items and scenes in the zone data, its visible data of units, its extra zone events and actions,
// and the TemplateFactory that makes them for the zone engine; see README.
using System.Collections.Generic;
using CommonAI.Zone;
using CommonAI.Zone.ZoneEditor;
using TianyuCommon.PlayerVisibleData;

namespace TianyuCommon.Plugins
{
    /// <summary>Makes the game's property objects when the zone data is read.</summary>
    public class TianyuTemplateFactory : TemplateFactory
    {
        public override object CreateUnitProperties() { return new TianyuUnitProperties(); }
        public override object CreateSkillProperties() { return new TianyuSkillProperties(); }
        public override object CreateBuffProperties() { return new TianyuBuffProperties(); }
        public override object CreateItemProperties() { return new TianyuItemProperties(); }
        public override object CreateSceneProperties() { return new TianyuSceneProperties(); }
        public override object CreateExtConfig() { return new TianyuConfig(); }

        public override RegionAbilityData CreateRegionAbility(string name)
        {
            return name == "openGate" ? new OpenGateAbilityData() : null;
        }

        /// <summary>A unit of the scene (an NPC, a monster): its base info with its name and level.</summary>
        public override object CreateUnitVisibleInfo(UnitInfo info, int level)
        {
            TianyuUnitProperties props = info.Properties as TianyuUnitProperties;
            PlayerVisibleDataB2C visible = new PlayerVisibleDataB2C();
            if (props != null)
            {
                visible.BaseInfo = (TianyuUnitBaseInfo)XmlFields.DeepCopy(props.ServerData.BaseInfo);
            }
            if (string.IsNullOrEmpty(visible.BaseInfo.name))
            {
                visible.BaseInfo.name = info.Name;
            }
            visible.BaseInfo.UnitLv = level;
            return visible;
        }
    }

    public class TianyuUnitBaseInfo
    {
        public enum SexType
        {
            Male,
            Female,
        }

        public string name;
        public int UnitLv = 1;
        public SexType Sex;
        public string HeadIcon;
        public string MasterUUId;
    }

    public class TianyuUnitData
    {
        public enum WeaponType
        {
            Unarmed,
            Sword,
            Blade,
            Spear,
            Bow,
        }

        public int mCurHp;
        public int mMaxHp;
        public int mCurAnger;
        public int mMaxAnger;
        public WeaponType UWeaponType;
    }

    public class TianyuUnitSkillInfo
    {
        public List<GameSkill> UnitSkills = new List<GameSkill>();
        public List<GameSkill> WeaponSkills = new List<GameSkill>();
    }

    public class TianyuTimeBuffTemplate
    {
        public int LeftTime;
    }

    /// <summary>What the game server knows of a unit (a player's values, skills, timed buffs).</summary>
    public class TianyuUnitServerData
    {
        public TianyuUnitBaseInfo BaseInfo = new TianyuUnitBaseInfo();
        public TianyuUnitData Prop = new TianyuUnitData();
        public TianyuUnitSkillInfo Skills = new TianyuUnitSkillInfo();
        public List<TianyuTimeBuffTemplate> TimeBuffList = new List<TianyuTimeBuffTemplate>();
    }

    public class TianyuUnitProperties : IUnitProperties
    {
        public enum MonsterType
        {
            Normal,
            Elite,
            Boss,
            DRAMA_STORY,
            月下小精灵,
        }

        public enum GuardType
        {
            None,
            Circle,
            Rect,
            Fan,
            ForceFan,
        }

        public MonsterType UMonsterType;
        public GuardType UGuardType;
        /// <summary>The NPC's function ID (0: not an NPC).</summary>
        public int NPC;
        public float NpcNearRange = 3f;
        public bool isNeedTalkCamera;
        public string HeadIcon;
        public int SpecialAnimation_Birth;
        public int PetRebirthTime;
        public TianyuUnitServerData ServerData = new TianyuUnitServerData();

        public object Clone()
        {
            return XmlFields.DeepCopy(this);
        }
    }

    public class TianyuBuffTemplateList
    {
        public int BuffTemplateID;
    }

    public class TianyuSkillProperties
    {
        public int AtlasId;
        public GameSkill.TianyuSkillType SkillType;
        public List<TianyuBuffTemplateList> TianyuBuffTemplateIDList = new List<TianyuBuffTemplateList>();
    }

    public class TianyuBuffProperties
    {
        /// <summary>The buff forbids its unit's skills.</summary>
        public bool IsSilent;
        /// <summary>The wedding buffs of the groom and of the bride.</summary>
        public bool IsWeddingMain;
        public bool IsWeddingWife;
    }

    public class TianyuItemProperties
    {
        public int ItemIcon;
        public float ItemWidth = 1f;
        public float ItemHeight = 1f;
    }

    public class TianyuSceneProperties
    {
        public enum SceneType
        {
            Normal,
            MainCity,
            Dungeon,
            Team,
            BF,
            HERO_TEST,
        }

        public SceneType mSceneType;
        public bool CanAutoBattle = true;
        public int ShowHitCount;
        public bool HideModel;
        public string mSceneEffect = string.Empty;
        /// <summary>Template IDs of the scene's monsters (for the offline drops).</summary>
        public List<int> MonsterList = new List<int>();
    }

    /// <summary>Drop settings of a scene type.</summary>
    public class TianyuSceneDropConfig
    {
        public TianyuSceneProperties.SceneType mSceneType;
        public float mSceneItemDropDuration;
        public float mSceneMoneyDropDuration;
        public float mSceneItemAdsorptionDistance;
        public float mSceneMoneyAdsorptionDistance;
    }

    /// <summary>The game's extra zone settings (the &lt;config&gt; of the data file).</summary>
    public class TianyuConfig
    {
        public float SPEEDUP_TASKDISTANCE = 30f;
        public List<TianyuSceneDropConfig> SceneDropConfigList = new List<TianyuSceneDropConfig>();
    }

    /// <summary>A region that opens a chapter's gate (&lt;openGate chapterId="" subChapterId=""/&gt;).</summary>
    public class OpenGateAbilityData : RegionAbilityData
    {
        public int ChapterId;
        public int SubChapterId;
    }

    public class GameSkill
    {
        public enum TianyuSkillType
        {
            TST_NORMAL,
            TST_ROLL,
            TST_YINGLING,
        }

        public int SkillID;
        public int SkillIndex;
    }

    public class TianyuAvatarInfo
    {
        public enum TianyuAvatar
        {
            None,
            Face,
            Weapon,
            Clothes,
            Head,
        }

        public TianyuAvatar PartTag;
        public string FileName;
        public string DefaultName;
    }

    public class TianyuTeamList
    {
        public string TeamUUId;
        public int TeamIndex;
    }

    // ---- the game's zone events and actions ----

    /// <summary>The zone sends the player to another scene.</summary>
    public class ChangeSceneEvent : ZoneEvent
    {
        public int SceneID;
    }

    public class NewBubbleTalkEvent : ObjectEvent
    {
        public List<BubbleTalkEvent.TalkInfo> TalkInfos = new List<BubbleTalkEvent.TalkInfo>();
    }

    public class TianyuUnitPetNameChangeEventB2C : ObjectEvent
    {
        public string PlayerName;
    }

    public class AutoMoveSpeedUp : ObjectAction
    {
        public enum MoveSpeedState
        {
            Up,
            End,
        }

        public MoveSpeedState State;

        public AutoMoveSpeedUp(uint objectId, MoveSpeedState state) : base(objectId)
        {
            State = state;
        }
    }

    /// <summary>Stops what the unit is casting.</summary>
    public class BreakActionC2B : ObjectAction
    {
        public BreakActionC2B(uint objectId) : base(objectId)
        {
        }
    }

    /// <summary>The client finished the story the zone started.</summary>
    public class FinishStoryC2B : ObjectAction
    {
        public FinishStoryC2B() : base(0)
        {
        }
    }
}

namespace TianyuCommon.PlayerVisibleData
{
    /// <summary>What every client sees of a unit: its name and level, its looks, its team.</summary>
    public class PlayerVisibleDataB2C
    {
        public TianyuCommon.Plugins.TianyuUnitBaseInfo BaseInfo = new TianyuCommon.Plugins.TianyuUnitBaseInfo();
        public List<TianyuCommon.Plugins.TianyuAvatarInfo> AvatarList = new List<TianyuCommon.Plugins.TianyuAvatarInfo>();
        public List<TianyuCommon.Plugins.TianyuTeamList> Teamlist = new List<TianyuCommon.Plugins.TianyuTeamList>();
    }
}

namespace TianyuCommon.Message
{
    /// <summary>An item the zone drops.</summary>
    public class DropItem
    {
        public string ObjID;
        public string FileName;
        public string Name;
        public int Qty;
        public int Quality;
    }
}

namespace TianyuCommon.Scene
{
    public static class TianyuRenderLayer
    {
        public const int LAYER_3D_ACTOR = 8;
        public const int LAYER_3D_ACTOR_OTHER_PLAYER = 9;
        public const int LAYER_3D_HIDE = 11;
    }
}
