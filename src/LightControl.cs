/*
 * Sets the attached Light's shadows to hard or none from EnableShadow during Awake, and keeps each
 * such Light in a static set until OnDestroy removes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightControl : MonoBehaviour
{
    public static HashSet<Light> AllSceneLight = new HashSet<Light>();
    public bool EnableShadow;
    void Awake()
    {
        Light light = GetComponent<Light>();
        if (EnableShadow)
        {
            light.shadows = LightShadows.Hard; // 设置阴影
        }
        else
        {
            light.shadows = LightShadows.None;
        }
        AllSceneLight.Add(light);
    }
    void OnDestroy()
    {
        AllSceneLight.Remove(GetComponent<Light>());
    }
}
