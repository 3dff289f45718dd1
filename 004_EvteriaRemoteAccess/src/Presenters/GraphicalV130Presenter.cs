/*
 * Fetches the controller's screen with two binary reads and draws them side by side as two 64 by
 * 64 one-bit-per-pixel images, then signals that the frame is complete.
 */
using Evteria.RemoteAccess.Entities;
using Evteria.RemoteAccess.Entities.ColorVisionEntities;
using Evteria.ComDriver.Messages.DataRequest;

namespace Evteria.RemoteAccess.Presenters
{
		internal class GraphicalV130Presenter : Presenter
		{
				public override void Redraw()
				{
						var binReq1 = new BinaryRequest { CommandCode = 0x1C, SubCommand = 0x00 };
						var binReq2 = new BinaryRequest { CommandCode = 0x1C, SubCommand = 0x01 };

						var requests = new ReadWriteRequest[] { binReq1, binReq2 };
						// Both requests go in one ReadWrite call, and their IncomingBuffer fields
						// are read only after it returns.
						Plc.ReadWrite(ref requests);

						var data1 = DrawingUtils.FlipScreenBytesToPcFormat(binReq1.IncomingBuffer, RemotePLC.DisplayWidth / 2, RemotePLC.DisplayHeight);
						var data2 = DrawingUtils.FlipScreenBytesToPcFormat(binReq2.IncomingBuffer, RemotePLC.DisplayWidth / 2, RemotePLC.DisplayHeight);

						// Subcommand 1 data fills the left half at x 0 and subcommand 0 the right
						// half at x 64.
						var image = new ImageEntity
						{
								ImageStream = data2,
								Left = 0,
								Top = 0,
								Width = 64,
								Height = 64,
								BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
								ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
								ImageType = ImageEntity.en_ImageType.OneBitPerPixel
						};
						Drawer.Draw(image);

						image = new ImageEntity
						{
								ImageStream = data1,
								Left = 64,
								Top = 0,
								Width = 64,
								Height = 64,
								BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
								ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
								ImageType = ImageEntity.en_ImageType.OneBitPerPixel
						};
						Drawer.Draw(image);

						// Notification comes only after both halves are drawn.
						Drawer.NotifyOnNewFrame();
				}

				public override void Dispose() { }
		}
}
