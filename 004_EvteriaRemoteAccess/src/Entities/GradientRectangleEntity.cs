/*
 * Draws the entity's bounds as a rectangle with gradient edges, shaded by DrawingUtils from the
 * chosen pivot colours and button state.
 */
using System.Drawing;

namespace Evteria.RemoteAccess.Entities
{
    class GradientRectangleEntity:DisplayEntity
    {
        #region Public Properties

        public DrawingUtils.en_ButtonState ButtonState { get; set; }

        public DrawingUtils.en_GradientPivotColors GradientPivotColors { get; set; }

        #endregion

        #region Public Method

        public override void Draw(Bitmap p_Bitmap)
        {
            DrawingUtils.DrawRectangleWithGradientEdges(Left, Top, Width, Height, GradientPivotColors, ButtonState, p_Bitmap);
        }

        #endregion
    }
}
