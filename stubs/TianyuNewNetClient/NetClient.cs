// Stand-in for the game's network client library (TianyuNewNetClient): the gate and game
// sockets, the login handler and the area handlers the game reaches through
// TianyuNetManage.Instance.NetClient; see README. Requests go to the game server stand-in
// (StandIns.GameServer) through the Pomelo client stand-in.
using System;
using System.Collections.Generic;
using Pomelo.DotNetClient;
using pomelo.area;
using pomelo.connector;
using pomelo.gate;

namespace TianyuNewNetClient
{
    /// <summary>
    /// NetClient builds a gate PomeloClient, one GameSocket and a LoginHandler that reaches back to
    /// both through this client. GameSocket builds its sixteen handlers on itself. During login,
    /// the gate is connected and asked for an entry with queryEntry, then disconnected. The game
    /// socket is then connected to the host and port in that answer, marked
    /// GateServerGameServerConnected, and sent the entry. The later login steps go through Send on
    /// the game socket, where Answer stores the reply before handing it on, and binding a role sets
    /// the socket to CONNECTED. Connect failures arrive as a dictionary whose s2c_code and s2c_msg
    /// become a PomeloException. UpdateBattleClient ignores its delta.
    /// </summary>
    public class NetClient
    {
        public PomeloClient GateSocket { get; private set; }
        public GameSocket GameSocket { get; private set; }
        public LoginHandler LoginHandler { get; private set; }

        public NetClient()
        {
            GateSocket = new PomeloClient();
            GameSocket = new GameSocket();
            LoginHandler = new LoginHandler(this);
        }

        /// <summary>Messages travel as objects here, so there is no codec to set up.</summary>
        public void InitCodec()
        {
        }

        /// <summary>Hands out what both sockets received; the net manager calls it every frame.</summary>
        public void Update()
        {
            GateSocket.Update();
            GameSocket.Update();
        }

        /// <summary>The battle's tick: battle answers and pushes come on the game socket.</summary>
        public void UpdateBattleClient(int delta)
        {
            GameSocket.Update();
        }
    }

    /// <summary>The socket to the game server, with its handlers and pushes.</summary>
    public class GameSocket : PomeloClient
    {
        public EntryHandler entryHandler { get; private set; }
        public RoleHandler roleHandler { get; private set; }
        public PlayerHandler playerHandler { get; private set; }
        public BattleHandler battleHandler { get; private set; }
        public PvpHandler pvpHandler { get; private set; }
        public TaskHandler taskHandler { get; private set; }
        public PetHandler petHandler { get; private set; }
        public PrayHandler prayHandler { get; private set; }
        public GuildBattleHandler guildBattleHandler { get; private set; }
        public DungeonHandler dungeonHandler { get; private set; }
        public TeamDungeonHandler teamDungeonHandler { get; private set; }
        public MokuDungeonHandler mokuDungeonHandler { get; private set; }
        public ExploreHandler exploreHandler { get; private set; }
        public EventActivityHandler eventActivityHandler { get; private set; }
        public RewardTaskHandler rewardTaskHandler { get; private set; }
        public RechargeHandler rechargeHandler { get; private set; }

        public GameSocket()
        {
            entryHandler = new EntryHandler(this);
            roleHandler = new RoleHandler(this);
            playerHandler = new PlayerHandler(this);
            battleHandler = new BattleHandler(this);
            pvpHandler = new PvpHandler(this);
            taskHandler = new TaskHandler(this);
            petHandler = new PetHandler(this);
            prayHandler = new PrayHandler(this);
            guildBattleHandler = new GuildBattleHandler(this);
            dungeonHandler = new DungeonHandler(this);
            teamDungeonHandler = new TeamDungeonHandler(this);
            mokuDungeonHandler = new MokuDungeonHandler(this);
            exploreHandler = new ExploreHandler(this);
            eventActivityHandler = new EventActivityHandler(this);
            rewardTaskHandler = new RewardTaskHandler(this);
            rechargeHandler = new RechargeHandler(this);
        }

