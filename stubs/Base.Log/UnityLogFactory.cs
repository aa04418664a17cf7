// Stand-in for the Unity-side logger factory (Base.Log) that the game hands to CommonLang.Log; see README.
using CommonLang.Log;

namespace Base.Log
{
    /// <summary>
    /// The factory of loggers that print through UnityEngine.Debug; no part here asks for one.
    /// </summary>
    public class UnityLogFactory : LoggerFactory
    {
    }
}
