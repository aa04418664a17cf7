// Stand-in for the maker's zone engine, client side (CommonAI.ZoneClient): the layer that mirrors
// a zone on the client (its scene, objects, units with their values, buffs and skills, items,
// spells, decorations) from the messages the zone sends, raises the layer's events for them and
// passes the actor's actions back to the zone. It computes no battle; see README.
using System;
using System.Collections.Generic;
using CommonAI.Zone;
using CommonAI.Zone.Helper;
using CommonAI.Zone.ZoneEditor;
using CommonLang.Protocol;

namespace CommonAI.ZoneClient
{
    public enum SyncMode
    {
        /// <summary>The client moves its actor and tells the zone.</summary>
        ForceByClient,
        /// <summary>The actor stands where the zone puts it.</summary>
        ForceByServer,
    }

    public class ZoneObject : IDisposable
    {
        public ZoneLayer Layer { get; private set; }
        public uint ObjectID { get; private set; }
        public float X { get; internal set; }
        public float Y { get; internal set; }
        public float Z { get; internal set; }
        public float Direction { get; internal set; }
        public bool IsEnable { get; internal set; }

        internal ZoneObject(ZoneLayer layer, SyncObjectInfo info)
        {
            Layer = layer;
            ObjectID = info.ObjectID;
            X = info.X;
            Y = info.Y;
            Z = info.Z;
            Direction = info.Direction;
            IsEnable = true;
        }

        public TemplateManager Templates
        {
            get { return Layer.Templates; }
        }

        /// <summary>A zone object of the stand-in holds nothing to let go.</summary>
        public void Dispose()
        {
        }
    }

    public class ZoneUnit : ZoneObject
    {
        public class BuffState
        {
            public int BuffID;
            public BuffTemplate Data;
            public int OverlayLevel = 1;
            public int PassTimeMS;

            /// <summary>How much of the buff's life is over, 0..1 (0 for a buff without an end).</summary>
            public float CDPercent
            {
                get { return Data == null || Data.LifeTimeMS <= 0 ? 0f : Math.Min(1f, PassTimeMS / (float)Data.LifeTimeMS); }
            }
        }

        public class SkillState
        {
            public SkillTemplate Data;
            public int PassCDTimeMS;

            public int FullCDTimeMS
            {
                get { return Data.CoolDownMS; }
            }

            public bool IsCD
            {
                get { return PassCDTimeMS < FullCDTimeMS; }
            }

            /// <summary>How much of the cool-down is left, 0..1.</summary>
            public float CDPercent
            {
                get { return FullCDTimeMS <= 0 ? 0f : Math.Max(0f, 1f - PassCDTimeMS / (float)FullCDTimeMS); }
            }
        }

        private readonly List<BuffState> mBuffs = new List<BuffState>();
        private readonly List<SkillState> mSkills = new List<SkillState>();

        public UnitInfo Info { get; private set; }
        public SyncUnitInfo SyncInfo { get; private set; }
        public UnitActionStatus CurrentState { get; internal set; }

        internal ZoneUnit(ZoneLayer layer, SyncUnitInfo info) : base(layer, info)
        {
            SyncInfo = info;
            UnitInfo template = layer.Templates.getUnit(info.TemplateID);
            Info = template != null ? (UnitInfo)template.Clone() : new UnitInfo { ID = info.TemplateID, Name = info.Name };
            if (info.MaxHP == 0)
            {
                info.MaxHP = info.HP = Info.MaxHP;
                info.MaxMP = info.MP = Info.MaxMP;
            }
            CurrentState = UnitActionStatus.Idle;
            List<LaunchSkill> skills = new List<LaunchSkill>();
            if (Info.BaseSkillID != null && Info.BaseSkillID.SkillID != 0)
            {
                skills.Add(Info.BaseSkillID);
            }
            skills.AddRange(Info.Skills);
            SetSkills(skills);
        }

        public string Name { get { return SyncInfo.Name ?? Info.Name; } }
        public byte Force { get { return SyncInfo.Force; } }
        public string PlayerUUID { get { return SyncInfo.PlayerUUID; } }
        public int HP { get { return SyncInfo.HP; } }
        public int MaxHP { get { return SyncInfo.MaxHP; } }
        public int MP { get { return SyncInfo.MP; } }
        public int MaxMP { get { return SyncInfo.MaxMP; } }
        public float BodySize { get { return Info.BodySize; } }
        public float MoveSpeedSEC { get { return Info.MoveSpeedSEC; } }

        public bool IsDead
        {
            get { return CurrentState == UnitActionStatus.Dead; }
        }

        public void GetBuffStatus(List<BuffState> list)
        {
            list.AddRange(mBuffs);
        }

        public BuffState GetBuff(int buffId)
        {
            return mBuffs.Find(b => b.BuffID == buffId);
        }