        public void onChangeAreaPush(Action<ChangeAreaPush> handler)
        {
            on("onChangeAreaPush", handler);
        }

        public void onSceneEventPush(Action<SceneEventPush> handler)
        {
            on("onSceneEventPush", handler);
        }

        public void onRemoveSceneEventPush(Action<RemoveSceneEventPush> handler)
        {
            on("onRemoveSceneEventPush", handler);
        }

        public void onChangeUnitBuffPush(Action<ChangeUnitBuffPush> handler)
        {
            on("onChangeUnitBuffPush", handler);
        }

        public void onBattleDataPush(Action<BattleDataPush> handler)
        {
            on("onBattleDataPush", handler);
        }

        public void onRemainTimePush(Action<RemainTimePush> handler)
        {
            on("onRemainTimePush", handler);
        }

        public void onCallbackPush(Action<CallbackPush> handler)
        {
            on("onCallbackPush", handler);
        }

        public void onGuildNamePush(Action<GuildNamePush> handler)
        {
            on("onGuildNamePush", handler);
        }

        public void onPopMapPush(Action<PopMapPush> handler)
        {
            on("onPopMapPush", handler);
        }
    }

    /// <summary>
    /// The login steps: gate query, entry, roles, binding and scene entry. Each keeps its last
    /// answer; the callbacks run when the client is ticked.
    /// </summary>
    public class LoginHandler
    {
        private const int ConnectTimeoutMS = 30000;
        private readonly NetClient mClient;

        /// <summary>Device description sent to the gate with the entry.</summary>
        public Dictionary<string, object> device = new Dictionary<string, object>();

        public EntryResponse LastEntryResponse { get; private set; }
        public GetRandomNameResponse LastRandomName { get; private set; }
        public CreatePlayerResponse LastCreateRole { get; private set; }
        public BindPlayerResponse LastBindPlayer { get; private set; }

        public LoginHandler(NetClient client)
        {
            mClient = client;
        }

        /// <summary>
        /// Asks the gate at ip:port for a game server, hands its answer to gateAction, then
        /// connects the game socket there and sends the entry; the entry answer goes to action.
        /// </summary>
        public void Request_EntryServer(string account, string sign, ulong time, int logicSvrId, string ip, int port, string mac, string clientUA, int isLogin, int channel, int osType, int childChannel, PlayerDeviceInfo deviceInfo, Action<EntryResponse> action, Action<QueryEntryResponse> gateAction, Action<PomeloException> errorAction)
        {
            PomeloClient gate = mClient.GateSocket;
            gate.connect(ip, port, ConnectTimeoutMS, gateResult =>
            {
                if (!gate.IsConnected)
                {
                    Fail(gateResult, errorAction);
                    return;
                }
                Dictionary<string, object> query = PomeloClient.Message("uid", account, "logicServerId", logicSvrId, "device", device);
                gate.request<QueryEntryResponse>("gate.gateHandler.queryEntry", query, (gateError, entry) =>
                {
                    gate.disconnect();
                    if (gateError != null)
                    {
                        Fail(gateError, errorAction);
                        return;
                    }
                    if (gateAction != null)
                    {
                        gateAction(entry);
                    }
                    GameSocket game = mClient.GameSocket;
                    game.connect(entry.s2c_pubHost, entry.s2c_port, ConnectTimeoutMS, gameResult =>
                    {
                        if (!game.IsConnected)
                        {
                            Fail(gameResult, errorAction);
                            return;
                        }
                        game.NetWorkState = NetWorkState.GateServerGameServerConnected;
                        game.entryHandler.entryRequest(account, sign, logicSvrId, time.ToString(), clientUA, mac, isLogin, channel, osType, childChannel, deviceInfo,
                            Answer<EntryResponse>(response => LastEntryResponse = response, action, errorAction), null);
                    });
                }, null);
            });
        }

