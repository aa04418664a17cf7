/*
 * Pools text labels that follow scene targets. The first Start stores prefabObj as the shared
 * template and creates the show and cache nodes under its own object, and AddTextLabel needs both.
 * AddTextLabel reuses the first cached label or instantiates the template, moves it under the show
 * node and sets up its UIFollowTarget with the target, offset, update-once flag and an optional
 * camera. SetText sets the content and style, while Remove and RemoveAll hide labels and move them
 * back to the cache.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLabel : MonoBehaviour
{
    public GameObject prefabObj;
    /// <summary>
    /// Shared by all labels and taken from the first instance's prefabObj; later instances keep the
    /// first value.
    /// </summary>
    private static GameObject prefab = null;
    private static Transform mShowNode;
    private static Transform mCacheNode;

    void Start()
    {
        if (prefab == null)
        {
            prefab = prefabObj;
        }

        if (mShowNode == null)
        {
            mShowNode = new GameObject("TextLabelShowNode").transform;
            mShowNode.parent = this.gameObject.transform;
            mShowNode.localScale = Vector3.one;

            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);
        }

        if (mCacheNode == null)
        {
            mCacheNode = new GameObject("TextLabelCacheNode").transform;
            mCacheNode.parent = this.gameObject.transform;
            mShowNode.transform.localPosition = new Vector3(1000.0f, 1000.0f, 0.0f);
            mCacheNode.localScale = Vector3.one;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static GameObject AddTextLabel(Transform parent, Vector3 offset, bool updateOnce = false, Camera forceCamera = null)
    {
        GameObject obj;
        if (mCacheNode.childCount > 0)
        {
            obj = mCacheNode.GetChild(0).gameObject;
        }
        else
        {
            // New labels start at world (1000, 1000, 1000) until their follow script places them.
            obj = (GameObject)GameObject.Instantiate(prefab, new Vector3(1000.0f, 1000.0f, 1000.0f), Quaternion.identity);
        }

        GameObject label = InitTextLabel(obj, parent, offset, updateOnce);
        // The target is set after InitTextLabel, so the returned label always follows the given
        // parent.
        label.GetComponent<UIFollowTarget>().target = parent;

        if (forceCamera != null)
        {
            // Without forceCamera, the follow script keeps whatever camera it already had, which
            // on a reused label can be one set by an earlier call.
            label.GetComponent<UIFollowTarget>().GameCamera = forceCamera;
        }

        return label;
    }

    private static GameObject InitTextLabel(GameObject obj, Transform parent, Vector3 offset, bool updateOnce = false)
    {
        obj.transform.SetParent(mShowNode);
        obj.transform.localScale = Vector3.one;
        UIFollowTarget script = obj.GetComponent<UIFollowTarget>();
        script.offset = offset;
        script.UpdateOnce = updateOnce;

        obj.SetActive(true);
        Outline ol = obj.GetComponent<Outline>();
        if (ol != null)
        {
            // Resets the outline to one unit on each axis whenever a label is handed out,
            // including a reused one.
            ol.effectDistance = Vector2.one;
        }
        return obj;
    }

    public static void SetText(GameObject obj, string text, Color c, int size)
    {
        Text ot = obj.GetComponent<Text>();
        ot.text = text;
        ot.color = c;
        ot.fontSize = size;
    }

    public static void Remove(GameObject obj)
    {
        obj.SetActive(false);
        // The label stays in the hierarchy, so AddTextLabel can later take it again as child 0 of
        // the cache.
        obj.transform.SetParent(mCacheNode);
    }

    public static void RemoveAll()
    {
        if (mShowNode != null)
        {
            // GetComponentInChildren checks the object itself first, so t is the show node's own
            // transform.
            Transform t = mShowNode.GetComponentInChildren<Transform>();
            if (t != null)
            {
                // Remove moves each child out of the show node, so child 0 is always the next
                // label and the loop ends when none remain.
                while (t.childCount > 0)
                {
                    Remove(t.GetChild(0).gameObject);
                }
            }
        }
    }
}
