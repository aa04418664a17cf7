// Stand-in for the maker's UI editor widgets on Unity (CommonUnity3D.UGUIEditor.UI): canvases, image
// boxes, labels, buttons, toggles, check boxes, gauges, text inputs, text boxes, scroll panes and file
// nodes. They hold their texts, values, checked states and layouts; nothing is drawn. Buttons, toggles
// and inputs take touches from the start, the others once made interactive. See README.
using UnityEngine;
using UnityEngine.UI;
using CommonUI.Cell;
using CommonUI.Display.Text;
using CommonUI.Sound;
using CommonUnity3D.UGUI;

namespace CommonUnity3D.UGUIEditor.UI
{
    public class UECanvas : UIComponent
    {
        public UECanvas()
        {
            Graphics = mGameObject.AddComponent<ImageGraphics>();
        }

        public ImageGraphics Graphics { get; private set; }

        public override UILayout Layout
        {
            get { return Graphics.Layout; }
            set { Graphics.Layout = value; }
        }
    }

    /// <summary>The root of a layout file.</summary>
    public class UERoot : UECanvas
    {
    }

    /// <summary>A node that holds a nested layout (or, inline, the children of one).</summary>
    public class UEFileNode : UECanvas
    {
    }

    public class UEImageBox : UECanvas
    {
    }

    public class UELabel : UIComponent
    {
        protected TextGraphics mTextGraphics;
        /// <summary>The text drawn with an image font (when the label has one).</summary>
        protected TextGraphics mTextSprite;
        readonly bool mAutoSize;

        public delegate void TextChangedHandler(UELabel sender, string text);

        public TextChangedHandler event_TextChanged;

        public UELabel()
        {
            mTextGraphics = mGameObject.AddComponent<TextGraphics>();
        }

        /// <summary>A label sized to its text (its width follows the text from then on); with an image
        /// font its text is mTextSprite. Nothing is laid out, so autoWrap changes nothing.</summary>
        public UELabel(string text, UILayout layout = null, CPJAtlas imageFont = null, bool autoWrap = false)
        {
            if (imageFont == null)
            {
                mTextGraphics = mGameObject.AddComponent<TextGraphics>();
            }
            else
            {
                mTextSprite = mGameObject.AddComponent<TextGraphics>();
            }
            Layout = layout;
            mAutoSize = true;
            Text = text;
            Height = FontSize;
        }

        public TextGraphics TextGraphics
        {
            get { return mTextGraphics ?? mTextSprite; }
        }

        public string Text
        {
            get { return TextGraphics.Text; }
            set
            {
                if (value != TextGraphics.Text)
                {
                    TextGraphics.Text = value;
                    FitText();
                    event_TextChanged?.Invoke(this, TextGraphics.Text);
                }
            }
        }

        public int FontSize
        {
            get { return TextGraphics.fontSize; }
            set
            {
                TextGraphics.fontSize = value;
                FitText();
            }
        }

        public Color FontColor
        {
            get { return TextGraphics.color; }
            set { TextGraphics.color = value; }
        }

        public CommonUI.Data.TextAnchor EditTextAnchor
        {
            get { return TextGraphics.Anchor; }
            set { TextGraphics.Anchor = value; }
        }

        public Color BorderColor { get; private set; }

        /// <summary>An outline of that colour and offset around the text.</summary>
        public void SetBorder(Color color, Vector2 distance)
        {
            BorderColor = color;
            Outline outline = mGameObject.GetComponent<Outline>() ?? mGameObject.AddComponent<Outline>();
            outline.effectDistance = distance;
        }

        void FitText()
        {
            if (mAutoSize)
            {
                Width = BaseRichTextLayer.MeasureWidth(TextGraphics.Text, FontSize);
            }
        }

        internal override string HostText
        {
            get { return TextGraphics.Text; }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UELabel c = (UELabel)copy;
            c.TextGraphics.Text = TextGraphics.Text;
            c.TextGraphics.fontSize = TextGraphics.fontSize;
            c.TextGraphics.color = TextGraphics.color;
            c.TextGraphics.Anchor = TextGraphics.Anchor;
            c.TextGraphics.IsUnderline = TextGraphics.IsUnderline;
        }
    }

    public class UETextButton : UECanvas
    {
        readonly TextGraphics mText;

        public UETextButton()
        {
            mText = mGameObject.AddComponent<TextGraphics>();
            IsInteractive = true;
        }

        public string Text
        {
            get { return mText.Text; }
            set { mText.Text = value; }
        }

