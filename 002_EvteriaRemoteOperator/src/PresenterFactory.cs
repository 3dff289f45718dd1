using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Evteria.ComDriver;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;
using Evteria.RemoteOperator.Presenters;

namespace Evteria.RemoteOperator
{
    static class PresenterFactory
    {
        /// <summary>
        /// Returns An instance of a Presenter that will manage this PLC.
        /// </summary>
        /// <param name="plc">The PLC to get the presenter for.</param>
        /// <returns>An instance of the Presenter to use.</returns>
        static public Presenter getPresenter(PLC plc)
        {
            RemotePLC remotePLC;
            string presenterName = getPresenterName(plc.Version.OPLCModel, out remotePLC);
            Presenter presenter = null;
            // Enum.Parse is case-sensitive and throws ArgumentException when the name from the XML
            // is not an en_PresenterType member.
            switch ((Utils.en_PresenterType)Enum.Parse(typeof(Utils.en_PresenterType), presenterName))
            {
                case Utils.en_PresenterType.AlphaNumericPresenter:
                    presenter = new AlphaNumericPresenter();
                    break;
                case Utils.en_PresenterType.GraphicalV130Presenter:
                    presenter = new GraphicalV130Presenter();
                    break;
                case Utils.en_PresenterType.GraphicBWVisionPresenter:
                    presenter = new GraphicBWVisionPresenter();
                    break;
                case Utils.en_PresenterType.GraphicColorVisionPresenter:
                    presenter = new GraphicColorVisionPresenter();
                    break;
                default:
                    // Enum members without a case here give a null presenter, not an exception.
                    return null;
            }
            presenter.RemotePLC = remotePLC;
            return presenter;
        }

        /// <summary>
        /// Gets presenter name according to the PLC type.
        /// The presenter name is the value in the XML according to the XML file that matches the PLC type.
        /// </summary>
        /// <param name="PLCModel">The PLC type.</param>
        /// <param name="remotePLC">The PLC object contains the data from the remote access xml.</param>
        /// <returns>The presenter name.</returns>
        static private string getPresenterName(string PLCModel,out RemotePLC remotePLC)
        {
            string XMLFileName = getXMLFileName(PLCModel);
            return getPresenterNameFromXML(XMLFileName,out remotePLC);
        }

        /// <summary>
        /// Gets presenter name according to the XMLFile given.
        /// The presenter name is the value in the XML.
        /// </summary>
        /// <param name="XMLFileName">The XML name file</param>
        /// <returns>The presenter name.</returns>
        static private string getPresenterNameFromXML(string XMLFileName,out RemotePLC remotePLC)
        {
            //if the xml file doesn't exist - create it. 
            if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName))
            {
                try
                {
                    // The resource key is the file name with every dot removed.
                    File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName, Resources.RemoteAccessResource.ResourceManager.GetString
                        (XMLFileName.Replace(".", ""), Resources.RemoteAccessResource.Culture));
                }
                catch (Exception ex)
                {
                    throw new RemoteDisplayException("Cannot create file: " + XMLFileName + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
                }
            }
            else
            {
                int fileXMLVersion = getPlcXmlVersionFromFile(XMLFileName);
                // The existing file is overwritten only when the built-in version is strictly
                // higher. With equal versions, the file on disk is kept.
                if (getPlcXmlVersionForFileInRemoteAccess(XMLFileName) > fileXMLVersion)
                {
                    try
                    {
                        // in case that the version of the Xml file is below the version that included in the Remote Access version,
                        // copy the Xml file from remote access
                        File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName, Resources.RemoteAccessResource.ResourceManager.GetString
                            (XMLFileName.Replace(".", ""), Resources.RemoteAccessResource.Culture));
                    }
                    catch (Exception ex)
                    {
                        throw new RemoteDisplayException("Cannot create file: " + XMLFileName + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
                    }
                }

            }
            
            //Load the xml file
            var presenterNameList = XDocument.Load(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName).Descendants(Utils.XmlElements.PlcConfigRootElement)
                    .Select(val => val.Element(Utils.XmlElements.PlcConfigPresenterName).Value);
           
