// Stand-in for the game's client-side server handlers (TianyuNewNetClient): each request method
// sends its values to the game server stand-in and each on*Push method registers the handler of
// the push of that name; see README.
using System;
using Pomelo.DotNetClient;
using pomelo.area;
using pomelo.connector;

namespace TianyuNewNetClient
{
    /// <summary>
    /// Handler subclasses keep the one PomeloClient they are built with; the sixteen that
    /// GameSocket builds are given GameSocket itself, so their requests and push registrations all
    /// go through the game socket. Request reads its trailing arguments as alternating names and
    /// values, such as "areaId", areaId, and packs them into a message with PomeloClient.Message.
    /// It then hands that message to the socket's request, together with a route made of server,
    /// handler and method, the caller's typed callback and the option unchanged. Methods with no
    /// values pass no pairs. The response type must be a pomelo.Response with a parameterless
    /// constructor.
    /// </summary>
    public abstract class Handler
    {
        protected readonly PomeloClient Socket;

        protected Handler(PomeloClient socket)
        {
            Socket = socket;
        }

        protected void Request<T>(string route, Action<PomeloException, T> callback, object option, params object[] namesAndValues) where T : pomelo.Response, new()
        {
            Socket.request(route, PomeloClient.Message(namesAndValues), callback, option);
        }
    }

    public class EntryHandler : Handler
    {
        public EntryHandler(PomeloClient socket) : base(socket) { }

        public void entryRequest(string uid, string sign, int logicServerId, string time, string clientUA, string mac, int isLogin, int channel, int osType, int childChannel, PlayerDeviceInfo deviceInfo, Action<PomeloException, EntryResponse> callback, object option)
        {
            Request("connector.entryHandler.entry", callback, option, "uid", uid, "sign", sign, "logicServerId", logicServerId, "time", time,
                "clientUA", clientUA, "mac", mac, "isLogin", isLogin, "channel", channel, "osType", osType, "childChannel", childChannel, "device", deviceInfo);
        }

        public void pingRequest(Action<PomeloException, PingResponse> callback, object option = null)
        {
            Request("connector.entryHandler.ping", callback, option);
        }

        /// <summary>Place in the login queue; wait_count 0 means it is this client's turn.</summary>
        public void onEnterWaitPush(Action<EnterWaitPush> handler)
        {
            Socket.on("onEnterWaitPush", handler);
        }
    }

    public class RoleHandler : Handler
    {
        public RoleHandler(PomeloClient socket) : base(socket) { }

        public void onGetCreatePlayerConfigRequest(Action<PomeloException, OnGetCreatePlayerConfigResponse> callback, object option = null)
        {
            Request("area.roleHandler.getCreatePlayerConfig", callback, option);
        }
    }

    public class PlayerHandler : Handler
    {
        public PlayerHandler(PomeloClient socket) : base(socket) { }

        public void changeAreaRequest(int areaId, Action<PomeloException, ChangeAreaResponse> callback, object option = null)
        {
            Request("area.playerHandler.changeArea", callback, option, "areaId", areaId);
        }

        public void changeCityRequest(Action<PomeloException, ChangeCityResponse> callback, object option = null)
        {
            Request("area.playerHandler.changeCity", callback, option);
        }

        public void lookItemPharmacyInfoRequest(Action<PomeloException, ItemPharmacyInfoResponse> callback, object option = null)
        {
            Request("area.playerHandler.lookItemPharmacyInfo", callback, option);
        }

        public void onKickPush(Action<KickPush> handler)
        {
            Socket.on("onKickPush", handler);
        }

        public void onTimPush(Action<TimPush> handler)
        {
            Socket.on("onTimPush", handler);
        }

        public void onInitModuleListPush(Action<InitModuleListPush> handler)
        {
            Socket.on("onInitModuleListPush", handler);
        }

        public void onNewModuleListPush(Action<NewModuleListPush> handler)
        {
            Socket.on("onNewModuleListPush", handler);
        }

        public void onRedHotFuncNumPush(Action<RedHotFuncNumPush> handler)
        {
            Socket.on("onRedHotFuncNumPush", handler);
        }

