/*
 * Pools screen-space treasure markers that follow world targets, using the same template, show
 * node and cache node scheme as the other pooled bars. The first Start makes its instance the
 * hidden template and creates both nodes, and AddInfoBar needs them. AddInfoBar reuses or clones a
 * marker, records its begin and end offsets and scales it by the UI camera's orthographic size.
 * Update projects the target through the main camera and the UI camera each frame. A press asks
 * the server to complete the stored find-item task, and on success clears the stored treasure and
 * plays a chest effect.
 */
using Pomelo.DotNetClient;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TreasureBar : MonoBehaviour
{
    /// <summary>
    /// Template cloned when the cache is empty; the first instance to start sets it and deactivates
    /// it.
    /// </summary>
    private static TreasureBar prefab = null;
    private static Transform mShowNode;
    private static Transform mCacheNode;

    public Transform parent;
    public Vector3 offset;

    private Vector3 lastPos = Vector3.zero;

    private static Camera uiCamera;

    public Vector3 initBeginOffset;
    public Vector3 initEndOffset;

    // Use this for initialization
    void Start()
    {
        if (prefab == null)
        {
            prefab = this;
            gameObject.SetActive(false);
        }

        if (mShowNode == null)
        {
            mShowNode = new GameObject("TreasureBarShowNode").transform;
            mShowNode.parent = prefab.transform.parent;
            mShowNode.localScale = Vector3.one;

            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);
        }
        if (mCacheNode == null)
        {
            mCacheNode = new GameObject("TreasureBarCacheNode").transform;
            mCacheNode.parent = prefab.transform.parent;
            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);
            mCacheNode.localScale = Vector3.one;
        }

        if (uiCamera == null)
        {
            uiCamera = UGUIMgr.Instance.UICamera;
        }
    }

    public static TreasureBar AddInfoBar(Transform parent, Vector3 offset)
    {
        // The first cached marker is reused before any new clone is made.
        if (mCacheNode.childCount > 0)
        {
            GameObject obj = mCacheNode.GetChild(0).gameObject;

            var ret = InitInteractInfoBar(obj, parent, offset);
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
                GameObject copy = (GameObject)GameObject.Instantiate(obj, new Vector3(1000.0f, 1000.0f, 0.0f), Quaternion.identity);
                return InitInteractInfoBar(copy, parent, offset);
            }
        }

        return null;
    }

    private static TreasureBar InitInteractInfoBar(GameObject obj, Transform parent, Vector3 offset)
    {
        obj.transform.SetParent(mShowNode);

        var ret = obj.GetComponent<TreasureBar>();
        ret.parent = parent;
        ret.offset = offset;
        ret.initBeginOffset = offset;
        // The end offset is one unit higher on z than the begin offset: (0, 0, 2) gives (0, 0, 3).
        ret.initEndOffset = ret.initBeginOffset + new Vector3(0, 0, 1.0f);

        obj.transform.localEulerAngles = Vector3.zero;
        float baseCamerSize = uiCamera.orthographicSize;
        // Scale equals the UI camera's orthographic size on all three axes: a size of 5 gives (5,
        // 5, 5).
        obj.transform.localScale = new Vector3(baseCamerSize, baseCamerSize, baseCamerSize);
        obj.SetActive(true);

        return ret;
    }

    public void Remove()
    {
        gameObject.SetActive(false);
        gameObject.transform.SetParent(mCacheNode);
    }

    // Update is called once per frame
    void Update()
    {
        if (parent != null && Camera.main != null && transform != null)
        {
            // offset.z is a height along the marker's own up axis; the raised point is then taken
            // to screen pixels.
            Vector3 pos = Camera.main.WorldToScreenPoint(parent.position + transform.up * offset.z);
            Vector3 uiPos = ScreenPointToNGUIInScreenWithoutAnchor(pos);

            // 头顶血条位置计算，头顶血条独立计算，没有考虑camera
            uiPos = new Vector3(uiPos.x, uiPos.y, 0);
            // The transform is written only when the projected position changes.
            if (!lastPos.Equals(uiPos))
            {
                lastPos = uiPos;
                transform.position = uiPos;
            }
        }
    }

    private static Vector3 ScreenPointToNGUIInScreenWithoutAnchor(Vector3 screenPoint)
    {
        return uiCamera.ScreenToWorldPoint(screenPoint);
    }


    /// <summary>
    /// Each child is scheduled for destruction after 0.3 s, so markers stay children of their node
    /// until then and the childCount reads still count them.
    /// </summary>
    public static void Clear()
    {
        if (mShowNode != null)
        {
            for (int i = mShowNode.childCount - 1; i >= 0; i--)
            {
                GameObject obj = mShowNode.GetChild(i).gameObject;
                GameObject.Destroy(obj, 0.3f);
            }
        }

        if (mCacheNode != null)
        {
            for (int i = mCacheNode.childCount - 1; i >= 0; i--)
            {
                GameObject obj = mCacheNode.GetChild(i).gameObject;
                GameObject.Destroy(obj, 0.3f);
            }
        }
    }

    public void onPointUp()
    {
        // The request is only sent for a positive treasure id with a non-empty point string.
        if(DataMgr.Instance.UserData.TreasureId > 0 && DataMgr.Instance.UserData.TreasurePoint != string.Empty)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.rewardTaskHandler.completeFindItemTaskRequest(DataMgr.Instance.UserData.TreasureId, delegate(PomeloException ex, pomelo.area.CompleteFindItemTaskResponse responce)
            {

                // The stored treasure is cleared in the reply callback only when the
                // exception argument is not set, so a failed reply keeps it.
                if (ex != null)
                {
                    return;
                }
                DataMgr.Instance.UserData.TreasureId = 0;
                DataMgr.Instance.UserData.TreasurePoint = string.Empty;

                if (TianyuBattle.Instance != null)
                {
                    // The chest effect plays at the foot_buff binding with a no-op completion
                    // callback, and only when the battle instance exists.
                    TianyuBattle.Instance.PlayEffectAnimation("/res/effect/item/ef_item_chest.assetbundles", (AnimationInfo sender) =>
                    {
                        return;
                    }, false, "foot_buff");
                }
            });
        }
    }

    public void onPointDown()
    {
    }
}
