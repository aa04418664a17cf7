/*
 * Provides a lazily created single instance for scene loading. It reads a binary scene config
 * through SceneDataParser and logs that scene's common resource list, and it exposes a loading
 * progress value.
 */
using System.Collections.Generic;
using System.IO;
using Bundle;
using CommonUnity3D.MFUnity;
using CommonUnity3D.MFUnity.LoadUtil;
using MFUGUI;
using Pomelo.DotNetClient;
using UnityEngine;
using ResourceRef;
using ThreadState = System.Threading.ThreadState;

public class GameLoadScene
{
    private const string SCENE_PATH = "/scene/";
    private const string SCENE_CONFIG_PATH = "/scene/config/";

    private static GameLoadScene mInstance = null;
    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static GameLoadScene GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new GameLoadScene();
        }

        return mInstance;
    }

    public void LoadScene(string name)
    {
    }

    private void LoadConfig(string configPath)
    {
        // FileMode.Open with no FileAccess opens the file for reading and writing, and the stream
        // is never closed here.
        FileStream fs = new FileStream(configPath, FileMode.Open);
        SceneData data = SceneDataParser.ParserSceneDataByBinary(fs);
        // When the parser returns null, nothing is logged.
        if (data != null)
        {
            Debugger.Log(string.Empty + data.GetCommonResList());
        }
    }

    void LoadCommonRes(List<string> resList)
    {
        int count = resList.Count;
        for (int i = 0; i < count; i++)
        {
            
        }
    }

    /// <summary>
    /// Starts at 0, and GetProgress returns it unchanged.
    /// </summary>
    float mProgress = 0;
    public float GetProgress()
    {
        return mProgress;
    }

	
}
