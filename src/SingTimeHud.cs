/// <summary>
/// The actor's cast bar (on "SingTime"), hidden until a cast shows it.
/// </summary>
public class SingTimeHud : HudBehaviour
{
    protected override string LayoutPath
    {
        get { return "kung_fox/ui_yinchang.gui.xml"; }
    }

    protected override string TagName
    {
        get { return "GameUiSingTimeHud"; }
    }
}
