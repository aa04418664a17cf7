using System;
using System.Collections.Generic;
using CommonAI.Zone;
using pomelo.connector;

/// <summary>
/// How the actor is being carried to another map; Count means no transport is running.
/// </summary>
public enum eTransPortMode
{
    Count,
}

/// <summary>
/// The player's session data: the role bound at login, its attributes (told to the observers
/// when they change), the scene it is in and the state the scenes share.
/// </summary>
public class UserDatas
{
    /// <summary>Attribute bits: SetAttribute returns the bit of a changed attribute and Notify
    /// passes the or-ed bits to the observers.</summary>
    [Flags]
    public enum NotiFyStatus : long
    {
        LEVEL = 1 << 0,
        EXP = 1 << 1,
        MAXEXP = 1 << 2,
        HP = 1 << 3,
        MAXHP = 1 << 4,
        MP = 1 << 5,
        MAXMP = 1 << 6,
        FIGHTPOWER = 1 << 7,
        VIP = 1 << 8,
        DIAMOND = 1 << 9,
        ServerID = 1 << 10,
    }

    // Kept across sessions: the battle loader reads these, and a start straight into battle
    // sets them without a login.
    public static int ActorTemplateID;
    public static int SceneID;
    public static int EnterSceneId;
    public static int TransPortMapID;
    public static eTransPortMode TransPortMode = eTransPortMode.Count;
    public static int Combo;
    public static int MaxCombo;
    private static UnitInfo sActorProp;

    private readonly Dictionary<NotiFyStatus, int> mAttributes = new Dictionary<NotiFyStatus, int>();
    private readonly List<IObserver<UserDatas>> mObservers = new List<IObserver<UserDatas>>();
    private float mSeekX;
    private float mSeekY;

    public string RoleID;
    public string Name;
    public string ServerName;
    public string CreateTime;
    public int TemplateId;
    public int mSuit;
    public int SceneId;
    public PublicConst.SceneType mSceneType;
    public PublicConst.SceneType mlastSceneType;
    /// <summary>Scene template of the pending seek, 0 when there is none.</summary>
    public int mSeekSceneId;
    public int mTaskUnitId;
    public string mCityScence;
    public List<string> mStoryList;
    public bool IsFristLogin;
    public bool isNwbee;
    public bool isShowTempBagPack;
    public string specialSceneRes;
    public string specialSceneMusic;
    public bool isDay;
    public bool hasDeathCamera;
    public bool isWeddingSeek;
    public bool isFam;
    public int pvpType;
    public int mokuType;
    public bool isOpenTeam;
    public bool IsShowWeapon;
    public int GuanID;
    public int TeamId;
    public int TeamLadder;
    public int StoryPetModel;
    public string StoryPetName;
    public int UpPetModel;
    public int UpPetLevel;
    public int TreasureId;
    public string TreasurePoint;

    public UserDatas()
    {
        Clear();
    }

    public int Level
    {
        get { return TryToGetIntAttribute(NotiFyStatus.LEVEL, 0); }
    }

    public int Vip
    {
        get { return TryToGetIntAttribute(NotiFyStatus.VIP, 0); }
    }

    /// <summary>
    /// Takes the role the server bound: name, level, class, look and the scene it stands in. As with
    /// SetAttribute, notify tells the observers of the changed attributes at once.
    /// </summary>
    public void initConnect(BindPlayerResponse msg, bool notify)
    {
        pomelo.player.PlayerBasic player = msg.s2c_player;
        long changed = 0;
        if (player != null)
        {
            RoleID = player.rid.ToString();
            Name = player.name;
            // The role's class is its actor's unit template (offline battles build the actor from it).
            TemplateId = player.weapon_type;
            mSuit = player.suit;
            changed |= SetAttribute(NotiFyStatus.LEVEL, player.level, false);
        }
        SceneId = msg.s2c_sceneId;
        mSceneType = (PublicConst.SceneType)msg.s2c_sceneType;
        if (notify)
        {
            Notify(changed);
        }
    }

