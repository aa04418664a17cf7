using UnityEngine;

/// <summary>
/// The ripple over the screen during a seamless scene change, on the scene object
/// "WaterLoadingNode": it shows while the new scene loads under it. GameSceneMgr holds the client
/// still once that load is over (WeiMianLoadingComplate; a reconnect's load is not held); after
/// SHOW_TIME seconds at least, the ripple then ends the change: the scene is set up
/// (DoLoadingComplate) and the client runs again.
/// </summary>
public class WaterLoading : MonoBehaviour
{
    private const float SHOW_TIME = 1f;

    private static WaterLoading mInstance;

    public static WaterLoading Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject node = GameObject.Find("WaterLoadingNode");
                mInstance = node.GetComponent<WaterLoading>();
                if (mInstance == null)
                {
                    mInstance = node.AddComponent<WaterLoading>();
                }
            }
            return mInstance;
        }
    }

    private float mLeft;
    private bool mReconnect;

    public void ShowWaterLoading()
    {
        mLeft = SHOW_TIME;
        mReconnect = GameSceneMgr.Instance.mIsReconnect;
        gameObject.SetActive(true);
    }

    void Update()
    {
        mLeft -= Time.deltaTime;
        bool loaded = mReconnect ? !GameSceneMgr.Instance.mIsReconnect : BattleRun.PauseClient;
        if (mLeft <= 0 && loaded)
        {
            gameObject.SetActive(false);
            GameSceneMgr.Instance.DoLoadingComplate();
            BattleRun.PauseClient = false;
        }
    }
}
