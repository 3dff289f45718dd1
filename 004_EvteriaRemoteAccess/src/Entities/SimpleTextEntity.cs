/*
 * Holds one piece of text with its position, font index, color indexes, keypad cursor index and
 * transparency, and draws it through the FontDrawer supplied to the constructor.
 */
namespace Evteria.RemoteAccess.Entities
{
    class SimpleTextEntity : DisplayEntity
    {
        /// <summary>
        /// This field is set only by the constructor and must be non-null before Draw is called.
        /// </summary>
        Evteria.RemoteAccess.Fonts.FontDrawer m_FontDrawer;
        public string Text { get; set; }
        public int FontIndex { get; set; }
        public int TextColorIndex { get; set; }
        public int BackColorIndex { get; set; }
        public bool IsTransparent { get; set; }
        public int KeypadCursorIndex { get; set; }

        public SimpleTextEntity(int left, int top, string text, Evteria.RemoteAccess.Fonts.FontDrawer fontDrawer,
            int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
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

        public override void Draw(System.Drawing.Bitmap p_Bitmap)
        {
            // The stored values are passed in a fixed order with no alignment. KeypadCursorIndex
            // fills the slot that list-of-text drawing passes as -1.
            this.m_FontDrawer.DrawText(Left, Top, Text, p_Bitmap, FontIndex, TextColorIndex, BackColorIndex,
                 Fonts.FontDrawer.en_TextAlignment.None, KeypadCursorIndex, IsTransparent);
        }
    }
}
