/*
 * Shared base for remote display presenters. It maps mouse positions on the drawing surface into
 * display or case coordinates and sends touch and key input to the PLC as text commands. The
 * Drawer supplies zoom, surface size and view mode, while RemotePLC supplies the display size,
 * case layout and keys. Subclasses implement Redraw and Dispose.
 */
using System;

using Evteria.ComDriver;

namespace Evteria.RemoteAccess
{
    internal abstract class Presenter
    {
        protected internal PLC Plc { get; set; }
        protected internal RemotePLC RemotePLC { get; set; }
        protected internal Drawer Drawer { get; set; }

        protected internal MouseEvent MouseEvent;
        protected internal KeyEvent KeyEvent;

        protected internal bool RemoteDisplayUseCacheFile { get; set; }

        public void Clear()
        {
            Drawer.Clear();
        }

        /// <summary>
        /// Returns the first key whose hit test accepts the point in case coordinates, or null when
        /// none does.
        /// </summary>
        public Key GetKey(int x, int y)
        {
            int transformedX, transformedY;
            GetTransformedCaseCoordinates(x, y, out transformedX, out transformedY);
            foreach (Key key in RemotePLC.Keys)
            {
                if (key.HitTest(transformedX, transformedY))
                {
                    return key;
                }
            }
            return null;
        }

        public bool IsOverDisplay(int x, int y)
        {
            int transformedX, transformedY;
            GetTransformedDisplayCoordinates(x, y, out transformedX, out transformedY);
            // Relies on the (-1,-1) result that the transform gives for points outside the
            // display.
            if (transformedX >= 0 && transformedY >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Content is centred on the surface, so the offset (surface size − content size × Zoom) /
        /// 2 is removed before dividing by Zoom. For example, surface width 800, display width 240
        /// and Zoom 2 give offset 160, so x = 200 maps to 20. In DisplayOnly mode the content is
        /// the display; otherwise it is the case, and the display's position inside the case is
        /// subtracted.
        /// </summary>
        public void GetTransformedDisplayCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            if (Drawer.ViewMode.Equals(en_ViewMode.DisplayOnly))
            {
                transformedX = (int)(((float)x - (((float)Drawer.SurfaceSize.Width - (RemotePLC.DisplayWidth * Drawer.Zoom)) / 2f)) / Drawer.Zoom);
                transformedY = (int)(((float)y - (((float)Drawer.SurfaceSize.Height - (RemotePLC.DisplayHeight * Drawer.Zoom)) / 2f)) / Drawer.Zoom);

                if (transformedX < 0 || transformedX >= RemotePLC.DisplayWidth ||
                    transformedY < 0 || transformedY >= RemotePLC.DisplayHeight)
                {
                    transformedX = -1;
                    transformedY = -1;
                    return;
                }
            }
            else
            {
                transformedX = (int)(((float)x - (((float)Drawer.SurfaceSize.Width - (RemotePLC.Case.CaseWidth * Drawer.Zoom)) / 2f)) / Drawer.Zoom) - RemotePLC.Case.DisplayLeft;
                transformedY = (int)(((float)y - (((float)Drawer.SurfaceSize.Height - (RemotePLC.Case.CaseHeight * Drawer.Zoom)) / 2f)) / Drawer.Zoom) - RemotePLC.Case.DisplayTop;
                if (transformedX < 0 || transformedX >= RemotePLC.DisplayWidth ||
                    transformedY < 0 || transformedY >= RemotePLC.DisplayHeight)
                {
                    transformedX = -1;
                    transformedY = -1;
                }
            }
        }

        public void GetTransformedCaseCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            transformedX = (int)(((float)x - (((float)Drawer.SurfaceSize.Width - (RemotePLC.Case.CaseWidth * Drawer.Zoom)) / 2f)) / Drawer.Zoom);
            transformedY = (int)(((float)y - (((float)Drawer.SurfaceSize.Height - (RemotePLC.Case.CaseHeight * Drawer.Zoom)) / 2f)) / Drawer.Zoom);
        }

        /// <summary>
        /// Inverse of the case transform: it scales by Zoom and adds back the centring offset.
        /// </summary>
        public void GetCoordinatesFromTransformedCaseCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            transformedX = (int)(x*Drawer.Zoom + ((Drawer.SurfaceSize.Width - (RemotePLC.Case.CaseWidth * Drawer.Zoom)) / 2f));
            transformedY = (int)(y*Drawer.Zoom + ((Drawer.SurfaceSize.Height - (RemotePLC.Case.CaseHeight * Drawer.Zoom)) / 2f));
        }

        public abstract void Redraw();
        public abstract void Dispose();

        /// <summary>
        /// While the button stays down, every call resends the position as two four-digit
        /// upper-case hex fields, so (100,50) gives TP00640032. Mouse up sends the all-F release
        /// once and resets the status, and a pending key is sent once.
        /// </summary>
        public void SendInputEvents()
        {
            if (MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseDown)
            {
                // Send "TP" + xCoord + yCoord
                Plc.SendString("TP" + MouseEvent.X.ToString("X").PadLeft(4, '0') + MouseEvent.Y.ToString("X").PadLeft(4, '0'));
            }
            else if (MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseUp)
            {
                MouseEvent.ButtonStatus = Utils.en_MouseEvent.None;
                Plc.SendString("TPFFFFFFFF");
            }
            if (KeyEvent.NeedToBeSent)
            {
                KeyEvent.NeedToBeSent = false;
                SendKey(KeyEvent.KeyID);
            }
        }

        public void SendKey(int KeyID)
        {
            // KeyID 10 gives KB0A; PadLeft only pads, so values above 255 yield more than two
            // digits.
            Plc.SendString("KB" + KeyID.ToString("X").PadLeft(2, '0'));
        }

    }
}
