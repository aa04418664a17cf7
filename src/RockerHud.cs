using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The joystick (on "UGUI_ROOT/RockerFrame"): dragging on "yaogan" away from where the finger went
/// down, or the "Horizontal"/"Vertical" axes (the keyboard), moves the actor that way; letting go
/// stops it. The knob "point" follows the finger within RADIUS pixels.
/// </summary>
public class RockerHud : HudBehaviour
{
    private const float RADIUS = 60f;
    private const float DEAD_ZONE = 5f;

    /// <summary>False while the actor must not be steered (an NPC talk, a gather bar).</summary>
    public static bool mCanTouchRocker = true;

    private UECanvas mPad;
    private UEImageBox mKnob;
    private Vector2 mKnobHome;
    private Vector2 mDownPos;
    private bool mTouching;
    private bool mMoving;

    protected override string LayoutPath
    {
        get { return "kung_fox/ui_yaogan.gui.xml"; }
    }

    protected override string TagName
    {
        get { return "GameUiRockerHud"; }
    }

    protected override void OnPanelCreated()
    {
        mPad = Panel.GetUI("yaogan") as UECanvas;
        mKnob = Panel.GetUI("point") as UEImageBox;
        mKnobHome = mKnob.Position2D;
        mPad.IsInteractive = true;
        mPad.event_PointerDown = delegate (DisplayNode sender, PointerEventData e)
        {
            mTouching = true;
            mDownPos = e.position;
        };
        mPad.event_PointerMove = delegate (DisplayNode sender, PointerEventData e)
        {
            if (mTouching)
            {
                Steer(e.position - mDownPos);
            }
        };
        mPad.event_PointerUp = delegate (DisplayNode sender, PointerEventData e)
        {
            Reset(true);
        };
    }

    void Update()
    {
        if (mTouching || !Visible)
        {
            return;
        }
        Vector2 axis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        if (axis != Vector2.zero)
        {
            Steer(axis * RADIUS);
        }
        else if (mMoving)
        {
            Reset(true);
        }
    }

    /// <summary>offset: from the centre of the stick, in pixels, y up.</summary>
    void Steer(Vector2 offset)
    {
        if (!mCanTouchRocker || offset.magnitude < DEAD_ZONE)
        {
            return;
        }
        Vector2 knob = offset.magnitude > RADIUS ? offset * (RADIUS / offset.magnitude) : offset;
        mKnob.Position2D = new Vector2(mKnobHome.x + knob.x, mKnobHome.y - knob.y);
        if (TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.DoAxis(knob.x / RADIUS, knob.y / RADIUS);
            mMoving = true;
        }
    }

    /// <summary>Lets go of the stick; with stopMove a moving actor is stopped.</summary>
    public void Reset(bool stopMove)
    {
        mTouching = false;
        if (mKnob != null)
        {
            mKnob.Position2D = mKnobHome;
        }
        if (mMoving && stopMove && TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.StopMove(0, 0);
        }
        mMoving = false;
    }

    public void Clear()
    {
        Reset(false);
    }
}
