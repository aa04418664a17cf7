using CommonAI.Zone.ZoneEditor;
using CommonAIClient.Client;

/// <summary>
/// An offline battle of the game: the zone of the scene runs on the client (Zone), and what the
/// zone raises for the client is handed to the layer with onEventHandler.
/// </summary>
public class BattleLocal : LocalBattle
{
    public BattleLocal(DataRoot dataRoot, SceneData data)
        : base(dataRoot, data)
    {
    }
}

/// <summary>An offline battle the player plays (BattleClientLocal drives it).</summary>
public class BattleLocalPlay : BattleLocal
{
    public BattleLocalPlay(DataRoot dataRoot, SceneData data)
        : base(dataRoot, data)
    {
    }
}
