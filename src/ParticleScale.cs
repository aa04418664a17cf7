using UnityEngine;

/// <summary>
/// Put on a UI effect: its particle systems scale with the UI node it is placed under.
/// </summary>
public class ParticleScale : MonoBehaviour
{
    void Start()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.scalingMode = ParticleSystemScalingMode.Hierarchy;
        }
    }
}
