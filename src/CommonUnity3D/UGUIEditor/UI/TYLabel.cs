/*
 * A text label built on UELabel that adds outline control and best-fit toggling. Text reads and
 * writes whichever backing object exists: the graphics text if present, otherwise the sprite text.
 * A real change raises the text-changed event, then looks up the Outline component and switches it
 * to match the outline flag. The flag takes effect only on the next real text change, so calling
 * setUseOutLine alone leaves the current outline as it is.
 */
using UnityEngine.UI;
using CommonUI.Cell;

namespace CommonUnity3D.UGUIEditor.UI
{
    /// <summary>
    /// 添加描边
    /// </summary>
    public class TYLabel : UELabel
    {
        /// <summary>
        /// Cached by the first text change that finds an Outline on the game object; while none
        /// exists it stays null and is looked up again on each change.
        /// </summary>
        private Outline mOutline;
        /// <summary>
        /// Defaults to true, so an Outline found on the object is enabled unless this is turned off
        /// first.
        /// </summary>
        private bool mUseOutLine = true;
        public TYLabel()
            : base()
        {
        }

        public TYLabel(string text, UILayout layout = null, CPJAtlas imageFont = null)
            : base(text, layout, imageFont, false)
        {
            
        }

        /// <summary>
        /// 是否开启描边
        /// </summary>
        /// <param name="_UseOutLine"></param>
        public void setUseOutLine(bool _UseOutLine)
        {
            mUseOutLine = _UseOutLine;
        }

        public void setBestFit(bool isopen)
        {
            // Best fit applies only when the graphics text is a TextGraphics; otherwise the call
            // does nothing.
            if (mTextGraphics != null && mTextGraphics is CommonUnity3D.UGUI.TextGraphics)
            {
                (mTextGraphics as CommonUnity3D.UGUI.TextGraphics).resizeTextForBestFit = isopen;
            }
        }

        public string Text
        {
            get { return (mTextGraphics != null ? mTextGraphics.Text : mTextSprite.Text); }
            set
            {
                // Assigning the same text returns early, so no event is raised and the outline is
                // not refreshed.
                if (value != Text)
                {
                    if (mTextGraphics != null)
                        mTextGraphics.Text = value;
                    else
                        mTextSprite.Text = value;

                    // Raised before the outline update, and it passes the new text because Text is
                    // read after the write.
                    DoTextChanged();

                    if (mOutline == null)
                    {
                        mOutline = mGameObject.GetComponent<Outline>();
                    }

                    if (mOutline != null)
                    {
                        if (mUseOutLine)
                        {
                            mOutline.enabled = true;
                        }
                        else
                        {
                            mOutline.enabled = false;
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Packs the two sizes into one vector, for example 1 and -1 become (1, -1), and hands it
        /// with the colour to SetBorder.
        /// </summary>
        public void setBorderSize(UnityEngine.Color color, float sizex, float sizey) {
            UnityEngine.Vector2 vec = new UnityEngine.Vector2(sizex, sizey);
            SetBorder(color, vec);
        }

        private void DoTextChanged()
        {
             if (event_TextChanged != null)
                event_TextChanged(this, Text);
        }
    }
}
