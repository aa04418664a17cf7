/*
 * Runs one visual effect built from child renderers, particle systems, legacy Animations and
 * Animators, restarting them together. While started, it checks every 0.1 seconds of FixedUpdate
 * time whether every part has finished, and if so passes the object to
 * AssetBoundleLoader.RemoveObject. Child components are looked up on first use and cached in
 * lists. TryToPlay and the Play overloads reset the timing flags and start playback, either at
 * once or after a coroutine delay. The pause, resume and stop methods switch the cached parts by
 * hand, and the isStop and isUnload flags limit removal to once per play.
 */
using SDK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitEffectMono : MonoBehaviour
{
    /// <summary>
    /// Seconds DoPlay waits before PlayNow.
    /// </summary>
    float delay;
    /// <summary>
    /// Overrides every particle system's start lifetime unless it is near zero; see PlayParticles.
    /// </summary>
    float last;
    /// <summary>
    /// Seconds after which FixedUpdate detaches the object from its parent; 0 or less turns this
    /// off.
    /// </summary>
    float deleteParent;
    float m_time;
    float timeCount;
    /// <summary>
    /// Largest startLifetime plus duration over the particle systems, compared with timeCount in
    /// CheckDestroy.
    /// </summary>
    float particleTime;
    bool isStart;
    bool isStop;
    float check_count;
    public string name;
    public bool playOnStart = true;
    public bool destroyWhenEnding = true;
    public int LoadID;
    public bool isUnload;
    private List<ParticleSystem> cachedParticleSystem;
    private List<MeshRenderer> cachedMeshRenderer;
    private List<SkinnedMeshRenderer> cachedSkinnedMeshRenderer;
    private List<TrailRenderer> cachedTrailRenderer;
    private List<Animation> cachedAnimations;
    private List<Animator> cachedAnimator;
    List<int> list = new List<int>();
    public bool isLoading = true;

    /// <summary>
    /// Each getter fills its cache on first call using GetComponentsInChildren, which includes the
    /// object itself but skips inactive children. Parts that are inactive or added later are
    /// therefore not in the list, and no shown code resets the caches.
    /// </summary>
    List<ParticleSystem> getParticleSystems()
    {
        if (cachedParticleSystem == null)
        {
            ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
            cachedParticleSystem = new List<ParticleSystem>(particles);
        }
        return cachedParticleSystem;
    }

    List<MeshRenderer> getMeshRenderers()
    {
        if (cachedMeshRenderer == null)
        {
            MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            cachedMeshRenderer = new List<MeshRenderer>(meshRenderers);
        }
        return cachedMeshRenderer;
    }

    List<SkinnedMeshRenderer> getSkinnedMeshRenderers()
    {
        if (cachedSkinnedMeshRenderer == null)
        {
            SkinnedMeshRenderer[] skinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            cachedSkinnedMeshRenderer = new List<SkinnedMeshRenderer>(skinnedMeshRenderers);
        }
        return cachedSkinnedMeshRenderer;
    }

    List<TrailRenderer> getTrailRenderers()
    {
        if (cachedTrailRenderer == null)
        {
            TrailRenderer[] trailRenderers = gameObject.GetComponentsInChildren<TrailRenderer>();
            cachedTrailRenderer = new List<TrailRenderer>(trailRenderers);
        }
        return cachedTrailRenderer;

    }
    List<Animator> getAnimators()
    {
        if (cachedAnimator == null)
        {
            Animator[] animators = gameObject.GetComponentsInChildren<Animator>();
            cachedAnimator = new List<Animator>(animators);
        }
        return cachedAnimator;
    }

    List<Animation> getAnimations()
    {
        if (cachedAnimations == null)
        {
            Animation[] animations = gameObject.GetComponentsInChildren<Animation>();
            cachedAnimations = new List<Animation>(animations);
        }
        return cachedAnimations;
    }

    public bool DestroyWhenEnding
    {
        set { this.destroyWhenEnding = value; }
    }

    void Awake()
    {

    }

    void Start()
    {
    }

    /// <summary>
    /// Called once with this object just before it goes to AssetBoundleLoader.RemoveObject.
    /// </summary>
    public delegate void OnRemoveBeforeHandle(GameObject obj);
    private OnRemoveBeforeHandle mRemoveBeforeCallback;

    /// <summary>
    /// Sets the lifetime override and the removal callback, then restarts. The callback replaces
    /// any earlier one, and null removes it.
    /// </summary>
    public void TryToPlay(float _last, OnRemoveBeforeHandle handle = null)
    {
        last = _last;
        mRemoveBeforeCallback = handle;
        TryToPlay();
    }

    public void TryToPlay()
    {
        isUnload = false;
        // Deactivating here and reactivating in PlayNow gives the object a disable/enable cycle on
        // each restart. The restart ignores any delay.
        gameObject.SetActive(false);
        m_time = 0f;
        timeCount = 0f;
        isStart = false;
        isStop = false;
        check_count = 0f;
        Play();
    }


    void DisableAll()
    {
        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<TrailRenderer> list = getTrailRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }

    }

  
    void FixedUpdate()
    {
        //延迟删除父节点:
        if (deleteParent > 0)
        {
            m_time += Time.deltaTime;
            if (m_time > deleteParent)
            {
                // MaxValue keeps deleteParent positive but out of reach, so the parent is cleared
                // only once.
                deleteParent = float.MaxValue;
                transform.parent = null;
            }
        }

        if (isStart)
        {
            timeCount += Time.deltaTime;
            check_count += Time.deltaTime;
            if (check_count >= 0.1f)
            {
                // Checks run in 0.1 second slices, so removal can trail the true end by about that
                // much.
                check_count = 0f;
                RemoveEffect();
            }
        }
    }



    public void RemoveEffect()
    {
        // isStop and isUnload are reset by every Play overload and by TryToPlay, so each play
        // removes the object at most once.
        if (destroyWhenEnding && !isStop && CheckDestroy())
        {
            isStop = true;
            if (!isUnload)
            {
                isUnload = true;
                // The callback is cleared after use; a later play not started through
                // TryToPlay(_last, handle) runs none.
                if (mRemoveBeforeCallback != null)
                {
                    mRemoveBeforeCallback(gameObject);
                    mRemoveBeforeCallback = null;
                }
                AssetBoundleLoader.RemoveObject(gameObject);
            }
            
        }
    }

    /// <summary>
    /// Flags reset at once, but isStart stays false until the coroutine reaches PlayNow, so no end
    /// checks run during the delay.
    /// </summary>
    public void Play(float _delay, float _last)
    {
        this.delay = _delay;
        this.last = _last;
        isStart = false;
        isStop = false;
        isUnload = false;
        timeCount = 0f;
        check_count = 0f;
        StartCoroutine(DoPlay());
    }

    public void Play(float _delay)
    {
        this.delay = _delay;
        isStart = false;
        isStop = false;
        isUnload = false;
        timeCount = 0f;
        check_count = 0f;
        StartCoroutine(DoPlay());
    }

    /// <summary>
    /// Plays immediately without resetting flags or timers; TryToPlay resets them before calling
    /// this.
    /// </summary>
    public void Play()
    {
        delay = 0f;
        PlayNow();
    }

    private void PlayNow()
    {
        // The object is activated before the parts are played, so a first call to the getters sees
        // an active hierarchy.
        isStart = true;
        gameObject.SetActive(true);
        PlayAnimation();
        PlayParticles();
    }

    IEnumerator DoPlay()
    {
        yield return new WaitForSeconds(delay);
        PlayNow();
    }

    /// <summary>
    /// Re-enables every renderer, and rewinds and plays any legacy Animation sitting on the same
    /// object as a mesh or skinned mesh renderer. Animators are re-enabled at speed 1, undoing
    /// StopEffect.
    /// </summary>
    void PlayAnimation()
    {
        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
                Animation ani = list[i].gameObject.GetComponent<Animation>();
                if (ani != null)
                {
                    ani.Rewind();
                    ani.Play();
                }
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
                Animation ani = list[i].gameObject.GetComponent<Animation>();
                if (ani != null)
                {
                    ani.Rewind();
                    ani.Play();
                }
            }
        }
        {
            List<TrailRenderer> list = getTrailRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
            }
        }
        {
            List<Animator> list = getAnimators();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    list[i].enabled = true;
                    list[i].speed = 1;
                }
            }
        }


    }


    /// <summary>
    /// Calls the parameterless TryToPlay, so the lifetime override and removal callback from
    /// earlier are kept.
    /// </summary>
    public void ResetEffect()
    {
        //将所有特效动作从原始位置开始回放

        TryToPlay();
    }

    /// <summary>
    /// particleTime is only ever raised. Example: systems with lifetime 1 and duration 2, and with
    /// lifetime 0.5 and duration 4, give 3 and 4.5, so particleTime is 4.5. With last = 2 they give
    /// 4 and 6, so it becomes 6.
    /// </summary>
    void PlayParticles()
    {
        List<ParticleSystem> list = getParticleSystems();
        for (int i = 0; i < list.Count; ++i)
        {
            if (NotZero(last))
            {
                list[i].startLifetime = last;
            }
            if (particleTime < list[i].startLifetime + list[i].duration)
            {
                particleTime = list[i].startLifetime + list[i].duration;
            }
            list[i].Clear();
            ParticleControl pc = list[i].GetComponent<ParticleControl>();
            if (pc != null)
            {
                pc.Reset();
            }
            list[i].Play();
        }
    }

    /// <summary>
    /// Hides renderers whose legacy Animation has stopped, leaving those without one alone. It also
    /// stops and clears idle particle systems and disables Animators whose layer-0 transition
    /// normalizedTime is 1 or more.
    /// </summary>
    public void CheckDisable()
    {

        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].enabled)
                {
                    Animation ani = list[i].gameObject.GetComponent<Animation>();
                    if (ani != null && !ani.isPlaying)
                    {
                        list[i].enabled = false;
                    }
                }
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].enabled)
                {
                    Animation ani = list[i].gameObject.GetComponent<Animation>();
                    if (ani != null && !ani.isPlaying)
                    {
                        list[i].enabled = false;
                    }
                }
            }
        }

        {
            List<ParticleSystem> list = getParticleSystems();
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].isPlaying)
                {
                    list[i].Stop();
                    list[i].Clear();
                }
            }
        }
        {
            List<Animator> list = getAnimators();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    if (list[i].GetAnimatorTransitionInfo(0).normalizedTime >= 1f)
                    {
                        list[i].enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// isStart is left true, so timeCount keeps growing while paused and CheckDestroy can still end
    /// the effect.
    /// </summary>
    public void pauseEffect()
    {
        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<TrailRenderer> list = getTrailRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<ParticleSystem> list = getParticleSystems();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].Pause();
            }
        }
        {
            List<Animator> list = getAnimators();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    if (list[i].GetAnimatorTransitionInfo(0).normalizedTime >= 1f)
                    {
                        list[i].enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animators disabled by pauseEffect or CheckDisable stay disabled; only their speed is set
    /// back to 1.
    /// </summary>
    public void resumeEffect()
    {
        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
            }
        }
        {
            List<TrailRenderer> list = getTrailRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = true;
            }
        }
        {
            List<ParticleSystem> list = getParticleSystems();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].Play();
            }
        }
        {
            List<Animator> list = getAnimators();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    list[i].speed = 1;
                }
            }
        }
    }

    /// <summary>
    /// An Animator at speed 0 counts as finished in CheckDestroy, so after this only particle time
    /// and legacy Animations can keep the effect alive.
    /// </summary>
    public void StopEffect()
    {
        {
            List<MeshRenderer> list = getMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<SkinnedMeshRenderer> list = getSkinnedMeshRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<TrailRenderer> list = getTrailRenderers();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].enabled = false;
            }
        }
        {
            List<ParticleSystem> list = getParticleSystems();
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].Stop();
                list[i].Clear();
            }
        }
        {
            List<Animator> list = getAnimators();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null)
                {
                    list[i].speed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Returns false while particle systems exist and timeCount is below particleTime, while any
    /// legacy Animation plays, or while any Animator has layer-0 normalizedTime below 1 and
    /// non-zero speed. An effect with none of these parts counts as finished on its first check.
    /// </summary>
    bool CheckDestroy()
    {
        {
            List<ParticleSystem> list = getParticleSystems();
            if (list.Count > 0 && timeCount < particleTime)
            {
                return false;
            }
        }

        {
            List<Animation> list = getAnimations();
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].isPlaying)
                    {
                        return false;
                    }
                }
            }
        }

        {
            List<Animator> list = getAnimators();
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // normalizedTime counts loops, so a looping state passes 1 after its first
                    // full cycle.
                    float current_state_time = list[i].GetCurrentAnimatorStateInfo(0).normalizedTime;
                    //最后一个动画播放完毕了
                    if (current_state_time < 1f && list[i].speed != 0)
                    {
                        return false;
                    }
                }
            }
            
        }
        



        return true;
    }

    /// <summary>
    /// Magnitudes of 0.0001 or less count as zero, so last = 0 keeps each system's own
    /// startLifetime.
    /// </summary>
    bool NotZero(float f)
    {
        return Mathf.Abs(f) > 0.0001f;
    }
}
