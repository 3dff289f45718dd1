/*
 * Fills the entity's Left, Top, Width and Height area of the bitmap with the FlatColorIndex
 * colour.
 */
using System.Drawing;

namespace Evteria.RemoteAccess.Entities
{
    class FlatRectangleEntity : DisplayEntity
    {
        public int FlatColorIndex { get; set; }

        public override void Draw(Bitmap p_Bitmap)
        {
            DrawingUtils.DrawFlatRectangle(Left, Top, Width, Height, FlatColorIndex, p_Bitmap);
        }
    }
}
