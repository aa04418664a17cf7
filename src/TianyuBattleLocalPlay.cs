using CommonAI.Zone.ZoneEditor;
using CommonAIClient.Client;
using CommonAIClient.Replay;

/// <summary>
/// The game's offline battle of a scene. BattleRun builds it on a worker thread, so making one
/// touches no Unity object.
/// </summary>
public class TianyuBattleLocalPlay : BattleLocalPlay
{
    public TianyuBattleLocalPlay(DataRoot dataRoot, SceneData data)
        : base(dataRoot, data)
    {
    }
}

/// <summary>The game's battle played back from a battle record.</summary>
public class TianyuBattleReplay : ReplayBattle
{
    public TianyuBattleReplay(DataRoot dataRoot, BattleRecordPlayer player)
        : base(dataRoot, player)
    {
    }
}
