/*
 * Base for items drawn on the remote display: a position, a size and two colours, plus an abstract
 * Draw that each subclass uses to paint itself onto a supplied bitmap.
 */
using System.Drawing;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator
{
    abstract class DisplayEntity
    {
        public abstract void Draw(Bitmap p_Bitmap);

        public int Left
        {
            get;
            set;
        }

        public int Top
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        public Color ForeColor
        {
            get;
            set;
        }

        public Color BackColor
        {
            get;
            set;
        }
    }
}
