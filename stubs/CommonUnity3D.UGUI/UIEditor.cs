// Stand-in for the maker's UI editor runtime on Unity (CommonUnity3D.UGUIEditor): UIComponent (an
// editor node with its edit name and layout), UILayout, and UIEditor, which builds a node tree from a
// layout file (see the layout format in the README) through the CreateComponent the game overrides,
// and keeps the images the UI loads (art is a blank placeholder). See README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using CommonLang;
using CommonUI.Cell;
using CommonUI.Data;
using CommonUI.Gemo;
using CommonUI.Loader;
using CommonUI_Unity3D.Impl;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;

namespace CommonUnity3D.UGUIEditor
{
    public class UIComponent : DisplayNode
    {
        public UIComponent() : base(string.Empty)
        {
        }

        /// <summary>The name the node has in the layout editor.</summary>
        public string EditName { get; set; }

        public virtual UILayout Layout { get; set; }

        /// <summary>The first node with that edit name among the children (and, if recursive, below
        /// them, depth first), or null.</summary>
        public UIComponent FindChildByEditName(string name, bool recursive = true)
        {
            foreach (DisplayNode child in AllChildren)
            {
                UIComponent c = child as UIComponent;
                if (c != null && c.EditName == name)
                {
                    return c;
                }
                UIComponent found = recursive && c != null ? c.FindChildByEditName(name, true) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T FindChildByEditName<T>(string name, bool recursive = true) where T : UIComponent
        {
            return FindChildByEditName(name, recursive) as T;
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UIComponent c = (UIComponent)copy;
            c.EditName = EditName;
            c.Layout = Layout;
        }
    }

    /// <summary>A node as the layout file describes it: its editor class and attributes.</summary>
    public class UIComponentMeta
    {
        readonly Dictionary<string, string> mAttributes = new Dictionary<string, string>();

        internal UIComponentMeta(XmlElement element)
        {
            foreach (XmlAttribute a in element.Attributes)
            {
                mAttributes[a.Name] = a.Value;
            }
            ClassName = GetAttribute("class");
        }

        public string ClassName { get; private set; }

        /// <summary>The attribute's value, or null.</summary>
        public string GetAttribute(string name)
        {
            string value;
            return mAttributes.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>What a node draws: a fill and border colour, or an image (region) in a style. Held only.</summary>
    public class UILayout
    {
        public UILayoutStyle Style { get; private set; }
        public UnityImage ImageSrc { get; private set; }
        public int ClipSize { get; private set; }
        public Rectangle2D ImageRegion { get; private set; }
        public Color FillColor { get; private set; }
        public Color BorderColor { get; private set; }

        public static UILayout CreateUILayoutColor(Color fillColor, Color borderColor)
        {
            return new UILayout { FillColor = fillColor, BorderColor = borderColor };
        }

        public static UILayout CreateUILayoutImage(UILayoutStyle style, UnityImage image, int clipSize = 0, Rectangle2D region = null)
        {
            return new UILayout { Style = style, ImageSrc = image, ClipSize = clipSize, ImageRegion = region };
        }
    }

    /// <summary>Reads layout files under its root and keeps the images the UI uses.</summary>
    public class UIEditor
    {
        public delegate UIComponent UIComponentCreater(UIComponentMeta meta);

        /// <summary>When set, the game builds its text boxes as bitmap-text boxes.</summary>
        public static bool GlobalUseBitmapText;

        /// <summary>Loaded images by formatted path.</summary>
        protected HashMap<string, AbstractLoader> mImageMap = new HashMap<string, AbstractLoader>();

        readonly HashMap<string, CPJResource> mAtlasMap = new HashMap<string, CPJResource>();

        /// <summary>root: where layout paths start, e.g. "mpq://ui/ui_edit/".</summary>
        public UIEditor(string root)
        {
            Root = root;
        }

        public string Root { get; private set; }

        public Font DefaultFont { get; set; }

        public virtual Font CreateFont(string fontName)
        {
            return DefaultFont;
        }

        /// <summary>Makes the node for a layout entry; the game gives its own widget types.</summary>
        protected virtual UIComponent CreateComponent(UIComponentMeta meta)
        {
            return new UECanvas();
        }

        /// <summary>Builds the tree of a layout file (path under Root), each node through creater if
        /// given, else CreateComponent. Null (and an error log) when the file is missing or bad.</summary>
        public virtual UIComponent CreateFromFile(string path, UIComponentCreater creater = null)
        {
            byte[] data = LoadData(FormatPath(path));
            if (data == null)
            {
                Debug.LogError("UIEditor: no layout " + path);
                return null;
            }
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(new MemoryStream(data));
            }
            catch (XmlException e)
            {
                Debug.LogError("UIEditor: bad layout " + path + ": " + e.Message);
                return null;
            }
            return Build(doc.DocumentElement, creater);
        }

        UIComponent Build(XmlElement element, UIComponentCreater creater)
        {
            UIComponentMeta meta = new UIComponentMeta(element);
            UIComponent c = (creater == null ? null : creater(meta)) ?? CreateComponent(meta);
            string name = meta.GetAttribute("name") ?? string.Empty;
            c.Name = name;
            c.EditName = name;
            c.Position2D = new Vector2(Number(meta, "x"), Number(meta, "y"));
            c.Size2D = new Vector2(Number(meta, "width"), Number(meta, "height"));
            c.UserData = meta.GetAttribute("userdata");
            string text = meta.GetAttribute("text");
            if (text != null)
            {
                SetText(c, text);
            }
            string image = meta.GetAttribute("image");
            if (image != null)
            {
                c.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STRETCH, AddImage(image));
            }
            if (meta.GetAttribute("checked") != null && c is UEToggleButton)
            {
                ((UEToggleButton)c).IsChecked = Flag(meta, "checked", false);
            }
            if (meta.GetAttribute("value") != null && c is UEGauge)
            {
                ((UEGauge)c).Value = Number(meta, "value");
            }
            string file = meta.GetAttribute("file");
            if (file != null)
            {
                UIComponent nested = CreateFromFile(file, creater);
                if (nested != null)
                {
                    c.AddChild(nested);
                }
            }
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement && child.Name == "component")
                {
                    c.AddChild(Build((XmlElement)child, creater));
                }
            }
            c.Enable = Flag(meta, "enable", true);
            c.Visible = Flag(meta, "visible", true);
            return c;
        }