        public void GetSkillStatus(List<SkillState> list)
        {
            list.AddRange(mSkills);
        }

        /// <summary>The skills the unit has; their cool-downs start over.</summary>
        public void SetSkills(IEnumerable<LaunchSkill> skills)
        {
            mSkills.Clear();
            foreach (LaunchSkill s in skills)
            {
                SkillTemplate t = Templates.getSkill(s.SkillID);
                if (t != null)
                {
                    mSkills.Add(new SkillState { Data = t, PassCDTimeMS = t.CoolDownMS });
                }
            }
        }

        /// <summary>Starts a skill's cool-down (the actor launched it).</summary>
        public void StartSkillCD(int skillId)
        {
            SkillState s = mSkills.Find(x => x.Data.ID == skillId);
            if (s != null)
            {
                s.PassCDTimeMS = 0;
            }
        }

        internal void SetBuff(UnitBuffB2C msg)
        {
            BuffState b = GetBuff(msg.BuffID);
            if (!msg.Enable)
            {
                mBuffs.Remove(b);
            }
            else if (b == null)
            {
                mBuffs.Add(new BuffState { BuffID = msg.BuffID, Data = Templates.getBuff(msg.BuffID), OverlayLevel = msg.OverlayLevel });
            }
            else
            {
                b.OverlayLevel = msg.OverlayLevel;
                b.PassTimeMS = 0;
            }
        }

        internal void Tick(int intervalMS)
        {
            foreach (SkillState s in mSkills)
            {
                if (s.IsCD)
                {
                    s.PassCDTimeMS += intervalMS;
                }
            }
            foreach (BuffState b in mBuffs)
            {
                b.PassTimeMS += intervalMS;
            }
        }

        internal void CopyStateFrom(ZoneUnit other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
            Direction = other.Direction;
            CurrentState = other.CurrentState;
            mBuffs.AddRange(other.mBuffs);
        }
    }

    /// <summary>
    /// The client's own unit: its actions go to the zone. When the client moves its actor
    /// (SyncMode.ForceByClient) it walks along the direction of its last axis action here and
    /// tells the zone where it is.
    /// </summary>
    public class ZoneActor : ZoneUnit
    {
        private float mAxisX;
        private float mAxisY;

        internal ZoneActor(ZoneLayer layer, SyncUnitInfo info) : base(layer, info)
        {
        }

        internal void Walk(int intervalMS)
        {
            if ((mAxisX == 0 && mAxisY == 0) || IsDead)
            {
                return;
            }
            float len = (float)Math.Sqrt(mAxisX * mAxisX + mAxisY * mAxisY);
            float step = MoveSpeedSEC * intervalMS / 1000f;
            X += mAxisX / len * step;
            Y += mAxisY / len * step;
            Direction = (float)Math.Atan2(mAxisY, mAxisX);
            CurrentState = UnitActionStatus.Move;
            Layer.SendAction(new UnitMoveToAction(ObjectID, X, Y));
        }

        /// <summary>Sends an action of this unit to the zone (a skill launch also starts its cool-down here).</summary>
        public void SendAction(ObjectAction action)
        {
            if (action.object_id == 0)
            {
                action.object_id = ObjectID;
            }
            UnitLaunchSkillAction launch = action as UnitLaunchSkillAction;
            if (launch != null)
            {
                StartSkillCD(launch.SkillID);
            }
            if (action is UnitAxisAction)
            {
                mAxisX = ((UnitAxisAction)action).dx;
                mAxisY = ((UnitAxisAction)action).dy;
            }
            else if (action is UnitStopMoveAction)
            {
                mAxisX = mAxisY = 0;
                if (!IsDead)
                {
                    CurrentState = UnitActionStatus.Idle;
                }
            }
            Layer.SendAction(action);
        }
    }

    public class ZoneItem : ZoneObject
    {
        public ItemTemplate Info { get; private set; }

        internal ZoneItem(ZoneLayer layer, SyncItemInfo info) : base(layer, info)
        {
            Info = layer.Templates.getItem(info.TemplateID) ?? new ItemTemplate { ID = info.TemplateID };
        }
    }

    public class ZoneSpell : ZoneObject
    {
        private readonly SyncSpellInfo mInfo;

        public SpellTemplate Info { get; private set; }

        internal ZoneSpell(ZoneLayer layer, SyncSpellInfo info) : base(layer, info)
        {
            mInfo = info;
            Info = layer.Templates.getSpell(info.TemplateID) ?? new SpellTemplate { ID = info.TemplateID };
        }

        public ZoneObject Sender { get { return Layer.GetObject(mInfo.SenderID); } }
        public ZoneObject Target { get { return Layer.GetObject(mInfo.TargetID); } }
        public ZonePoint TargetPos { get { return mInfo.TargetPos; } }
        public float LaunchHeight { get { return mInfo.LaunchHeight; } }
    }

