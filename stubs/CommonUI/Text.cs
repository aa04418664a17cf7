// Stand-in for the maker's UI library (CommonUI.Display.Text): rich text as plain lines. Markup tags
// are dropped, lines break at new lines (and at the width, by an estimated glyph width), and each
// line is one region; nothing is drawn. See README.
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CommonUI.Display.Text
{
    /// <summary>Text with attributes; only the characters are kept.</summary>
    public class AttributedString
    {
        public AttributedString(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class BaseRichTextLayer
    {
        public class Region
        {
            internal Region(Rect bounds)
            {
                Bounds = bounds;
            }

            public Rect Bounds { get; private set; }
        }

        string mText = string.Empty;
        float mWidth;
        bool mMultiline = true;
        int mFontSize = 20;
        readonly List<Region> mRegions = new List<Region>();

        /// <summary>Called after the lines change.</summary>
        internal System.Action Changed;

        public CommonUI.Data.TextAnchor Anchor { get; set; }

        public string Text
        {
            get { return mText; }
        }

        public int FontSize
        {
            get { return mFontSize; }
            set
            {
                mFontSize = value;
                Layout();
            }
        }

        public int LineCount
        {
            get { return mRegions.Count; }
        }

        /// <summary>The width of the widest line.</summary>
        public float ContentWidth
        {
            get
            {
                float w = 0;
                foreach (Region r in mRegions)
                {
                    w = Mathf.Max(w, r.Bounds.width);
                }
                return w;
            }
        }

        public void SetWidth(float width)
        {
            mWidth = width;
            Layout();
        }

        public void SetEnableMultiline(bool multiline)
        {
            mMultiline = multiline;
            Layout();
        }

        public void SetString(AttributedString text)
        {
            mText = text == null ? string.Empty : text.Text;
            Layout();
        }

        /// <summary>Takes markup (XML or HTML-like): tags are dropped, br tags become new lines.</summary>
        public void SetXml(string xml)
        {
            mText = StripMarkup(xml);
            Layout();
        }

        public int getRegionLen()
        {
            return mRegions.Count;
        }

        /// <summary>The region (line) at index, or null.</summary>
        public Region GetNowRegion(int index)
        {
            return index >= 0 && index < mRegions.Count ? mRegions[index] : null;
        }

        internal static string StripMarkup(string markup)
        {
            if (string.IsNullOrEmpty(markup))
            {
                return string.Empty;
            }
            string text = Regex.Replace(markup, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<!\[CDATA\[(.*?)\]\]>", "$1", RegexOptions.Singleline);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>An estimate: wide (CJK) characters take the font size, others half of it.</summary>
        public static float MeasureWidth(string text, int fontSize)
        {
            float w = 0;
            foreach (char c in text ?? string.Empty)
            {
                w += c >= 0x2E80 ? fontSize : fontSize / 2f;
            }
            return w;
        }

        void Layout()
        {
            mRegions.Clear();
            List<string> lines = new List<string>();
            foreach (string line in mMultiline ? mText.Split('\n') : new[] { mText.Replace('\n', ' ') })
            {
                if (!mMultiline || mWidth <= 0)
                {
                    lines.Add(line);
                    continue;
                }
                StringBuilder current = new StringBuilder();
                foreach (char c in line)
                {
                    if (current.Length > 0 && MeasureWidth(current.ToString() + c, mFontSize) > mWidth)
                    {
                        lines.Add(current.ToString());
                        current.Clear();
                    }
                    current.Append(c);
                }
                lines.Add(current.ToString());
            }
            if (mText.Length == 0)
            {
                lines.Clear();
            }
            for (int i = 0; i < lines.Count; i++)
            {
                mRegions.Add(new Region(new Rect(0, i * mFontSize, MeasureWidth(lines[i], mFontSize), mFontSize)));
            }
            Changed?.Invoke();
        }
    }
}
