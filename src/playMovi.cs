/*
 * Plays a fixed movie file full screen in a coroutine run on GameGlobal.Instance, then, after two
 * end-of-frame waits, calls the callback if one was given.
 */
using System;
using System.Collections;
using UnityEngine;

public class playMovi : MonoBehaviour
{
    void Start()
    {

    }


    private IEnumerator PlayLogoVedio(Action callback)
    {
        Debug.Log("-----------开始播放LOGO视频--------------");
        Handheld.PlayFullScreenMovie("QZLS_Ed_v22.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        yield return new WaitForEndOfFrame(); //wait for hide splash screen done
        yield return new WaitForEndOfFrame(); //wait for game logic run one frame
        Debug.Log("-----------结束播放LOGO视频--------------");
        if (callback != null)
        {
            Debug.Log("-----------播放结束回调--------------");
            callback();
        }
    }

    /// <summary>
    /// The coroutine belongs to GameGlobal.Instance, so it runs even if this component's object is
    /// inactive.
    /// </summary>
    public void play(Action callback)
    {
        GameGlobal.Instance.StartCoroutine(PlayLogoVedio(callback));
    }
}
