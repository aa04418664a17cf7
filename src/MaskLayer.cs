using UnityEngine;

/// <summary>
/// On the UI root camera: shows maskobject (the cover over the scene) while a panel of the UI layer
/// is open, and hides it when none is.
/// </summary>
public class MaskLayer : MonoBehaviour
{
    public GameObject maskobject;

    void LateUpdate()
    {
        if (maskobject == null)
        {
            return;
        }
        bool show = NewUGuiManger.Instance.IsUiLayerAllShow();
        if (maskobject.activeSelf != show)
        {
            maskobject.SetActive(show);
        }
    }
}
