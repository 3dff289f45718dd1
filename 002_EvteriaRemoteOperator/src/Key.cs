/*
 * Describes a clickable key area on the case image, in case coordinates, together with the ID sent
 * for it. HitTest decides whether a point falls inside the area, and GetToolTip builds hover text
 * from the key's name and ID.
 */
namespace Evteria.RemoteOperator
{
    public class Key
    {
        /// <summary>
        /// Gets/sets x position
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// Gets/sets y position
        /// </summary>
        public int Top { get; set; }
        /// <summary>
        /// Gets/sets key width
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Gets/sets key height
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// Gets/sets key id
        /// </summary>
        public int KeyID { get; set; }

        /// <summary>
        /// Checks whether the point is in the key.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <returns>Returns true if the point is in the key.</returns>
        internal bool HitTest(int x, int y)
        {
            // The rectangle is half-open: with Left 10 and Width 20, x = 10 and x = 29 hit but x =
            // 30 does not, so keys sharing an edge never both match.
            if (x >= Left && x < Left + Width && y >= Top && y < Top + Height)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets tooltip to be displayed
        /// </summary>
        /// <returns>Returns tooltip to be displayed</returns>
        internal string GetToolTip()
        {
            // KeyID is written in decimal here: for KeyID 53 the tooltip reads "ENTER - SB 53",
            // and an unmapped ID such as 99 gives " - SB 99".
            return getKeyName() + " - SB " + KeyID.ToString();
        }

        private string getKeyName()
        {
            // IDs 40 to 49 map to the digit keys 0 to 9, and 58 to 72 map to F1 to F15. IDs 50 to
            // 57 name the sign, arrow, ENTER, INFO and ESCAPE keys.
            switch (KeyID)
            {
                case 40:
                    return "Key #0";
                case 41:
                    return "Key #1";
                case 42:
                    return "Key #2";
                case 43:
                    return "Key #3";
                case 44:
                    return "Key #4";
                case 45:
                    return "Key #5";
                case 46:
                    return "Key #6";
                case 47:
                    return "Key #7";
                case 48:
                    return "Key #8";
                case 49:
                    return "Key #9";
                case 50:
                    return "Key (+/-)";
                case 51:
                    return "Key Left Arrow";
                case 52:
                    return "Key Right Arrow";
                case 53:
                    return "ENTER";
                case 54:
                    return "INFO";
                case 55:
                    return "Key Up Arrow";
                case 56:
                    return "Key Down Arrow";
                case 57:
                    return "ESCAPE";
                case 58:
                    return "F1";
                case 59:
                    return "F2";
                case 60:
                    return "F3";
                case 61:
                    return "F4";
                case 62:
                    return "F5";
                case 63:
                    return "F6";
                case 64:
                    return "F7";
                case 65:
                    return "F8";
                case 66:
                    return "F9";
                case 67:
                    return "F10";
                case 68:
                    return "F11";
                case 69:
                    return "F12";
                case 70:
                    return "F13";
                case 71:
                    return "F14";
                case 72:
                    return "F15";
                default:
                    // Any ID outside 40 to 72 has no name and yields an empty string.
                    return "";
            }
        }
    }
}
