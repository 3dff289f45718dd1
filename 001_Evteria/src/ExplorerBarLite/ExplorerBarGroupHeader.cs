using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ExplorerBarLite
{
    /// <summary>
    /// The 22 pixel caption strip of an ExplorerBarGroup: paints the group's Key with an open or
    /// closed glyph, and asks for the group to be opened when a closed header is clicked.
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    public class ExplorerBarGroupHeader : UserControl
    {
        private string key = "New Group";
        private bool isSelected;
        private bool isNewSelected;

        internal event EventHandler OnNewGroupSelection;

        public ExplorerBarGroupHeader()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Hand;
        }

        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Open look (bold caption, down glyph). Opening ends the "being opened" highlight.
        /// </summary>
        internal bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (value)
                {
                    isNewSelected = false;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Highlighted while the group is being opened.
        /// </summary>
        internal bool IsNewSelected
        {
            get { return isNewSelected; }
            set
            {
                isNewSelected = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only a closed group asks to be opened; the bar would otherwise swap the open group
        /// with itself and close it.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!IsSelected && OnNewGroupSelection != null)
            {
                IsNewSelected = true;
                OnNewGroupSelection(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color color = IsNewSelected ? SystemColors.HotTrack : ForeColor;
            // A triangle pointing down for the open group, right for a closed one.
            int y = Height / 2;
            Point[] glyph = IsSelected
                ? new[] { new Point(6, y - 2), new Point(14, y - 2), new Point(10, y + 3) }
                : new[] { new Point(8, y - 4), new Point(8, y + 4), new Point(13, y) };
            using (Brush brush = new SolidBrush(color))
            using (Font font = new Font(Font, IsSelected ? FontStyle.Bold : FontStyle.Regular))
            {
                e.Graphics.FillPolygon(brush, glyph);
                TextRenderer.DrawText(e.Graphics, Key, font, new Rectangle(20, 0, Width - 20, Height), color,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
