// Stand-in for the maker's zone engine (CommonAI.Zone): the zone's messages. Events (zone-wide
// ZoneEvents and ObjectEvents about one object) reach the client's layer listeners; the *B2C
// messages build the client's layer (scene, objects, values); the actions (ObjectAction) go from the
// client's actor to the zone. See README.
using System.Collections.Generic;
using CommonLang.Protocol;

namespace CommonAI.Zone
{
    public abstract class Event : IMessage
    {
    }

    /// <summary>An event about the whole zone.</summary>
    public abstract class ZoneEvent : Event
    {
    }

    /// <summary>An event about one object of the zone.</summary>
    public abstract class ObjectEvent : Event
    {
        public uint object_id;

        public uint ObjectID
        {
            get { return object_id; }
            set { object_id = value; }
        }
    }

    /// <summary>A point of the zone's plane.</summary>
    public class ZonePoint
    {
        public float x;
        public float y;
    }

    public enum ChatMessageType
    {
        SCENE,
        COUNTRY,
        P2P,
    }

    // ---- object events ----

    public class UnitDeadEvent : ObjectEvent
    {
    }

    /// <summary>A unit starts casting a skill.</summary>
    public class UnitLaunchSkillEvent : ObjectEvent
    {
        public int SkillID;
    }

    public class UnitGotInstanceItemEvent : ObjectEvent
    {
        public uint ItemObjectID;
    }

    public class UnitEffectEvent : ObjectEvent
    {
        public LaunchEffect effect;
    }

    public class SpellLockTargetEvent : ObjectEvent
    {
        public uint target_obj_id;
    }

    // ---- zone events ----

    public class BubbleTalkEvent : ZoneEvent
    {
        public class TalkInfo
        {
            public uint TalkUnit;
            public string TalkContent;
            public string TalkActionType;
            public int TalkDelayTimeMS;
            public int TalkKeepTimeMS;
        }

        public bool PauseBattle;
        public List<TalkInfo> TalkInfos = new List<TalkInfo>();
    }

    public class PetTalkEvent : ZoneEvent
    {
        public uint PetObj;
        public int TalkType;
        public string Content;
    }

    public class SceneChatSystemEvent : ZoneEvent
    {
        public ChatMessageType To;
        public string ToPlayerUUID;
        public byte Force;
        public string Message;
        public int index;
    }

    public class SceneAlertEvent : ZoneEvent
    {
        public string Message;
        public int index;
    }

    public class ChatEvent : ZoneEvent
    {
        public string Message;
    }

    public class AddEffectEvent : ZoneEvent
    {
        public LaunchEffect effect;
        public float x;
        public float y;
        public float direction;
    }

    public class DoScriptEvent : ZoneEvent
    {
        public string ScriptFileName;
    }

    public class ScriptCommandEvent : ZoneEvent
    {
        public string message;
    }

    public class LookAtEvent : ZoneEvent
    {
        /// <summary>The object ID of the unit to look at, or empty to look at x, y.</summary>
        public string target;
        public float x;
        public float y;
    }

    public class ChangeTimeScaleEvent : ZoneEvent
    {
        public int TimeScalePct = 100;
    }

    public class PlaySoundEvent : ZoneEvent
    {
        public string filename;
        /// <summary>0: background music; otherwise the unit that speaks.</summary>
        public uint objid;
    }

    public class CameraMoveToEvent : ZoneEvent
    {
        public float x;
        public float y;
        public float MoveSpeedSec;
    }

    public class CameraZoomToEvent : ZoneEvent
    {
        public float ZoomDistance;
        public float ZoomSpeedSec;
    }

    public class CameraRotateToEvent : ZoneEvent
    {
        public float RotateAngle;
        public float RotateSpeedSec;
    }

    public class CameraFocusUnitEvent : ZoneEvent
    {
        public uint ObjectID;
    }

    public class CameraResetEvent : ZoneEvent
    {
    }

    public class CameraHoldEvent : ZoneEvent
    {
        public float x;
        public float y;
        public int TimeMS;
    }

    /// <summary>
    /// Makes a unit the client's actor. GameServerProp is the game server's copy of its
    /// properties, UnitData its synced values, Skills its skills.
    /// </summary>
    public class LockActorEvent : ZoneEvent
    {
        public IUnitProperties GameServerProp;
        public SyncUnitInfo UnitData;
        public UnitSkillsInfo Skills;
    }

    // ---- what builds the client's layer ----

    /// <summary>What the client knows of an object when it enters.</summary>
    public class SyncObjectInfo
    {
        public uint ObjectID;
        public int TemplateID;
        public float X;
        public float Y;
        public float Z;
        public float Direction;
    }

