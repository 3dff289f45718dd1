using System.Drawing;
using Evteria.RemoteOperator.Trends;

namespace Evteria.RemoteOperator.Entities
{
    /// <summary>
    ///     The Entity we use to calc what to draw on which location.
    /// </summary>
    internal class FlatRectangleEntity : DisplayEntity
    {
        #region Properties

        /// <summary>
        ///     Rectangle's flat color index.
        /// </summary>
        public int FlatColorIndex { get; set; }

        #endregion

        /// <summary>
        /// Draws a solid rectangle at the entity's own position using a palette index.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            DrawingUtils.DrawFlatRectangle(this.Left, this.Top, this.Width, this.Height, this.FlatColorIndex,
                p_Bitmap);
        }
    }
}
