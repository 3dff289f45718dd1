/*
 * Sets up a case image and where the display sits on it. Setting ImagePath creates the images
 * folder under the assembly path if needed, and writes the named file from embedded resources if
 * it is absent. It then loads that file as a Metafile and takes the case size from it. The size is
 * -1 by -1 when no file exists.
 */
using Evteria.RemoteOperator.Resources;

using System;
using System.Drawing.Imaging;
using System.IO;

namespace Evteria.RemoteOperator
{
    public struct Case
    {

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

                if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.Images + Path.DirectorySeparatorChar + m_ImagePath))
                {
                    try
                    {
                        // The resource key is the name up to the first '.' searched from index 1,
                        // so "case.emf" looks up "case". A name with no such dot makes Substring
                        // throw, which the catch reports.
                        byte[] imageFile = (byte[])RemoteAccessResource.ResourceManager.GetObject(m_ImagePath.Substring(0, m_ImagePath.IndexOf('.', 1)), RemoteAccessResource.Culture);
                        File.WriteAllBytes(Utils.AssemblyPath() + Utils.Paths.Images + Path.DirectorySeparatorChar + m_ImagePath, imageFile);
                    }
                    catch (Exception Ex)
                    {
                        // The size is marked -1 before rethrowing, but m_ImagePath already holds
                        // the new name.
                        CaseWidth = -1;
                        CaseHeight = -1;
                        throw new RemoteDisplayException("Cannot create file: " + m_ImagePath + "\r\nError: " + Ex.Message, eRemotePlcException.CannotCreateFile);
                    }
                }

                if (File.Exists(Utils.AssemblyPath() + Utils.Paths.Images + Path.DirectorySeparatorChar + m_ImagePath))
                {
                    BackgroundImage = new Metafile(Utils.AssemblyPath() + Utils.Paths.Images + Path.DirectorySeparatorChar + m_ImagePath);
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
        public int DisplayTop;
        public int DisplayLeft;
        internal Metafile BackgroundImage;
        internal int CaseWidth;
        internal int CaseHeight;

    }
}
