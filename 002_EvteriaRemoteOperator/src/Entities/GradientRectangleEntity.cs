using System.Drawing;

namespace Evteria.RemoteOperator.Entities
{
    /// <summary>
    /// The Entity we use to calc what to draw on which location.
    /// </summary>
    internal class GradientRectangleEntity : DisplayEntity
    {

        #region Properties

        /// <summary>
        /// Unpressed or Pressed
        /// </summary>
        public DrawingUtils.en_ButtonState ButtonState { get; set; }


        /// <summary>
        /// Pivot colors
        /// </summary>
        public DrawingUtils.en_GradientPivotColors GradientPivotColors { get; set; }

        #endregion


        /// <summary>
        /// Draws a rectangle with gradient edges, shaded as pressed or unpressed.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            DrawingUtils.DrawRectangleWithGradientEdges(this.Left, this.Top, this.Width, this.Height, this.GradientPivotColors, this.ButtonState, p_Bitmap);
        }
    }
}
