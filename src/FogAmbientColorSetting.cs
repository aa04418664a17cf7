using UnityEngine;

/// <summary>Placed on a scene's root: the fog the scene is seen in (applied when the scene loads).</summary>
public class FogAmbientColorSetting : MonoBehaviour
{
    public bool fog;
    public Color fogColor;
    public float fogDensity = 0.01f;
    public FogMode fogMode = FogMode.Linear;
}
