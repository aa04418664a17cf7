/*
 * Shows a battle unit whose visible model can be replaced by stacked avatar models, such as those
 * a Buff adds. Avatars are kept in a list whose first entry is the one shown. Animation calls and
 * dummy-node lookups go to that entry once its model is loaded, and fall back to the base unit
 * otherwise. Each Buff adds its avatar and effect display cells when constructed and removes them
 * in Dispose. RemoveAvatar hands display back to the next avatar or to the base model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CommonAIClient.Unity.Battle;
using CommonLang;
using CommonAIClient.Unity.Utils;
 
using System.IO;
using CommonLang.Concurrent;
using CommonAI;

/**
 * 资源单位
 */
public class AssetUnit : AssetCellUnit
{
    /// <summary>
    /// Parent of every avatar display cell, created under DisplayRoot in the constructor so that
    /// avatars move and hide together with the unit.
    /// </summary>
    private GameObject mAvatarRoot;
    /// <summary>
    /// When set, the stack is re-sorted by it on every AddAvatar, so it decides which avatar lands
    /// at index 0. Without it avatars stay in insertion order and the first one added stays on top.
    /// </summary>
    private IComparer<Avatar> mAvatarComparer;
    /// <summary>
    /// Index 0 is the avatar in charge of display. An avatar is in this list from AddAvatar on,
    /// even while its model is still loading and its DisplayCell is null.
    /// </summary>
    private List<Avatar> mAvatarStack = new List<Avatar>();
    /// <summary>
    /// Buff visuals keyed by the buff state they render, exposed to subclasses through Buffs.
    /// </summary>
    private HashMap<global::CommonAI.ZoneClient.ZoneUnit.BuffState, Buff> mBuffs = new HashMap<global::CommonAI.ZoneClient.ZoneUnit.BuffState, Buff>();
    
    public AssetUnit(TianyuBattle battleScene, string name = "AssetCellUnit")
        : base(battleScene, name)
    {
      mAvatarRoot = new GameObject("AvatarRoot");
      mAvatarRoot.ParentRoot(this.DisplayRoot);
    }
    
    protected HashMap<global::CommonAI.ZoneClient.ZoneUnit.BuffState, Buff> Buffs
    {
        get
        {
            return mBuffs;
        }
    }

    public IComparer<Avatar> AvatarComparer
    {
        set
        {
            mAvatarComparer = value;
        }
    }
    
    /// <summary>
    /// Once the top avatar's model is loaded, every cached dummy is re-pointed at the matching node
    /// on it, so effects follow the model that is actually shown.
    /// </summary>
    protected override void CorrectDummyNode()
    {
        // The base unit keeps its own bindings while no avatar exists or while the top avatar's
        // model has not finished loading.
        if (mAvatarStack.Count == 0 || mAvatarStack[0].DisplayCell == null)
        {
          base.CorrectDummyNode();
          return;
        }
        RenderUnit du = mAvatarStack[0].DisplayCell;
        if (du != null)
        {
            foreach (var pair in Dummys)
            {
                // The cached DummyNode objects are reused and re-initialised with the new node, so
                // references already handed out by GetDummyNode stay valid.
                GameObject node = du.GetDummyNode(pair.Key);
                pair.Value.Init(pair.Key, node);
            }
        }
    }
    
    public override DummyNode GetDummyNode(string name)
    {
        // This uses the same fallback as CorrectDummyNode: without a loaded top avatar, the base
        // unit answers.
        if (mAvatarStack.Count == 0 || mAvatarStack[0].DisplayCell == null)
        {
            return base.GetDummyNode(name);
        }
        if (string.IsNullOrEmpty(name))
        {
            Debug.LogError("string.IsNullOrEmpty(name)");
            return null;
        }
        RenderUnit mainUnit = mAvatarStack[0].DisplayCell;
        DummyNode result = null;
        // Each name is resolved once and then cached in Dummys. Later calls return the cached node
        // even after the top avatar changes, and CorrectDummyNode is what rebinds it.
        if (!Dummys.TryGetValue(name, out result))
        {
            GameObject node = mainUnit.GetDummyNode(name);
            // A missing node is only logged; a DummyNode is still created and cached, initialised
            // with the null node.
            if (node == null)
            {
                Debug.LogError("node not exist " + name);
            }
            GameObject go = new GameObject(name);
            go.ParentRoot(this.DummyRoot);
            result = go.AddComponent<DummyNode>();
            result.Init(name, node);
            Dummys.Add(name, result);
        }
        return result;
    }

    protected override bool InnerPlayAnim(string name, bool crossFade, WrapMode wrapMode = WrapMode.Loop, float speed = 1)
    {
        // Animation requests go to the top avatar's model once it is loaded; until then the base
        // unit plays them.
        if (mAvatarStack.Count == 0 || mAvatarStack[0].DisplayCell == null)
        {
            return base.InnerPlayAnim(name, crossFade, wrapMode, speed);
        }
        return mAvatarStack[0].DisplayCell.PlayAnim(name, crossFade, wrapMode, speed);
    }

