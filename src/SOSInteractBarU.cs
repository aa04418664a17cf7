/*
 * Pools screen-space SOS buttons that follow world targets. The first instance whose Start runs
 * becomes the hidden template and creates the shared show and cache nodes beside it, so that Start
 * must run before AddInfoBar, which reads the cache node. AddInfoBar reuses the first cached child
 * or clones the template, moves it under the show node and picks which of the two button images is
 * visible. Remove hides the bar and moves it back to the cache. Each frame, Update projects the
 * target through the main camera and the UI camera, and a press is forwarded to the unit given by
 * setNpc.
 */
using UnityEngine;
using UnityEngine.UI;


public class SOSInteractBarU : MonoBehaviour
{
    /// <summary>
    /// Template that AddInfoBar clones when the cache is empty; it is set by the first Start and
    /// kept inactive.
    /// </summary>
    private static SOSInteractBarU prefab = null;
    /// <summary>
    /// Shared parent of every bar in use; it is created once and registered with BarManager at
    /// layer 2.
    /// </summary>
    private static Transform mShowNode;
    /// <summary>
    /// Shared parent of removed, inactive bars waiting for reuse.
    /// </summary>
    private static Transform mCacheNode;

    public Image SOSButton1;
    public Image SOSButton2;

    public Transform parent;
    public Vector3 offset;

    private Vector3 lastPos = Vector3.zero;

    /// <summary>
    /// Unit that receives button presses; it is set by setNpc and cleared on disable and on Remove,
    /// so a reused bar starts with no unit.
    /// </summary>
    private TianyuAIUnit m_Unit;

    private static Camera uiCamera;

    public Vector3 initBeginOffset;
    public Vector3 initEndOffset;

    void OnDisable()
    {
        // Remove deactivates the object, which also triggers this, so a pooled bar never keeps
        // forwarding presses to its previous unit.
        m_Unit = null;
    }

    // Use this for initialization
    void Start()
    {
        if (prefab == null)
        {
            // Only the first instance to start becomes the template, and hiding it keeps the
            // template itself off screen.
            prefab = this;
            gameObject.SetActive(false);
        }

        if (mShowNode == null)
        {
            mShowNode = new GameObject("SOSBarShowNode").transform;
            mShowNode.parent = prefab.transform.parent;
            mShowNode.localScale = Vector3.one;

            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);

            // 放到指定层
            BarManager.Instance.AddBarShowNode(mShowNode, 2);
        }

        if (mCacheNode == null)
        {
            mCacheNode = new GameObject("SOSBarCacheNode").transform;
            mCacheNode.parent = prefab.transform.parent;
            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);
            mCacheNode.localScale = Vector3.one;
        }
        if (uiCamera == null)
        {
            uiCamera = UGUIMgr.Instance.UICamera;
        }
    }

    public static SOSInteractBarU AddInfoBar(Transform parent, Vector3 offset, bool isActor = false)
    {
        // Reuse comes first: the cache's first child is taken, and InitInteractInfoBar moves it
        // out of the cache.
        if (mCacheNode.childCount > 0)
        {
            GameObject obj = mCacheNode.GetChild(0).gameObject;
            var ret = InitInteractInfoBar(obj, parent, offset, isActor);
            if (ret != null)
            {
                return ret;
            }
        }

        if (prefab != null)
        {
            GameObject obj = prefab.gameObject;
            if (obj != null)
            {
                // Clones start at world (1000, 1000, 0) until Update places them over their
                // target.
                GameObject copy = (GameObject)GameObject.Instantiate(obj, new Vector3(1000.0f, 1000.0f, 0.0f), Quaternion.identity);
                return InitInteractInfoBar(copy, parent, offset, isActor);
            }
        }

        return null;
    }

    private static SOSInteractBarU InitInteractInfoBar(GameObject obj, Transform parent, Vector3 offset, bool isActor = false)
    {
        // The bar now counts as shown; Remove is the only step shown here that returns it to the
        // cache.
        obj.transform.SetParent(mShowNode);

        var ret = obj.GetComponent<SOSInteractBarU>();
        ret.parent = parent;
        ret.offset = offset;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);

        // Actors get the second button and everyone else gets the first, so exactly one image is
        // active after init.
        if (isActor)
        {
            ret.SOSButton1.gameObject.SetActive(false);
            ret.SOSButton2.gameObject.SetActive(true);
        }
        else
        {
            ret.SOSButton1.gameObject.SetActive(true);
            ret.SOSButton2.gameObject.SetActive(false);
        }


        obj.SetActive(true);

        return ret;
    }

    public void Remove()
    {
        SOSButton1.gameObject.SetActive(false);
        SOSButton2.gameObject.SetActive(false);
        gameObject.SetActive(false);
        gameObject.transform.SetParent(mCacheNode);
        m_Unit = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (parent != null && Camera.main != null && transform != null)
        {
            // offset.z is a height along the bar's own up axis: with offset (0, 0, 2) and an up of
            // (0, 1, 0), the point 2 units above parent is projected to screen pixels.
            Vector3 pos = Camera.main.WorldToScreenPoint(parent.position + transform.up * offset.z);
            // Screen pixels are turned back into world space through the UI camera, so the bar
            // lands over the target on the UI canvas.
            Vector3 barPos = ScreenPointToNGUIInScreenWithoutAnchor(pos);

            // 头顶血条位置计算，头顶血条独立计算，没有考虑camera
            barPos = new Vector3(barPos.x, barPos.y, 0);
            // The position is written only when the projected point moves, so a static target
            // causes no transform writes.
            if (!lastPos.Equals(barPos))
            {
                lastPos = barPos;
                this.transform.position = barPos;
            }
        }
    }

    void OnBecameVisible()
    {

    }

    void OnBecameInvisible()
    {

    }


    private static Vector3 ScreenPointToNGUIInScreenWithoutAnchor(Vector3 screenPoint)
    {
        return uiCamera.ScreenToWorldPoint(screenPoint);
    }

    private Color RGB2Color(uint argb)
    {
        Color ret = Color.white;
        float alpha = (argb & 0xff000000) >> 24;
        float red = (argb & 0x00ff0000) >> 16;
        float green = (argb & 0x0000ff00) >> 8;
        float blue = (argb & 0x000000ff) >> 0;

        return new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
    }

    /// <summary>
    /// Destroys every child of both nodes at once, walking indices from the end so each removal
    /// leaves the unvisited indices valid; the nodes and the template remain.
    /// </summary>
    public static void Clear()
     {
        if (mShowNode != null)
        {
            for (int i = mShowNode.childCount - 1; i >= 0; i--)
            {
                GameObject obj = mShowNode.GetChild(i).gameObject;
                GameObject.DestroyImmediate(obj);
            }
        }

        if (mCacheNode != null)
        {
            for (int i = mCacheNode.childCount - 1; i >= 0; i--)
            {
                GameObject obj = mCacheNode.GetChild(i).gameObject;
                GameObject.DestroyImmediate(obj);
            }
        }
    }

    public void setNpc(TianyuAIUnit unit)
    {
        m_Unit = unit;
    }

    /// <summary>
    /// Presses go to the unit set by setNpc; with no unit, only a log line is written.
    /// </summary>
    public void onPointUp()
    {
       if(m_Unit != null)
        {
            m_Unit.SOSButtonClickDown();
        }
        else
        {
            CommonLang.Debuger.Debugger.Log("你点了什么");
        }
    }

    public void onPointDown()
    {
    }
}
