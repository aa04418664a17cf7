/// <summary>
/// A server's state in the server list (ServerInfo.ServerState).
/// </summary>
public enum ServerState
{
    /// <summary>Under maintenance: it takes no logins.</summary>
    StopWork = 0,
}