            //if not return exception
            switch (presenterNameList.Count())
            {
                case 0:
                    throw new RemoteDisplayException("'Presenter' element doesn't exist in " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration );

                case 1:
                    // The file is read a second time to fill remotePLC. The out parameter is
                    // assigned only on this path, because the other cases throw.
                    using (FileStream fs = new FileStream(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        XmlSerializer x = new XmlSerializer(typeof(RemotePLC));                        
                        remotePLC = (RemotePLC)x.Deserialize(fs);
                    }
                    return presenterNameList.ElementAt(0).ToString();
                default:
                    throw new RemoteDisplayException("There are more than 1 'Presenter' element in the XML file " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration);
            }
        }

        /// <summary>
        /// Gets XML file name from plc model by reading the user or default PlcModels.xml file.
        /// </summary>
        /// <param name="PLCModel">The PLC model.</param>
        /// <returns>The XML file name.</returns>
        private static string getXMLFileName(string PLCModel)
        {
        
            //Check if the Resources directory exist
            if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.XML ))
            {
                // The folders must exist before any XML file is written into them below.
                if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName))
                {
                    Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName);
                }
                Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.XML);
            }

            //if the xml file doesn't exist - create it.
            if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.PlcModels ))
            {
               
                try
                {
                    //first time creation of PlcModels.xml
                    File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.PlcModels , Resources.RemoteAccessResource.RemoteAccessPlcModelsXML);
                }
                catch (Exception ex)
                {
                    throw new RemoteDisplayException("Cannot create file: " + Utils.AssemblyPath() + Utils.Paths.PlcModels + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
                }

            }
            else
            {
                // Any exception while loading the file on disk is not caught here and propagates
                // to the caller.
                int fileXMLVersion = getPlcModelsXmlVersionFromFile(Utils.AssemblyPath() + Utils.Paths.PlcModels);
                if (getPlcModelsXmlVersionForFileInRemoteAccess() > fileXMLVersion)
                {
                    try
                    {
                        // in case that the version of the Xml file is below the version that included in the Remote Access version,
                        // copy the Xml file from remote access
                        File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.PlcModels , Resources.RemoteAccessResource.RemoteAccessPlcModelsXML);
                    }
                    catch (Exception ex)
                    {
                        throw new RemoteDisplayException("Cannot create file: " + Utils.AssemblyPath() + Utils.Paths.PlcModels + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
                    }
                }

            }

            //Load the xml file
            var XMLFileNameList = XDocument.Load(Utils.AssemblyPath() + Utils.Paths.PlcModels ).Descendants(Utils.XmlElements.PlcModelsPLCElement).Where(val=> doesPLCModelMatch(val,PLCModel))
                    .Select(val => val.Attribute(Utils.XmlElements.PlcModelsXmlFileName).Value);
           
           
            //if not return exception
            switch (XMLFileNameList.Count())
            {
                case 0:
                    throw new RemoteDisplayException("Unsupported Plc Model", eRemotePlcException.UnsupportedPlcModel);
                case 1:
                    return XMLFileNameList.ElementAt(0).ToString();
                default:
                    throw new RemoteDisplayException("There are several plc models in the XML file with the same name", eRemotePlcException.BadPlcXmlConfiguration);
            }
        }

        private static bool doesPLCModelMatch(XElement xelement, string plcModel)
        {
            //Check if the xml Model is regular or wildcard
            if (((string)xelement.Attribute(@"ExpressionType")) == "Wildcard")
            {
                string xmlModelName = xelement.Attribute(Utils.XmlElements.PlcModelAttribute).Value;
                // Every '*' is removed, not only a trailing one. An entry of just "*" therefore
                // matches every model.
                xmlModelName = xmlModelName.Replace("*", ""); //we replace the * to "" because "*" return all so in xml we write VisionCM1610* and in comdriver we have: VisionCM1610*.49(Release) or VisionCM1610*.0(General Model)
                // This is a prefix test. The == comparison below is case-sensitive.
                return plcModel.StartsWith(xmlModelName);//the function return True if the com drive number start with the xml model name 
            }
            else
            {
                return xelement.Attribute(Utils.XmlElements.PlcModelAttribute).Value == plcModel;
            }
        }

        /// <summary>
        /// Gets PlcModels.xml version from file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>return version</returns>
        private static int getPlcModelsXmlVersionFromFile(string path)
        {

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            return getXmlVersionFromXmlDocument(xmlDoc);
        }

        private static int getPlcModelsXmlVersionForFileInRemoteAccess()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The resource is encoded as ASCII before parsing, so any non-ASCII characters arrive
            // as '?'.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(Resources.RemoteAccessResource.RemoteAccessPlcModelsXML));
            xmlDoc.Load(stream);
            return getXmlVersionFromXmlDocument(xmlDoc);    
        }

        private static int getPlcXmlVersionFromFile(string XMLFileName)
        {

            try
            {
                using (FileStream fs = new FileStream(Utils.AssemblyPath() + Utils.Paths.XML + Path.DirectorySeparatorChar + XMLFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    XmlSerializer x = new XmlSerializer(typeof(RemotePLC));
                    RemotePLC remotePLC = (RemotePLC)x.Deserialize(fs);
                    return getVersionFromString(remotePLC.Version);
                }
            }
            catch 
            {
                // Any failure, such as a file that cannot be opened or deserialized, counts as
                // version 0. The built-in copy then replaces the file whenever its own version is
                // above 0.
                return 0;
            }
            
            
        }

        private static int getPlcXmlVersionForFileInRemoteAccess(string XMLFileName)
        {
            try
            {
                string xmlFile = (string)Resources.RemoteAccessResource.ResourceManager.GetObject(XMLFileName.Replace(".", ""), Resources.RemoteAccessResource.Culture);
            
                MemoryStream stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(xmlFile));
                XmlSerializer x = new XmlSerializer(typeof(RemotePLC));
                RemotePLC remotePLC = (RemotePLC)x.Deserialize(stream);
                return getVersionFromString(remotePLC.Version);
            }
            catch 
            {
                // A resource that is missing or not a string ends up here as version 0. A version
                // of 0 never triggers a rewrite.
                return 0;
            }
            
        }

        static private int getXmlVersionFromXmlDocument(XmlDocument xmlDoc)
        {
            // Only the first RemoteAccessPlcsModels element in the document is read. A missing
            // element or missing Version attribute gives 0.
            IEnumerator elemEnum = xmlDoc.GetElementsByTagName("RemoteAccessPlcsModels").GetEnumerator();
            if (elemEnum.MoveNext())
            {
                XmlElement firstElement = (XmlElement)elemEnum.Current;

                if (firstElement.HasAttribute("Version"))
                {
                    return PresenterFactory.getVersionFromString(firstElement.Attributes["Version"].Value.ToString());
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        static private int getVersionFromString(string versionAsString)
        {
            //Get Version
            if (Regex.IsMatch(versionAsString, @"^(\d+)\.(\d+)\.(\d+)\.(\d+)$"))
            {
                // With a pattern that matches the whole string, Regex.Split returns the four
                // captured groups at indices 1 to 4, with an empty string at index 0 and at index
                // 5.
                string[] singleVersion = Regex.Split(versionAsString, @"^(\d+)\.(\d+)\.(\d+)\.(\d+)$");
                // the version format is ^(\d+)\.(\d+)\.(\d+)\.(\d+)$ then we made the formula with 4 element to create number from the string
                // 1.25.11.45 ==> 100251145
                int intVersion = (int.Parse(singleVersion[4]) + int.Parse(singleVersion[3]) * 100 + int.Parse(singleVersion[2]) * 10000 + int.Parse(singleVersion[1]) * 100000000);
                return intVersion;
                
            }
            // A string that does not match the four-part pattern counts as version 0.
            return 0;
        }
    }
}
