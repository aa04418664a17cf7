/*
 * Builds the city small map HUD from its layout and keeps its labels current. The constructor
 * binds the labels and the map button; InitSmallMap sets the scene name and resets the position
 * timer; Update, called with elapsed seconds, rewrites the position label at most every
 * POS_INTERVAL.
 */
using CommonAI.Zone.ZoneEditor;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The small map of a city: the scene's name ("lb_name"), the server line ("lb_line") and the
/// actor's position ("lb_pos", refreshed every POS_INTERVAL seconds); a tap on "map" opens the map.
/// </summary>
public class SmallMapHud
{
    private const float POS_INTERVAL = 0.5f;

    private readonly NewUGui mRoot;
    private readonly UELabel mName;
    private readonly UELabel mLine;
    private readonly UELabel mPos;
    private float mPosWait;

    public SmallMapHud()
    {
        mRoot = NewUGui.CreateCS("kung_fox/ui_xiaoditu.gui.xml", NewUGui.UILayer.HUD, 0, UITAG.GetTag("GameUiSmallMapHud"), true);
        mName = mRoot.GetUI("lb_name") as UELabel;
        mLine = mRoot.GetUI("lb_line") as UELabel;
        mPos = mRoot.GetUI("lb_pos") as UELabel;
        UETextButton map = mRoot.GetUI("map") as UETextButton;
        map.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
        {
            MapUI mapUI = MapUI.GetInstance();
            if (mapUI != null)
            {
                mapUI.Show(true);
            }
        };
    }

    public bool Visible
    {
        get { return mRoot.Visible; }
        set { mRoot.Visible = value; }
    }

    public void InitSmallMap(SceneData data, RegionManager regions)
    {
        mName.Text = data.Name;
        mPos.Text = string.Empty;
        // A zero wait makes the next Update write the position at once.
        mPosWait = 0;
    }

    public void SetLine(int line)
    {
        mLine.Text = line.ToString();
    }

    public void Update(float dt)
    {
        mPosWait -= dt;
        // Without a battle or actor the wait stays at or below zero, so each later Update tries
        // again.
        if (mPosWait > 0 || TianyuBattle.Instance == null || TianyuBattle.Instance.Actor == null)
        {
            return;
        }
        mPosWait = POS_INTERVAL;
        // The int casts truncate toward zero, so X 12.7 and Y 3.2 show as "12,3".
        mPos.Text = (int)TianyuBattle.Instance.Actor.X + "," + (int)TianyuBattle.Instance.Actor.Y;
    }

    public void Clear()
    {
        mName.Text = string.Empty;
        mLine.Text = string.Empty;
        mPos.Text = string.Empty;
    }
}