    /// <summary>A piece of scenery of the scene the zone switches on and off.</summary>
    public class ZoneEditorDecoration
    {
        public DecorationData Data { get; private set; }
        public bool Enable { get; internal set; }

        internal ZoneEditorDecoration(DecorationData data)
        {
            Data = data;
            Enable = data.Enable;
        }
    }

    /// <summary>
    /// The client's copy of a zone. The battle that owns it hands it the zone's messages
    /// (ProcessMessage) and ticks it (Update); it raises its events for what they change, and its
    /// actor's actions go out through ActionSender.
    /// </summary>
    public class ZoneLayer
    {
        private readonly Dictionary<uint, ZoneObject> mObjects = new Dictionary<uint, ZoneObject>();
        private readonly Dictionary<string, ZoneEditorDecoration> mDecorations = new Dictionary<string, ZoneEditorDecoration>();
        private uint mActorID;
        private LockActorEvent mPendingLock;

        public event Action<ZoneLayer> LayerInit;
        public event Action<ZoneLayer, ZoneObject> ObjectEnter;
        public event Action<ZoneLayer, ZoneObject> ObjectLeave;
        /// <summary>The zone's events (ZoneEvent, ObjectEvent).</summary>
        public event Action<ZoneLayer, IMessage> MessageReceived;
        /// <summary>The zone is over: whether the actor's force won, and the zone's message.</summary>
        public event Action<ZoneLayer, bool, string> LayerOver;
        public event Action<ZoneLayer, ZoneEditorDecoration> DecorationChanged;

        /// <summary>Where the actor's actions go (the local zone, the game server ...).</summary>
        public Action<IMessage> ActionSender;

        public DataRoot DataRoot { get; private set; }
        public TemplateManager Templates { get { return DataRoot.Templates; } }
        public SceneData Data { get; private set; }
        public int SceneID { get; private set; }
        public long ServerTimeMS { get; private set; }
        public SyncMode ActorSyncMode { get; set; }
        public ZoneActor Actor { get; private set; }

        public ZoneInfo Terrain
        {
            get { return Data != null ? Data.Terrain : null; }
        }

        public ZoneLayer(DataRoot dataRoot)
        {
            DataRoot = dataRoot;
            ActorSyncMode = SyncMode.ForceByClient;
        }

        public ZoneObject GetObject(uint id)
        {
            ZoneObject o;
            return mObjects.TryGetValue(id, out o) ? o : null;
        }

        public ZoneUnit GetUnit(uint id)
        {
            return GetObject(id) as ZoneUnit;
        }

        public ZoneEditorDecoration GetDecoration(string name)
        {
            ZoneEditorDecoration d;
            return mDecorations.TryGetValue(name, out d) ? d : null;
        }

        public void SendAction(IMessage action)
        {
            if (ActionSender != null)
            {
                ActionSender(action);
            }
        }

        /// <summary>Moves the clock of the units' cool-downs and buffs on (and the client's walking actor).</summary>
        public void Update(int intervalMS)
        {
            if (Actor != null && ActorSyncMode == SyncMode.ForceByClient)
            {
                Actor.Walk(intervalMS);
            }
            foreach (ZoneObject o in mObjects.Values)
            {
                ZoneUnit u = o as ZoneUnit;
                if (u != null)
                {
                    u.Tick(intervalMS);
                }
            }
        }

