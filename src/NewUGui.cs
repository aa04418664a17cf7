using System;
using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;

/// <summary>
/// A panel: the node tree of one .gui.xml layout (mRoot) on a layer of NewUGuiManger, named by its
/// layout path. NewUGuiManger.AddMenu gives it its order, depth and mask and hides other panels by
/// ShowType.
/// </summary>
public class NewUGui : DisplayNode
{
    public enum UILayer
    {
        HUD,
        UI,
        Tip,
    }

    [Flags]
    public enum ShowTypeEnum
    {
        Normal = 0,
        HideBro = 1,
        HideParent = 2,
        HideBack = 4,
    }

    /// <summary>The root of the layout.</summary>
    public UIComponent mRoot;
    public new int Tag;
    /// <summary>1 for a panel of the UI layer (the ones CloseAllMenu closes).</summary>
    public int InUiLayer;
    public int CountIndex;
    public ShowTypeEnum ShowType = ShowTypeEnum.Normal;
    public NewUGui ParentMenu;
    public List<NewUGui> Childrens = new List<NewUGui>();
    /// <summary>The panels this one hid when shown (HideBack); they come back when it closes.</summary>
    public List<NewUGui> HideBackList;

    public Func<object, bool> OnInit;
    public Func<object, bool> OnEnter;
    /// <summary>Called on close; false keeps the panel open.</summary>
    public Func<object, bool> OnExit;
    public Func<object, bool> OnDestroy;

    private readonly bool mNeedMask;
    private UECanvas mMask;
    private bool mInited;

    protected NewUGui(string path, UILayer layer, int mask, int tag) : base(path)
    {
        Tag = tag;
        InUiLayer = layer == UILayer.UI ? 1 : 0;
        mNeedMask = mask != 0;
        NewUGuiManger.Instance.initDisplayNode(this);
        mRoot = NewUGuiManger.Instance.CreateFromFile(path);
        if (mRoot == null)
        {
            // UIEditor has logged the missing layout; the panel stays empty.
            mRoot = new UERoot();
        }
        AddChild(mRoot);
    }

    /// <summary>A panel on the UI layer; mask 1 puts a touch-blocking mask behind it.</summary>
    public static NewUGui CreateCS(string path, int mask, int tag)
    {
        return CreateCS(path, UILayer.UI, mask, tag, false);
    }

    public static NewUGui CreateCS(string path, UILayer layer, int tag)
    {
        return CreateCS(path, layer, 0, tag, false);
    }

    /// <summary>
    /// Loads the layout onto layer. With cache, a live cached panel of the tag is returned as it is,
    /// and a new one is cached.
    /// </summary>
    public static NewUGui CreateCS(string path, UILayer layer, int mask, int tag, bool cache)
    {
        NewUGui ui;
        if (cache && NewUGuiManger.Instance.TryGetCacheUi(tag, out ui) && !ui.IsDisposed)
        {
            return ui;
        }
        ui = new NewUGui(path, layer, mask, tag);
        NewUGuiManger.Instance.AddMenu(ui, layer);
        if (cache)
        {
            NewUGuiManger.Instance.cache.Remove(tag);
            NewUGuiManger.Instance.AddCacheUi(tag, ui);
        }
        return ui;
    }

    /// <summary>Showing calls OnInit the first time, then OnEnter each time.</summary>
    public new bool Visible
    {
        get { return base.Visible; }
        set
        {
            bool enter = value && !base.Visible;
            base.Visible = value;
            if (enter)
            {
                if (!mInited)
                {
                    mInited = true;
                    if (OnInit != null)
                    {
                        OnInit(this);
                    }
                }
                if (OnEnter != null)
                {
                    OnEnter(this);
                }
            }
        }
    }

    /// <summary>The node of that edit name anywhere in the layout tree, or null.</summary>
    public UIComponent GetUI(string name)
    {
        return mRoot.FindChildByEditName(name, true);
    }

    public UIComponent GetUI(DisplayNode node, string name)
    {
        UIComponent c = node as UIComponent;
        return c == null ? null : c.FindChildByEditName(name, true);
    }

    /// <summary>Closes the child panels and this one (hidden, unless OnExit refuses); the panels it
    /// hid are shown again.</summary>
    public void CloseChildUi()
    {
        foreach (NewUGui child in Childrens.ToArray())
        {
            child.CloseChildUi();
        }
        Childrens.Clear();
        if (OnExit != null && !OnExit(this))
        {
            return;
        }
        Visible = false;
        ShowHideBack();
    }

    /// <summary>Closes and destroys the panel, taking it out of the manager's lists and cache.</summary>
    public void CloseAndDestroy()
    {
        if (IsDisposed)
        {
            return;
        }
        if (OnDestroy != null)
        {
            OnDestroy(this);
        }
        NewUGuiManger manager = NewUGuiManger.Instance;
        manager.RemoveAllMenuListByTag(Tag);
        manager.mNowOpenUi.Remove(this);
        NewUGui cached;
        if (manager.TryGetCacheUi(Tag, out cached) && cached == this)
        {
            manager.cache.Remove(Tag);
        }
        if (ParentMenu != null)
        {
            ParentMenu.Childrens.Remove(this);
        }
        ShowHideBack();
        RemoveFromParent(true);
    }

    private void ShowHideBack()
    {
        if (HideBackList != null)
        {
            foreach (NewUGui ui in HideBackList)
            {
                if (!ui.IsDisposed)
                {
                    ui.Visible = true;
                }
            }
            HideBackList.Clear();
        }
    }

    /// <summary>For a panel that wants a mask: a touch-blocking mask under mRoot, one depth below
    /// the panel.</summary>
    public void AddMaskLayer(int depth)
    {
        if (!mNeedMask)
        {
            return;
        }
        if (mMask == null)
        {
            mMask = new UECanvas();
            mMask.Name = "mask";
            mMask.EditName = "mask";
            NewUGuiManger.Instance.initDisplayNode(mMask);
            mMask.Enable = true;
            mMask.IsInteractive = true;
            mMask.Layout = UILayout.CreateUILayoutColor(new Color(0, 0, 0, 0.5f), new Color(0, 0, 0, 0));
            mRoot.AddChildAt(mMask, 0);
        }
        NewUGuiManger.Instance.SetUIDepth(mMask.UnityObject, depth - 1);
    }

    public GameObject GetMaskLayer()
    {
        return mMask == null ? null : mMask.UnityObject;
    }

    /// <summary>Depths relative to this panel.</summary>
    public void SetEffectLocalDepth(GameObject go, int depth)
    {
        NewUGuiManger.Instance.SetEffectLocalDepth(go, mRoot.UnityObject, depth);
    }

    public void SetUILocalDepth(GameObject go, int depth)
    {
        NewUGuiManger.Instance.SetUILocalDepth(go, mRoot.UnityObject, depth);
    }
}
