using System;
using System.Drawing;
using EvteriaCommons;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
	internal class RoundRectangle : ColorVisionEntity
	{

		#region Public methods

		/// <summary>
		/// Draws the object on the bitmap.
		/// </summary>
		/// <param name="bitmap">The bitmap.</param>
		public override void Draw(Bitmap bitmap)
		{
			// Shapes skip the 90-byte object table and use only the object data.
			var objectData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
			this.redraw(objectData, bitmap);
		}

		/// <summary>
		/// Redraws the round rectangle shape on the bitmap.
		/// </summary>
		/// <param name="objectData">The object data.</param>
		/// <param name="bitmap">The bitmap.</param>
		private void redraw(byte[] objectData, Bitmap bitmap)
		{
			var coordinates = new byte[8];
			int x, y, width, height;
			Color lineColor;
			// A hidden rectangle is drawn in the background color so its outline is erased.
			if ((this.ActiveElementOperands).Equals(ColorVisionEntity.en_ActiveElementOperands.Hide))
			{
				lineColor = BackColor;
			}
			else
			{
				int CVLineColor = System.Convert.ToInt32(objectData[2]);

				lineColor = DrawingUtils.GetRgbFromColorTable(CVLineColor);
			}

			// The 8 bytes at offset 4 hold the line's position and size.
			Array.Copy(objectData, 4, coordinates, 0, coordinates.Length);
			DrawingUtils.getLineStructParameter(coordinates, out x, out y, out width, out height, this.ParentPageEntity.Width);
			DrawingUtils.DrawRoundRectandle(x, y, width, height, lineColor, 1, bitmap);

		}
		#endregion
	}
}
