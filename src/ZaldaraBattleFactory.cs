using CommonAIClient.Unity.Battle;

/// <summary>
/// The game's battle factory (GameGlobal makes it at start and ticks it every frame): making it
/// makes it BattleFactory.Instance, from which the units take their display cells, model loader
/// and sounds.
/// </summary>
public class ZaldaraBattleFactory : BattleFactory
{
    public ZaldaraBattleFactory()
    {
    }
}
