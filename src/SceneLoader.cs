using System;
using CommonUnity3D.MFUnity.LoadUtil;

/// <summary>
/// Loads a scene's asset bundle and hands its scene object to the callback (name, object,
/// userdata, loaded), at once or on a later frame when either load is asynchronous.
/// </summary>
public class SceneLoader
{
    public SceneLoader(string fileName, Action<string, UnityEngine.Object, object, bool> callback, bool loadABAsync, bool loadObjAsync, object userdata = null)
    {
        MFUnityAssetBundleManager.GetInstance().LoadAsset(fileName, loadABAsync, loadObjAsync, callback, userdata);
    }
}
