using CommonAIClient.Client;
using TianyuNewNetClient;

/// <summary>
/// An online battle: the game server runs the zone; its messages come over the net client's game
/// socket and reach the layer every frame, and the actor's actions go back to the server.
/// </summary>
public class BattleClientNet : TianyuBattle
{
    private readonly NetClient mNetClient;

    public BattleClientNet(NetClient netClient)
        : base(new NetBattle(TianyuBattleManager.DataRoot, netClient))
    {
        mNetClient = netClient;
    }

    protected override void OnUpdate(int delta)
    {
        mNetClient.UpdateBattleClient(delta);
        base.OnUpdate(delta);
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
    }

    /// <summary>The text that asks the player whether to leave this battle.</summary>
    public string GetTip()
    {
        return (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "gatequittip");
    }
}
