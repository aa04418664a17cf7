// Stand-in for the maker's zone engine, zone side (CommonAI.Zone.Instance, CommonAI.Zone.ZoneEditor
// EditorScene, CommonAI.Zone.Helper): the zone itself, run by a local battle on the client or by the
// game server stand-in. It holds the units placed in it and moves them as their actions ask, and
// sends the client's layer what happens (the *B2C messages and the events posted to it). It
// computes no battle: no damage, no AI; see README.
using System;
using System.Collections.Generic;
using CommonAI.Zone.Instance;
using CommonAI.Zone.ZoneEditor;
using CommonLang.Protocol;

namespace CommonAI.Zone.Helper
{
    public enum UnitActionStatus
    {
        Idle,
        Move,
        Skill,
        Dead,
    }
}

namespace CommonAI.Zone.Instance
{
    /// <summary>A region of the zone.</summary>
    public class ZoneRegion
    {
        public RegionData Data { get; private set; }
        public CommonLang.Vector.Vector2 Pos { get; private set; }

        public ZoneRegion(RegionData data)
        {
            Data = data;
            Pos = new CommonLang.Vector.Vector2(data.X, data.Y);
        }
    }

    /// <summary>A unit to place in the zone.</summary>
    public class AddUnit
    {
        public UnitInfo info;
        public string editor_name;
        public int force;
        public int level;
        public CommonLang.Vector.Vector2 pos;
        public float direction;
        public string player_uuid;
        public object visible_info;
    }

    public class InstanceUnit
    {
        private readonly InstanceZone mZone;

        public uint ID { get; private set; }
        public UnitInfo Info { get; private set; }
        public string EditorName { get; private set; }
        public int Force { get; private set; }
        public int Level { get; private set; }
        public string PlayerUUID { get; private set; }
        public object VisibleInfo { get; set; }
        public float X { get; internal set; }
        public float Y { get; internal set; }
        public float Direction { get; internal set; }
        public int HP { get; internal set; }
        public int MP { get; internal set; }
        public bool IsDead { get { return HP <= 0; } }
        /// <summary>The direction the unit walks along (0, 0: it stands).</summary>
        public float AxisX { get; internal set; }
        public float AxisY { get; internal set; }
        /// <summary>Whether the unit fights on its own (its guard mode).</summary>
        public bool IsGuard { get; internal set; }

        internal InstanceUnit(InstanceZone zone, uint id, AddUnit add)
        {
            mZone = zone;
            ID = id;
            Info = add.info;
            EditorName = add.editor_name;
            Force = add.force;
            Level = add.level > 0 ? add.level : add.info.Level;
            PlayerUUID = add.player_uuid;
            VisibleInfo = add.visible_info ?? zone.Templates.Factory.CreateUnitVisibleInfo(add.info, Level);
            X = add.pos.x;
            Y = add.pos.y;
            Direction = add.direction;
            HP = add.info.MaxHP;
            MP = add.info.MaxMP;
        }

        /// <summary>What the client is told of the unit.</summary>
        public SyncUnitInfo GenSyncUnitInfo(bool withPosition)
        {
            return new SyncUnitInfo
            {
                ObjectID = ID,
                TemplateID = Info.ID,
                X = X,
                Y = Y,
                Direction = Direction,
                Name = Info.Name,
                Level = Level,
                Force = (byte)Force,
                PlayerUUID = PlayerUUID,
                HP = HP,
                MaxHP = Info.MaxHP,
                MP = MP,
                MaxMP = Info.MaxMP,
                VisibleInfo = VisibleInfo,
            };
        }

        /// <summary>The unit's skills, for the client.</summary>
        public UnitSkillsInfo GetSkillEvent()
        {
            UnitSkillsInfo skills = new UnitSkillsInfo { ObjectID = ID };
            if (Info.BaseSkillID != null && Info.BaseSkillID.SkillID != 0)
            {
                skills.SkillIDs.Add(Info.BaseSkillID.SkillID);
            }
            foreach (LaunchSkill s in Info.Skills)
            {
                skills.SkillIDs.Add(s.SkillID);
            }
            return skills;
        }

        /// <summary>Brings a dead unit back with full values, at (x, y) or where it fell when both are 0.</summary>
        public void startRebirth(float x, float y)
        {
            if (x != 0 || y != 0)
            {
                X = x;
                Y = y;
            }
            HP = Info.MaxHP;
            MP = Info.MaxMP;
            mZone.Post(new UnitValuesB2C { ObjectID = ID, HP = HP, MaxHP = Info.MaxHP, MP = MP, MaxMP = Info.MaxMP });
            mZone.Post(new ObjectPositionB2C { ObjectID = ID, X = X, Y = Y, Direction = Direction });
        }
    }

    /// <summary>
    /// A zone: its units and its clock. What it sends the client waits in its outbox (TakeMessages);
    /// the client's actions come in through ProcessAction.
    /// </summary>
    public class InstanceZone
    {
        private readonly Dictionary<uint, InstanceUnit> mUnits = new Dictionary<uint, InstanceUnit>();
        private readonly List<IMessage> mOutbox = new List<IMessage>();
        private readonly List<IMessage> mActions = new List<IMessage>();
        private uint mNextID = 1;

        public TemplateManager Templates { get; private set; }
        public int PassTimeMS { get; private set; }

        public int PassTimeSEC
        {
            get { return PassTimeMS / 1000; }
        }

