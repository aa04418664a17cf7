using UnityEngine;

/// <summary>
/// On the scene object "lua_UGUI" (with its Canvas and CanvasScaler): the UI cameras and the Lua
/// root object, found by name among its children when not set. It sets up the UI root when it
/// wakes, before any panel is made.
/// </summary>
public class UGUIMgr : MonoBehaviour
{
    public static UGUIMgr Instance { get; private set; }

    /// <summary>The object carrying luaMain.</summary>
    public GameObject LuaMain;
    /// <summary>The mask object MaskLayer shows while a UI-layer panel is open.</summary>
    public GameObject MaskLayer;
    public Camera UICamera;
    /// <summary>The camera with the MaskLayer component.</summary>
    public Camera UIRootCamera;

    public GameObject LuaUGuiRoot
    {
        get { return gameObject; }
    }

    void Awake()
    {
        Instance = this;
        if (LuaMain == null)
        {
            LuaMain = Child("LuaMain");
        }
        if (MaskLayer == null)
        {
            MaskLayer = Child("MaskLayer");
        }
        if (UICamera == null)
        {
            UICamera = ChildCamera("UICamera");
        }
        if (UIRootCamera == null)
        {
            UIRootCamera = ChildCamera("UIRootCamera");
        }
        NewUGuiManger.Instance.initRoot();
    }

    GameObject Child(string name)
    {
        Transform t = transform.Find(name);
        return t == null ? null : t.gameObject;
    }

    Camera ChildCamera(string name)
    {
        GameObject go = Child(name);
        return go == null ? null : go.GetComponent<Camera>();
    }
}
