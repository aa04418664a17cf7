using UnityEngine;

/// <summary>
/// A HUD part that sits on a scene object of the battle scene (found by HudManager) and shows a
/// panel of its own layout on the HUD layer, made when it starts or is first used and destroyed
/// with the object.
/// </summary>
public abstract class HudBehaviour : MonoBehaviour
{
    private NewUGui mPanel;

    protected abstract string LayoutPath { get; }

    protected abstract string TagName { get; }

    protected NewUGui Panel
    {
        get
        {
            EnsurePanel();
            return mPanel;
        }
    }

    protected void EnsurePanel()
    {
        if (mPanel == null || mPanel.IsDisposed)
        {
            mPanel = NewUGui.CreateCS(LayoutPath, NewUGui.UILayer.HUD, 0, UITAG.GetTag(TagName), false);
            OnPanelCreated();
        }
    }

    public bool Visible
    {
        get { return Panel.Visible; }
        set { Panel.Visible = value; }
    }

    /// <summary>Finds the panel's nodes and hooks their events.</summary>
    protected virtual void OnPanelCreated()
    {
    }

    protected virtual void Start()
    {
        EnsurePanel();
    }

    protected virtual void OnDestroy()
    {
        if (mPanel != null)
        {
            mPanel.CloseAndDestroy();
            mPanel = null;
        }
    }
}
