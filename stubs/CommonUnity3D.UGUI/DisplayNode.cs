// Stand-in for the maker's UI library on Unity (CommonUnity3D.UGUI): DisplayNode, the node of the UI
// tree. Each node owns a GameObject with a RectTransform (its children are child transforms) and a
// DisplayNodeBehaviour that binds the object back to the node. Positions are top-left based (y down);
// nothing is drawn. See README.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using CommonUnity3D.UGUIAction;

namespace CommonUnity3D.UGUI
{
    public delegate void PointerEventHandler(DisplayNode sender, PointerEventData e);

    public class DisplayNode : IActionCompment
    {
        protected readonly GameObject mGameObject;
        readonly RectTransform mTransform;
        readonly List<ActionBase> mActions = new List<ActionBase>();
        float mAlpha = 1;

        public PointerEventHandler event_PointerClick;
        public PointerEventHandler event_PointerDown;
        public PointerEventHandler event_PointerUp;
        public PointerEventHandler event_PointerMove;

        /// <summary>Raised for a click on a shown node that doesn't take clicks (disabled, not
        /// interactive or under a node whose children are disabled).</summary>
        public static PointerEventHandler event_PointerClick2;

        public DisplayNode(string name)
        {
            mGameObject = new GameObject(name ?? string.Empty, typeof(RectTransform));
            mTransform = (RectTransform)mGameObject.transform;
            mTransform.anchorMin = new Vector2(0, 1);
            mTransform.anchorMax = new Vector2(0, 1);
            mTransform.pivot = new Vector2(0, 1);
            mGameObject.AddComponent<DisplayNodeBehaviour>().Binding = this;
        }

        protected DisplayNode() : this(string.Empty)
        {
        }

        public string Name
        {
            get { return mGameObject.name; }
            set { mGameObject.name = value ?? string.Empty; }
        }

        public GameObject UnityObject
        {
            get { return mGameObject; }
        }

        public RectTransform Transform
        {
            get { return mTransform; }
        }

        public bool IsDisposed { get; private set; }

        /// <summary>The GameObject's own active state.</summary>
        public bool Visible
        {
            get { return mGameObject.activeSelf; }
            set { mGameObject.SetActive(value); }
        }

        /// <summary>Whether the node takes touches (with IsInteractive).</summary>
        public bool Enable { get; set; } = true;

        public bool IsInteractive { get; set; }

        /// <summary>False shuts every node under this one out of touches.</summary>
        public bool EnableChildren { get; set; } = true;

        public float Alpha
        {
            get { return mAlpha; }
            set { mAlpha = value; }
        }

        public Vector2 Scale
        {
            get { return new Vector2(mTransform.localScale.x, mTransform.localScale.y); }
            set { mTransform.localScale = new Vector3(value.x, value.y, mTransform.localScale.z); }
        }

        public int UserTag { get; set; }
        public string UserData { get; set; }
        public object Tag { get; set; }

        /// <summary>Top-left position in the parent, y down.</summary>
        public Vector2 Position2D
        {
            get { return new Vector2(mTransform.anchoredPosition.x, -mTransform.anchoredPosition.y); }
            set { mTransform.anchoredPosition = new Vector2(value.x, -value.y); }
        }

        public float X
        {
            get { return Position2D.x; }
            set { Position2D = new Vector2(value, Y); }
        }

        public float Y
        {
            get { return Position2D.y; }
            set { Position2D = new Vector2(X, value); }
        }

        /// <summary>The size of the rectangle (a stretched node includes its share of the parent's size).</summary>
        public Vector2 Size2D
        {
            get
            {
                Rect r = mTransform.rect;
                return new Vector2(r.width, r.height);
            }
            set
            {
                Vector2 share = Vector2.zero;
                RectTransform p = mTransform.parent as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    share = Vector2.Scale(new Vector2(pr.width, pr.height), mTransform.anchorMax - mTransform.anchorMin);
                }
                mTransform.sizeDelta = value - share;
            }
        }

