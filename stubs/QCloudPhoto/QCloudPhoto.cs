// Stand-in for the cloud photo download manager (QCloudPhoto): a service that is not reached; it
// downloads nothing. See README.

public class QCloudPhoto
{
    private static QCloudPhoto sInstance;

    public static QCloudPhoto Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new QCloudPhoto();
            }
            return sInstance;
        }
    }

    /// <summary>Starts the automatic photo downloads: there is no photo store here.</summary>
    public void Init()
    {
        UnityEngine.Debug.Log("QCloudPhoto: no photo store, nothing to download");
    }
}
