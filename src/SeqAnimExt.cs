/*
 * Plays a queue of animation steps one after another. It uses the delegates set by its owner:
 * PlayAnim to start a step and IsAnimPlaying to detect when a step ended early. Sequences and
 * their step data come from static object pools; CreateSeqAnim hands out a reset instance, and
 * ReleaseSeqAnim returns it to the pool. Each update pops the next step once the current one's
 * duration has run out or its clip has stopped. When the queue is empty the sequence disposes
 * itself. On dispose, OnFinish reports whether every step was consumed.
 */
using System;
using UnityEngine;

public class SeqAnimExt : CommonAIClient.Unity.Battle.SeqAnim {

    public Action<bool> OnFinish;
    public Func<string, bool> IsAnimPlaying;

    AnimDataExt mLastData = null;

    static CommonLang.ObjectPool<SeqAnimExt> gSeqAnimPool = new CommonLang.ObjectPool<SeqAnimExt>();
    public static SeqAnimExt CreateSeqAnim(){
        var ret = gSeqAnimPool.Get();
        ret.Reset();
        return ret;
    }
    public static void ReleaseSeqAnim(SeqAnimExt seqAnim){
        if(seqAnim != null){
            gSeqAnimPool.Release(seqAnim);
        }else{
            Debug.LogWarning("release a null seq anim!");
        }
    }

    static CommonLang.ObjectPool<AnimDataExt> gAnimDataPool = new CommonLang.ObjectPool<AnimDataExt>();
    public static AnimDataExt CreateAnimData(){
        var ret = gAnimDataPool.Get();
        ret.Reset();
        return ret;
    }
    public static void ReleaseAnimData(AnimDataExt animData){
        if(animData != null){
            gAnimDataPool.Release(animData);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        mDuration -= deltaTime;
        // The next step starts when no step has started yet, when the current step's time is used
        // up, or when its clip stopped early.
        if(mLastData == null || mDuration <= 0f || !IsAnimPlaying(mLastData.name)){
            if (mSeqAnim.Count == 0) {
                Dispose();
            }else{
                mLastData = mSeqAnim[0] as AnimDataExt;
                mSeqAnim.RemoveAt(0);
                // For example, a step with duration 0.5 plays for 0.5 seconds of updates unless
                // IsAnimPlaying reports it stopped sooner.
                mDuration = mLastData.duration;
                PlayAnim(mLastData.name, mLastData.crossFade, mLastData.wrapMode, mLastData.speed);
            }
        }
    }

    public void Reset() {
        mDisposed = false;
        IsAnimPlaying = null;
        OnFinish = null;
        mLastData = null;
        for (int i = 0; i < mSeqAnim.Count; i++) {
            // Pending steps go back to the data pool before the list is cleared.
            ReleaseAnimData(mSeqAnim[i] as AnimDataExt);
        }
        mSeqAnim.Clear();
        PlayAnim = null;
    }

    protected override void OnDispose() {
        IsAnimPlaying = null;
        if (OnFinish != null) {
            // Reports true when the sequence ended with no steps left, and false when it was
            // disposed with steps still pending.
            OnFinish(mSeqAnim.Count == 0);
            OnFinish = null;
        }
        for (int i = 0; i < mSeqAnim.Count; i++) {
            ReleaseAnimData(mSeqAnim[i] as AnimDataExt);
        }
        mSeqAnim.Clear();
        mLastData = null;
        PlayAnim = null;
    }
}
