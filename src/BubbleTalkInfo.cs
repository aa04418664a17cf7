using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line a unit says in a bubble over its head: it waits its delay, is said (its action played)
/// for its keep time, then the next queued line of the unit follows. Clear stops every bubble
/// when the scene is released.
/// </summary>
public class BubbleTalkInfo
{
    private class Line
    {
        public string Content;
        public string ActionType;
        public int DelayMS;
        public int KeepMS;
    }

    private static readonly List<BubbleTalkInfo> gAll = new List<BubbleTalkInfo>();

    private readonly TianyuAIUnit mUnit;
    private readonly Queue<Line> mLines = new Queue<Line>();
    private Line mLine;
    private int mTime;

    /// <summary>Whether the line is being said now (its delay is over).</summary>
    public bool isPlaying { get; private set; }
    /// <summary>Every line has been said (or the bubble was stopped).</summary>
    public bool IsOver { get; private set; }

    public string Content
    {
        get { return mLine != null ? mLine.Content : null; }
    }

    public BubbleTalkInfo(TianyuAIUnit unit, string content, string actionType, int delayMS, int keepMS)
    {
        mUnit = unit;
        Queue(content, actionType, delayMS, keepMS);
        Next();
        gAll.Add(this);
    }

    public void Queue(string content, string actionType, int delayMS, int keepMS)
    {
        mLines.Enqueue(new Line { Content = content, ActionType = actionType, DelayMS = delayMS, KeepMS = keepMS });
    }

    private void Next()
    {
        isPlaying = false;
        mTime = 0;
        mLine = mLines.Count > 0 ? mLines.Dequeue() : null;
        if (mLine == null)
        {
            Stop();
        }
    }

    public void Update(int deltaMS)
    {
        if (IsOver)
        {
            return;
        }
        mTime += deltaMS;
        if (!isPlaying && mTime >= mLine.DelayMS)
        {
            isPlaying = true;
            mTime = 0;
            // "0" (or nothing) means the unit says the line without an action.
            if (!string.IsNullOrEmpty(mLine.ActionType) && mLine.ActionType != "0" && !mUnit.IsDisposed)
            {
                mUnit.PlayAnim(mLine.ActionType, true, WrapMode.Once);
            }
        }
        else if (isPlaying && mTime >= mLine.KeepMS)
        {
            Next();
        }
    }

    public void Stop()
    {
        isPlaying = false;
        IsOver = true;
        mLine = null;
        mLines.Clear();
        gAll.Remove(this);
    }

    public static void Clear()
    {
        foreach (BubbleTalkInfo b in gAll.ToArray())
        {
            b.Stop();
        }
        gAll.Clear();
    }
}
