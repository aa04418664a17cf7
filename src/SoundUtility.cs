using UnityEngine;

/// <summary>
/// Lives on GameGlobal's object and holds the game's 2D audio sources, so they last across scenes.
/// </summary>
public class SoundUtility : MonoBehaviour
{
    private static SoundUtility mInstance;

    void Awake()
    {
        mInstance = this;
    }

    /// <summary>A new non-positional audio source on a child object named name.</summary>
    public static AudioSource Get2DAudioSource(string name)
    {
        GameObject holder = new GameObject(name);
        if (mInstance != null)
        {
            holder.transform.SetParent(mInstance.transform, false);
        }
        else
        {
            DontDestroyOnLoad(holder);
        }
        AudioSource source = holder.AddComponent<AudioSource>();
        source.spatialBlend = 0;
        source.loop = false;
        return source;
    }
}