    public Avatar AddAvatar(string assetBundleName, string assetName)
    {
        // If either name is empty, the method returns null without touching the stack.
        if (!string.IsNullOrEmpty(assetBundleName) && !string.IsNullOrEmpty(assetName))
        {
            Avatar info = new Avatar();
            // The avatar is added and sorted before loading starts, so its rank is set now while
            // its model arrives later in the callback.
            mAvatarStack.Add(info);
            if (mAvatarComparer != null)
            {
                mAvatarStack.Sort(mAvatarComparer);
            }
            BattleFactory.Instance.GameObjectAdapter.Load(assetBundleName, assetName, delegate(bool succ, AssetObjectExt aoe){
                if (succ)
                {
                    // If the unit was disposed, or the avatar was removed while loading, the
                    // loaded asset is unloaded and nothing is shown.
                    if (this.IsDisposed || mAvatarStack.IndexOf(info) == -1)
                    {
                        BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                        return;
                    }
                    info.DisplayCell = BattleFactory.Instance.CreateDisplayCell(mAvatarRoot, "DisplayCell") as RenderUnit;
                    info.DisplayCell.SetModel(aoe);
                    // Top rank is checked at load time against the stack as it is then. Example:
                    // if a comparer ranks the new avatar first, its load hides any avatar shown so
                    // far and the base RUnit, rebinds dummies, and replays the last animation.
                    if (mAvatarStack[0] == info)
                    {
                        // An avatar shown before this one sorted above it is hidden under it.
                        foreach (Avatar other in mAvatarStack)
                        {
                            if (other != info && other.DisplayCell != null)
                            {
                                other.DisplayCell.activeSelf = false;
                            }
                        }
                        this.RUnit.activeSelf = false;
                        CorrectDummyNode();
                        // 播放动作
                        info.DisplayCell.PlayAnim(this.LastAnimName, false, this.LastWrapMode, this.LastSpeed);
                    }
                    else
                    {
                        // A lower-ranked avatar finished loading: it stays hidden under the top one.
                        info.DisplayCell.activeSelf = false;
                    }
                }
            }, true, true);
            // The handle is returned at once; the caller keeps it to pass to RemoveAvatar later.
            return info;
        }
        return null;
    }
    
    public void RemoveAvatar(Avatar info)
    {
        // An avatar not in the stack, such as one already removed, makes this call do nothing.
        int index = mAvatarStack.IndexOf(info);
        if (index == -1)
        {
            return;
        }
        if (info.DisplayCell != null)
        {
            // DisplayCell is still null if the model never finished loading, so only loaded
            // avatars have a cell to dispose.
            info.DisplayCell.Dispose();
        }
        mAvatarStack.Remove(info);
        // Removing the top avatar hands control to the next one, or back to the base model when
        // the stack empties or the next one's model is still loading, and rebinds dummy nodes
        // first so effects attach to the visible model.
        if (index == 0)
        {
            if (mAvatarStack.Count > 0 && mAvatarStack[0].DisplayCell != null)
            {
                this.CorrectDummyNode();
                // The new top avatar was hidden when it loaded under the old one, so it is
                // switched back on here.
                mAvatarStack[0].DisplayCell.activeSelf = true;
                this.PlayAnim(this.LastAnimName, false, this.LastWrapMode, this.LastSpeed, false);
            }
            else
            {
                // The base model was hidden when an avatar first took the top, and it is shown
                // again once no loaded avatar remains on top.
                this.RUnit.activeSelf = true;
                this.CorrectDummyNode();
            }
            this.PlayAnim(this.LastAnimName, false, this.LastWrapMode, this.LastSpeed, false);
        }
    }

    /// <summary>
    /// Handle for one stacked model. DisplayCell stays null until its asset loads, and it is set
    /// only by AddAvatar's callback. Tag holds any caller value and is not read in this class.
    /// </summary>
    public class Avatar
    {
        private RenderUnit mDisplayCell;
        private object mTag;
        
        public Avatar()
        {
            
        }
        
        protected internal RenderUnit DisplayCell
        {
            get
            {
                return mDisplayCell;
            }
            internal set
            {
                mDisplayCell = value;
            }
        }

