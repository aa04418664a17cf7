/*
 * Drives the roll button panel: OnPanelCreated wires the tap and hides the button,
 * initRollSkillBtn gives it a skill and an icon, and the cooldown and effect methods update its
 * cover. A tap casts only when a skill is set, OnEnableSkill and the script both allow it, and a
 * battle exists. The script's show flag is kept apart from the skill, so a button the script has
 * hidden stays hidden when a skill is set later. The button shows only once both a skill is set
 * and the script allows it.
 */
using CommonUI.Data;
using CommonUI.Gemo;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The roll (dodge) skill button (on "RollSkillManager"): "roll" with its cooldown cover "cd",
/// seconds "time" and effect "eff". A tap casts the roll skill.
/// </summary>
public class RollSkillHud : HudBehaviour
{
    private UETextButton mButton;
    private UEGauge mCD;
    private UELabel mTime;
    private UECanvas mEffect;
    private int mSkillId;
    private bool mEnabled = true;
    private bool mScriptShow = true;
    private bool mScriptEnable = true;

    protected override string LayoutPath
    {
        get { return "kung_fox/ui_fangun.gui.xml"; }
    }

    protected override string TagName
    {
        get { return "GameUiRollSkillHud"; }
    }

    protected override void OnPanelCreated()
    {
        mButton = Panel.GetUI("roll") as UETextButton;
        mCD = Panel.GetUI("cd") as UEGauge;
        mTime = Panel.GetUI("time") as UELabel;
        mEffect = Panel.GetUI("eff") as UECanvas;
        mButton.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
        {
            if (mSkillId != 0 && mEnabled && mScriptEnable && TianyuBattle.Instance != null)
            {
                TianyuBattle.Instance.DoSkill(mSkillId);
            }
        };
        // The button stays hidden, with no skill, until initRollSkillBtn gives it one.
        hideRollSkillBtn();
    }

    public void initRollSkillBtn(int skillId, int atlasId)
    {
        EnsurePanel();
        mSkillId = skillId;
        Rectangle2D region;
        // The tile key is the skill atlas followed by atlasId; region receives the tile's area
        // within that atlas.
        CommonUI_Unity3D.Impl.UnityImage icon = NewUGuiManger.Instance.ParseAtlasTile("#/skill/output/skill.xml|skill|" + atlasId, out region);
        mButton.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STRETCH, icon, 0, region);
        mButton.Visible = mScriptShow;
        ClearCD();
    }

    public void hideRollSkillBtn()
    {
        EnsurePanel();
        mSkillId = 0;
        mButton.Visible = false;
        ClearCD();
        ShowRollSkillAnim(false);
    }

    public void OnEnableSkill(bool enable)
    {
        EnsurePanel();
        mEnabled = enable;
        mButton.IsGray = !enable;
    }

    /// <summary>percent: the part of the cooldown still to run.</summary>
    public void UpdateCD(int fullCDTimeMS, float percent)
    {
        EnsurePanel();
        mCD.Visible = true;
        // percent is a fraction, e.g. 3000 ms at 0.5 gives a gauge of 50 and 1.5 s, shown as 2
        // because the seconds round up.
        mCD.Value = percent * 100;
        mTime.Visible = true;
        mTime.Text = Mathf.CeilToInt(fullCDTimeMS * percent / 1000f).ToString();
    }

    public void ClearCD()
    {
        EnsurePanel();
        mCD.Visible = false;
        mTime.Visible = false;
    }

    public void ShowRollSkillAnim(bool show)
    {
        EnsurePanel();
        mEffect.Visible = show;
    }

    public void ScriptShowRollSkill(bool show)
    {
        EnsurePanel();
        mScriptShow = show;
        mButton.Visible = show && mSkillId != 0;
    }

    public void ScriptEnableRollSkill(bool enable)
    {
        EnsurePanel();
        mScriptEnable = enable;
        // This is kept apart from the gray look set by OnEnableSkill, and the tap checks both
        // flags.
        mButton.Enable = enable;
    }

    public void Clear()
    {
        mScriptShow = true;
        ScriptEnableRollSkill(true);
        ClearCD();
        ShowRollSkillAnim(false);
    }
}
