// Stand-in for the game server (gate, connector and area servers); see README. It runs in the
// host's process: a Pomelo client stand-in that connects to the address in its settings
// (gameserver.json) reaches it, and it answers each request from that request's values and a
// small state of its own (accounts' roles, the bound role and its scene, of the type the scene's
// data names, the zone of the scene it entered: ZoneServer.cs). Requests it has no rule for answer
// a plain success. The host and tests start, stop and reset it and send pushes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Pomelo.DotNetClient;
using pomelo.area;
using pomelo.connector;
using pomelo.gate;
using pomelo.player;

namespace StandIns
{
    public class GameServerSettings
    {
        public string host;
        public int port;
        public int maxRolesPerServer;
        public int startSceneId;
        /// <summary>The protocol's scene type of each scene type the scene data names (mSceneType).</summary>
        public Dictionary<string, int> sceneTypes;
        public int dungeonSceneType;
        /// <summary>The gate type (1 plain, 2 boss ...) and the reward of a dungeon entered.</summary>
        public int dungeonGateType;
        public int dungeonGold;
        public int dungeonAP;
        /// <summary>The dungeon of each gate: chapter, section, dungeon ID.</summary>
        public int[][] gates;
        public int lineIndex;
        public string[] familyNames;
        /// <summary>Given names by sex (0, 1).</summary>
        public string[][] givenNames;
        public int[] classes;
        public string[] headColors;
        /// <summary>Avatar part of each creation slot: face, weapon, outfit.</summary>
        public int[] slotParts;
        public int modelsPerSlot;
        /// <summary>Format of a model's bundle path: {0} sex, {1} class, {2} part, {3} model number.</summary>
        public string modelRoute;
    }

