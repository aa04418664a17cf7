using System.Collections.Generic;
using Assets.Scripts.Game.Story.Action;

namespace Assets.Scripts.Game.Story
{
    /// <summary>
    /// Plays a story: the steps (StoryAction) its Lua script adds with AddAction, in order. A step
    /// is loaded when added and started in its turn; it then runs (OnUpdate every frame) until it
    /// is ended, is stopped and goes back to its pool. Steps start one after another in the same
    /// frame, so they run side by side, except that a Wait holds the next steps back until it ends.
    /// When every step has ended the story is over and its handler is told so (ExitStory).
    /// BattleStoryManager ticks the player every frame.
    /// </summary>
    public class StoryPlayer : StoryEngineBase
    {
        private static StoryPlayer gInstance;

        public static StoryPlayer GetInstance()
        {
            if (gInstance == null)
            {
                gInstance = new StoryPlayer();
            }
            return gInstance;
        }

        private readonly Queue<StoryAction> mPending = new Queue<StoryAction>();
        private readonly List<StoryAction> mRunning = new List<StoryAction>();
        private StoryAction mWaiting;
        private string mScript;
        private bool mScriptState;

        /// <summary>The story being played (told when it enters and leaves script mode).</summary>
        public IStoryManager StoryHandler { get; private set; }

        /// <summary>
        /// Plays the story of a Lua script: its Lua side (PlayStory) adds the script's steps. A story
        /// still playing is ended first.
        /// </summary>
        public void PlayStory(string script, IStoryManager handler)
        {
            if (mScript != null)
            {
                IStoryManager old = StoryHandler;
                Dispose();
                if (old != null)
                {
                    old.ExitStory();
                }
            }
            mScript = script;
            StoryHandler = handler;
            luaFunction.Instance.doLuaFunction("PlayStory", script);
        }

        /// <summary>Adds the next step of the story.</summary>
        public void AddAction(StoryAction action)
        {
            action.OnLoad(this);
            mPending.Enqueue(action);
        }

        public void Update()
        {
            if (mScript == null)
            {
                return;
            }
            while (mWaiting == null && mPending.Count > 0)
            {
                StoryAction action = mPending.Dequeue();
                action.OnStart(this);
                if (action is Wait)
                {
                    mWaiting = action;
                }
                else
                {
                    mRunning.Add(action);
                }
            }
            foreach (StoryAction action in mRunning.ToArray())
            {
                if (!action.IsEnd())
                {
                    action.OnUpdate(this);
                }
                if (action.IsEnd() && mRunning.Remove(action))
                {
                    Stop(action);
                }
            }
            if (mWaiting != null)
            {
                StoryAction waiting = mWaiting;
                if (!waiting.IsEnd())
                {
                    waiting.OnUpdate(this);
                }
                if (waiting.IsEnd() && mWaiting == waiting)
                {
                    mWaiting = null;
                    Stop(waiting);
                }
            }
            if (mScript != null && mWaiting == null && mPending.Count == 0 && mRunning.Count == 0)
            {
                IStoryManager handler = StoryHandler;
                mScript = null;
                StoryHandler = null;
                mScriptState = false;
                if (handler != null)
                {
                    handler.ExitStory();
                }
            }
        }

        private void Stop(StoryAction action)
        {
            action.OnStop(this);
            StoryAction.PushStroyAction(ref action);
        }

        /// <summary>Script mode: the story has taken the scene over (TalkStart until TalkEnd).</summary>
        public void SetScriptState(bool state)
        {
            mScriptState = state;
        }

        /// <summary>The name of the script being played (null when none).</summary>
        public string GetScript()
        {
            return mScript;
        }

        /// <summary>The steps running now, a Wait holding the story back not counted.</summary>
        public int GetRunningActionCount()
        {
            return mRunning.Count;
        }

        /// <summary>A story is being played.</summary>
        public bool GetStoryIsRunnting()
        {
            return mScript != null;
        }

        /// <summary>The story playing is in script mode.</summary>
        public bool GetStoryIsRunnting1()
        {
            return mScript != null && mScriptState;
        }

        public bool isDoingStory(string script)
        {
            return mScript != null && mScript == script;
        }

        /// <summary>Ends the story being played at once, its steps ended and stopped; its handler is not told.</summary>
        public void Dispose()
        {
            foreach (StoryAction action in mRunning.ToArray())
            {
                action.Dispose();
                Stop(action);
            }
            mRunning.Clear();
            if (mWaiting != null)
            {
                StoryAction waiting = mWaiting;
                mWaiting = null;
                waiting.Dispose();
                Stop(waiting);
            }
            while (mPending.Count > 0)
            {
                StoryAction action = mPending.Dequeue();
                StoryAction.PushStroyAction(ref action);
            }
            mScript = null;
            StoryHandler = null;
            mScriptState = false;
        }

        /// <summary>Ends the story and lets the player go (the scene is left); the next GetInstance makes a new one.</summary>
        public void Release()
        {
            Dispose();
            if (gInstance == this)
            {
                gInstance = null;
            }
        }
    }
}