        /// <summary>Every action the client sent, in order.</summary>
        public IList<IMessage> ReceivedActions
        {
            get { return mActions; }
        }

        public InstanceZone(TemplateManager templates)
        {
            Templates = templates;
        }

        public IEnumerable<InstanceUnit> Units
        {
            get { return mUnits.Values; }
        }

        public InstanceUnit getUnit(uint id)
        {
            InstanceUnit u;
            return mUnits.TryGetValue(id, out u) ? u : null;
        }

        /// <summary>Places a unit and tells the client.</summary>
        public InstanceUnit AddUnit(AddUnit add)
        {
            InstanceUnit u = new InstanceUnit(this, mNextID++, add);
            mUnits[u.ID] = u;
            Post(new AddUnitB2C { Info = u.GenSyncUnitInfo(true) });
            return u;
        }

        public void RemoveUnit(uint id)
        {
            if (mUnits.Remove(id))
            {
                Post(new RemoveObjectB2C { ObjectID = id });
            }
        }

        /// <summary>Sends the client a message (an event, a change ...).</summary>
        public void Post(IMessage msg)
        {
            lock (mOutbox)
            {
                mOutbox.Add(msg);
            }
        }

        /// <summary>What the zone has sent since the last call.</summary>
        public List<IMessage> TakeMessages()
        {
            lock (mOutbox)
            {
                List<IMessage> list = new List<IMessage>(mOutbox);
                mOutbox.Clear();
                return list;
            }
        }

        /// <summary>An action of the client's unit: walking, guard and a skill's start are taken, everything is recorded.</summary>
        public void ProcessAction(IMessage action)
        {
            mActions.Add(action);
            ObjectAction oa = action as ObjectAction;
            InstanceUnit u = oa != null ? getUnit(oa.object_id) : null;
            if (u == null)
            {
                return;
            }
            if (action is UnitAxisAction)
            {
                u.AxisX = ((UnitAxisAction)action).dx;
                u.AxisY = ((UnitAxisAction)action).dy;
            }
            else if (action is UnitStopMoveAction)
            {
                u.AxisX = u.AxisY = 0;
                Post(new ObjectPositionB2C { ObjectID = u.ID, X = u.X, Y = u.Y, Direction = u.Direction });
            }
            else if (action is UnitMoveToAction)
            {
                UnitMoveToAction to = (UnitMoveToAction)action;
                u.X = to.x;
                u.Y = to.y;
                Post(new ObjectPositionB2C { ObjectID = u.ID, X = u.X, Y = u.Y, Direction = u.Direction });
            }
            else if (action is UnitGuardAction)
            {
                u.IsGuard = ((UnitGuardAction)action).guard;
            }
            else if (action is UnitLaunchSkillAction)
            {
                Post(new UnitLaunchSkillEvent { object_id = u.ID, SkillID = ((UnitLaunchSkillAction)action).SkillID });
            }
        }

        /// <summary>Moves the zone's clock on and the walking units along their direction.</summary>
        public virtual void Update(int intervalMS)
        {
            PassTimeMS += intervalMS;
            foreach (InstanceUnit u in mUnits.Values)
            {
                if ((u.AxisX != 0 || u.AxisY != 0) && !u.IsDead)
                {
                    float len = (float)Math.Sqrt(u.AxisX * u.AxisX + u.AxisY * u.AxisY);
                    float step = u.Info.MoveSpeedSEC * intervalMS / 1000f;
                    u.X += u.AxisX / len * step;
                    u.Y += u.AxisY / len * step;
                    u.Direction = (float)Math.Atan2(u.AxisY, u.AxisX);
                    Post(new ObjectPositionB2C { ObjectID = u.ID, X = u.X, Y = u.Y, Direction = u.Direction, IsMoving = true });
                }
            }
            Post(new ZoneTimeB2C { ServerTimeMS = PassTimeMS });
        }
    }
}

namespace CommonAI.Zone.ZoneEditor
{
    /// <summary>A zone built from a scene of the zone editor: it starts with the scene's units in place.</summary>
    public class EditorScene : InstanceZone
    {
        public SceneData Data { get; private set; }

        public EditorScene(TemplateManager templates, SceneData data) : base(templates)
        {
            Data = data;
            Post(new SceneInitB2C { SceneID = data.ID });
            foreach (UnitData ud in data.Units)
            {
                UnitInfo info = templates.getUnit(ud.UnitTemplateID);
                if (info == null)
                {
                    CommonLang.Debuger.Debugger.Log("scene " + data.ID + ": no unit template " + ud.UnitTemplateID);
                    continue;
                }
                AddUnit(new AddUnit
                {
                    info = (UnitInfo)info.Clone(),
                    editor_name = ud.Name,
                    force = ud.Force,
                    level = ud.Level,
                    pos = new CommonLang.Vector.Vector2(ud.X, ud.Y),
                    direction = ud.Direction,
                });
            }
        }

        /// <summary>The region where the units of that force start, or null.</summary>
        public ZoneRegion GetEditStartRegion(int force)
        {
            RegionData r = Data.GetStartRegion(force);
            return r != null ? new ZoneRegion(r) : null;
        }

        /// <summary>Switches a decoration of the scene on or off and tells the client.</summary>
        public void SetDecoration(string name, bool enable)
        {
            Post(new DecorationB2C { Name = name, Enable = enable });
        }
    }
}
