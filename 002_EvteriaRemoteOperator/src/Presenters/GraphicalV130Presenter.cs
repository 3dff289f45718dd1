/*
 * Redraws a remote display by reading two screen buffers from the PLC in one batched call,
 * converting each to PC byte layout, and drawing them as two 64x64 one-bit-per-pixel images side
 * by side before signalling a new frame. Cache file creation always throws, the CRC query returns
 * an empty dictionary, and Dispose and RefreshScreen do nothing.
 */
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.ComDriver;
using Evteria.ComDriver.Protocols.UAC;

namespace Evteria.RemoteOperator.Presenters
{
    internal class GraphicalV130Presenter : Presenter
    {

        public override void Redraw()
        {
            // Both requests use command code 0x1C and differ only in SubCommand.
            BinaryRequest rdColorBits = new Evteria.ComDriver.Messages.DataRequest.BinaryRequest
            {
                CommandCode = 0x1C,
                SubCommand = 0x00
            };


            BinaryRequest rdMonoBits = new Evteria.ComDriver.Messages.DataRequest.BinaryRequest
            {
                CommandCode = 0x1C,
                SubCommand = 0x01
            };

            ReadWriteRequest[] requests = new ReadWriteRequest[] { rdColorBits, rdMonoBits };
            // One ReadWrite call fills both IncomingBuffers, so the buffers are read only after it
            // returns.
            Plc.ReadWrite(ref requests);

            // Each buffer is converted with half the display width, matching the two halves drawn
            // below.
            byte[] screenArrayPC = DrawingUtils.FlipScreenBytesToPcFormat(rdColorBits.IncomingBuffer, (RemotePLC.DisplayWidth / 2), RemotePLC.DisplayHeight);
            byte[] screenArrayPCMono = DrawingUtils.FlipScreenBytesToPcFormat(rdMonoBits.IncomingBuffer, (RemotePLC.DisplayWidth / 2), RemotePLC.DisplayHeight);
            // The SubCommand 0x01 buffer fills the left half (x 0 to 63) and the 0x00 buffer fills
            // the right half (x 64 to 127).
            ImageEntity monoImage = new ImageEntity
            {
                ImageStream = screenArrayPCMono,
                Left = 0,
				Top = 0,
				Width = 64,
				Height = 64,
				BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                ImageType = ImageEntity.en_ImageType.OneBitPerPixel
            };
            Drawer.Draw(monoImage);
            monoImage.Dispose();
            monoImage = new ImageEntity
            {
                ImageStream = screenArrayPC,
                Left = 64,
                Top = 0,
                Width = 64,
                Height = 64,
                BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                ImageType = ImageEntity.en_ImageType.OneBitPerPixel
            };
            Drawer.Draw(monoImage);
            monoImage.Dispose();
            // This runs only after both halves are drawn, so a frame is announced only once it is
            // complete.
            Drawer.NotifyOnNewFrame();
        }

        public override void Dispose()
        {
            
        }

        public override void CreateCacheFileFromPLC(string outputFilePath, ProgressStatusChangedDelegate del)
        {
            // Callers must be ready to catch RemoteDisplayException here.
            throw new RemoteDisplayException("Cache file creation from PLC is not valid for this type of PLC Model.", eRemotePlcException.InvalidAction);
        }

        public override System.Collections.Generic.Dictionary<string, int> GetCRCFromPLC()
        {
            return new System.Collections.Generic.Dictionary<string, int>();
        }

        public override void RefreshScreen()
        {
        }
    }
}
