/*
 * Pools interaction bars for NPCs and items. The first instance to run Start becomes the hidden
 * template, and creates shared show and cache nodes next to it. AddInfoBar reuses a bar from the
 * cache node or clones the template, then fills its icon through InitInteractInfoBar. Remove
 * returns a bar to the cache node. Clear destroys every bar under both nodes. Each bar is placed
 * on screen by UpdatePosition and sends taps to the battle through onPointUp.
 */
using UnityEngine;
using UnityEngine.UI;

public class NpcInteractBarU : MonoBehaviour
{
    /// <summary>
    /// Template for new bars, shared by all instances: whichever instance runs Start first.
    /// </summary>
    private static NpcInteractBarU prefab = null;

    /// <summary>
    /// Parent for bars in use; mCacheNode holds bars waiting to be reused.
    /// </summary>
    private static Transform mShowNode;
    private static Transform mCacheNode;

    public Image talkButton;
    private Vector3 lastPos = Vector3.zero;
    public Transform parent;
    public Vector3 offset;
    private TianyuAICell m_NpcUnit;
    private static Camera uiCamera;

    public Vector3 initBeginOffset;
    public Vector3 initEndOffset;
    /// <summary>
    /// False when no icon was found; Visible then never activates the bar.
    /// </summary>
    private bool isShowBar = true;
	private bool mVisible = true;

    void OnDisable()
    {
        m_NpcUnit = null;
    }

    // Use this for initialization
    void Start()
    {
        
        // Deactivating the template keeps it out of view while it stays available to clone.
        if (prefab == null)
        {
            prefab = this;
            this.gameObject.SetActive(false); 
        }
        
        if (mShowNode == null)
        {
            // Both nodes sit under the template's parent, so pooled bars stay in the same UI
            // space.
            mShowNode = new GameObject("NpcTalkBarShowNode").transform;
            mShowNode.parent = prefab.transform.parent;
            mShowNode.localScale = Vector3.one;
            mShowNode.transform.localPosition = new Vector3(1000, 1000, 0);
        }
        if (mCacheNode == null)
        {
            mCacheNode = new GameObject("NpcTalkBarCacheNode").transform;
            mCacheNode.parent = prefab.transform.parent;
            mShowNode.transform.localPosition = new Vector3(1000, 1000, 0);
            mCacheNode.localScale = Vector3.one;
        }
        if (!uiCamera)
        {
            uiCamera = UGUIMgr.Instance.UICamera;
        }
    }

    public static NpcInteractBarU AddInfoBar(Transform parent, Vector3 offset, int npcFunId)
    {
        // mCacheNode is only created in Start, so a template must have started before this is
        // called. Reuse takes the first cached child.
        if (mCacheNode.childCount > 0)
        {
            GameObject cleanObject = mCacheNode.GetChild(0).gameObject;
            NpcInteractBarU npcInfoBar = InitInteractInfoBar(cleanObject, parent, offset, npcFunId);
            if (npcInfoBar != null)
            {
                return npcInfoBar;
            }
        }
        if (prefab != null )
        {
            GameObject referenceObject = prefab.gameObject;
            if ( referenceObject != null)
            {
                // A new clone starts at (1000, 1000, 0) before InitInteractInfoBar moves it under
                // the show node.
                GameObject newObject = (GameObject)Instantiate(referenceObject, new Vector3(1000, 1000, 0), Quaternion.identity);
                return InitInteractInfoBar(newObject, parent, offset, npcFunId);
            }
        }
        return null;
    }