        public void Request_RandomName(int sex, Action<GetRandomNameResponse> action, Action<PomeloException> errorAction)
        {
            Send<GetRandomNameResponse>("connector.roleHandler.getRandomName", PomeloClient.Message("sex", sex), response => LastRandomName = response, action, errorAction);
        }

        public void Request_CreateRole(int weaponType, int sex, string name, int headIconId, List<CreatePlayerAvatarInfoNew> avatars, int headColorId, PlayerDeviceInfoR deviceInfo, Action<CreatePlayerResponse> action, Action<PomeloException> errorAction)
        {
            Dictionary<string, object> msg = PomeloClient.Message("pro", weaponType, "sex", sex, "name", name, "headIconId", headIconId,
                "avatars", avatars, "headColorId", headColorId, "device", deviceInfo);
            Send<CreatePlayerResponse>("connector.roleHandler.createPlayer", msg, response => LastCreateRole = response, action, errorAction);
        }

        /// <summary>Binds the role; from then on the game socket is in the game (CONNECTED, no longer
        /// the login's GateServerGameServerConnected).</summary>
        public void Request_BindPlayer(int playerId, PlayerDeviceInfo deviceInfo, Action<BindPlayerResponse> action, Action<PomeloException> errorAction)
        {
            Send<BindPlayerResponse>("connector.roleHandler.bindPlayer", PomeloClient.Message("playerId", playerId, "device", deviceInfo), response =>
            {
                LastBindPlayer = response;
                mClient.GameSocket.NetWorkState = NetWorkState.CONNECTED;
            }, action, errorAction);
        }

        public void Request_EnterScene(Action<EnterSceneResponse> action, Action<PomeloException> errorAction)
        {
            Send<EnterSceneResponse>("area.playerHandler.enterScene", PomeloClient.Message(), null, action, errorAction);
        }

        /// <summary>Tells the server the client follows a scene change; there is no answer.</summary>
        public void Request_ChangeScene()
        {
            mClient.GameSocket.notify("area.playerHandler.changeScene", PomeloClient.Message());
        }

        public void EnterGameRequest(pomelo.area.PlayerDeviceInfoP deviceInfo, Action<EnterGameResponse> action, Action<PomeloException> errorAction)
        {
            Send<EnterGameResponse>("area.playerHandler.enterGame", PomeloClient.Message("device", deviceInfo), null, action, errorAction);
        }

        /// <summary>Resumes the account's session on a freshly connected game socket.</summary>
        public void ReconnectServer(string uid, string sign, int logicServerId, Action<ReconnectResponse> action, Action<PomeloException> errorAction)
        {
            Send<ReconnectResponse>("connector.entryHandler.reconnect", PomeloClient.Message("uid", uid, "sign", sign, "logicServerId", logicServerId), null, action, errorAction);
        }

        private void Send<T>(string route, Dictionary<string, object> msg, Action<T> keep, Action<T> action, Action<PomeloException> errorAction) where T : pomelo.Response, new()
        {
            mClient.GameSocket.request<T>(route, msg, Answer(keep, action, errorAction), null);
        }

        /// <summary>The callback of a step: an error goes to errorAction, an answer is kept, then handed to action.</summary>
        private static Action<PomeloException, T> Answer<T>(Action<T> keep, Action<T> action, Action<PomeloException> errorAction)
        {
            return (error, response) =>
            {
                if (error != null)
                {
                    Fail(error, errorAction);
                    return;
                }
                if (keep != null)
                {
                    keep(response);
                }
                if (action != null)
                {
                    action(response);
                }
            };
        }

        private static void Fail(Dictionary<string, object> connectResult, Action<PomeloException> errorAction)
        {
            Fail(new PomeloException((int)connectResult["s2c_code"], (string)connectResult["s2c_msg"]), errorAction);
        }

        private static void Fail(PomeloException error, Action<PomeloException> errorAction)
        {
            if (errorAction != null)
            {
                errorAction(error);
            }
        }
    }
}
