/// <summary>
/// Picks the player's auto task up again once a city has loaded: RESUME_DELAY seconds after the
/// city is ready (so the scene and its panels have settled), the Lua side is asked to go on with
/// it. A new scene load cancels a pending resume.
/// </summary>
public class AutoTaskHelper
{
    private const float RESUME_DELAY = 1f;

    private static AutoTaskHelper mInstance;

    public static AutoTaskHelper Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new AutoTaskHelper();
            }
            return mInstance;
        }
    }

    private float mResumeLeft = -1;

    public void OnChangeToCityComplete()
    {
        mResumeLeft = RESUME_DELAY;
    }

    public void Update(float dt)
    {
        if (mResumeLeft < 0)
        {
            return;
        }
        mResumeLeft -= dt;
        if (mResumeLeft < 0 && TianyuBattle.IsCity)
        {
            luaFunction.Instance.doLuaFunction("DoAutoTask");
        }
    }

    public void Dispose()
    {
        mResumeLeft = -1;
    }
}
