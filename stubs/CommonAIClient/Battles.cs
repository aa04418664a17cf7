// Stand-in for the maker's zone client library (CommonAIClient.Client, CommonAIClient.Replay): the
// battles that feed a client zone layer, from a zone run on the client (LocalBattle), from the game
// server over the net client (NetBattle) or from a battle record (ReplayBattle, BattleRecordPlayer);
// the actor's way finder (MoveAgent) and the scene's decorations (DecorationMgr); see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CommonAI.Zone;
using CommonAI.Zone.ZoneEditor;
using CommonAI.ZoneClient;
using CommonAIClient.Replay;
using CommonLang.Protocol;
using Pomelo.DotNetClient;
using TianyuNewNetClient;

namespace CommonAIClient.Client
{
    /// <summary>
    /// A battle: a client zone layer and where its messages come from. The owner ticks it with
    /// BeginUpdate(interval) and Update() every frame.
    /// </summary>
    public abstract class AbstractBattle : IDisposable
    {
        private int mInterval;

        public DataRoot DataRoot { get; private set; }
        public ZoneLayer Layer { get; private set; }
        public bool IsDisposed { get; private set; }
        /// <summary>Round trip to the zone in milliseconds (0 here: there is no wire).</summary>
        public int CurrentPing { get; protected set; }

        protected AbstractBattle(DataRoot dataRoot)
        {
            DataRoot = dataRoot;
            Layer = new ZoneLayer(dataRoot);
            Layer.ActionSender = SendAction;
        }

        /// <summary>The client's own unit, once the zone has given it.</summary>
        public ZoneActor Actor
        {
            get { return Layer.Actor; }
        }

        public TemplateManager Templates
        {
            get { return DataRoot.Templates; }
        }

        /// <summary>Hands an action of the actor to the zone.</summary>
        protected abstract void SendAction(IMessage action);

        public void BeginUpdate(int intervalMS)
        {
            mInterval = intervalMS;
        }

        /// <summary>Hands the layer what has come from the zone, then moves its clock on.</summary>
        public void Update()
        {
            if (IsDisposed)
            {
                return;
            }
            OnUpdate(mInterval);
            Layer.Update(mInterval);
            mInterval = 0;
        }

        protected virtual void OnUpdate(int intervalMS)
        {
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                OnDispose();
                Layer.Dispose();
            }
        }

        protected virtual void OnDispose()
        {
        }
    }

    /// <summary>
    /// An offline battle: the zone (an EditorScene built from the scene data, with the scene's units
    /// in place) runs on the client. Its clock moves with Zone.Update(interval).
    /// </summary>
    public class LocalBattle : AbstractBattle
    {
        public EditorScene Zone { get; private set; }

        public LocalBattle(DataRoot dataRoot, SceneData data) : base(dataRoot)
        {
            Zone = new EditorScene(dataRoot.Templates, data);
        }

        /// <summary>
        /// An event the local zone raises for the client, handed to the layer at once (a
        /// LockActorEvent for a unit just placed makes it enter as the actor).
        /// </summary>
        public void onEventHandler(ZoneEvent e)
        {
            Layer.ProcessMessage(e);
        }

        protected override void SendAction(IMessage action)
        {
            Zone.ProcessAction(action);
        }

        protected override void OnUpdate(int intervalMS)
        {
            // What the layer's listeners do can make the zone send more (a unit placed on layer init ...).
            for (List<IMessage> list = Zone.TakeMessages(); list.Count > 0; list = Zone.TakeMessages())
            {
                foreach (IMessage msg in list)
                {
                    Layer.ProcessMessage(msg);
                }
            }
        }
    }

    /// <summary>
    /// An online battle: the game server runs the zone and pushes its messages (route ZonePush);
    /// they reach the layer when the net client hands out its pushes. The actor's actions are sent
    /// to the server (route ActionRoute).
    /// </summary>
    public class NetBattle : AbstractBattle
    {
        public const string ZonePush = "onZonePush";
        public const string ActionRoute = "area.battleHandler.zoneAction";

        public NetClient Client { get; private set; }

        public NetBattle(DataRoot dataRoot, NetClient client) : base(dataRoot)
        {
            Client = client;
            client.GameSocket.on<IMessage>(ZonePush, msg =>
            {
                if (!IsDisposed)
                {
                    Layer.ProcessMessage(msg);
                }
            });
        }

        protected override void SendAction(IMessage action)
        {
            Client.GameSocket.notify(ActionRoute, PomeloClient.Message("action", action));
        }

        protected override void OnDispose()
        {
            Client.GameSocket.on<IMessage>(ZonePush, msg => { });
        }
    }

    /// <summary>A battle played back from a record; the actor's actions go nowhere.</summary>
    public class ReplayBattle : AbstractBattle
    {
        public BattleRecordPlayer Player { get; private set; }

        public ReplayBattle(DataRoot dataRoot, BattleRecordPlayer player) : base(dataRoot)
        {
            Player = player;
        }

        protected override void SendAction(IMessage action)
        {
        }

        protected override void OnUpdate(int intervalMS)
        {
            foreach (IMessage msg in Player.Update(intervalMS))
            {
                Layer.ProcessMessage(msg);
            }
        }
    }
}

namespace CommonAIClient.Replay
{
    /// <summary>
    /// Reads a battle record and hands out its messages as the replay's clock reaches them. A record
    /// is XML: &lt;record sceneID="..."&gt; with one element per zone message, named after its class
    /// (SceneInitB2C, AddUnitB2C, ObjectPositionB2C, a zone event ...), its attributes and child
    /// elements filling the message's fields and time="ms" telling when it comes.
    /// </summary>
    public class BattleRecordPlayer
    {
        private List<KeyValuePair<int, IMessage>> mMessages = new List<KeyValuePair<int, IMessage>>();
        private int mNext;

