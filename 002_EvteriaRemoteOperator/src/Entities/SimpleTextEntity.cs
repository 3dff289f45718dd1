/*
 * Draws a single piece of text at a fixed position by passing its stored font, color indexes,
 * keypad cursor index and transparency flag to a FontDrawer.
 */
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities
{
    internal class SimpleTextEntity : DisplayEntity
    {
        #region Properties

        public string Text { get; set; }

        public int FontIndex { get; set; }

        public int TextColorIndex { get; set; }

        public int BackColorIndex { get; set; }

        public bool IsTransparent { get; set; }

        public int KeypadCursorIndex { get; set; }
        #endregion

        #region Members

        private FontDrawer m_FontDrawer;

        #endregion

        #region Constructors

        /// <summary>
        /// keypadCursorIndex defaults to -1 and isTransparent defaults to false. The FontDrawer is
        /// kept privately for use by Draw.
        /// </summary>
        public SimpleTextEntity(int left, int top, string text, FontDrawer fontDrawer, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex = -1, bool isTransparent = false)
        {
            this.Left = left;
            this.Top = top;
            this.Text = text;
            this.FontIndex = fontIndex;
            this.m_FontDrawer = fontDrawer;
            this.TextColorIndex = textColorIndex;
            this.BackColorIndex = backColorIndex;
            this.IsTransparent = isTransparent;
            this.KeypadCursorIndex = keypadCursorIndex;
        }

        #endregion

        /// <summary>
        /// Alignment is always passed as en_TextAlignment.None; every other value comes from this
        /// entity's properties.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            this.m_FontDrawer.DrawText(this.Left,
                this.Top,
                this.Text,
                p_Bitmap,
                this.FontIndex,
                this.TextColorIndex,
                this.BackColorIndex,
                FontDrawer.en_TextAlignment.None,
                this.KeypadCursorIndex,
                this.IsTransparent);
        }
    }
}
