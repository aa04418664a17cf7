// Stand-in for the game server's protocol messages (pomelo, pomelo.gate, pomelo.connector,
// pomelo.player): plain data classes holding the fields the game reads and writes; see README.
using System.Collections.Generic;

namespace pomelo
{
    /// <summary>Every answer carries a code: 200 is success, any other code comes with s2c_msg.</summary>
    public class Response
    {
        public const int OK = 200;
        public int s2c_code = OK;
        public string s2c_msg;
    }

    public class AttributeData
    {
        public int id;
        public int value;
    }

    public class AttributeList
    {
        public AttributeData[] valueArray = new AttributeData[0];
        public AttributeData[] percentArray = new AttributeData[0];
    }
}

namespace pomelo.gate
{
    /// <summary>The gate's answer: the game server this client is sent to.</summary>
    public class QueryEntryResponse : Response
    {
        public string s2c_pubHost;
        public int s2c_port;
    }
}

namespace pomelo.player
{
    public class AvatarModelInfo
    {
        public int avatarType;
        public string modelId;
        public string color;
    }

    public class PlayerBasic
    {
        public int rid;
        public string name;
        public int gender;
        public int weapon_type;
        public int level;
        public string createTime;
        public int suit;
        public List<pomelo.connector.CreatePlayerAvatarInfoNew> s2c_avatar_list = new List<pomelo.connector.CreatePlayerAvatarInfoNew>();
        public List<AvatarModelInfo> s2c_avatar_model_list = new List<AvatarModelInfo>();
    }
}

namespace pomelo.connector
{
    public class PlayerDeviceInfo
    {
        public string mac;
        public int channelId;
        public int osType;
        public string deviceType;
        public string osversion;
        public string idfa;
        public string idfv;
        public string imei;
        public string deviceModel;
        public string adid;
    }

    /// <summary>Device info sent with a role creation.</summary>
    public class PlayerDeviceInfoR : PlayerDeviceInfo
    {
    }

    public class EntryResponse : Response
    {
        public List<pomelo.player.PlayerBasic> s2c_players = new List<pomelo.player.PlayerBasic>();
        public int s2c_download_resource;
    }

    public class EnterWaitPush
    {
        public int wait_count;
        public int wait_time;
    }

    public class PingResponse : Response
    {
    }

    public class ReconnectResponse : Response
    {
    }

    public class GetRandomNameResponse : Response
    {
        public string s2c_name;
    }

    public class CreatePlayerAvatarInfoNew
    {
        public int id;
        public int pos;
    }

    public class CreatePlayerResponse : Response
    {
        public pomelo.player.PlayerBasic s2c_player;
    }

    /// <summary>The bound role and the scene it stands in.</summary>
    public class BindPlayerResponse : Response
    {
        public pomelo.player.PlayerBasic s2c_player;
        public int s2c_sceneId;
        public int s2c_sceneType;
    }

    public class HeadColorInfo
    {
        public int color_id;
        public string color_rgb;
        public int color_icon_id;
    }

    public class ModelConfig
    {
        public int model_id;
        public string model_route;
        public int xml_icon_id;
    }

    public class RoleModelSlot
    {
        public int pos;
        public List<ModelConfig> model_config = new List<ModelConfig>();
    }

    /// <summary>The looks offered for one sex and class at role creation.</summary>
    public class CreateRoleModelInfo
    {
        public int sex;
        public int weapon_type;
        public List<HeadColorInfo> head_color_list = new List<HeadColorInfo>();
        public List<RoleModelSlot> model_list = new List<RoleModelSlot>();
    }

    public class OnGetCreatePlayerConfigResponse : Response
    {
        public List<CreateRoleModelInfo> s2c_create_role_model_list = new List<CreateRoleModelInfo>();
        /// <summary>Suggested class; 99 means none.</summary>
        public int weapon_type;
    }
}
