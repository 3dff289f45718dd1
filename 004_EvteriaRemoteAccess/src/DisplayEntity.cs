/*
 * Abstract base for anything painted onto a bitmap: a position and size, two colours, and a Draw
 * method that each subclass implements.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evteria.RemoteAccess
{
    internal abstract class DisplayEntity
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }

        public abstract void Draw(Bitmap p_Bitmap);

    }
}