        static void SetText(UIComponent c, string text)
        {
            if (c is UELabel)
            {
                ((UELabel)c).Text = text;
            }
            else if (c is UETextButton)
            {
                ((UETextButton)c).Text = text;
            }
            else if (c is UETextInput)
            {
                ((UETextInput)c).Input.Text = text;
            }
            else if (c is UEGauge)
            {
                ((UEGauge)c).Text = text;
            }
            else if (c is UETextBox)
            {
                ((UETextBox)c).XmlText = text;
            }
        }

        static float Number(UIComponentMeta meta, string name)
        {
            string value = meta.GetAttribute(name);
            return value == null ? 0 : float.Parse(value, CultureInfo.InvariantCulture);
        }

        static bool Flag(UIComponentMeta meta, string name, bool defaultValue)
        {
            string value = meta.GetAttribute(name);
            return value == null ? defaultValue : bool.Parse(value);
        }

        static byte[] LoadData(string path)
        {
            UnityDriver.SetDirver();
            return UnityDriver.UnityInstance.LoadData(path);
        }

        /// <summary>The key of a resource path: under Root unless it names its own scheme ("mpq://"),
        /// with '\' as '/' and no doubled '/'.</summary>
        public string FormatPath(string path)
        {
            string p = path.Replace('\\', '/').TrimStart('#');
            int scheme = p.IndexOf("://", StringComparison.Ordinal);
            if (scheme < 0)
            {
                p = Root + p;
                scheme = p.IndexOf("://", StringComparison.Ordinal);
            }
            int start = scheme < 0 ? 0 : scheme + 3;
            string rest = p.Substring(start);
            while (rest.Contains("//"))
            {
                rest = rest.Replace("//", "/");
            }
            return p.Substring(0, start) + rest;
        }

