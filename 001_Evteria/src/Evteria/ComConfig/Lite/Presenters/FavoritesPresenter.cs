/*
 * Keeps the favorite connections in a Favorites object loaded from an XML file under the local
 * application data folder, and writes that whole object back after each add, delete or call to
 * Save. Each of these ends by filtering the list with the last supported-channel list and raising
 * OnFavoritesListUpdate with the filtered list as sender, which is how the view learns what to
 * show. The constructor prepares the folders and loads the file, stopping after creating an empty
 * list at design time. Errors in the constructor, add and delete are shown in a message box, while
 * Save lets them reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using Evteria.ComDriver;

namespace Evteria.ComConfig.Lite.Presenters
{
    internal class FavoritesPresenter
    {
        /**************************************************************************
         *    Methods
         *    
         *    public 
         *          AddConnectionToFavorites
         *          DeleteConnectionFromFavorites
         *          Save
         *          
         **************************************************************************/
        #region Methods

        public event EventHandler OnFavoritesListUpdate;

        /// <summary>
        /// The connection currently configured; AddConnectionToFavorites stores the result of
        /// GetPlcComConfigReplica on it, not the object itself.
        /// </summary>
        public PlcComConfig PlcComConfig
        {
            get;
            set;
        }

        /// <summary>
        /// Filters with the new value before storing it, then raises an update; this setter
        /// notifies without writing the file.
        /// </summary>
        public List<ComConfig.Channels> SupportedChannelsList
        {
            set
            {
                List<PlcComConfig> filteredFavoritesList =
                    m_Favorites.FilteredConnections(value);

                this.m_SupportedChannelsList = value;

                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredFavoritesList, null);
                }
            }
        }

        public void AddConnectionToFavorites()
        {
            try
            {
                string commonProgramFilesFolder =
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // Removes one trailing separator so the joined path has single separators, e.g.
                // "C:\Data\" becomes "C:\Data" before "\Evteria\Favorites\Favorites.xml" is
                // appended.
                if (commonProgramFilesFolder.Substring(commonProgramFilesFolder.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    commonProgramFilesFolder = commonProgramFilesFolder.Substring(0,
                        commonProgramFilesFolder.Length - 1);
                }

                // Nothing checks for an existing equal entry, so adding the same connection twice
                // stores two entries.
                PlcComConfig newPlcComConfig = Globals.Utils.GetPlcComConfigReplica(PlcComConfig);

                m_Favorites.ConnectionsList.Add(newPlcComConfig);

                List<PlcComConfig> filteredFavoritesList = m_Favorites.FilteredConnections(m_SupportedChannelsList);

                // If the write throws, the new entry stays in memory, the error is shown, and no
                // update is raised.
                save(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites);

                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredFavoritesList, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void DeleteConnectionFromFavorites(PlcComConfig plcConfig)
        {
            try
            {
                // List.Remove takes out the first matching entry and does nothing when none
                // matches; the file is rewritten either way.
                m_Favorites.ConnectionsList.Remove(plcConfig);

                string commonProgramFilesFolder =
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (commonProgramFilesFolder.Substring(commonProgramFilesFolder.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    commonProgramFilesFolder = commonProgramFilesFolder.Substring(0,
                        commonProgramFilesFolder.Length - 1);
                }

                save(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites);

                List<PlcComConfig> filteredFavoritesList = m_Favorites.FilteredConnections(m_SupportedChannelsList);
                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredFavoritesList, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// With no try/catch here, a failed write reaches the caller, and the update is raised only
        /// after the write succeeds.
        /// </summary>
        public void Save()
        {
            string commonProgramFilesFolder =
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (commonProgramFilesFolder.Substring(commonProgramFilesFolder.Length - 1) == Path.DirectorySeparatorChar.ToString())
            {
                commonProgramFilesFolder = commonProgramFilesFolder.Substring(0,
                    commonProgramFilesFolder.Length - 1);
            }

            save(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites);

            List<PlcComConfig> filteredFavoritesList = m_Favorites.FilteredConnections(m_SupportedChannelsList);
            if (OnFavoritesListUpdate != null)
            {
                OnFavoritesListUpdate(filteredFavoritesList, null);
            }
        }

        #endregion

        /**************************************************************************
         *    Constants
         **************************************************************************/
        #region Constants
        static readonly string FAVS = Path.Combine("Evteria", "Favorites");
        /// <summary>
        /// The full path is "&lt;LocalApplicationData&gt;/Evteria/Favorites/Favorites.xml", a folder every user can write.
        /// </summary>
        const string Favorites_File = "Favorites.xml";
        #endregion Constants

        /**************************************************************************
         *    Private Properties
         **************************************************************************/
        #region Private Properties

        List<ComConfig.Channels> m_SupportedChannelsList;

        /// <summary>
        /// Starts as an empty Favorites in the constructor and is replaced only by a successful
        /// load.
        /// </summary>
        Favorites m_Favorites;

        #endregion Private Properties

        /**************************************************************************
        *    Private Methods
        *    
        **************************************************************************/
        #region Private Methods
        private Favorites load(string xmlFilePath)
        {
            Favorites connectionsList;

            // FileShare.ReadWrite lets the file be read even while another handle has it open for
            // writing.
            using (FileStream fs = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Favorites));
                connectionsList = (Favorites)xmlSerializer.Deserialize(fs);
            }

            return connectionsList;
        }

        private void save(string xmlFilePath, Favorites favorites)
        {
            // FileMode.Create truncates an existing file, so the XML holds exactly the current
            // list after each save.
            using (FileStream fs = new FileStream(xmlFilePath, FileMode.Create))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Favorites));
                xmlSerializer.Serialize(fs, favorites);
            }
        }

        #endregion

        public FavoritesPresenter()
        {
            try
            {
                m_Favorites = new Favorites();

                // When hosted by the designer the constructor returns before touching the disk,
                // leaving the empty list.
                if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                {
                    return;
                }

                string commonProgramFilesFolder =
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (commonProgramFilesFolder.Substring(commonProgramFilesFolder.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    commonProgramFilesFolder = commonProgramFilesFolder.Substring(0,
                        commonProgramFilesFolder.Length - 1);
                }

                // Creates the Evteria folder, then its Favorites subfolder, so that save can later
                // create the file inside them.
                if (!Directory.Exists(commonProgramFilesFolder + Path.DirectorySeparatorChar + "Evteria"))
                {
                    Directory.CreateDirectory(commonProgramFilesFolder + Path.DirectorySeparatorChar + "Evteria");
                }
                if (!Directory.Exists(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS))
                {
                    Directory.CreateDirectory(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS);
                }

                // A missing file leaves the list empty; a file that fails to deserialize is
                // reported as corrupted through the outer catch, the list stays empty, and the
                // next save writes that list over the file.
                if (File.Exists(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File))
                {
                    try
                    {
                        m_Favorites = load(commonProgramFilesFolder + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File);
                    }
                    catch
                    {
                        throw new ApplicationException("Corrupted Favorites XML File. Favorites will not be loaded");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


    }
}