        public int SceneID { get; private set; }
        public int PassTimeMS { get; private set; }
        public TemplateManager Templates { get; private set; }

        public BattleRecordPlayer(TemplateManager templates, Stream stream)
        {
            Templates = templates;
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            SceneID = int.Parse(doc.DocumentElement.GetAttribute("sceneID"));
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                Type type = e == null ? null : FindMessageType(e.Name);
                if (type == null)
                {
                    continue;
                }
                int time = e.HasAttribute("time") ? int.Parse(e.GetAttribute("time")) : 0;
                IMessage msg = (IMessage)XmlFields.Fill(Activator.CreateInstance(type), e);
                // A unit's visible data (an object the record's attributes can't spell) is what the
                // zone gives a unit of its template.
                AddUnitB2C add = msg as AddUnitB2C;
                UnitInfo info = add != null && add.Info.VisibleInfo == null ? templates.getUnit(add.Info.TemplateID) : null;
                if (info != null)
                {
                    add.Info.VisibleInfo = templates.Factory.CreateUnitVisibleInfo(info, add.Info.Level > 0 ? add.Info.Level : info.Level);
                }
                mMessages.Add(new KeyValuePair<int, IMessage>(time, msg));
            }
            // A stable sort: messages of the same time keep the record's order.
            mMessages = mMessages.OrderBy(m => m.Key).ToList();
        }

        private static Type FindMessageType(string name)
        {
            foreach (Type t in typeof(BattleRecordPlayer).Assembly.GetTypes())
            {
                if (t.Name == name && typeof(IMessage).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>Moves the replay's clock on; the messages whose time has come.</summary>
        public List<IMessage> Update(int intervalMS)
        {
            PassTimeMS += intervalMS;
            List<IMessage> due = new List<IMessage>();
            while (mNext < mMessages.Count && mMessages[mNext].Key <= PassTimeMS)
            {
                due.Add(mMessages[mNext++].Value);
            }
            return due;
        }
    }
}

namespace CommonAIClient.Client
{
    /// <summary>
    /// Finds the actor's way to a point of the scene (a straight line: the stand-in has no
    /// navigation mesh) and tells the battle when the walk ends (it reached the point, or the seek
    /// was stopped).
    /// </summary>
    public class MoveAgent
    {
        /// <summary>arrived: the actor reached the point (else the seek was stopped).</summary>
        public delegate void UpdateAction(bool arrived);

        public const float ArriveDistance = 0.5f;

        private readonly UpdateAction mOnEnd;

        public int SceneTemplateID { get; private set; }
        public bool IsActive { get; private set; }
        /// <summary>Whether the seek was started by a tap on the ground.</summary>
        public bool isClickPos;
        public UnityEngine.Vector2 Target { get; private set; }

        public MoveAgent(int sceneTemplateId, UpdateAction onEnd)
        {
            SceneTemplateID = sceneTemplateId;
            mOnEnd = onEnd;
        }

        /// <summary>The way from (x, y) to (targetX, targetY): its points, the start first.</summary>
        public List<UnityEngine.Vector2> StartSeek(float x, float y, float targetX, float targetY, float speed)
        {
            Target = new UnityEngine.Vector2(targetX, targetY);
            IsActive = true;
            return new List<UnityEngine.Vector2> { new UnityEngine.Vector2(x, y), Target };
        }

        /// <summary>Where the actor stands now; the walk ends when it is at the point.</summary>
        public void Update(float x, float y)
        {
            if (IsActive && UnityEngine.Vector2.Distance(new UnityEngine.Vector2(x, y), Target) <= ArriveDistance)
            {
                IsActive = false;
                if (mOnEnd != null)
                {
                    mOnEnd(true);
                }
            }
        }

        public void StopSeek(bool stopAutoSeek)
        {
            if (IsActive)
            {
                IsActive = false;
                if (mOnEnd != null)
                {
                    mOnEnd(false);
                }
            }
        }
    }

    /// <summary>The scene's decorations in the 3D scene: one object each, shown while the zone has it on.</summary>
    public class DecorationMgr
    {
        private readonly SceneData mData;
        private readonly Dictionary<string, UnityEngine.GameObject> mObjects = new Dictionary<string, UnityEngine.GameObject>();

        public DecorationMgr(SceneData data)
        {
            mData = data;
            foreach (DecorationData d in data.Decorations)
            {
                UnityEngine.GameObject obj = new UnityEngine.GameObject("Decoration_" + d.Name);
                obj.SetActive(d.Enable);
                mObjects[d.Name] = obj;
            }
            CorrectPos();
        }

        public UnityEngine.GameObject GetObject(string name)
        {
            UnityEngine.GameObject obj;
            return mObjects.TryGetValue(name, out obj) ? obj : null;
        }

        /// <summary>Puts every decoration on the ground at its place (once the map is in).</summary>
        public void CorrectPos()
        {
            foreach (DecorationData d in mData.Decorations)
            {
                mObjects[d.Name].transform.position = CommonAIClient.Unity.Utils.Extensions.ZonePos2NavPos(mData.Terrain.TotalHeight, d.X, d.Y);
            }
        }

        /// <summary>Whether the decorations' name bars show (they hide while a story or a talk runs).</summary>
        public bool InfoBarVisible { get; private set; } = true;

        public void SetVisibleInfoBar(bool visible)
        {
            InfoBarVisible = visible;
        }

        public void OnStateChange(ZoneEditorDecoration ed)
        {
            UnityEngine.GameObject obj = GetObject(ed.Data.Name);
            if (obj != null)
            {
                obj.SetActive(ed.Enable);
            }
        }
    }
}
