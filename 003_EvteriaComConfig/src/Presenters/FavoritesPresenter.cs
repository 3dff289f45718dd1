/*
 * Keeps a list of favorite connections, stores it as XML under the user's local application data,
 * and reports the list, filtered by the supported channel kinds, through OnFavoritesListUpdate.
 * The constructor creates the folder and loads the file. Adding, deleting and saving each rewrite
 * the whole file and then raise the event with the filtered list as sender. The constructor, add
 * and delete show exceptions in a message box, while Save and the SupportedChannelsList setter let
 * them propagate.
 */
namespace Evteria.ComConfig.Presenters
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    using Evteria.ComConfig.Globals;
    using Evteria.ComDriver;

    // ReSharper disable once InconsistentNaming
    internal class FavoritesPresenter
    {
        #region Constants

        // folder to save the xml file  

        private const string FAVS = "Favorites";

        // file name to save  
        private const string Favorites_File = "Favorites.xml";
        #endregion Constants

        /// <summary>
        /// Set only through SupportedChannelsList and used to filter the list for every update
        /// event.
        /// </summary>
        private List<Channels> m_SupportedChannelsList;

        private Favorites m_Favorites;

        public event EventHandler OnFavoritesListUpdate;

        /// <summary>
        /// m_Favorites is set to an empty list first, so the presenter still works in the designer,
        /// when no file exists, or when loading fails. A load failure becomes an
        /// ApplicationException whose message the outer catch shows, leaving the empty list in
        /// place.
        /// </summary>
        public FavoritesPresenter()
        {
            try
            {
                m_Favorites = new Favorites();
                if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                {
                    return; // not to load the file in the designer 
                }

                // The folder is LocalApplicationData\Evteria\Common. A trailing separator is
                // trimmed so the concatenations below do not double it.
                var rain = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evteria"), "Common");
                if (rain.Substring(rain.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    rain = rain.Substring(0, rain.Length - 1);
                }

                if (!Directory.Exists(rain))
                {
                    Directory.CreateDirectory(rain);
                }

                // create the directory for the xml file 
                if (!Directory.Exists(rain + Path.DirectorySeparatorChar + FAVS))
                {
                    Directory.CreateDirectory(rain + Path.DirectorySeparatorChar + FAVS);
                }

                if (File.Exists(rain + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File))
                {
                    try
                    {
                        m_Favorites = load(rain + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File);
                    }
                    catch
                    {
                        // The inner exception's details are dropped; only this message reaches the
                        // user.
                        throw new ApplicationException("Corrupted Favorites XML File. Favorites will not be loaded");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public PlcComConfig PlcComConfig { get; set; }

        /// <summary>
        /// Write-only: filters the favorites with the new list before storing it, then raises
        /// OnFavoritesListUpdate with the result as sender. Until this is set,
        /// m_SupportedChannelsList is null and the other methods filter with null.
        /// </summary>
        public List<Channels> SupportedChannelsList
        {
            set
            {
                var filteredConnections = m_Favorites.FilteredConnections(value);
                m_SupportedChannelsList = value;
                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredConnections, null);
                }
            }
        }

        #region functions

        /// <summary>
        /// Stores a replica of the current PlcComConfig, so later edits to the live config do not
        /// change the saved favorite. The write relies on the Favorites folder made by the
        /// constructor. The filtered list is taken before saving; if saving throws, the new entry
        /// stays in memory but no update event is raised.
        /// </summary>
        public void AddConnectionToFavorites()
        {
            try
            {
                var rain = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evteria"), "Common");
                if (rain.Substring(rain.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    rain = rain.Substring(0, rain.Length - 1);
                }

                var plcConfig = Utils.GetPlcComConfigReplica(PlcComConfig);
                m_Favorites.ConnectionsList.Add(plcConfig);

                var filteredConnections = m_Favorites.FilteredConnections(m_SupportedChannelsList);
                save(rain + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites); // save it 

                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredConnections, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// List.Remove drops the first entry equal to plcConfig; if none matches, the list is
        /// unchanged but the file is still rewritten.
        /// </summary>
        public void DeleteConnectionFromFavorites(PlcComConfig plcConfig)
        {
            try
            {
                m_Favorites.ConnectionsList.Remove(plcConfig);
                var rain = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evteria"), "Common");
                if (rain.Substring(rain.Length - 1) == Path.DirectorySeparatorChar.ToString())
                {
                    rain = rain.Substring(0, rain.Length - 1);
                }

                save(rain + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites);

                var filteredConnections = m_Favorites.FilteredConnections(m_SupportedChannelsList);
                if (OnFavoritesListUpdate != null)
                {
                    OnFavoritesListUpdate(filteredConnections, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the add and delete methods this has no catch, so I/O and serialization errors
        /// reach the caller and no update event is raised.
        /// </summary>
        public void Save()
        {
            var rain = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evteria"), "Common");
            if (rain.Substring(rain.Length - 1) == Path.DirectorySeparatorChar.ToString())
            {
                rain = rain.Substring(0, rain.Length - 1);
            }

            save(rain + Path.DirectorySeparatorChar + FAVS + Path.DirectorySeparatorChar + Favorites_File, m_Favorites);

            var filteredConnections = m_Favorites.FilteredConnections(m_SupportedChannelsList);
            if (OnFavoritesListUpdate != null)
            {
                OnFavoritesListUpdate(filteredConnections, null);
            }
        }

        // load the favorites xml file  
        private Favorites load(string xmlFilePath)
        {
            Favorites result;
            using (var fs = new FileStream(xmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Favorites));
                result = (Favorites)serializer.Deserialize(fs);
            }

            return result;
        }

        /// <summary>
        /// FileMode.Create replaces the whole file with the serialized list each time.
        /// </summary>
        private void save(string xmlFilePath, Favorites favorites)
        {
            using (var fs = new FileStream(xmlFilePath, FileMode.Create))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Favorites));
                serializer.Serialize(fs, favorites);
            }
        }
        #endregion functions
    }
}