    /// <summary>Forgets the session: role, attributes, scene state and observers.</summary>
    public void Clear()
    {
        foreach (IObserver<UserDatas> observer in mObservers.ToArray())
        {
            observer.BeforeDetach(this);
        }
        mObservers.Clear();
        mAttributes.Clear();
        mSeekX = 0;
        mSeekY = 0;
        RoleID = string.Empty;
        Name = string.Empty;
        ServerName = string.Empty;
        CreateTime = string.Empty;
        TemplateId = 0;
        mSuit = 0;
        SceneId = 0;
        mSceneType = 0;
        mlastSceneType = 0;
        mSeekSceneId = 0;
        // Only scene changes set whether seeking is allowed; a new session's first scene comes in
        // without one, so the last session's rule must not stay.
        TianyuBattle.CanSeek = true;
        mTaskUnitId = 0;
        mCityScence = string.Empty;
        mStoryList = new List<string>();
        IsFristLogin = false;
        isNwbee = false;
        isShowTempBagPack = false;
        specialSceneRes = null;
        specialSceneMusic = null;
        isDay = true;
        hasDeathCamera = false;
        isWeddingSeek = false;
        isFam = false;
        pvpType = 0;
        mokuType = 0;
        isOpenTeam = false;
        IsShowWeapon = true;
        GuanID = 0;
        TeamId = 0;
        TeamLadder = 0;
        StoryPetModel = 0;
        StoryPetName = string.Empty;
        UpPetModel = 0;
        UpPetLevel = 0;
        TreasureId = 0;
        TreasurePoint = string.Empty;
    }

    public void AttachObserver(IObserver<UserDatas> observer)
    {
        if (observer == null || mObservers.Contains(observer))
        {
            return;
        }
        observer.BeforeAttach(this);
        mObservers.Add(observer);
    }

    /// <summary>Tells every observer which attributes changed; nothing is sent for no change.</summary>
    public void Notify(long status)
    {
        if (status == 0)
        {
            return;
        }
        foreach (IObserver<UserDatas> observer in mObservers.ToArray())
        {
            observer.Notify(status, this);
        }
    }

    public int TryToGetIntAttribute(NotiFyStatus status, int defaultValue)
    {
        int value;
        return mAttributes.TryGetValue(status, out value) ? value : defaultValue;
    }

    public long GetAttribute(NotiFyStatus status)
    {
        return TryToGetIntAttribute(status, 0);
    }

    /// <summary>
    /// Stores the value and returns the attribute's bit when it changed (0 otherwise). With
    /// notify the observers hear of it now; without, the caller gathers bits for one Notify.
    /// </summary>
    public long SetAttribute(NotiFyStatus status, int value, bool notify = true)
    {
        int old;
        if (mAttributes.TryGetValue(status, out old) && old == value)
        {
            return 0;
        }
        mAttributes[status] = value;
        if (notify)
        {
            Notify((long)status);
        }
        return (long)status;
    }

    /// <summary>The story steps the server lists as done replace the ones known.</summary>
    public void InitStoryList(List<string> units)
    {
        mStoryList = units != null ? new List<string>(units) : new List<string>();
    }

    public void SaveStoryList(string key)
    {
        if (!mStoryList.Contains(key))
        {
            mStoryList.Add(key);
        }
    }

    public void ClearDeathCamera()
    {
        hasDeathCamera = false;
    }

    /// <summary>
    /// Walks the actor to (x, y) of the scene template; when the actor is elsewhere the seek
    /// waits for CheckSeek in that scene.
    /// </summary>
    public void Seek(int sceneTemplateId, float x, float y)
    {
        mSeekSceneId = sceneTemplateId;
        mSeekX = x;
        mSeekY = y;
        CheckSeek();
    }

    /// <summary>Starts the pending seek when the current scene is the one it is for.</summary>
    public void CheckSeek()
    {
        TianyuBattle battle = TianyuBattle.Instance;
        if (mSeekSceneId != 0 && battle != null && battle.SceneData != null && battle.SceneData.TemplateID == mSeekSceneId)
        {
            battle.StartSeek(mSeekX, mSeekY);
        }
    }

    public void ClearSeek()
    {
        mSeekSceneId = 0;
        mSeekX = 0;
        mSeekY = 0;
    }

    /// <summary>Ends a running transport: the actor stays where it is.</summary>
    public static void breakTransPort()
    {
        TransPortMode = eTransPortMode.Count;
        TransPortMapID = 0;
    }

    /// <summary>The actor's unit template as it was when its last scene closed, or null.</summary>
    public static UnitInfo GetActorProp()
    {
        return sActorProp;
    }

    public static void SaveActorProp(UnitInfo info)
    {
        sActorProp = info;
    }
}