    public class SyncUnitInfo : SyncObjectInfo
    {
        public string Name;
        public int Level = 1;
        public byte Force;
        public string PlayerUUID;
        public int HP;
        public int MaxHP;
        public int MP;
        public int MaxMP;
        /// <summary>The game's look of the unit (its plug-in visible data).</summary>
        public object VisibleInfo;
    }

    public class SyncItemInfo : SyncObjectInfo
    {
    }

    public class SyncSpellInfo : SyncObjectInfo
    {
        public uint SenderID;
        public uint TargetID;
        public ZonePoint TargetPos;
        public float LaunchHeight;
    }

    /// <summary>The skills of a unit, as its zone gives them to the client.</summary>
    public class UnitSkillsInfo
    {
        public uint ObjectID;
        public List<int> SkillIDs = new List<int>();
    }

    /// <summary>The client's layer starts: the scene it shows and the zone's clock.</summary>
    public class SceneInitB2C : IMessage
    {
        public int SceneID;
        public long ServerTimeMS;
    }

    /// <summary>The zone's clock.</summary>
    public class ZoneTimeB2C : IMessage
    {
        public long ServerTimeMS;
    }

    public class AddUnitB2C : IMessage
    {
        public SyncUnitInfo Info = new SyncUnitInfo();
    }

    public class AddItemB2C : IMessage
    {
        public SyncItemInfo Info = new SyncItemInfo();
    }

    public class AddSpellB2C : IMessage
    {
        public SyncSpellInfo Info = new SyncSpellInfo();
    }

    public class RemoveObjectB2C : IMessage
    {
        public uint ObjectID;
    }

    public class ObjectPositionB2C : IMessage
    {
        public uint ObjectID;
        public float X;
        public float Y;
        public float Z;
        public float Direction;
        public bool IsMoving;
    }

    public class UnitValuesB2C : IMessage
    {
        public uint ObjectID;
        public int HP;
        public int MaxHP;
        public int MP;
        public int MaxMP;
    }

    public class UnitBuffB2C : IMessage
    {
        public uint ObjectID;
        public int BuffID;
        public bool Enable;
        public int OverlayLevel = 1;
    }

    public class DecorationB2C : IMessage
    {
        public string Name;
        public bool Enable;
    }

    /// <summary>The zone is over; WinForce is the force that won.</summary>
    public class GameOverB2C : IMessage
    {
        public int WinForce;
        public string Message;
    }

    // ---- what the client's actor asks of the zone ----

    public abstract class ObjectAction : IMessage
    {
        public uint object_id;

        protected ObjectAction(uint objectId)
        {
            object_id = objectId;
        }
    }

    /// <summary>Move along (dx, dy) (a direction; 0, 0 stops).</summary>
    public class UnitAxisAction : ObjectAction
    {
        public float dx;
        public float dy;

        public UnitAxisAction(uint objectId, float dx, float dy) : base(objectId)
        {
            this.dx = dx;
            this.dy = dy;
        }
    }

    public class UnitStopMoveAction : ObjectAction
    {
        public UnitStopMoveAction(uint objectId) : base(objectId)
        {
        }
    }

    public class UnitMoveToAction : ObjectAction
    {
        public float x;
        public float y;

        public UnitMoveToAction(uint objectId, float x, float y) : base(objectId)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>Guard mode: the unit fights on its own.</summary>
    public class UnitGuardAction : ObjectAction
    {
        public bool guard;

        public UnitGuardAction(uint objectId, bool guard) : base(objectId)
        {
            this.guard = guard;
        }
    }

    /// <summary>Pick up an item lying in the zone.</summary>
    public class UnitPickObjectAction : ObjectAction
    {
        public uint ItemObjectID;

        public UnitPickObjectAction(uint objectId, uint itemObjectId) : base(objectId)
        {
            ItemObjectID = itemObjectId;
        }
    }

    public class UnitLaunchSkillAction : ObjectAction
    {
        public int SkillID;
        public bool IsAutoFocusNearTarget;
        public uint TargetObjID;
        public ZonePoint SpellTargetPos;

        public UnitLaunchSkillAction(uint objectId, int skillId, bool isAutoFocusNearTarget, uint targetObjId, ZonePoint spellTargetPos) : base(objectId)
        {
            SkillID = skillId;
            IsAutoFocusNearTarget = isAutoFocusNearTarget;
            TargetObjID = targetObjId;
            SpellTargetPos = spellTargetPos;
        }
    }
}
