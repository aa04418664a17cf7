/// <summary>
/// The loading view of the Lua side (the cached panel tagged "GameUILoading"): while it shows, it is
/// kept the last child of its layer after each frame, so panels opened during a load stay under it.
/// </summary>
public class NewLoadingUI
{
    private static NewLoadingUI mInstance;

    public static NewLoadingUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new NewLoadingUI();
            }
            return mInstance;
        }
    }

    public void LateUpdate()
    {
        if (NewUGuiManger.Instance.cache == null)
        {
            return;
        }
        NewUGui loading = NewUGuiManger.Instance.GetUiByTagName("GameUILoading");
        if (loading != null && !loading.IsDisposed && loading.Visible)
        {
            loading.Transform.SetAsLastSibling();
        }
    }
}
