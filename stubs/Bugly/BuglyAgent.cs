// Stand-in for the Bugly crash-report agent (BuglyAgent): a service that is not reached; nothing is
// reported. See README.

public static class BuglyAgent
{
    /// <summary>Crash capture reports to a remote service: nothing is captured or sent.</summary>
    public static void EnableExceptionHandler()
    {
        UnityEngine.Debug.Log("BuglyAgent: exception handler enabled (no crash reports are sent)");
    }
}