        public void onResourceDownloadPush(Action<ResourceDownloadPush> handler)
        {
            Socket.on("onResourceDownloadPush", handler);
        }
    }

    public class BattleHandler : Handler
    {
        public BattleHandler(PomeloClient socket) : base(socket) { }

        public void processHelpReliveRequest(int playerId, Action<PomeloException, ProcessHelpReliveResponse> callback, object option = null)
        {
            Request("area.battleHandler.processHelpRelive", callback, option, "playerId", playerId);
        }

        public void onSosPush(Action<SOSPush> handler)
        {
            Socket.on("onSosPush", handler);
        }

        public void onSosCancelPush(Action<SOSCancelPush> handler)
        {
            Socket.on("onSosCancelPush", handler);
        }

        public void onSeePush(Action<SeePush> handler)
        {
            Socket.on("onSeePush", handler);
        }

        public void onProcessRelivePush(Action<ProcessRelivePush> handler)
        {
            Socket.on("onProcessRelivePush", handler);
        }

        public void onRelivePush(Action<RelivePush> handler)
        {
            Socket.on("onRelivePush", handler);
        }

        public void onCancelRelivePush(Action<CancelRelivePush> handler)
        {
            Socket.on("onCancelRelivePush", handler);
        }
    }

    public class PvpHandler : Handler
    {
        public PvpHandler(PomeloClient socket) : base(socket) { }

        public void pvpPlayerReadyRequest(Action<PomeloException, PvpPlayerReadyResponse> callback, object option = null)
        {
            Request("area.pvpHandler.pvpPlayerReady", callback, option);
        }

        public void onPvpPlayerReadyPush(Action<PvpPlayerReadyPush> handler)
        {
            Socket.on("onPvpPlayerReadyPush", handler);
        }
    }

    public class TaskHandler : Handler
    {
        public TaskHandler(PomeloClient socket) : base(socket) { }

        public void onTaskUnitPush(Action<TaskUnitPush> handler)
        {
            Socket.on("onTaskUnitPush", handler);
        }
    }

    public class PetHandler : Handler
    {
        public PetHandler(PomeloClient socket) : base(socket) { }

        public void onUpdatePetSceneInfoPush(Action<UpdatePetSceneInfoPush> handler)
        {
            Socket.on("onUpdatePetSceneInfoPush", handler);
        }
    }

    public class PrayHandler : Handler
    {
        public PrayHandler(PomeloClient socket) : base(socket) { }

        public void onPrayLeftTimePush(Action<PrayLeftTimePush> handler)
        {
            Socket.on("onPrayLeftTimePush", handler);
        }
    }

    public class GuildBattleHandler : Handler
    {
        public GuildBattleHandler(PomeloClient socket) : base(socket) { }

        public void finishMapRequest(Action<PomeloException, FinishMapResponse> callback, object option = null)
        {
            Request("area.guildBattleHandler.finishMap", callback, option);
        }

        public void enterBattleSceneRequest(Action<PomeloException, EnterBattleSceneResponse> callback, object option = null)
        {
            Request("area.guildBattleHandler.enterBattleScene", callback, option);
        }

        public void onShowGuildBattleIconPush(Action<ShowGuildBattleIconPush> handler)
        {
            Socket.on("onShowGuildBattleIconPush", handler);
        }
    }

    public class DungeonHandler : Handler
    {
        public DungeonHandler(PomeloClient socket) : base(socket) { }

        public void onEnterSingleDungeonRequest(int gateType, int chapterId, int sectionId, int sub, Action<PomeloException, SingleDungeonEnterResponse> callback, object option = null)
        {
            Request("area.dungeonHandler.enterSingleDungeon", callback, option, "gateType", gateType, "chapterId", chapterId, "sectionId", sectionId, "sub", sub);
        }

        public void onEnterSingleDungeonByIDRequest(int dungeonId, Action<PomeloException, SingleDungeonEnterByIDResponse> callback, object option = null)
        {
            Request("area.dungeonHandler.enterSingleDungeonByID", callback, option, "dungeonId", dungeonId);
        }