        public float Width
        {
            get { return Size2D.x; }
            set { Size2D = new Vector2(value, Height); }
        }

        public float Height
        {
            get { return Size2D.y; }
            set { Size2D = new Vector2(Width, value); }
        }

        public Rect Bounds2D
        {
            get { return new Rect(X, Y, Width, Height); }
            set
            {
                Position2D = new Vector2(value.x, value.y);
                Size2D = new Vector2(value.width, value.height);
            }
        }

        /// <summary>The node whose object holds this one's, or null.</summary>
        public DisplayNode Parent
        {
            get { return Of(mTransform.parent); }
        }

        public int NumChildren
        {
            get { return Children.Count; }
        }

        /// <summary>The child nodes, in order.</summary>
        public List<DisplayNode> AllChildren
        {
            get { return Children; }
        }

        List<DisplayNode> Children
        {
            get
            {
                List<DisplayNode> list = new List<DisplayNode>();
                for (int i = 0; i < mTransform.childCount; i++)
                {
                    DisplayNode child = Of(mTransform.GetChild(i));
                    if (child != null)
                    {
                        list.Add(child);
                    }
                }
                return list;
            }
        }

        /// <summary>The child at index, or null.</summary>
        public DisplayNode GetChildAt(int index)
        {
            List<DisplayNode> children = Children;
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddChild(DisplayNode child)
        {
            child.mTransform.SetParent(mTransform, false);
        }

        public void AddChildAt(DisplayNode child, int index)
        {
            List<DisplayNode> after = Children;
            after.Remove(child);
            AddChild(child);
            for (int i = Math.Max(index, 0); i < after.Count; i++)
            {
                after[i].mTransform.SetAsLastSibling();
            }
        }

        public void RemoveChildAt(int index, bool dispose)
        {
            GetChildAt(index)?.RemoveFromParent(dispose);
        }

        public void RemoveAllChildren(bool dispose)
        {
            foreach (DisplayNode child in Children)
            {
                child.RemoveFromParent(dispose);
            }
        }

        /// <summary>Takes the node out of its parent (its object becomes a scene root), and disposes
        /// it if asked.</summary>
        public void RemoveFromParent(bool dispose)
        {
            if (mGameObject != null && mTransform.parent != null)
            {
                mTransform.SetParent(null, false);
            }
            if (dispose)
            {
                Dispose();
            }
        }

        /// <summary>A copy of the node and its subtree with their values (not their event handlers); the
        /// copy has no parent and is visible.</summary>
        public DisplayNode Clone()
        {
            DisplayNode copy = CloneTree();
            copy.Visible = true;
            return copy;
        }

        DisplayNode CloneTree()
        {
            DisplayNode copy = (DisplayNode)Activator.CreateInstance(GetType(), true);
            CopyTo(copy);
            foreach (DisplayNode child in Children)
            {
                if (!child.IsPart)
                {
                    copy.AddChild(child.CloneTree());
                }
            }
            return copy;
        }

        /// <summary>Copies this node's own values to a fresh node of the same type.</summary>
        internal virtual void CopyTo(DisplayNode copy)
        {
            copy.Name = Name;
            copy.Visible = Visible;
            copy.Enable = Enable;
            copy.IsInteractive = IsInteractive;
            copy.EnableChildren = EnableChildren;
            copy.Alpha = Alpha;
            copy.UserTag = UserTag;
            copy.UserData = UserData;
            copy.Tag = Tag;
            RectTransform t = copy.mTransform;
            t.anchorMin = mTransform.anchorMin;
            t.anchorMax = mTransform.anchorMax;
            t.pivot = mTransform.pivot;
            t.sizeDelta = mTransform.sizeDelta;
            t.localPosition = mTransform.localPosition;
            t.localScale = mTransform.localScale;
        }

        /// <summary>A part that the node makes for itself (not copied by Clone, not listed by the host).</summary>
        internal bool IsPart { get; set; }

        /// <summary>What the host shows for the node (its text, value or state), or null.</summary>
        internal virtual string HostText
        {
            get { return null; }
        }

        /// <summary>What a real click does to the node before its events are raised.</summary>
        internal virtual void OnHostClick()
        {
        }

        /// <summary>Runs the action on this node from the next frame until it ends.</summary>
        public void AddAction(ActionBase action)
        {
            mActions.Add(action);
            ActionRunner.Track(this);
        }

        public void RemoveAllAction()
        {
            mActions.Clear();
        }

        /// <summary>Advances the actions by dt; an ended action is dropped, then its callback runs.
        /// False once no action is left.</summary>
        internal bool StepActions(float dt)
        {
            foreach (ActionBase action in mActions.ToArray())
            {
                if (IsDisposed)
                {
                    break;
                }
                if (mActions.Contains(action) && action.Step(this, dt))
                {
                    mActions.Remove(action);
                    action.ActionFinishCallBack?.Invoke(this);
                }
            }
            return !IsDisposed && mActions.Count > 0;
        }

        /// <summary>Disposes the children, runs OnDispose and destroys the object.</summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            foreach (DisplayNode child in Children)
            {
                child.Dispose();
            }
            OnDispose();
            mActions.Clear();
            if (mGameObject != null)
            {
                UnityEngine.Object.DestroyImmediate(mGameObject);
            }
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>The object was destroyed from outside (its parent, a scene load).</summary>
        internal void Released()
        {
            IsDisposed = true;
            mActions.Clear();
        }

        internal static DisplayNode Of(Transform t)
        {
            DisplayNodeBehaviour b = t == null ? null : t.GetComponent<DisplayNodeBehaviour>();
            return b == null ? null : b.Binding;
        }
    }

