/*
 * Plays sound effects, positional sounds, voice lines and looping background music from asset
 * bundles. Each clip is loaded through a per-name TianyuSoundResLoader cached in one of two maps.
 * Every Play method follows the same path: fetch or create the loader, play its clip at once if
 * loading has finished, otherwise queue the play as a load callback, and start loading if it has
 * not started. Background music changes by fading the current track out on a coroutine hosted by
 * GameGlobal before swapping clips. The instance is a lazily created singleton reached through
 * Init or GetTianyuInstance.
 */
using CommonUI.Sound;
using CommonUnity3D.MFUnity.LoadUtil;
using Debuger;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TianyuSoundManager : SoundManager
{
    private const string FILEPATH = "/res/sound/";
    private string mCurrntVoiceName;//正在播放的语音名
    private string mCurrntSoundName;
    private string mCurrnt3dSoundName;

    private string mCurrentBGMName;
    private string mPrevBGMName;

    private const string SOUND_SOURCE = "sound_Source";
    private const string BGM_SOURCE = "BGM_Source";
    private const string VOICE_SOURCE = "Voice_Source";


    /// <summary>
    /// Loaders are keyed by exact asset name; AddMap decides which map a name goes in, and each map
    /// holds one loader per name.
    /// </summary>
    private Dictionary<string, TianyuSoundResLoader> mDynamicMap = new Dictionary<string, TianyuSoundResLoader>();
    private Dictionary<string, TianyuSoundResLoader> mStaticMap = new Dictionary<string, TianyuSoundResLoader>();
    private List<string> mTempKeys = new List<string>();

    TianyuSoundResLoader mCurLoader;

    private Coroutine mBgmCoroutine;
    private StringBuilder sb = new StringBuilder();
    AudioSource mClipSource;
    AudioSource mVoiceSource;

    AudioSource mBGMSource;

    private static TianyuSoundManager mTianyuInstance;


    /// <summary>
    /// Ten pooled sources for positional sounds, keyed 0 to 9 and filled by init3dSound;
    /// playNowIndex picks the next key.
    /// </summary>
    Dictionary<int, AudioSource> m3dClipSource = new Dictionary<int, AudioSource>();

    private int playNowIndex = 0;
    /// <summary>
    /// Private, so instances come only from Init or GetTianyuInstance; the constructor publishes
    /// the static instance itself, which is why those callers discard the result of new.
    /// </summary>
    private TianyuSoundManager()
    {
        mTianyuInstance = this;
    }
    static string DEFAULT_SOUND = "/res/sound/static/ui_anniu.assetBundles";
    public static string DEFAULT_BGM = "/res/sound/dynamic/bgm/music_zhucheng.assetBundles";
    public static float Default_BGM_Value = 0.8f;
    static public void Init()
    {
        if (mTianyuInstance == null)
        {
            new TianyuSoundManager();
        }
    }

    public static TianyuSoundManager GetTianyuInstance()
    {
        if (mTianyuInstance == null)
        {
            new TianyuSoundManager();
        }
        return mTianyuInstance;
    }

    public void init3dSound()
    {
        m3dClipSource.Clear();
        // Must run before Play3DSound; with an empty pool every positional sound logs an error and
        // stays silent. The sources are created as 2D and switched to 3D settings in
        // NextPositionalSource.
        for (int i = 0; i < 10; i++)
        {
            m3dClipSource.Add(i, SoundUtility.Get2DAudioSource(SOUND_SOURCE));
        }
    }
    public override void PlaySound(string name)
    {
        PlaySound(name, false, false);
    }

    public void stopPlaySound()
    {
        if (mClipSource != null)
        {
            mClipSource.Stop();
        }
    }

    public void PlaySound(string name, bool loadABAsync = false, bool loadAssetAsync = false)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        mCurrntSoundName = name;

        mCurLoader = AddMap(name, Vector3.zero);

        if (mCurLoader == null)
        {
            Debugger.Log("CreateLoad TianyuSoundResLoader Error");
            return;
        }

        // Once loading has finished, the cached clip plays immediately; while it is still loading,
        // PlayOneShot is queued on the loader, so each call made during one load plays once when
        // it completes.
        if (mCurLoader.IsFinish())
        {
            PlayOneShot(mCurLoader.GetAudioClip(), Vector3.zero);
        }
        else
        {
            mCurLoader.AddCallBack(PlayOneShot);
        }

        // mIsLoading is never reset, so a loader loads at most once; a failed load leaves a
        // finished loader with no clip, and later plays of that name stay silent.
        if (!mCurLoader.IsLoading())
        {
            mCurLoader.Load(loadABAsync, loadAssetAsync);
        }
    }

    public void PlayVoice(string name)
    {
        // A repeat of the current voice name is ignored, even when that voice has already finished
        // playing.
        if (string.IsNullOrEmpty(name) || mCurrntVoiceName == name)
        {
            return;
        }

        if (!string.IsNullOrEmpty(mCurrntVoiceName))
        {
            // The previous voice's loader is disposed, destroying its clip, before the new voice
            // is requested.
            RemoveDynamicMap(mCurrntVoiceName);
        }

        mCurrntVoiceName = name;

        mCurLoader = AddMap(name, Vector3.zero);

        if (mCurLoader == null)
        {
            Debugger.Log("CreateLoad TianyuSoundResLoader Error");
            return;
        }

        if (mCurLoader.IsFinish())
        {
            PlayAtVoiceSource(mCurLoader.GetAudioClip(), Vector3.zero);
        }
        else
        {
            mCurLoader.AddCallBack(PlayAtVoiceSource);
        }

        if (!mCurLoader.IsLoading())
        {
            mCurLoader.Load(false, false);
        }
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public void PlayBGM(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // The comparison ignores case, so the same track under different casing does not restart.
        if (string.Compare(name, mCurrentBGMName, true) == 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(mCurrentBGMName))
        {
            // The outgoing track is remembered so FadeBGM can release its loader and bundle after
            // the fade.
            mPrevBGMName = mCurrentBGMName;
        }
        mCurrentBGMName = name;
        Debuger.Debugger.Log("CreateLoad TianyuSoundResLoader mCurrentBGMName:" + mCurrentBGMName);
        mCurLoader = AddMap(name, Vector3.zero);
        if (mCurLoader == null)
        {
            Debuger.Debugger.Log("CreateLoad TianyuSoundResLoader Error:" + name);
            return;
        }

        if (mCurLoader.IsFinish())
        {
            PlayBGM(mCurLoader.GetAudioClip(), Vector3.zero);
        }
        else
        {
            mCurLoader.AddCallBack(PlayBGM);
        }

        if (!mCurLoader.IsLoading())
        {
            mCurLoader.Load(false, false);
        }

    }

    public override string GetDefaultBtnSound()
    {
        return DEFAULT_SOUND;
    }

    TianyuSoundResLoader AddMap(string name, Vector3 vec)
    {
        TianyuSoundResLoader loader = null;
        // Case-sensitive substring test on the full name, e.g.
        // "/res/sound/dynamic/bgm/music_zhucheng.assetBundles" contains "bgm" and goes to the
        // static map.
        if (name.Contains("bgm") || name.Contains("uisound"))
        {
            loader = AddStaticMap(name, vec);
        }
        else
        {
            loader = AddDynamicMap(name, vec);
        }
        return loader;
    }

    TianyuSoundResLoader AddDynamicMap(string name, Vector3 vec)
    {
        TianyuSoundResLoader loader = null;
        if (mDynamicMap.TryGetValue(name, out loader))
        {
            return loader;
        }
        loader = CreateSoundResLoader(name, vec);
        mDynamicMap.Add(name, loader);
        return loader;
    }

    TianyuSoundResLoader AddStaticMap(string name, Vector3 vec)
    {
        TianyuSoundResLoader loader = null;
        if (mStaticMap.TryGetValue(name, out loader))
        {
            return loader;
        }
        loader = CreateSoundResLoader(name, vec);
        mStaticMap.Add(name, loader);
        return loader;
    }

    TianyuSoundResLoader CreateSoundResLoader(string name, Vector3 vec)
    {
        return new TianyuSoundResLoader(name, vec);
    }



    private void PlayOneShot(AudioClip ac, Vector3 pos)
    {
        if (ac == null)
        {
            return;
        }

        // When game setting 13 reads zero, effects are dropped; the same check gates positional
        // sounds and voice.
        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(13) == 0)
        {
            return;
        }
        if (mClipSource == null)
        {
            mClipSource = SoundUtility.Get2DAudioSource(SOUND_SOURCE);
        }

        // One shared 2D source is used, and PlayOneShot lets overlapping effects mix on it at a
        // fixed 0.6 volume.
        if (mClipSource != null)
        {
            mClipSource.volume = 0.6f;
            mClipSource.spatialBlend = 0f;
            mClipSource.PlayOneShot(ac);
        }
    }


    public override void Play3DSound(string name, float x, float y, float z)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        mCurrnt3dSoundName = name;
        Vector3 vec = new Vector3(x, y, z);
        mCurLoader = AddMap(name, vec);

        if (mCurLoader == null)
        {
            Debugger.Log("CreateLoad TianyuSoundResLoader Error");
            return;
        }

        // A finished loader plays at this call's position, but a queued callback receives the
        // position stored when the loader was first created for this name, not this call's x, y,
        // z.
        if (mCurLoader.IsFinish())
        {
            PlayOneShot3d(mCurLoader.GetAudioClip(), vec);
        }
        else
        {
            mCurLoader.AddCallBack(PlayOneShot3d);
        }

        if (!mCurLoader.IsLoading())
        {
            mCurLoader.Load(false, false);
        }
    }


    private AudioSource NextPositionalSource()
    {
        AudioSource audios = null;
        // This takes the next slot round-robin without checking whether it is playing, so an
        // eleventh overlapping sound reuses the oldest source.
        m3dClipSource.TryGetValue(playNowIndex, out audios);

        if (audios != null)
        {
            audios.volume = 0.6f;
            audios.spatialBlend = 1f;
            audios.minDistance = 1.0f;
            audios.maxDistance = 32.0f;
            audios.rolloffMode = UnityEngine.AudioRolloffMode.Linear;
            return audios;
        }

        Debugger.Log("checkIsPlaying ===erroro==="+playNowIndex);
        return null;
    }

    private void PlayOneShot3d(AudioClip ac, Vector3 pos)
    {
        if (ac == null)
        {
            return;
        }

        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(13) == 0)
        {
            return;
        }

        AudioSource source = NextPositionalSource();

        if (source != null)
        {
            source.transform.position = pos;


            source.PlayOneShot(ac);
        }


        // The index advances even when no source was found and cycles 0 to 9, e.g. after slot 9 it
        // returns to 0.
        playNowIndex++;
        if (playNowIndex > 9)
        {
            playNowIndex = 0;
        }

    }

    private void PlayAtVoiceSource(AudioClip ac, Vector3 vec)
    {
        if (ac == null)
        {
            return;
        }
        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(13) == 0)
        {
            return;
        }
        if (mVoiceSource == null)
        {
            mVoiceSource = SoundUtility.Get2DAudioSource(VOICE_SOURCE);
        }

        if (mVoiceSource != null)
        {

            // Background music is lowered to 0.3 under the voice; ResumeBGM and the end of FadeBGM
            // set it back to Default_BGM_Value.
            setBGMvale(0.3f);
            mVoiceSource.Stop();
            // The clip being replaced is destroyed, not just detached.
            ReleaseClip(mVoiceSource);
            mVoiceSource.clip = ac;
            mVoiceSource.Play();
        }
    }

    private void RemoveStaticMap(string key)
    {
        TianyuSoundResLoader value;
        if (!string.IsNullOrEmpty(key) && mStaticMap.TryGetValue(key, out value))
        {
            value.Dispose(key);
            // Static entries also unload their bundle by lower-cased key; dynamic entries only
            // dispose the loader, whose bundle was already unloaded after loading.
            MFUnityAssetBundleManager.GetInstance().UnloadAssetBundle(key.ToLower(), true, true);
            mStaticMap.Remove(key);
        }
    }

    public void RemoveDynamicMap(string key)
    {
        TianyuSoundResLoader value;
        if (!string.IsNullOrEmpty(key) && mDynamicMap.TryGetValue(key, out value))
        {
            value.Dispose(key);
            mDynamicMap.Remove(key);
        }
    }

    void PlayBGM(AudioClip ac, Vector3 vec)
    {
        if (ac == null)
        {
            return;
        }
        if (mBGMSource == null)
        {
            mBGMSource = SoundUtility.Get2DAudioSource(BGM_SOURCE);
            // A new source starts silent, so the first FadeBGM skips its fade-out loop and goes
            // straight to the new clip.
            mBGMSource.volume = 0;
            mBGMSource.loop = true;
        }

        // Stopping a fade midway leaves the volume partly lowered, and the new fade continues from
        // that level.
        if (mBgmCoroutine != null)
        {
            GameGlobal.Instance.StopCoroutine(mBgmCoroutine);
            mBgmCoroutine = null;
        }

        mBgmCoroutine = GameGlobal.Instance.StartCoroutine(FadeBGM(ac, 2.0f));
    }





    public IEnumerator FadeBGM(AudioClip ac, float FadeTime)
    {
        while (mBGMSource.volume > 0)
        {
            // Volume drops by Default_BGM_Value per FadeTime seconds, e.g. 0.8 over 2 s is 0.4 per
            // second, so full volume fades out in 2 s and the lowered 0.3 in 0.75 s; the loop ends
            // once volume reaches zero.
            mBGMSource.volume -= Default_BGM_Value * Time.deltaTime / FadeTime;
            yield return null;
        }

        RemoveStaticMap(mPrevBGMName);

        //释放音效文件
        mBGMSource.Stop();
        // Both the previous track's loader and the source's current clip are released before the
        // new clip is assigned.
        Object.DestroyImmediate(mBGMSource.clip, true);
        //播放音效文件

        mBGMSource.clip = ac;

        mBGMSource.volume = Default_BGM_Value;

        // Game setting 12 gates playback; when it is zero, the new clip is assigned at full volume
        // but is not started.
        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(12) != 0)
        {
            mBGMSource.Play();
        }
    }

    // 停止背景音乐
    public void StopBGM()
    {
        if (mBGMSource == null)
        {
            return;
        }
        mBGMSource.Stop();
    }

    /// <summary>
    /// 停止语音
    /// </summary>
    public void StopVoice()
    {
        if (mVoiceSource != null)
        {
            mVoiceSource.Stop();
        }
    }

    // 暂停背景音乐
    public void PauseBGM()
    {
        if (mBGMSource == null)
        {
            return;
        }
        mBGMSource.Pause();
    }

    public void setBGMvale(float va)
    {
        if (mBGMSource == null)
        {
            return;
        }
        mBGMSource.volume = va;
    }
    // 继续播放背景音乐
    public void ResumeBGM()
    {
        if (mBGMSource == null)
        {
            return;
        }
        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(12) == 0)
        {
            return;
        }
        // A source whose clip was released while its track name is still known reloads that track;
        // clearing mCurrentBGMName first keeps PlayBGM from rejecting it as the same track.
        if (mBGMSource.clip == null && !string.IsNullOrEmpty(mCurrentBGMName))
        {
            string name = mCurrentBGMName;
            mCurrentBGMName = string.Empty;
            PlayBGM(name);
        }
        else if (!mBGMSource.isPlaying)
        {
            mBGMSource.Play();
        }

        mBGMSource.volume = Default_BGM_Value;
    }

    private void CleanDynamicMap()
    {
        Debugger.Log("释放音效完成1");
        // The keys are copied because RemoveDynamicMap removes from the dictionary being iterated.
        List<string> keys = new List<string>(mDynamicMap.Keys);
        foreach (string key in keys)
        {
            RemoveDynamicMap(key);
        }
        Debugger.Log("释放音效完成2");
        mDynamicMap.Clear();
    }

    private void CleanStaticMap()
    {
        Debugger.Log("释放音效完成3");
        List<string> keys = new List<string>(mStaticMap.Keys);
        foreach (string key in keys)
        {
            // Music loaders are not disposed, so the playing track's clip survives; Clear still
            // forgets them, so the next request for that track builds a new loader.
            if (key.IndexOf("bgm") == -1)
            {
                RemoveStaticMap(key);
            }
        }
        mStaticMap.Clear();
    }

    private void ReleaseClip(AudioSource audios)
    {
        if (audios == null || audios.clip == null)
        {
            return;
        }
        Object.DestroyImmediate(audios.clip, true);
    }

    public void CleanVoice()
    {
        ReleaseClip(mVoiceSource);
        RemoveDynamicMap(mCurrntVoiceName);
    }

    public void CleanResourceMap(bool cleanDynamic, bool cleanStatic)
    {
        if (cleanDynamic)
        {
            CleanDynamicMap();
        }

        if (cleanStatic)
        {
            CleanStaticMap();
        }
        // Voice is released on every call, whatever the two flags are; mCurrentBGMName is kept, so
        // a request for the same music is still skipped.
        CleanVoice();
        mCurrntVoiceName = null;
        mCurrntSoundName = null;
        mPrevBGMName = null;
    }

    /// <summary>
    /// Wraps one asset load: callbacks added before completion fire once with the clip and the
    /// stored position and are then cleared; after completion, callers read GetAudioClip directly.
    /// </summary>
    internal class TianyuSoundResLoader
    {
        public delegate void TianyuSoundResLoaderCallBack(AudioClip ac, Vector3 vec);

        AudioClip mClip;

        bool mLoadFinsih;

        public TianyuSoundResLoaderCallBack mLoadCallBack;

        public bool mIsLoading;

        public Vector3 mVec = Vector3.zero;

        public TianyuSoundResLoader(string url, Vector3 vec)
        {
            mVec = vec;
            init(url);
        }

        public TianyuSoundResLoader(string url)
        {
            init(url);
        }

        public string ClipUrl { get; private set; }

        private void init(string url)
        {
            ClipUrl = url;
            CreateAssetbundleLoader();
        }

        public void AddCallBack(TianyuSoundResLoaderCallBack cb)
        {
            mLoadCallBack += cb;
        }

        public void Load(bool loadABAsync = true, bool loadUnityObjAsync = true)
        {
            MFUnityAssetBundleManager.GetInstance().LoadAsset(ClipUrl, loadABAsync, loadUnityObjAsync, OnLoadCallBack);
            mIsLoading = true;
        }

        public bool IsLoading()
        {
            return mIsLoading;
        }

        private void CreateAssetbundleLoader()
        {

        }

        private void OnLoadCallBack(string name, Object o, object userdata, bool isLoadOK)
        {
            if (isLoadOK)
            {
                mClip = o as AudioClip;
                // On success the clip is kept and its bundle is unloaded at once by lower-cased
                // url; on failure mClip stays null.
                MFUnityAssetBundleManager.GetInstance().UnloadAssetBundleImmediate(ClipUrl.ToLower(), false, false);
            }
            else
            {
                Debugger.LogError("TianyuSoundResLoader loadResError:" + this.ClipUrl);
            }
            doCallBack(mClip);
            mLoadFinsih = true;
        }

        private void doCallBack(AudioClip ac)
        {
            // A null clip discards the queued callbacks without calling them, so a failed load
            // plays nothing.
            if (ac == null)
            {
                mLoadCallBack = null;
                return;
            }
            if (mLoadCallBack != null)
            {
                mLoadCallBack(ac, mVec);
                mLoadCallBack = null;
            }
        }

        /// <summary>
        /// Destroys the clip and drops pending callbacks; the finished flag is left as it is.
        /// </summary>
        public void Dispose(string name)
        {
            if (mClip != null)
            {
                Object.DestroyImmediate(mClip, true);
                mClip = null;
            }

            mLoadCallBack = null;
        }

        public bool IsFinish()
        {
            return mLoadFinsih;
        }

        public AudioClip GetAudioClip()
        {
            return mClip;
        }
    }

    #region

    /// <summary>
    /// 声音枚举
    /// </summary>
    public enum SOUND
    {
        MUSIC_OFF = 0,
        MUSIC_ON = 1
    }

    #endregion
}
