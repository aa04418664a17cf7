/// <summary>
/// Error codes the servers answer with that the client treats apart.
/// </summary>
public enum GameError
{
    /// <summary>The gate has no room for more players now; no popup is shown for it.</summary>
    gateServerOverload = 503,
}
