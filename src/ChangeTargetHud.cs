/// <summary>
/// The weapon change part of the battle HUD (on "ChangeTargetManager"): its effect "eff" plays
/// while a weapon change is shown; its visibility can be saved and put back around a cutscene.
/// </summary>
public class ChangeTargetHud : HudBehaviour
{
    private bool mSavedVisible = true;

    protected override string LayoutPath
    {
        get { return "kung_fox/ui_qiehuan.gui.xml"; }
    }

    protected override string TagName
    {
        get { return "GameUiChangeTargetHud"; }
    }

    public void ShowChangeWeaponAnim(bool show)
    {
        Panel.GetUI("eff").Visible = show;
    }

    public void SaveShowState()
    {
        mSavedVisible = Visible;
    }

    public void ResetVisible()
    {
        Visible = mSavedVisible;
    }

    public void Clear()
    {
        ShowChangeWeaponAnim(false);
    }
}