    /// <summary>The stand-ins' settings files, copied beside the program under StandIns/.</summary>
    public static class StandInSettings
    {
        public static T Load<T>(string fileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "StandIns", fileName);
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public partial class GameServer
    {
        private static readonly object sLock = new object();
        private static GameServer sRunning;

        /// <summary>Recharge answers unpaid unless a test sets this.</summary>
        public static bool ConfirmRecharge;

        private readonly List<Session> mSessions = new List<Session>();
        private readonly List<Role> mRoles = new List<Role>();
        private readonly Random mRandom = new Random();
        private int mNextRoleId;

        public GameServerSettings Settings { get; private set; }

        private GameServer(GameServerSettings settings)
        {
            Settings = settings;
            mNextRoleId = 1001;
        }

        public static GameServer Running
        {
            get { return sRunning; }
        }

        /// <summary>Starts the server on the address of gameserver.json (or of the given settings).</summary>
        public static GameServer Start(GameServerSettings settings = null)
        {
            lock (sLock)
            {
                if (sRunning == null)
                {
                    sRunning = new GameServer(settings ?? StandInSettings.Load<GameServerSettings>("gameserver.json"));
                }
                return sRunning;
            }
        }

        /// <summary>Closes every connection (the clients see them drop) and frees the address.</summary>
        public static void Stop()
        {
            GameServer server;
            lock (sLock)
            {
                server = sRunning;
                sRunning = null;
            }
            DropConnections(server);
        }

        /// <summary>Closes every connection as a cut network does (the clients see them drop); the
        /// server keeps its roles, so the clients can come back.</summary>
        public static void DropConnections()
        {
            DropConnections(sRunning);
        }

        private static void DropConnections(GameServer server)
        {
            if (server != null)
            {
                foreach (Session session in server.OpenSessions())
                {
                    session.Drop();
                }
            }
        }

        /// <summary>Forgets all roles and connections: a fresh server on the same address.</summary>
        public static void Reset()
        {
            GameServerSettings settings = sRunning != null ? sRunning.Settings : null;
            Stop();
            ConfirmRecharge = false;
            if (settings != null)
            {
                Start(settings);
            }
        }

        /// <summary>Sends a push to every open connection; route is the name of the on*Push registration, e.g. "onKickPush".</summary>
        public static void Push(string route, object message)
        {
            GameServer server = sRunning;
            if (server != null)
            {
                foreach (Session session in server.OpenSessions())
                {
                    session.Client.ReceivePush(route, message);
                }
            }
        }

        /// <summary>Roles the account has on a logic server (for the account service's server list).</summary>
        public static int CountRoles(string uid, int logicServerId)
        {
            GameServer server = sRunning;
            if (server == null)
            {
                return 0;
            }
            lock (server.mRoles)
            {
                return server.mRoles.Count(r => r.Uid == uid && r.LogicServerId == logicServerId);
            }
        }

        internal static GameServer Find(string host, int port)
        {
            GameServer server = sRunning;
            return server != null && server.Settings.host == host && server.Settings.port == port ? server : null;
        }

        internal Session Open(PomeloClient client)
        {
            Session session = new Session(this, client);
            lock (mSessions)
            {
                mSessions.Add(session);
            }
            return session;
        }

        private List<Session> OpenSessions()
        {
            lock (mSessions)
            {
                return mSessions.Where(s => !s.Closed).ToList();
            }
        }

        private object Handle(Session session, string route, Dictionary<string, object> msg)
        {
            lock (mRoles)
            {
                switch (route)
                {
                    case "gate.gateHandler.queryEntry":
                        return new QueryEntryResponse { s2c_pubHost = Settings.host, s2c_port = Settings.port };
                    case "connector.entryHandler.entry":
                    case "connector.entryHandler.reconnect":
                        return Enter(session, route, (string)msg["uid"], (int)msg["logicServerId"]);
                    case "connector.roleHandler.getRandomName":
                        return new GetRandomNameResponse { s2c_name = RandomName((int)msg["sex"]) };
                    case "connector.roleHandler.createPlayer":
                        return CreateRole(session, msg);
                    case "connector.roleHandler.bindPlayer":
                        return BindRole(session, (int)msg["playerId"]);
                    case "area.roleHandler.getCreatePlayerConfig":
                        return new OnGetCreatePlayerConfigResponse { s2c_create_role_model_list = CreateRoleModels(), weapon_type = 99 };
                    case "area.rechargeHandler.onReCharge":
                        return ConfirmRecharge ? new OnReChargeResponse { s2c_transaction = msg["transactionId"].ToString() } : (object)Error("order not paid");
                    case "area.dungeonHandler.enterSingleDungeonByID":
                        return Dungeon(new SingleDungeonEnterByIDResponse(), (int)msg["dungeonId"]);
                    case "area.dungeonHandler.enterSingleDungeon":
                        int[] gate = Settings.gates.FirstOrDefault(g => g[0] == (int)msg["chapterId"] && g[1] == (int)msg["sectionId"]);
                        return gate != null ? Dungeon(new SingleDungeonEnterResponse(), gate[2]) : (object)Error("no such gate");
                    case "area.eventActivityHandler.enterSingleDungeon":
                        int dungeonId = (int)msg["dungeonId"];
                        return dungeonId > 0 ? Dungeon(new EventSingleDungeonEnterResponse(), dungeonId) : (object)Error("no dungeon for this event");
                    case "area.pvpHandler.pvpPlayerReady":
                        // The only player here is this one, so everyone is ready at once.
                        session.PushAfterAnswer("onPvpPlayerReadyPush", new PvpPlayerReadyPush { all_ready = 1 });
                        return null;
                    case CommonAIClient.Client.NetBattle.ActionRoute:
                        ZoneAction(session, msg);
                        return null;
                }
                if (route == "area.playerHandler.enterScene" || route == "area.playerHandler.changeArea" || route == "area.playerHandler.changeCity"
                    || route.EndsWith("leaveSingleDungeon") || route.EndsWith("leaveDungeon") || route == "area.exploreHandler.closeExplore")
                {
                    return InScene(session, route, msg);
                }
                return null;
            }
        }

        private SingleDungeonEnterResponse Dungeon(SingleDungeonEnterResponse answer, int dungeonId)
        {
            answer.s2c_enter_id = dungeonId;
            answer.scene_type = Settings.dungeonSceneType;
            answer.s2c_gate_type = Settings.dungeonGateType;
            answer.s2c_gold = Settings.dungeonGold;
            answer.s2c_ap = Settings.dungeonAP;
            return answer;
        }

        private object Enter(Session session, string route, string uid, int logicServerId)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return Error("no account");
            }
            List<Role> roles = mRoles.Where(r => r.Uid == uid && r.LogicServerId == logicServerId).ToList();
            if (route == "connector.entryHandler.reconnect" && roles.Count == 0)
            {
                return Error("no role of this account on this server");
            }
            // An account is on one connection at a time: the earlier one is told and dropped.
            foreach (Session other in OpenSessions().Where(s => s != session && s.Uid == uid))
            {
                other.Client.ReceivePush("onKickPush", new KickPush { s2c_isFromGm = 0 });
                other.Drop();
            }
            session.Uid = uid;
            session.LogicServerId = logicServerId;
            if (route == "connector.entryHandler.reconnect")
            {
                return new ReconnectResponse();
            }
            return new EntryResponse { s2c_players = roles.Select(r => r.Basic).ToList() };
        }

