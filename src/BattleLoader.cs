using CommonAI.Zone.ZoneEditor;
using UnityEngine;

/// <summary>
/// Loads the map of a battle's scene under the "MapNode" object: the scene resource the server
/// named (UserData.specialSceneRes), else the map of the scene's template
/// ("/res/scene/&lt;template id&gt;.assetbundles"). The map of the last scene stays when the file
/// is the same. BattleRun calls updateInitMap every frame until loadFinish; OnMapInited is called
/// once the map is in. The map belongs to the BattleRun scene and goes with it.
/// </summary>
public class BattleLoader
{
    public const string MAP_NODE = "MapNode";

    private static string gCurrentSceneFileName = string.Empty;
    private static GameObject gMapNode;

    private readonly string mFileName;
    private bool mStarted;

    public bool loadFinish { get; private set; }
    public System.Action OnMapInited;

    /// <summary>The map file in place (empty: the next battle loads its map again).</summary>
    public static void setCurrentSceneFileName(string fileName)
    {
        gCurrentSceneFileName = fileName;
    }

    public BattleLoader(int sceneId, int actorTemplateId, SceneData data)
    {
        string res = DataMgr.Instance.UserData.specialSceneRes;
        mFileName = "/res/scene/" + (string.IsNullOrEmpty(res) ? data.TemplateID.ToString() : res) + ".assetbundles";
    }

    public void updateInitMap()
    {
        if (mStarted)
        {
            return;
        }
        mStarted = true;
        if (gMapNode != null && mFileName == gCurrentSceneFileName)
        {
            MapInited();
            return;
        }
        if (gMapNode != null)
        {
            GameObject.Destroy(gMapNode);
        }
        gCurrentSceneFileName = string.Empty;
        new SceneLoader(mFileName, OnMapLoaded, true, true);
    }

    private void OnMapLoaded(string name, Object o, object userdata, bool isLoadOK)
    {
        gMapNode = new GameObject(MAP_NODE);
        if (isLoadOK)
        {
            GameObject map = (GameObject)GameObject.Instantiate(o);
            map.transform.parent = gMapNode.transform;
            map.transform.position = Vector3.zero;
        }
        else
        {
            Debugger.LogWarning("map not loaded: " + mFileName);
        }
        gCurrentSceneFileName = mFileName;
        MapInited();
    }

    private void MapInited()
    {
        loadFinish = true;
        if (OnMapInited != null)
        {
            OnMapInited();
        }
    }

    /// <summary>How far the load is, from 0 to 1.</summary>
    public float GetPercent()
    {
        return loadFinish ? 1f : (mStarted ? 0.5f : 0f);
    }
}
