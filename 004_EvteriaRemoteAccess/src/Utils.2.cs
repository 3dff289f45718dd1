/*
 * Holds the case image layout of a PLC face and two small bit-access wrappers. Setting
 * Case.ImagePath makes sure the image exists on disk under the assembly's image folder, writing it
 * out from embedded resources when it is missing. It then loads the image as a Metafile whose size
 * becomes the case size; -1 sizes mean there is no usable image.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Evteria.ComDriver;
using Evteria.RemoteAccess.Resources;

namespace Evteria.RemoteAccess
{
    public struct Case
    {
        /// <summary>
        /// Position of the display area inside the case image; Presenter subtracts it when mapping
        /// pointer positions into display coordinates.
        /// </summary>
        public int DisplayTop;
        public int DisplayLeft;
        internal Metafile BackgroundImage;
        internal int CaseWidth;
        internal int CaseHeight;

        private string m_ImagePath;
        public string ImagePath
        {
            get { return m_ImagePath; }
            set 
            {
                m_ImagePath = value; 

                if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.Images))
                {
                    Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.Images);
                }
                if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.Images + "\\" + m_ImagePath))
                {
                    try
                    {
                        // The resource name is the file name up to its first '.' after the first
                        // character, so "case.emf" gives "case". A name with no such dot makes
                        // Substring throw, which ends up as the wrapped exception below.
                        byte[] imageData = (byte[])Evteria.RemoteAccess.Resources.RemoteAccessResource.ResourceManager.GetObject(m_ImagePath.Substring(0, m_ImagePath.IndexOf('.', 1)), Evteria.RemoteAccess.Resources.RemoteAccessResource.Culture);
                        File.WriteAllBytes(Utils.AssemblyPath() + Utils.Paths.Images + "\\" + m_ImagePath, imageData);
                    }
                    catch (Exception ex)
                    {
                        // The size is set to -1 before rethrowing, so the struct is left marked as
                        // having no image.
                        CaseWidth =  -1;
                        CaseHeight = -1;
                        throw new RemoteDisplayException("Cannot create file: " + m_ImagePath + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
                    }
                }
                if (File.Exists(Utils.AssemblyPath() + Utils.Paths.Images + "\\" + m_ImagePath))
                {
                    BackgroundImage = new Metafile(Utils.AssemblyPath() + Utils.Paths.Images + "\\" + m_ImagePath);
                    CaseWidth = BackgroundImage.Width;
                    CaseHeight = BackgroundImage.Height;    
                }
                else
                {
                    CaseWidth = -1;
                    CaseHeight = -1;
                }
            }
        }
    }

    internal struct UIntBits
    {
        private uint bits;

        public UIntBits(uint initialBitValue)
        {
            bits = initialBitValue;
        }
        /// <summary>
        /// Reads a bit as 0 or 1; the int shift count is masked to five bits, so index 32 behaves
        /// like 0.
        /// </summary>
        public long this[int index]
        {
            get
            {
                return (bits & (1 << index)) >> index;
            }
            set
            {
                if (value != 0)
                {
                    bits |= 1u << index;
                }
                else
                {
                    bits &= ~(1u << index);
                }
            }
        }
        public uint Value
        {
            get
            {
                return bits;
            }
            set
            {
                bits = value;
            }
        }
    }

    internal struct ByteBits
    {
        private byte bits;

        public ByteBits(byte initialBitValue)
        {
            bits = initialBitValue;
        }
        /// <summary>
        /// Indices 0–7 address the byte. Indices 8 to 31 read as 0, and because their mask becomes
        /// 0 when cast to byte, writes to them leave the value unchanged.
        /// </summary>
        public int this[int index]
        {
            get
            {
                return (bits & (1 << index)) >> index;
            }
            set
            {
                if (value != 0)
                {
                    bits |= (byte)(1 << index);
                }
                else
                {
                    bits &= (byte)~(1 << index);
                }
            }
        }
        public byte Value
        {
            get
            {
                return bits;
            }
            set
            {
                bits = value;
            }
        }
    }

}
