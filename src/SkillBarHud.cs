using CommonUI.Data;
using CommonUI.Gemo;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The skill buttons (on "SkillManager"): slot i is the button "skill&lt;i&gt;" with its cooldown
/// cover "cd&lt;i&gt;", seconds "time&lt;i&gt;" and effect "eff&lt;i&gt;". A tap casts the slot's skill;
/// holding a button casts it again on every battle tick until released. The keyboard's skill keys
/// go to the battle while the bar shows.
/// </summary>
public class SkillBarHud : HudBehaviour
{
    private const int SKILL_COUNT = 6;

    private class Slot
    {
        public UETextButton Button;
        public UEGauge CD;
        public UELabel Time;
        public UECanvas Effect;
        public int SkillId;
        public bool Enabled = true;
        public bool ScriptShow = true;
        public bool ScriptEnable = true;
    }

    private readonly Slot[] mSlots = new Slot[SKILL_COUNT];
    private int mKeepIndex = -1;

    protected override string LayoutPath
    {
        get { return "kung_fox/ui_jineng.gui.xml"; }
    }

    protected override string TagName
    {
        get { return "GameUiSkillBarHud"; }
    }

    protected override void OnPanelCreated()
    {
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            int index = i;
            Slot slot = new Slot();
            slot.Button = Panel.GetUI("skill" + i) as UETextButton;
            slot.CD = Panel.GetUI("cd" + i) as UEGauge;
            slot.Time = Panel.GetUI("time" + i) as UELabel;
            slot.Effect = Panel.GetUI("eff" + i) as UECanvas;
            slot.Button.event_PointerDown = delegate (DisplayNode sender, PointerEventData e)
            {
                mKeepIndex = index;
            };
            slot.Button.event_PointerUp = delegate (DisplayNode sender, PointerEventData e)
            {
                ClearKeep();
            };
            slot.Button.event_PointerClick = delegate (DisplayNode sender, PointerEventData e)
            {
                Cast(index);
            };
            mSlots[i] = slot;
        }
        HideSkills();
    }

    Slot Get(int index)
    {
        if (index < 0 || index >= SKILL_COUNT)
        {
            return null;
        }
        if (mSlots[index] == null)
        {
            EnsurePanel();
        }
        return mSlots[index];
    }

    void Cast(int index)
    {
        Slot slot = Get(index);
        if (slot != null && slot.SkillId != 0 && slot.Enabled && slot.ScriptEnable && TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.OnSkillKeyTouch(index);
        }
    }

    /// <summary>While the skill bar shows, the keyboard's skill keys act as its buttons.</summary>
    void Update()
    {
        if (TianyuBattle.Instance != null && Visible)
        {
            TianyuBattle.Instance.UpdateKeyboard();
        }
    }

    /// <summary>Puts the skill in slot index, with the icon of its atlas entry.</summary>
    public void InitSkill(int index, int skillId, int atlasId)
    {
        Slot slot = Get(index);
        if (slot == null)
        {
            return;
        }
        slot.SkillId = skillId;
        Rectangle2D region;
        CommonUI_Unity3D.Impl.UnityImage icon = NewUGuiManger.Instance.ParseAtlasTile("#/skill/output/skill.xml|skill|" + atlasId, out region);
        slot.Button.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STRETCH, icon, 0, region);
        slot.Button.Visible = slot.ScriptShow;
        ClearCD(index);
    }

    public void HideSkills()
    {
        ClearKeep();
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            Slot slot = Get(i);
            slot.SkillId = 0;
            slot.Button.Visible = false;
            ClearCD(i);
            ShowSkillAnimation(i, false);
        }
    }

    /// <summary>A disabled slot shows gray and does not cast.</summary>
    public void OnEnableSkill(int index, bool enable)
    {
        Slot slot = Get(index);
        if (slot == null)
        {
            return;
        }
        slot.Enabled = enable;
        slot.Button.IsGray = !enable;
        if (!enable && mKeepIndex == index)
        {
            ClearKeep();
        }
    }

    /// <summary>percent: the part of the cooldown still to run.</summary>
    public void UpdateCD(int index, int fullCDTimeMS, float percent)
    {
        Slot slot = Get(index);
        if (slot == null)
        {
            return;
        }
        slot.CD.Visible = true;
        slot.CD.Value = percent * 100;
        slot.Time.Visible = true;
        slot.Time.Text = Mathf.CeilToInt(fullCDTimeMS * percent / 1000f).ToString();
    }

    public void ClearCD(int index)
    {
        Slot slot = Get(index);
        if (slot != null)
        {
            slot.CD.Visible = false;
            slot.Time.Visible = false;
        }
    }

    public void ShowSkillAnimation(int index, bool show)
    {
        Slot slot = Get(index);
        if (slot != null)
        {
            slot.Effect.Visible = show;
        }
    }

    public void HideAllSkillAnimation()
    {
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            ShowSkillAnimation(i, false);
        }
    }

    /// <summary>A story script shows or hides a slot (one with no skill stays hidden).</summary>
    public void ScriptShowSkill(int index, bool show)
    {
        Slot slot = Get(index);
        if (slot != null)
        {
            slot.ScriptShow = show;
            slot.Button.Visible = show && slot.SkillId != 0;
        }
    }

    public void ScriptEnableSkill(int index, bool enable)
    {
        Slot slot = Get(index);
        if (slot != null)
        {
            slot.ScriptEnable = enable;
            slot.Button.Enable = enable;
        }
    }

    /// <summary>Casts the held slot again (each battle tick).</summary>
    public void keepClick()
    {
        if (mKeepIndex >= 0)
        {
            Cast(mKeepIndex);
        }
    }

    public void ClearKeep()
    {
        mKeepIndex = -1;
    }

    public void Clear()
    {
        ClearKeep();
        for (int i = 0; i < SKILL_COUNT; i++)
        {
            Slot slot = Get(i);
            slot.ScriptShow = true;
            ScriptEnableSkill(i, true);
            ClearCD(i);
            ShowSkillAnimation(i, false);
        }
    }
}
