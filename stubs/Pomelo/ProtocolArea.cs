// Stand-in for the game server's area protocol messages (pomelo.area, pomelo.pet, pomelo.item,
// pomelo.common): plain data classes holding the fields the game reads; see README.
using System.Collections.Generic;

namespace pomelo.area
{
    public class PlayerDeviceInfoP : pomelo.connector.PlayerDeviceInfo
    {
    }

    public class EnterGameResponse : Response
    {
    }

    public class EnterSceneResponse : Response
    {
        public string s2c_instanceId;
        public int s2c_lineIndex;
    }

    public class ChangeAreaResponse : Response
    {
    }

    public class ChangeCityResponse : Response
    {
    }

    /// <summary>Tells the client to load another scene.</summary>
    public class ChangeAreaPush
    {
        public int s2c_sceneId;
        public int s2c_sceneType;
        public int s2c_dayOrNight;
        public int s2c_temp_package;
        public int s2c_is_death_camera;
        public string s2c_scene_res = string.Empty;
        public string s2c_music_res = string.Empty;
    }

    /// <summary>s2c_isFromGm 0: the account entered from elsewhere, 1: a GM kick.</summary>
    public class KickPush
    {
        public int s2c_isFromGm;
    }

    public class ItemPharmacyInfo
    {
        public AttributeList attrs = new AttributeList();
        public int surplusTime;
    }

    public class ItemPharmacyInfoResponse : Response
    {
        public List<ItemPharmacyInfo> itemPharmacyInfos = new List<ItemPharmacyInfo>();
    }

    public class ModuleInfo
    {
        public int id;
    }

    public class InitModuleListPush
    {
        public List<ModuleInfo> modules = new List<ModuleInfo>();
    }

    public class NewModuleListPush
    {
        public List<ModuleInfo> modules = new List<ModuleInfo>();
    }

    public class RedHotFuncNumPush
    {
        public int main_func_id;
        public int sub_func_id;
        public int func_num;
    }

    public class TimPush
    {
        public string identifier;
        public string sign;
        public string account_type;
        public string sdk_appid;
    }

    public class ResourceDownloadPush
    {
        public int is_download;
    }

    public class TaskUnitPush
    {
        public List<string> units = new List<string>();
    }

    public class SOSPush
    {
        public int playerId;
    }

    public class SOSCancelPush
    {
    }

    public class SeePush
    {
        public int playerId;
    }

    public class ProcessRelivePush
    {
        public int playerId;
    }

    public class RelivePush
    {
        public int playerId;
    }

    public class CancelRelivePush
    {
        public int playerId;
    }

    public class ProcessHelpReliveResponse : Response
    {
    }

    public class UpdatePetSceneInfoPush
    {
        public pomelo.pet.PetSceneInfo info;
    }

    public class ShowGuildBattleIconPush
    {
        /// <summary>1 shows the guild battle icon, 0 removes it.</summary>
        public int type;
        public int remain;
    }

    public class PrayLeftTimePush
    {
        public int left_num;
        public int left_time;
    }

    public class PvpPlayerReadyResponse : Response
    {
    }

    public class PvpPlayerReadyPush
    {
        public int all_ready;
    }

    public class OnReChargeResponse : Response
    {
        public string s2c_transaction;
    }

    public class CompleteFindItemTaskResponse : Response
    {
    }

    /// <summary>
    /// The dungeon entered: its scene, its gate type and what winning it gives (gold, AP, goods),
    /// which the offline battle drops from the monsters.
    /// </summary>
    public class SingleDungeonEnterResponse : Response
    {
        public int s2c_enter_id;
        public int scene_type;
        public int s2c_gate_type;
        public int s2c_gold;
        public int s2c_ap;
        public List<pomelo.item.ItemDetailInfoNew> s2c_items = new List<pomelo.item.ItemDetailInfoNew>();
    }

    public class SingleDungeonEnterByIDResponse : SingleDungeonEnterResponse
    {
    }

    public class EventSingleDungeonEnterResponse : SingleDungeonEnterResponse
    {
    }

    public class leaveSingleDungeonResponse : Response
    {
    }

    public class leaveDungeonResponse : Response
    {
    }

    public class leaveMokuDungeonResponse : Response
    {
    }

    public class inviteMokuAgreeResponse : Response
    {
    }

    public class CloseExploreResponse : Response
    {
    }

    public class FinishMapResponse : Response
    {
    }

    public class EnterBattleSceneResponse : Response
    {
    }

    public class BattleDataPush
    {
        public int blueState;
        public int redState;
        public int blueScore;
        public int redScore;
        public int blueFlags;
        public int redFlags;
        public int myRank;
        public int myScore;
        public int remainReadyTime;
    }

    /// <summary>type 1 carries the battle time, any other the ready countdown (ms).</summary>
    public class RemainTimePush
    {
        public int type;
        public int remainTime;
    }

    public class CallbackPush
    {
    }

    public class GuildNamePush
    {
        public string blueName;
        public string redName;
    }

    public class PopMapPush
    {
    }

    public class SceneEventPush
    {
        public int id;
        public int templateId;
        public string name;
        public int force;
        public int level;
        public float x;
        public float y;
        public float direction;
    }

    public class RemoveSceneEventPush
    {
        public int id;
    }

    public class ChangeUnitBuffPush
    {
        public int unit_id;
        public int buff_id;
        /// <summary>1 adds the buff, 0 removes it.</summary>
        public int enable;
    }

    public class eventEnterFightResponse : Response
    {
    }

    public class eventTreasureGetResponse : Response
    {
    }

    public class MoneyCost
    {
        public pomelo.item.ItemBasicInfo moneyBasicInfo;
        public int type;
    }

    public class CostInfo
    {
        public List<pomelo.item.ItemBasicInfo> itemList = new List<pomelo.item.ItemBasicInfo>();
        public List<MoneyCost> moneyList = new List<MoneyCost>();
    }

    public class eventTreasureCDResponse : Response
    {
        public int cd_sec;
        public string cd_desc;
        public int action;
        public string pop_desc;
        public int need_item;
        public CostInfo cost_list;
    }

    public class eventStartCDResponse : Response
    {
        public int need_item;
        public CostInfo cost_list;
    }

    public class CancelTaskEventResponse : Response
    {
    }
}

namespace pomelo.pet
{
    public class PetSceneInfo
    {
        public int unit_id;
        public int level;
    }
}

namespace pomelo.item
{
    public class ItemBasicInfo
    {
        public int templateId;
        public int curStackNum;
    }

    public class ItemDetailInfoNew
    {
        public string name;
        public int quality;
        public int type;
        public int sec_type;
        public int equip_pos;
        public int weapon_type;
    }
}

namespace pomelo.common
{
    public class PlayerCDEvent
    {
        public bool is_all;
        public int skill_template_id;
    }
}