        /// <summary>The image of a file (loaded once and kept in the image map).</summary>
        public UnityImage AddImage(string path)
        {
            string key = FormatPath(path);
            return Load(key, key);
        }

        UnityImage Load(string key, string file)
        {
            AbstractLoader loader;
            if (!mImageMap.TryGetValue(key, out loader))
            {
                loader = new ImageLoader(key, file);
                mImageMap.Add(key, loader);
            }
            return loader.GetImage(key) as UnityImage;
        }

        /// <summary>The sprite resource of a file (kept until CleanImageMap).</summary>
        public CPJResource AddAtlas(string path)
        {
            string key = FormatPath(path);
            CPJResource res;
            if (!mAtlasMap.TryGetValue(key, out res))
            {
                res = new CPJResource(key);
                mAtlasMap.Add(key, res);
            }
            return res;
        }

        /// <summary>A tile of an atlas, named "#&lt;atlas file&gt;|&lt;atlas&gt;|&lt;tile&gt;": the atlas image
        /// and the tile's region in it (without the atlas art, the whole placeholder image).</summary>
        public UnityImage ParseAtlasTile(string atlas_name, out Rectangle2D outRegion)
        {
            string[] parts = atlas_name.Split('|');
            string file = FormatPath(parts[0]);
            UnityImage image = Load(parts.Length > 1 ? file + "|" + parts[1] : file, file);
            outRegion = new Rectangle2D(0, 0, image.Width, image.Height);
            return image;
        }

        public Sprite ParseAtlasTile(string atlas_name, Vector2 pivot)
        {
            Rectangle2D region;
            UnityImage image = ParseAtlasTile(atlas_name, out region);
            return UIUtils.CreateSprite(image, region, pivot);
        }

        public ImageSprite ParseImageSpriteFromAtlas(string image_name, Vector2 pivot)
        {
            Rectangle2D region;
            UnityImage image = ParseAtlasTile(image_name, out region);
            ImageSprite sprite = new ImageSprite(image_name);
            sprite.SetImage(image, new Rect(region.X, region.Y, region.Width, region.Height), pivot);
            sprite.Size2D = new Vector2(region.Width, region.Height);
            return sprite;
        }

        /// <summary>Disposes and forgets every loaded image and sprite resource.</summary>
        public void CleanImageMap()
        {
            foreach (AbstractLoader loader in mImageMap.Values)
            {
                loader.Dispose();
            }
            mImageMap.Clear();
            mAtlasMap.Clear();
        }

        /// <summary>An image file as a placeholder texture with the file's size (a PNG's, when the file
        /// is one), or 2 x 2 when there is no such file.</summary>
        sealed class ImageLoader : AbstractLoader
        {
            UnityImage mImage;

            internal ImageLoader(string key, string file)
            {
                FileName = key;
                Texture2D texture = new Texture2D(2, 2);
                string path = UnityDriver.ToFilePath(file);
                if (File.Exists(path))
                {
                    texture.LoadImage(File.ReadAllBytes(path));
                }
                texture.name = Path.GetFileNameWithoutExtension(file);
                mImage = new UnityImage(texture, key);
            }

            public override bool IsLoaded()
            {
                return mImage != null;
            }

            public override object GetImage(string name)
            {
                return mImage;
            }

            /// <summary>A placeholder holds no pixels: there is nothing to let go.</summary>
            public override void ReleaseTexture()
            {
            }

            public override void Dispose()
            {
                mImage?.Dispose();
                mImage = null;
            }
        }
    }
}
