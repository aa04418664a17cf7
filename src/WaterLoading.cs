using UnityEngine;

/// <summary>
/// The ripple over the screen during a seamless scene change, on the scene object
/// "WaterLoadingNode": shown for SHOW_TIME seconds, then hidden again.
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

    public void ShowWaterLoading()
    {
        mLeft = SHOW_TIME;
        gameObject.SetActive(true);
    }

    void Update()
    {
        mLeft -= Time.deltaTime;
        if (mLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