        public object Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;
            }
        }
    }
    
    public class Buff
    {
        /// <summary>
        /// AllocCount falls only in the finalizer and ActiveCount only in Dispose. Their difference
        /// therefore counts buffs that were disposed but not yet garbage-collected.
        /// </summary>
        private static AtomicInteger s_alloc_count = new AtomicInteger(0);
        private static AtomicInteger s_active_count = new AtomicInteger(0);
        
        private bool mDisposed;
        private RenderUnit mOverlayEffect;
        private global::CommonAIClient.Unity.Utils.Audio mOverlayAudio;
        private List<RenderUnit> mBindEffects = new List<RenderUnit>();
        private List<global::CommonAIClient.Unity.Utils.Audio> mAudios = new List<global::CommonAIClient.Unity.Utils.Audio>();
        private Avatar mAvatar;
        internal readonly AssetUnit mOwner;
        internal readonly global::CommonAI.ZoneClient.ZoneUnit.BuffState mState;

        /// <summary>
        /// All visuals are set up at creation: an avatar when the data asks for one, each named
        /// binding effect, and the overlay effect through OnChange.
        /// </summary>
        internal Buff(AssetUnit owner, global::CommonAI.ZoneClient.ZoneUnit.BuffState state)
        {
          s_alloc_count++;
          s_active_count++;
          mOwner = owner;
          mState = state;
          if (state.Data.MakeAvatar && !string.IsNullOrEmpty(state.Data.UnitFileName))
          {
              // The asset name is the file name without its extension. For example,
              // "/res/a/foo.assetbundles" loads asset "foo" from that bundle.
              mAvatar = owner.AddAvatar(state.Data.UnitFileName, Path.GetFileNameWithoutExtension(state.Data.UnitFileName));
          }
          if (state.Data.BindingEffect != null)
          {
            InitBindingEffect(state.Data.BindingEffect);
          }
          if (state.Data.BindingEffectList != null && state.Data.BindingEffectList.Count > 0)
          {
            foreach (var eff in state.Data.BindingEffectList)
            {
              InitBindingEffect(eff);
            }
          }
          OnChange(state);
        }

        public static int AllocCount
        {
          get
          {
            return s_alloc_count.Value;
          }
        }

        public static int ActiveCount
        {
          get
          {
            return s_active_count.Value;
          }
        }
        
        public bool IsDisposed
        {
            get
            {
                return mDisposed;
            }
        }
        protected AssetUnit Owner
        {
            get
            {
                return mOwner;
            }
        }
        protected global::CommonAI.ZoneClient.ZoneUnit.BuffState State
        {
            get
            {
                return mState;
            }
        }

        private void InitBindingEffect(global::CommonAI.Zone.LaunchEffect eff)
        {
          // An effect with an empty name creates nothing. Other effects get a display cell
          // parented under the owner's DummyRoot.
          if (!string.IsNullOrEmpty(eff.Name))
          {
            var effect = BattleFactory.Instance.CreateDisplayCell(Owner.DummyRoot, "DisplayCell") as RenderUnit;
            mBindEffects.Add(effect);
            effect.SetModel(eff.Name, Path.GetFileNameWithoutExtension(eff.Name), false);
          }
        }
        
        ~Buff()
        {
          s_alloc_count--;
        }
        
        internal void OnChange(global::CommonAI.ZoneClient.ZoneUnit.BuffState state)
        {
          // Example: with three overlay effects, level 1 uses entry 0 and level 2 uses entry 1,
          // while level 3 or above leaves the current overlay model as it is. The overlay cell is
          // created on first use and reused after that, with only its model swapped.
          if (state.OverlayLevel < state.Data.OverlayBindingEffect.Count)
          {
            var eff = state.Data.OverlayBindingEffect[state.OverlayLevel - 1];
            if (mOverlayEffect == null)
            {
              mOverlayEffect = BattleFactory.Instance.CreateDisplayCell(Owner.DummyRoot, "DisplayCell") as RenderUnit;
            }
            mOverlayEffect.SetModel(eff.Name, Path.GetFileNameWithoutExtension(eff.Name), false);
          }
        }
        
        internal void Dispose()
        {
            // Repeat calls do nothing, so ActiveCount drops once per buff.
            if (!mDisposed)
            {
                s_active_count--;
                mDisposed = true;
                OnDispose();
            }
        }
        
        protected virtual void OnDispose()
        {
            // RemoveAvatar lets the owner pass display on to the next avatar or back to the base
            // model.
            if (mAvatar != null)
            {
                mOwner.RemoveAvatar(mAvatar);
            }
            foreach (var rend in mBindEffects)
            {
                rend.Dispose();
            }
            mBindEffects.Clear();
            foreach (var audio in mAudios)
            {
                BattleFactory.Instance.SoundAdapter.StopSoundLoop(audio);
            }
            if (mOverlayEffect != null)
            {
                mOverlayEffect.Dispose();
                mOverlayEffect = null;
            }
            if (mOverlayAudio != null)
            {
                BattleFactory.Instance.SoundAdapter.StopSoundLoop(mOverlayAudio);
            }
        }
        
        /// <summary>
        /// Empty in this class, so subclasses can override it.
        /// </summary>
        protected internal virtual void Update(float deltaTime)
        {
            
        }
    }
}
