/// <summary>
/// The actor's hit combo on the HUD: each hit on the actor's target counts one more and restarts
/// the fault time (mComboTime, ms since the last hit); the count fades while no hit comes, and
/// the battle ends the combo once the fault time has passed.
/// </summary>
public class ComboInfo
{
    public static int mComboFaultTime = 3000;
    public static int mComboTime = mComboFaultTime + 1;

    public static ComboInfo instance = new ComboInfo();

    public static ComboInfo getInstance()
    {
        return instance;
    }

    public bool Visible { get; private set; }
    /// <summary>1 right after a hit, 0 when the fault time has passed.</summary>
    public float Alpha { get; private set; }

    public void ShowCombo(bool isShow)
    {
        Visible = isShow;
        Alpha = isShow ? 1f : 0f;
    }

    /// <summary>A hit of the actor: the combo goes on.</summary>
    public void AddHit()
    {
        UserDatas.Combo++;
        mComboTime = 0;
        ShowCombo(true);
    }

    public void UpdateAlpha(int delta)
    {
        if (Visible)
        {
            Alpha = UnityEngine.Mathf.Clamp01(1f - (mComboTime + delta) / (float)mComboFaultTime);
            if (Alpha <= 0)
            {
                Visible = false;
            }
        }
    }
}
