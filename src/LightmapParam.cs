using UnityEngine;

/// <summary>Placed on a scene's renderer: its baked light map and the part of it the renderer uses.</summary>
public class LightmapParam : MonoBehaviour
{
    public int lightmapIndex = -1;
    public Vector4 lightmapScaleOffset;
}