        private object CreateRole(Session session, Dictionary<string, object> msg)
        {
            string name = ((string)msg["name"] ?? string.Empty).Trim();
            int sex = (int)msg["sex"];
            int pro = (int)msg["pro"];
            if (session.Uid == null)
            {
                return Error("not entered");
            }
            if (name.Length == 0 || mRoles.Any(r => r.Basic.name == name))
            {
                return Error("name taken");
            }
            if (mRoles.Count(r => r.Uid == session.Uid && r.LogicServerId == session.LogicServerId) >= Settings.maxRolesPerServer)
            {
                return Error("role limit reached");
            }
            if (!Settings.classes.Contains(pro))
            {
                return Error("unknown class");
            }
            PlayerBasic basic = new PlayerBasic
            {
                rid = mNextRoleId++,
                name = name,
                gender = sex,
                weapon_type = pro,
                level = 1,
                createTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                suit = (int)msg["headIconId"],
            };
            string color = HeadColor((int)msg["headColorId"]);
            CreateRoleModelInfo looks = CreateRoleModels().First(m => m.sex == sex && m.weapon_type == pro);
            foreach (CreatePlayerAvatarInfoNew part in (List<CreatePlayerAvatarInfoNew>)msg["avatars"] ?? new List<CreatePlayerAvatarInfoNew>())
            {
                ModelConfig model = looks.model_list.SelectMany(slot => slot.model_config).FirstOrDefault(m => m.model_id == part.id);
                if (model == null)
                {
                    return Error("unknown model " + part.id);
                }
                basic.s2c_avatar_list.Add(new CreatePlayerAvatarInfoNew { id = part.id, pos = part.pos });
                basic.s2c_avatar_model_list.Add(new AvatarModelInfo { avatarType = part.pos, modelId = model.model_route, color = color });
            }
            mRoles.Add(new Role { Uid = session.Uid, LogicServerId = session.LogicServerId, Basic = basic, SceneId = Settings.startSceneId });
            return new CreatePlayerResponse { s2c_player = basic };
        }

        private object BindRole(Session session, int playerId)
        {
            Role role = mRoles.FirstOrDefault(r => r.Basic.rid == playerId && r.Uid == session.Uid);
            if (role == null)
            {
                return Error("no such role");
            }
            session.Role = role;
            role.SceneType = SceneTypeOf(role.SceneId);
            return new BindPlayerResponse { s2c_player = role.Basic, s2c_sceneId = role.SceneId, s2c_sceneType = role.SceneType };
        }

        /// <summary>Requests of a bound role about its scene. A move or a return to the area is pushed after the answer.</summary>
        private object InScene(Session session, string route, Dictionary<string, object> msg)
        {
            Role role = session.Role;
            if (role == null)
            {
                return Error("no role bound");
            }
            if (route == "area.playerHandler.enterScene")
            {
                EnterZone(session);
                return new EnterSceneResponse { s2c_instanceId = role.SceneId + "_" + Settings.lineIndex, s2c_lineIndex = Settings.lineIndex };
            }
            if (route == "area.playerHandler.changeArea")
            {
                if (ZoneData.LoadScene((int)msg["areaId"]) == null)
                {
                    return Error("no such scene");
                }
                role.SceneId = (int)msg["areaId"];
            }
            else
            {
                // Leaving a dungeon (or the guild's grounds, or exploring) goes back to the city.
                role.SceneId = Settings.startSceneId;
            }
            role.SceneType = SceneTypeOf(role.SceneId);
            session.PushAfterAnswer("onChangeAreaPush", new ChangeAreaPush { s2c_sceneId = role.SceneId, s2c_sceneType = role.SceneType, s2c_dayOrNight = 1 });
            return null;
        }

