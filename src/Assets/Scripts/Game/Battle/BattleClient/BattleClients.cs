using System;
using TianyuNewNetClient;

namespace Assets.Scripts.Game.Battle.BattleClient
{
    /// <summary>The main city (also the guild manor and the four-player scene).</summary>
    public class BattleClientNet_MainCity : BattleClientNet
    {
        public BattleClientNet_MainCity(NetClient netClient) : base(netClient) { }
    }

    /// <summary>A team dungeon.</summary>
    public class BattleClientNet_Team : BattleClientNet
    {
        public BattleClientNet_Team(NetClient netClient) : base(netClient) { }
    }

    /// <summary>A moku dungeon.</summary>
    public class BattleClientNet_MoKu : BattleClientNet
    {
        public BattleClientNet_MoKu(NetClient netClient) : base(netClient) { }
    }

    /// <summary>An event battle.</summary>
    public class BattleClientNet_Event : BattleClientNet
    {
        public BattleClientNet_Event(NetClient netClient) : base(netClient) { }
    }

    /// <summary>A field event PK.</summary>
    public class BattleClientNet_EventYeWaiPK : BattleClientNet
    {
        public BattleClientNet_EventYeWaiPK(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The zombie mode.</summary>
    public class BattleClientNet_JiangShi : BattleClientNet
    {
        public BattleClientNet_JiangShi(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The guild's safe area.</summary>
    public class BattleClientNet_GongHui : BattleClientNet
    {
        public BattleClientNet_GongHui(NetClient netClient) : base(netClient) { }
    }

    /// <summary>A guild battle.</summary>
    public class BattleClientNet_GongHui_PVP : BattleClientNet
    {
        public BattleClientNet_GongHui_PVP(NetClient netClient) : base(netClient) { }
    }

    /// <summary>A PvP battle.</summary>
    public class BattleClientNet_PVP : BattleClientNet
    {
        public BattleClientNet_PVP(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The PvP battle of scene type 96.</summary>
    public class BattleClientNet_PVP_96 : BattleClientNet
    {
        public BattleClientNet_PVP_96(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The PvP battle of scene type 97.</summary>
    public class BattleClientNet_PVP_97 : BattleClientNet
    {
        public BattleClientNet_PVP_97(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The rainbow battle.</summary>
    public class BattleClientNet_CaiHong : BattleClientNet
    {
        public BattleClientNet_CaiHong(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The secret realm (1 v 1 cross-server).</summary>
    public class BattleClientNet_MiJing : BattleClientNet
    {
        public BattleClientNet_MiJing(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The online moba battle.</summary>
    public class BattleClientNet_Moba : BattleClientNet
    {
        public BattleClientNet_Moba(NetClient netClient) : base(netClient) { }
    }

    /// <summary>The arena hall.</summary>
    public class BattleClientNet_ArenaHall : BattleClientNet
    {
        public BattleClientNet_ArenaHall(NetClient netClient) : base(netClient) { }
    }

    /// <summary>Waiting for a league match.</summary>
    public class BattleClientNet_LeagueMatchWait : BattleClientNet
    {
        public BattleClientNet_LeagueMatchWait(NetClient netClient) : base(netClient) { }
    }

    /// <summary>An offline event battle.</summary>
    public class BattleClientLocal_Event : BattleClientLocal
    {
        public BattleClientLocal_Event(TianyuBattleLocalPlay localPlay) : base(localPlay) { }
    }

    /// <summary>The offline garden (explore) battle.</summary>
    public class BattleClientLocal_Fam : BattleClientLocal
    {
        public BattleClientLocal_Fam(TianyuBattleLocalPlay localPlay) : base(localPlay) { }
    }

    /// <summary>The offline team battle of the opening.</summary>
    public class BattleClientLocal_Team : BattleClientLocal
    {
        public BattleClientLocal_Team(TianyuBattleLocalPlay localPlay) : base(localPlay) { }
    }

    /// <summary>The offline guessing game.</summary>
    public class BattleClientLocal_CaiCaiCai : BattleClientLocal
    {
        public BattleClientLocal_CaiCaiCai(TianyuBattleLocalPlay localPlay) : base(localPlay) { }
    }

    /// <summary>
    /// A battle played back from a record. done is called once the replay is disposed, so the
    /// record's download can be let go.
    /// </summary>
    public class BattleClientLocal_Replay : TianyuBattle
    {
        private Action mDone;

        public BattleClientLocal_Replay(TianyuBattleReplay replay, Action done)
            : base(replay)
        {
            mDone = done;
        }

        protected override void UpdateClient(int delta)
        {
            base.UpdateClient(delta);
            if (Battle != null)
            {
                Battle.BeginUpdate(delta);
                Battle.Update();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            mBattle.Dispose();
            if (mDone != null)
            {
                mDone();
                mDone = null;
            }
        }
    }

    /// <summary>A team battle played back from a record.</summary>
    public class BattleClientLocal_TeamReplay : BattleClientLocal_Replay
    {
        public BattleClientLocal_TeamReplay(TianyuBattleReplay replay, Action done) : base(replay, done) { }
    }
}
