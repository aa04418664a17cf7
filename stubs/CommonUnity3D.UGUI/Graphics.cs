// Stand-in for the maker's UI library on Unity (CommonUnity3D.UGUI): the graphics components of the
// nodes (image, text, text input), image sprites, rich text, sprite-resource sprites, the scrollable
// part of a scroll pane and the touch handler. Nothing is drawn: they hold what they are given. See
// README.
using System;
using UnityEngine;
using UnityEngine.UI;
using CommonUI.Cell.Game;
using CommonUI.Display.Text;
using CommonUI.Gemo;
using CommonUI_Unity3D.Impl;
using CommonUnity3D.UGUIEditor;

namespace CommonUnity3D.UGUI
{
    /// <summary>A node's image: its layout and the Image fill settings.</summary>
    public class ImageGraphics : Image
    {
        public bool IsShowUILayout = true;
        public UILayout Layout;
    }

    public class TextGraphics : Text
    {
        public CommonUI.Data.TextAnchor Anchor;
        public bool IsUnderline;
        public bool resizeTextForBestFit;

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; }
        }
    }

    /// <summary>The editable text of a text input; setting a different text raises event_ValueChanged.</summary>
    public class TextInputField : InputField
    {
        string mText = string.Empty;

        public ContentType contentType;
        public Action<string> event_ValueChanged;
        public Action<string> event_EndEdit;

        public string Text
        {
            get { return mText; }
            set
            {
                string text = value ?? string.Empty;
                if (text != mText)
                {
                    mText = text;
                    event_ValueChanged?.Invoke(mText);
                }
            }
        }
    }

    public static class UIUtils
    {
        public static Sprite CreateSprite(UnityImage image, Rect rect, Vector2 pivot)
        {
            Sprite sprite = Sprite.Create(image.Texture, rect, pivot, 100);
            sprite.name = image.name;
            return sprite;
        }

        public static Sprite CreateSprite(UnityImage image, Rectangle2D region, Vector2 pivot)
        {
            return CreateSprite(image, new Rect(region.X, region.Y, region.Width, region.Height), pivot);
        }
    }

    /// <summary>A node that shows a region of an image.</summary>
    public class ImageSprite : DisplayNode
    {
        public ImageSprite(string name) : base(name)
        {
            Graphics = mGameObject.AddComponent<ImageGraphics>();
        }

        protected ImageSprite() : this(string.Empty)
        {
        }

        public ImageGraphics Graphics { get; private set; }

        public void SetImage(UnityImage image, Rect rect, Vector2 pivot)
        {
            Graphics.sprite = UIUtils.CreateSprite(image, rect, pivot);
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            ((ImageSprite)copy).Graphics.sprite = Graphics.sprite;
        }
    }

    /// <summary>Rich text: XmlText takes markup; each line is a child node (a region of RichTextLayer).</summary>
    public class RichTextPan : DisplayNode
    {
        public RichTextPan(bool useImageFont, string xml = "") : base(string.Empty)
        {
            UseImageFont = useImageFont;
            RichTextLayer = new BaseRichTextLayer();
            RichTextLayer.Changed = MakeRegions;
            XmlText = xml;
        }

        protected RichTextPan() : this(false)
        {
        }

        public bool UseImageFont { get; private set; }

        public BaseRichTextLayer RichTextLayer { get; private set; }

        public string XmlText
        {
            get { return RichTextLayer.Text; }
            set { RichTextLayer.SetXml(value); }
        }

        internal override string HostText
        {
            get { return RichTextLayer.Text; }
        }

        void MakeRegions()
        {
            foreach (DisplayNode child in AllChildren)
            {
                if (child.IsPart)
                {
                    child.RemoveFromParent(true);
                }
            }
            for (int i = 0; i < RichTextLayer.getRegionLen(); i++)
            {
                Rect bounds = RichTextLayer.GetNowRegion(i).Bounds;
                DisplayNode line = new DisplayNode("line" + i);
                line.IsPart = true;
                line.Bounds2D = bounds;
                AddChild(line);
            }
        }
    }

    /// <summary>An animated sprite of a sprite resource (the art is a blank placeholder).</summary>
    public class CPJSprite : DisplayNode
    {
        public CPJSprite(CSpriteMeta meta) : base(meta.Name)
        {
        }
    }

    /// <summary>The scrolled part of a scroll pane; its items go in Container.</summary>
    public class ScrollablePanel
    {
        internal ScrollablePanel(DisplayNode container)
        {
            Container = container;
        }

        public DisplayNode Container { get; private set; }
    }

    /// <summary>Touch gestures over the UI. There is no touch screen here: nothing raises them.</summary>
    public class MFUITouchHandler
    {
        public delegate void OnPinchMoveHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

        public MFUITouchHandler(UnityDriver driver)
        {
        }

        public event OnPinchMoveHandler OnPinchMoveEvent;
    }
}
