/*
 * Points this object's Canvas, if it has one, at the shared UI camera on start.
 */
using UnityEngine;

public class UGUI_ROOT : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GameObject canvas = GameObject.Find("__UIROOT");
        Canvas c = this.GetComponent<Canvas>();
        if (c != null) {
            c.worldCamera = UGUIMgr.Instance.UICamera;
        }
    }
}
