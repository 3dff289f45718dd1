/*
 * Base for the objects that tie a PLC connection to the Drawer. It maps mouse positions on the
 * view surface back to case or display coordinates and sends touch and key input to the PLC as
 * text commands. The coordinate methods undo Drawer's centring and scaling using its Zoom and
 * SurfaceSize. SendInputEvents consumes the pending MouseEvent and KeyEvent state. Subclasses
 * supply redrawing, cache-file creation, screen refresh and CRC retrieval.
 */
using System;
using System.Collections.Generic;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Properties;

namespace Evteria.RemoteOperator
{
    internal abstract class Presenter
    {
        #region Fields
        /// <summary>
        /// Pending pointer state read by SendInputEvents; a MouseUp status is reset to None once it
        /// has been sent.
        /// </summary>
        protected internal MouseEvent MouseEvent;
        /// <summary>
        /// Pending key press; its NeedToBeSent flag marks it for a single transmission.
        /// </summary>
        protected internal KeyEvent KeyEvent;
        #endregion

        #region Protected Properties
        protected internal PLC Plc { get; set; }
        protected internal RemotePLC RemotePLC { get; set; }
        protected internal Drawer Drawer { get; set; }
        protected internal bool RemoteDisplayUseCacheFile { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Redraws from cache.
        /// </summary>
        public abstract void Redraw();

        public void Clear()
        {
            this.Drawer.Clear();
        }

        /// <summary>
        /// Returns the first key, in RemotePLC.Keys order, whose rectangle contains the point in
        /// case coordinates, or null if none does.
        /// </summary>
        public Key GetKey(int x, int y)
        {
            int transformedX;
            int transformedY;

            GetTransformedCaseCoordinates(x, y, out transformedX, out transformedY);

            foreach (Key key in this.RemotePLC.Keys)
            {
                if (key.HitTest(transformedX, transformedY))
                {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the point is within the scaled display area.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <returns>True if the coordinate is within the scaled display area.</returns>
        public bool IsOverDisplay(int x, int y)
        {
            int transformedX;
            int transformedY;

            // Relies on GetTransformedDisplayCoordinates returning -1, -1 for every point outside
            // the display.
            GetTransformedDisplayCoordinates(x, y, out transformedX, out transformedY);

            if ((transformedX >= 0) && (transformedY >= 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the x, y coordinates transformed to Display coordinate system.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="transformedX">transformed x</param>
        /// <param name="transformedY">transformed y</param>
        public void GetTransformedDisplayCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            if (this.Drawer.ViewMode.Equals(en_ViewMode.DisplayOnly))
            {
                // Removes the centring offset and divides by Zoom. Example: an 800x600 surface, a
                // 240x128 display and Zoom 3.333 give a vertical offset of (600 - 426.67) / 2 =
                // 86.67, so y = 100 maps to 4 and x = 400 maps to 120.
                transformedX = (int)((x - ((this.Drawer.SurfaceSize.Width - (this.RemotePLC.DisplayWidth * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom);
                transformedY = (int)((y - ((this.Drawer.SurfaceSize.Height - (this.RemotePLC.DisplayHeight * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom);

                // Points outside the display are reported as -1, -1 rather than clipped to the
                // edge.
                if ((transformedX < 0) || (transformedX >= this.RemotePLC.DisplayWidth) ||
                    (transformedY < 0) || (transformedY >= this.RemotePLC.DisplayHeight))
                {
                    transformedX = -1;
                    transformedY = -1;
                }
                return;
            }

            // In case view the point is first mapped into case coordinates, then shifted by the
            // display's position within the case.
            transformedX = (int)((x - ((this.Drawer.SurfaceSize.Width - (this.RemotePLC.Case.CaseWidth * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom) - this.RemotePLC.Case.DisplayLeft;
            transformedY = (int)((y - ((this.Drawer.SurfaceSize.Height - (this.RemotePLC.Case.CaseHeight * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom) - this.RemotePLC.Case.DisplayTop;

            if ((transformedX < 0) || (transformedX >= this.RemotePLC.DisplayWidth) ||
                (transformedY < 0) || (transformedY >= this.RemotePLC.DisplayHeight))
            {
                transformedX = -1;
                transformedY = -1;
            }
            return;
        }

        /// <summary>
        /// Gets the x, y coordinates transformed to Case coordinate system.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="transformedX">transformed x</param>
        /// <param name="transformedY">transformed y</param>
        public void GetTransformedCaseCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            // Undoes the centring and scaling Drawer applies in case view;
            // GetCoordinatesFromTransformedCaseCoordinates applies them again.
            transformedX = (int)((x - ((this.Drawer.SurfaceSize.Width - (this.RemotePLC.Case.CaseWidth * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom);
            transformedY = (int)((y - ((this.Drawer.SurfaceSize.Height - (this.RemotePLC.Case.CaseHeight * this.Drawer.Zoom)) / 2)) / this.Drawer.Zoom);
        }

        public void GetCoordinatesFromTransformedCaseCoordinates(int x, int y, out int transformedX, out int transformedY)
        {
            // Scales by Zoom and adds the centring offset. The int casts truncate, so a round trip
            // may differ by a pixel.
            transformedX = (int)((x * this.Drawer.Zoom) + ((this.Drawer.SurfaceSize.Width - (this.RemotePLC.Case.CaseWidth * this.Drawer.Zoom)) / 2));
            transformedY = (int)((y * this.Drawer.Zoom) + ((this.Drawer.SurfaceSize.Height - (this.RemotePLC.Case.CaseHeight * this.Drawer.Zoom)) / 2));
        }

        public void SendInputEvents()
        {
            // MouseDown is not cleared, so the touch command is sent on every call while the
            // button stays down. X and Y go out as four hex digits each: X 300 and Y 50 give
            // "TP012C0032".
            if (this.MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseDown)
            {
                this.Plc.SendString("TP" + this.MouseEvent.X.ToString("X").PadLeft(4, '0') +
                        this.MouseEvent.Y.ToString("X").PadLeft(4, '0'));
            }

            else if (this.MouseEvent.ButtonStatus == Utils.en_MouseEvent.MouseUp)
            {
                // The status is reset before sending so the release command goes out only once.
                this.MouseEvent.ButtonStatus = Utils.en_MouseEvent.None;
                this.Plc.SendString("TPFFFFFFFF");
            }

            if (this.KeyEvent.NeedToBeSent)
            {
                // The flag is cleared before sending so each press is sent once.
                this.KeyEvent.NeedToBeSent = false;
                this.SendKey(this.KeyEvent.KeyID);
            }
        }

        public void SendKey(int KeyID)
        {
            // The ID goes out as two hex digits: KeyID 53 sends "KB35".
            this.Plc.SendString("KB" + KeyID.ToString("X").PadLeft(2, '0'));
        }

        public abstract void Dispose();

        /// <summary>
        /// Creates a cache file from PLC downloading all display images drawn.
        /// </summary>
        /// <param name="outputFilePath"></param>
        public abstract void CreateCacheFileFromPLC(string outputFilePath, ProgressStatusChangedDelegate del);

        /// <summary>
        /// Refreshes screen.
        /// </summary>
        public abstract void RefreshScreen();

        /// <summary>
        /// Gets CRC from PLC
        /// </summary>
        /// <returns>CRC</returns>
        public abstract Dictionary<string, int> GetCRCFromPLC(); 
        #endregion
    }
}
