using UnityEngine;

/// <summary>
/// An effect a scene script shows on the screen (the "sceneUIEff" command): the effect at path,
/// placed at xPer/yPer of the screen's width and height, for timeMS milliseconds.
/// </summary>
public class EditorUIEff
{
    public string path;
    public int timeMS;
    public float xPer;
    public float yPer;

    private GameObject mEffect;
    private bool mDestroyed;

    public void DoEffect()
    {
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(path, OnLoaded, null);
    }

    private void OnLoaded(string url, GameObject obj, object data)
    {
        if (obj == null)
        {
            return;
        }
        if (mDestroyed)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(obj);
            return;
        }
        mEffect = obj;
        NewUGuiManger ui = NewUGuiManger.Instance;
        obj.transform.SetParent(ui.GetTipLayer().Transform, false);
        obj.transform.localPosition = new Vector3(ui.ScreenWidth * xPer, -ui.ScreenHeight * yPer, 0);
    }

    /// <summary>Counts the effect's time down; it is gone when its time is up.</summary>
    public void Update(int delta)
    {
        timeMS -= delta;
        if (timeMS <= 0)
        {
            Distory();
        }
    }

    public void Distory()
    {
        mDestroyed = true;
        if (mEffect != null)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(mEffect);
            mEffect = null;
        }
    }
}