        /// <summary>Drawn gray (held only).</summary>
        public bool IsGray { get; set; }

        /// <summary>Scales when pressed (held only).</summary>
        public bool IsScale { get; set; } = true;

        /// <summary>A click plays the sound manager's button sound.</summary>
        internal override void OnHostClick()
        {
            SoundManager sound = SoundManager.Instance;
            sound?.PlaySound(sound.GetDefaultBtnSound());
        }

        internal override string HostText
        {
            get { return Text; }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UETextButton c = (UETextButton)copy;
            c.Text = Text;
            c.IsGray = IsGray;
            c.IsScale = IsScale;
        }
    }

    /// <summary>A button that stays checked or unchecked; a click flips it before the click events.</summary>
    public class UEToggleButton : UETextButton
    {
        public bool IsChecked { get; set; }

        internal override void OnHostClick()
        {
            IsChecked = !IsChecked;
            base.OnHostClick();
        }

        internal override string HostText
        {
            get { return (IsChecked ? "[x] " : "[ ] ") + Text; }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            ((UEToggleButton)copy).IsChecked = IsChecked;
        }
    }

    public class UECheckBox : UEToggleButton
    {
    }

    /// <summary>A bar showing Value (a percentage).</summary>
    public class UEGauge : UECanvas
    {
        readonly TextGraphics mText;

        public UEGauge()
        {
            mText = mGameObject.AddComponent<TextGraphics>();
        }

        public double Value { get; set; }

        public string Text
        {
            get { return mText.Text; }
            set { mText.Text = value; }
        }

        /// <summary>The layout of the filled strip.</summary>
        public UILayout StripLayout { get; set; }

        /// <summary>How the strip fills (kept on Graphics).</summary>
        public void SetFillMode(Image.FillMethod fillMethod, int fillOrigin, bool fillClockwise, bool fillStrip)
        {
            Graphics.type = Image.Type.Filled;
            Graphics.fillMethod = fillMethod;
            Graphics.fillOrigin = fillOrigin;
            Graphics.fillClockwise = fillClockwise;
        }

        internal override string HostText
        {
            get { return Value + "%" + (string.IsNullOrEmpty(Text) ? string.Empty : " " + Text); }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UEGauge c = (UEGauge)copy;
            c.Value = Value;
            c.Text = Text;
            c.StripLayout = StripLayout;
        }
    }

    public class UETextInput : UECanvas
    {
        public UETextInput()
        {
            Input = mGameObject.AddComponent<TextInputField>();
            IsInteractive = true;
        }

        public TextInputField Input { get; private set; }

        public string Text
        {
            get { return Input.Text; }
            set { Input.Text = value; }
        }

        internal override string HostText
        {
            get { return Input.Text; }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UETextInput c = (UETextInput)copy;
            c.Input.Text = Input.Text;
            c.Input.contentType = Input.contentType;
        }
    }

    /// <summary>A text box with markup (XmlText): RichTextLayer holds its lines.</summary>
    public class UETextBox : UIComponent
    {
        public UETextBox()
        {
            RichTextLayer = new BaseRichTextLayer();
        }

        public BaseRichTextLayer RichTextLayer { get; private set; }

        public string XmlText
        {
            get { return RichTextLayer.Text; }
            set { RichTextLayer.SetXml(value); }
        }

        public int FontSize
        {
            get { return RichTextLayer.FontSize; }
            set { RichTextLayer.FontSize = value; }
        }

        internal override string HostText
        {
            get { return RichTextLayer.Text; }
        }

        internal override void CopyTo(DisplayNode copy)
        {
            base.CopyTo(copy);
            UETextBox c = (UETextBox)copy;
            c.FontSize = FontSize;
            c.XmlText = XmlText;
        }
    }

    /// <summary>A text box whose markup is HTML-like.</summary>
    public class UETextBoxHtml : UETextBox
    {
    }

    /// <summary>A text box drawn with bitmap text.</summary>
    public class UERichTextBox : UETextBox
    {
    }

    /// <summary>A rich text pane: its lines are set through RichTextLayer.</summary>
    public class UERichTextPan : UETextBox
    {
    }

    /// <summary>A pane whose items (ContainerPanel, Scrollable.Container) scroll; here the pane itself
    /// holds them.</summary>
    public class UEScrollPan : UECanvas
    {
        public UEScrollPan()
        {
            Scrollable = new ScrollablePanel(this);
        }

        public ScrollablePanel Scrollable { get; private set; }

        public DisplayNode ContainerPanel
        {
            get { return this; }
        }
    }
}
