// Stand-in for the maker's Unity script bases and debug tools (CommonUnity3D.MFUnity,
// CommonUnity3D.MFUnity.DebugUtil, GLGizmos); they draw nothing; see README.
using UnityEngine;

namespace CommonUnity3D.MFUnity
{
    /// <summary>The base of the maker's scripts: a MonoBehaviour.</summary>
    public class MFMonoBehaviour : MonoBehaviour
    {
    }

    /// <summary>The frame-rate display; nothing is drawn.</summary>
    public class FPSMono : MonoBehaviour
    {
    }
}

namespace CommonUnity3D.MFUnity.DebugUtil
{
    /// <summary>The on-screen debug console; nothing is drawn.</summary>
    public class MFUnityDebug : MonoBehaviour
    {
    }
}

/// <summary>Debug shapes drawn with GL; nothing is drawn.</summary>
public static class GLGizmos
{
    public static void DrawSphere(Vector3 center, float radius, Color color)
    {
    }
}