    /// <summary>Binds a node's GameObject back to the node.</summary>
    public class DisplayNodeBehaviour : MonoBehaviour
    {
        public DisplayNode Binding { get; internal set; }

        void OnDestroy()
        {
            Binding?.Released();
        }
    }

    /// <summary>The top of a UI tree, under a Canvas, as big as the screen. The host lists what is under
    /// the roots.</summary>
    public class DisplayRoot : DisplayNode
    {
        static readonly List<DisplayRoot> sRoots = new List<DisplayRoot>();

        public DisplayRoot(Canvas canvas, string name) : base(name)
        {
            if (canvas != null)
            {
                Transform.SetParent(canvas.transform, false);
            }
            Size2D = new Vector2(Screen.width, Screen.height);
            sRoots.Add(this);
        }

        /// <summary>The roots whose objects are alive.</summary>
        internal static List<DisplayRoot> Roots
        {
            get
            {
                sRoots.RemoveAll(r => r.UnityObject == null);
                return new List<DisplayRoot>(sRoots);
            }
        }
    }

    /// <summary>Runs the nodes' actions in the frame loop, from a DontDestroyOnLoad object made on
    /// first use (and again after the world is reset).</summary>
    sealed class ActionRunner : MonoBehaviour
    {
        static ActionRunner sRunner;
        readonly List<DisplayNode> mNodes = new List<DisplayNode>();

        internal static void Track(DisplayNode node)
        {
            if (sRunner == null)
            {
                GameObject go = new GameObject("UGUIActionRunner");
                DontDestroyOnLoad(go);
                sRunner = go.AddComponent<ActionRunner>();
            }
            if (!sRunner.mNodes.Contains(node))
            {
                sRunner.mNodes.Add(node);
            }
        }

        void Update()
        {
            foreach (DisplayNode node in mNodes.ToArray())
            {
                if (!node.StepActions(Time.deltaTime))
                {
                    mNodes.Remove(node);
                }
            }
        }
    }
}