        public void onLeaveSingleDungeonRequest(Action<PomeloException, leaveSingleDungeonResponse> callback, object option = null)
        {
            Request("area.dungeonHandler.leaveSingleDungeon", callback, option);
        }
    }

    public class TeamDungeonHandler : Handler
    {
        public TeamDungeonHandler(PomeloClient socket) : base(socket) { }

        public void onLeaveDungeonRequest(Action<PomeloException, leaveDungeonResponse> callback, object option = null)
        {
            Request("area.teamDungeonHandler.leaveDungeon", callback, option);
        }
    }

    public class MokuDungeonHandler : Handler
    {
        public MokuDungeonHandler(PomeloClient socket) : base(socket) { }

        public void onLeaveDungeonRequest(Action<PomeloException, leaveMokuDungeonResponse> callback, object option = null)
        {
            Request("area.mokuDungeonHandler.leaveDungeon", callback, option);
        }

        /// <summary>answer 1 declines the invitation.</summary>
        public void onInviteAgreeRequest(int answer, int inviteId, Action<PomeloException, inviteMokuAgreeResponse> callback, object option = null)
        {
            Request("area.mokuDungeonHandler.inviteAgree", callback, option, "answer", answer, "inviteId", inviteId);
        }
    }

    public class ExploreHandler : Handler
    {
        public ExploreHandler(PomeloClient socket) : base(socket) { }

        public void closeExploreRequest(Action<PomeloException, CloseExploreResponse> callback, object option = null)
        {
            Request("area.exploreHandler.closeExplore", callback, option);
        }
    }

    public class EventActivityHandler : Handler
    {
        public EventActivityHandler(PomeloClient socket) : base(socket) { }

        public void onEnterFightRequest(int unitId, Action<PomeloException, eventEnterFightResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.enterFight", callback, option, "unitId", unitId);
        }

        public void onTreasureEventRequest(int unitId, Action<PomeloException, eventTreasureGetResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.treasureEvent", callback, option, "unitId", unitId);
        }

        /// <summary>Unit 0 with an item uid asks for the item's map; unit 0 and no uid for dungeonId.</summary>
        public void onEnterSingleDungeonRequest(int unitId, string itemUid, int dungeonId, Action<PomeloException, EventSingleDungeonEnterResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.enterSingleDungeon", callback, option, "unitId", unitId, "itemUid", itemUid, "dungeonId", dungeonId);
        }

        public void onTreasureCDRequest(int unitId, Action<PomeloException, eventTreasureCDResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.treasureCD", callback, option, "unitId", unitId);
        }

        public void onEventStartCDRequest(int unitId, Action<PomeloException, eventStartCDResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.eventStartCD", callback, option, "unitId", unitId);
        }

        public void onCancelTaskEventRequest(int unitId, Action<PomeloException, CancelTaskEventResponse> callback, object option = null)
        {
            Request("area.eventActivityHandler.cancelTaskEvent", callback, option, "unitId", unitId);
        }
    }

    public class RewardTaskHandler : Handler
    {
        public RewardTaskHandler(PomeloClient socket) : base(socket) { }

        public void completeFindItemTaskRequest(int treasureId, Action<PomeloException, CompleteFindItemTaskResponse> callback, object option = null)
        {
            Request("area.rewardTaskHandler.completeFindItemTask", callback, option, "treasureId", treasureId);
        }
    }

    public class RechargeHandler : Handler
    {
        public RechargeHandler(PomeloClient socket) : base(socket) { }

        public void onReChargeRequest(int transactionId, int gameId, int price, string username, string roleId, int channelId, int serverId, string mac, string receipt, int payChannel, Action<PomeloException, OnReChargeResponse> callback, object option)
        {
            Request("area.rechargeHandler.onReCharge", callback, option, "transactionId", transactionId, "gameId", gameId, "price", price, "username", username,
                "roleId", roleId, "channelId", channelId, "serverId", serverId, "mac", mac, "receipt", receipt, "payChannel", payChannel);
        }
    }
}
