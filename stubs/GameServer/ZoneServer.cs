// Stand-in for the game server's zone part (see README): when a bound role enters its scene, the
// server builds the scene's zone (the zone engine stand-in's EditorScene, from the same data files
// as the client), places the role's unit in it and pushes the client what the zone sends (the
// zone's init, the scene's units, the actor and its lock) on the route "onZonePush"; the client's
// actions (route "area.battleHandler.zoneAction") go into the zone, which records them. The host
// and tests reach a session's zone with GameServer.Zone() and push what it sends with PushZone().
using System.Collections.Generic;
using System.Linq;
using CommonAI.Zone;
using CommonAI.Zone.Instance;
using CommonAI.Zone.ZoneEditor;
using CommonAIClient.Client;
using CommonLang.Protocol;
using pomelo.player;
using TianyuCommon.Plugins;
using TianyuCommon.PlayerVisibleData;

namespace StandIns
{
    public partial class GameServer
    {
        private DataRoot mZoneData;

        /// <summary>The zone data (read on first use, from the data folder beside the program).</summary>
        public DataRoot ZoneData
        {
            get { return mZoneData ?? (mZoneData = new DataRoot(new TianyuTemplateFactory())); }
        }

        /// <summary>The protocol's type of a scene: the one its scene data names.</summary>
        private int SceneTypeOf(int sceneId)
        {
            return Settings.sceneTypes[((TianyuSceneProperties)ZoneData.LoadScene(sceneId).Properties).mSceneType.ToString()];
        }

        /// <summary>The zone the first open connection's role is in (null when none).</summary>
        public static EditorScene Zone()
        {
            GameServer server = sRunning;
            Session session = server != null ? server.OpenSessions().FirstOrDefault(s => s.Zone != null) : null;
            return session != null ? session.Zone : null;
        }

        /// <summary>Pushes every open connection what its zone has sent (after the host changed a zone: Zone().Post(...)).</summary>
        public static void PushZone()
        {
            GameServer server = sRunning;
            if (server != null)
            {
                foreach (Session session in server.OpenSessions())
                {
                    session.PushZone(false);
                }
            }
        }

        /// <summary>The role enters its scene: a new zone with its unit, the zone's messages pushed after the answer.</summary>
        private void EnterZone(Session session)
        {
            Role role = session.Role;
            SceneData scene = ZoneData.LoadScene(role.SceneId, false);
            UnitInfo template = ZoneData.Templates.getUnit(role.Basic.weapon_type);
            if (scene == null || template == null)
            {
                session.Zone = null;
                return;
            }
            EditorScene zone = new EditorScene(ZoneData.Templates, scene);
            UnitInfo info = (UnitInfo)template.Clone();
            TianyuUnitProperties props = (TianyuUnitProperties)info.Properties;
            props.ServerData.BaseInfo.name = role.Basic.name;
            props.ServerData.BaseInfo.UnitLv = role.Basic.level;
            props.ServerData.BaseInfo.Sex = (TianyuUnitBaseInfo.SexType)role.Basic.gender;
            PlayerVisibleDataB2C visible = new PlayerVisibleDataB2C();
            visible.BaseInfo = (TianyuUnitBaseInfo)XmlFields.DeepCopy(props.ServerData.BaseInfo);
            foreach (AvatarModelInfo part in role.Basic.s2c_avatar_model_list)
            {
                visible.AvatarList.Add(new TianyuAvatarInfo { PartTag = (TianyuAvatarInfo.TianyuAvatar)part.avatarType, FileName = part.modelId, DefaultName = part.color });
            }
            RegionData start = scene.GetStartRegion(0);
            InstanceUnit actor = zone.AddUnit(new AddUnit
            {
                info = info,
                editor_name = "ACTOR",
                force = 0,
                level = role.Basic.level,
                pos = start != null ? new CommonLang.Vector.Vector2(start.X, start.Y) : new CommonLang.Vector.Vector2(),
                player_uuid = role.Basic.rid.ToString(),
                visible_info = visible,
            });
            // The lock goes before the actor's unit, so the client's layer makes it its actor as it enters.
            List<IMessage> messages = zone.TakeMessages();
            messages.Insert(messages.FindIndex(m => m is AddUnitB2C && ((AddUnitB2C)m).Info.ObjectID == actor.ID),
                new LockActorEvent { GameServerProp = (IUnitProperties)props.Clone(), UnitData = actor.GenSyncUnitInfo(false), Skills = actor.GetSkillEvent() });
            messages.ForEach(zone.Post);
            session.Zone = zone;
            session.PushZone(true);
        }

        /// <summary>An action of the client's actor: into the zone, and what the zone sends back is pushed.</summary>
        private void ZoneAction(Session session, Dictionary<string, object> msg)
        {
            if (session.Zone != null)
            {
                session.Zone.ProcessAction((IMessage)msg["action"]);
                session.PushZone(false);
            }
        }

        public partial class Session
        {
            public EditorScene Zone { get; internal set; }

            internal void PushZone(bool afterAnswer)
            {
                if (Zone == null)
                {
                    return;
                }
                foreach (IMessage msg in Zone.TakeMessages())
                {
                    if (afterAnswer)
                    {
                        PushAfterAnswer(NetBattle.ZonePush, msg);
                    }
                    else
                    {
                        Client.ReceivePush(NetBattle.ZonePush, msg);
                    }
                }
            }
        }
    }
}