    private static NpcInteractBarU InitInteractInfoBar(GameObject obj, Transform parent, Vector3 offset, int npcFunId)
    {
        obj.transform.SetParent(mShowNode);
        NpcInteractBarU infoBar = obj.GetComponent<NpcInteractBarU>();
        bool result = false;
        infoBar.parent = parent;
        infoBar.offset = offset;
        infoBar.initBeginOffset = offset;
        // The end offset is the start offset plus one unit along z.
        infoBar.initEndOffset = infoBar.initBeginOffset + Vector3.forward;

        // The icon tile name is looked up in the Lua config by the key "NPCFUNID_" followed by the
        // function id.
        string npcTile = luaFunction.Instance.getLuaString("textConfig/NpcIcon","NPCFUNID_" + npcFunId);
        if ( npcTile != null )
        {
            CommonUI.Gemo.Rectangle2D rect2d = new CommonUI.Gemo.Rectangle2D();
            // Builds the sprite from the named tile in the NPC icon atlas; rect2d receives the
            // tile's area.
            CommonUI_Unity3D.Impl.UnityImage image = NewUGuiManger.Instance.ParseAtlasTile("#static/npc_icon/npc_icon/output/npc_icon.xml|npc_icon|" + npcTile, out rect2d);
            if ( image != null )
            {
                result = true;
                Sprite spr = CommonUnity3D.UGUI.UIUtils.CreateSprite(image, rect2d, new Vector2(0.5f, 0.5f));
                infoBar.talkButton.sprite = spr;
                infoBar.talkButton.material = image.TextureMaterial;
            }
        }
        
        infoBar.isShowBar = result;
        // A bar whose icon was not found is returned but left inactive.
        obj.SetActive(result);
        obj.transform.localEulerAngles = Vector3.zero;
        // Scales the bar by the UI camera's orthographic size, so its size follows that camera.
        float scale = uiCamera.orthographicSize;
        
        obj.transform.localScale = new Vector3(scale, scale, scale);

        return infoBar;

    }

    public void Remove()
    {
        this.gameObject.SetActive(false);
        // Moving the bar under the cache node puts it back in the pool for AddInfoBar to reuse.
        this.gameObject.transform.SetParent(mCacheNode);
        m_NpcUnit = null;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdatePosition()
    {
        if ( parent != null && Camera.main != null && this.transform != null)
        {
            // Projects a point above the parent, offset.z along this bar's up axis, to the screen
            // with the main camera. The UI camera then maps it back to world space.
            Vector3 point = Camera.main.WorldToScreenPoint(parent.position + this.transform.up * offset.z);
            Vector3 pos = ScreenPointToNGUIInScreenWithoutAnchor(point);
            pos = new Vector3(pos.x, pos.y, 0);
            // Skips writing the position when it has not changed since the last call.
            if (!lastPos.Equals(pos))
            {
                lastPos = pos;
                this.transform.position = pos;
            }
        }
    }

    void OnBecameVisible()
    {

    }

    void OnBecameInvisible()
    {
    }

    static Vector3 ScreenPointToNGUIInScreenWithoutAnchor(Vector3 screenPoint)
    {
        return uiCamera.ScreenToWorldPoint(screenPoint);
    }

    public void SetName(string name)
    {
    }

    /// <summary>
    /// Unpacks an ARGB value one byte per channel; 0x80FF0000 gives alpha about 0.5, red 1, green 0
    /// and blue 0.
    /// </summary>
    private Color RGB2Color(uint argb)
    {
        Color color = Color.white;
        float a = (float)((argb >> 24) & 255);
        float r = (float)((argb >> 16) & 255);
        float g = (float)((argb >> 8) & 255);
        float b = (float)((argb) & 255);

        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
    }
    public static void Clear()
    {
        if (mShowNode != null)
        {
            // Goes backwards because each DestroyImmediate removes a child at once and shifts the
            // later indices.
            for (int i = mShowNode.childCount - 1; i >= 0; i--)
            {
                GameObject go = mShowNode.GetChild(i).gameObject;
                DestroyImmediate(go);
            }
        }
        if (mCacheNode != null)
        {
            for (int i = mCacheNode.childCount - 1; i >= 0; i--)
            {
                GameObject go = mCacheNode.GetChild(i).gameObject;
                DestroyImmediate(go);
            }
        }
    }

    public void setNpc(TianyuAICell npcObject)
    {
        m_NpcUnit = npcObject;
    }

    public void onPointUp()
    {
        // An NPC runs its function through the battle; an item is picked up by the player's actor
        // using its ObjectID.
        if (m_NpcUnit != null && m_NpcUnit is TianyuAINPC)
        {
            if (TianyuBattle.Instance != null)
            {
                TianyuBattle.Instance.DoNpcFunc(m_NpcUnit as TianyuAINPC);
            }
        }
        else if (m_NpcUnit != null && m_NpcUnit is TianyuAIItem)
        {
            if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
            {
                TianyuBattle.Instance.Actor.UnitPickObject(m_NpcUnit.ObjectID);
            }
        }
        else
        {
            Debugger.Log("this unit is not npc");
        }
    }

    public void onPointDown()
    {
    }

	public bool Visible
	{
		get{ return mVisible; }
		set
		{
			// Does nothing when the value is unchanged. A bar without an icon keeps the flag but
			// stays inactive.
			if (mVisible != value)
			{
				mVisible = value;
				if (isShowBar)
					this.gameObject.SetActive (mVisible);
			}
		}
	}
}