        /// <summary>Takes one message of the zone.</summary>
        public void ProcessMessage(IMessage msg)
        {
            if (msg is SceneInitB2C)
            {
                SceneInitB2C init = (SceneInitB2C)msg;
                SceneID = init.SceneID;
                ServerTimeMS = init.ServerTimeMS;
                // The layer's own copy: what happens in the zone (regions switched ...) stays in this battle.
                Data = DataRoot.LoadScene(init.SceneID, false);
                if (Data == null)
                {
                    throw new InvalidOperationException("no data for scene " + init.SceneID);
                }
                foreach (DecorationData d in Data.Decorations)
                {
                    mDecorations[d.Name] = new ZoneEditorDecoration(d);
                }
                if (LayerInit != null)
                {
                    LayerInit(this);
                }
            }
            else if (msg is ZoneTimeB2C)
            {
                ServerTimeMS = ((ZoneTimeB2C)msg).ServerTimeMS;
            }
            else if (msg is AddUnitB2C)
            {
                SyncUnitInfo info = ((AddUnitB2C)msg).Info;
                Enter(info.ObjectID == mActorID ? new ZoneActor(this, info) : new ZoneUnit(this, info));
            }
            else if (msg is AddItemB2C)
            {
                Enter(new ZoneItem(this, ((AddItemB2C)msg).Info));
            }
            else if (msg is AddSpellB2C)
            {
                Enter(new ZoneSpell(this, ((AddSpellB2C)msg).Info));
            }
            else if (msg is RemoveObjectB2C)
            {
                Leave(((RemoveObjectB2C)msg).ObjectID);
            }
            else if (msg is ObjectPositionB2C)
            {
                ObjectPositionB2C pos = (ObjectPositionB2C)msg;
                ZoneObject o = GetObject(pos.ObjectID);
                // An actor the client moves stands where the client put it.
                if (o != null && !(o == Actor && ActorSyncMode == SyncMode.ForceByClient))
                {
                    o.X = pos.X;
                    o.Y = pos.Y;
                    o.Z = pos.Z;
                    o.Direction = pos.Direction;
                    ZoneUnit u = o as ZoneUnit;
                    if (u != null && !u.IsDead)
                    {
                        u.CurrentState = pos.IsMoving ? UnitActionStatus.Move : UnitActionStatus.Idle;
                    }
                }
            }
            else if (msg is UnitValuesB2C)
            {
                UnitValuesB2C v = (UnitValuesB2C)msg;
                ZoneUnit u = GetUnit(v.ObjectID);
                if (u != null)
                {
                    u.SyncInfo.HP = v.HP;
                    u.SyncInfo.MaxHP = v.MaxHP;
                    u.SyncInfo.MP = v.MP;
                    u.SyncInfo.MaxMP = v.MaxMP;
                }
            }
            else if (msg is UnitBuffB2C)
            {
                ZoneUnit u = GetUnit(((UnitBuffB2C)msg).ObjectID);
                if (u != null)
                {
                    u.SetBuff((UnitBuffB2C)msg);
                }
            }
            else if (msg is DecorationB2C)
            {
                DecorationB2C d = (DecorationB2C)msg;
                ZoneEditorDecoration deco = GetDecoration(d.Name);
                if (deco != null)
                {
                    deco.Enable = d.Enable;
                    if (DecorationChanged != null)
                    {
                        DecorationChanged(this, deco);
                    }
                }
            }
            else if (msg is GameOverB2C)
            {
                GameOverB2C over = (GameOverB2C)msg;
                if (LayerOver != null)
                {
                    LayerOver(this, Actor != null && Actor.Force == over.WinForce, over.Message);
                }
            }
            else if (msg is LockActorEvent)
            {
                LockActor((LockActorEvent)msg);
            }
            else if (msg is Event)
            {
                if (msg is UnitDeadEvent)
                {
                    ZoneUnit u = GetUnit(((UnitDeadEvent)msg).ObjectID);
                    if (u != null)
                    {
                        u.CurrentState = UnitActionStatus.Dead;
                    }
                }
                Raise(msg);
            }
        }

        /// <summary>
        /// The actor's unit becomes a ZoneActor (it leaves and enters again if it was already
        /// there); the event reaches the listeners once the actor is in the layer.
        /// </summary>
        private void LockActor(LockActorEvent e)
        {
            mActorID = e.UnitData.ObjectID;
            ZoneUnit old = GetUnit(mActorID);
            if (old == null)
            {
                mPendingLock = e;
                return;
            }
            if (!(old is ZoneActor))
            {
                ZoneActor actor = new ZoneActor(this, old.SyncInfo);
                actor.CopyStateFrom(old);
                Leave(mActorID);
                Enter(actor);
            }
            if (e.Skills != null)
            {
                Actor.SetSkills(e.Skills.SkillIDs.ConvertAll(id => new LaunchSkill { SkillID = id }));
            }
            Raise(e);
        }

        private void Enter(ZoneObject obj)
        {
            mObjects[obj.ObjectID] = obj;
            if (obj is ZoneActor)
            {
                Actor = (ZoneActor)obj;
            }
            if (ObjectEnter != null)
            {
                ObjectEnter(this, obj);
            }
            if (mPendingLock != null && obj is ZoneActor)
            {
                LockActorEvent e = mPendingLock;
                mPendingLock = null;
                LockActor(e);
            }
        }

        private void Leave(uint id)
        {
            ZoneObject obj = GetObject(id);
            if (obj == null)
            {
                return;
            }
            mObjects.Remove(id);
            if (obj == Actor)
            {
                Actor = null;
            }
            if (ObjectLeave != null)
            {
                ObjectLeave(this, obj);
            }
        }

        private void Raise(IMessage msg)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, msg);
            }
        }

        /// <summary>Forgets everything (the battle is over).</summary>
        public void Dispose()
        {
            foreach (ZoneObject o in mObjects.Values)
            {
                o.Dispose();
            }
            mObjects.Clear();
            Actor = null;
        }
    }
}