        private string RandomName(int sex)
        {
            string[] given = Settings.givenNames[Math.Clamp(sex, 0, Settings.givenNames.Length - 1)];
            string name;
            do
            {
                name = Settings.familyNames[mRandom.Next(Settings.familyNames.Length)] + given[mRandom.Next(given.Length)];
            }
            while (mRoles.Any(r => r.Basic.name == name) && mRoles.Count < Settings.familyNames.Length * given.Length);
            return name;
        }

        private string HeadColor(int colorId)
        {
            return colorId >= 1 && colorId <= Settings.headColors.Length ? Settings.headColors[colorId - 1] : Settings.headColors[0];
        }

        /// <summary>The looks offered at creation for each sex and class, built from the settings.</summary>
        private List<CreateRoleModelInfo> CreateRoleModels()
        {
            List<CreateRoleModelInfo> list = new List<CreateRoleModelInfo>();
            for (int sex = 0; sex < 2; sex++)
            {
                foreach (int pro in Settings.classes)
                {
                    CreateRoleModelInfo info = new CreateRoleModelInfo { sex = sex, weapon_type = pro };
                    for (int i = 0; i < Settings.headColors.Length; i++)
                    {
                        info.head_color_list.Add(new HeadColorInfo { color_id = i + 1, color_rgb = Settings.headColors[i], color_icon_id = i + 1 });
                    }
                    foreach (int part in Settings.slotParts)
                    {
                        RoleModelSlot slot = new RoleModelSlot { pos = part };
                        for (int n = 1; n <= Settings.modelsPerSlot; n++)
                        {
                            int id = ((sex * 10 + pro) * 10 + part) * 100 + n;
                            slot.model_config.Add(new ModelConfig { model_id = id, model_route = string.Format(Settings.modelRoute, sex, pro, part, n), xml_icon_id = id });
                        }
                        info.model_list.Add(slot);
                    }
                    list.Add(info);
                }
            }
            return list;
        }

        private static PomeloException Error(string message)
        {
            return new PomeloException(500, message);
        }

        internal class Role
        {
            public string Uid;
            public int LogicServerId;
            public PlayerBasic Basic;
            public int SceneId;
            public int SceneType;
        }

        /// <summary>One client connection and what the server knows about it.</summary>
        public partial class Session
        {
            private readonly GameServer mServer;
            private readonly List<KeyValuePair<string, object>> mAfterAnswer = new List<KeyValuePair<string, object>>();
            internal readonly PomeloClient Client;
            internal string Uid;
            internal int LogicServerId;
            internal Role Role;

            public bool Closed { get; private set; }

            internal Session(GameServer server, PomeloClient client)
            {
                mServer = server;
                Client = client;
            }

            internal object Request(string route, Dictionary<string, object> msg)
            {
                return mServer.Handle(this, route, msg);
            }

            internal void PushAfterAnswer(string route, object message)
            {
                mAfterAnswer.Add(new KeyValuePair<string, object>(route, message));
            }

            /// <summary>Sends the pushes a request caused, once its answer is on the way.</summary>
            internal void SendAfterAnswer()
            {
                foreach (KeyValuePair<string, object> push in mAfterAnswer)
                {
                    Client.ReceivePush(push.Key, push.Value);
                }
                mAfterAnswer.Clear();
            }

            /// <summary>The client closed the connection.</summary>
            public void Close()
            {
                Closed = true;
            }

            /// <summary>The server closes the connection; the client sees it drop.</summary>
            internal void Drop()
            {
                if (!Closed)
                {
                    Closed = true;
                    Client.ConnectionLost(this);
                }
            }
        }
    }
}
