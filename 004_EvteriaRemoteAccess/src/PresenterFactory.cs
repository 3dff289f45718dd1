/*
 * Chooses and builds the presenter for a connected PLC from two XML files kept beside the
 * assembly. getPresenter maps the PLC model to a per-model file name through the models file. It
 * then reads that file's single Presenter name, deserializes the whole file into a RemotePLC, and
 * returns the matching presenter with the RemotePLC attached. Both files are first written from
 * embedded resources when they are missing or when the embedded copy has a higher version.
 * Configuration problems are raised as RemoteDisplayException with an eRemotePlcException code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evteria.RemoteAccess.Presenters;
using Evteria.RemoteAccess.Resources;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Evteria.RemoteAccess
{
	static class PresenterFactory
	{
		#region Functions

		/// <summary>
		/// Enum.Parse throws for a name that is not an en_PresenterType member. A member that is
		/// not handled below returns null without attaching the RemotePLC.
		/// </summary>
		public static Presenter getPresenter(Evteria.ComDriver.PLC plc)
		{
			Presenter p = null;
			RemotePLC rp;
			var presenterStr = getPresenterName(plc.Version.OPLCModel, out rp);

			switch ((Utils.en_PresenterType)Enum.Parse(typeof(Utils.en_PresenterType), presenterStr))
			{
				case Utils.en_PresenterType.AlphaNumericPresenter:
					p = new AlphaNumericPresenter();
					break;
				case Utils.en_PresenterType.GraphicalV130Presenter:
					p = new GraphicalV130Presenter();
					break;
				case Utils.en_PresenterType.GraphicBWVisionPresenter:
					p = new GraphicBWVisionPresenter();
					break;
				case Utils.en_PresenterType.GraphicColorVisionPresenter:
					p = new GraphicColorVisionPresenter();
					break;
				default:
					return null;
			}
			p.RemotePLC = rp;
			return p;
		}

		private static string getPresenterName(string PLCModel, out RemotePLC remotePLC)
		{

			// The models file has to be resolved first, because it supplies the file name for the
			// second lookup.
			var XmlFileName = getXMLFileName(PLCModel);
			return getPresenterNameFromXML(XmlFileName, out remotePLC);

		}

		private static string getPresenterNameFromXML(string XMLFileName, out RemotePLC remotePLC)
		{
			XDocument doc = null;

			//If file doesn't exist
			if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName))
			{
				try
				{
					File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName, RemoteAccessResource.ResourceManager.GetString(XMLFileName.Replace(".", ""), RemoteAccessResource.Culture));
				}
				catch (Exception ex)
				{
					throw new RemoteDisplayException("Cannot create file: " + XMLFileName + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
				}

			}
			else
			{
				// Both version readers return 0 on any failure. An unreadable file on disk is
				// therefore replaced whenever the embedded copy yields a nonzero version.
				var FileVersion = getPlcXmlVersionFromFile(XMLFileName);
				var VersionInRemoteAccess = getPlcXmlVersionForFileInRemoteAccess(XMLFileName);

				if (VersionInRemoteAccess > FileVersion)
				{
					try
					{
						File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName, RemoteAccessResource.ResourceManager.GetString(XMLFileName.Replace(".", ""), RemoteAccessResource.Culture));
					}
					catch (Exception ex)
					{
						throw new RemoteDisplayException("Cannot create file: " + XMLFileName + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
					}
				}
			}

			doc = XDocument.Load(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName);

			// This query is lazy, so Count and ElementAt each run it again over the loaded
			// document. A root element with no Presenter child makes .Value throw
			// NullReferenceException.
			var Presenters = from p in doc.Descendants(Utils.XmlElements.PlcConfigRootElement)
						  select p.Element(Utils.XmlElements.PlcConfigPresenterName).Value;

			// Exactly one Presenter entry is required. Zero entries or several are reported as a
			// bad configuration.
			switch (Presenters.Count())
			{
				case 0:
					throw new RemoteDisplayException("'Presenter' element doesn't exist in " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration);
				case 1:
					// The same file supplies both the presenter name and, deserialized in full
					// here, the RemotePLC settings.
					using (FileStream fs = new FileStream(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName, FileMode.Open))
					{
						XmlSerializer xs = new XmlSerializer(typeof(RemotePLC));
						remotePLC = (RemotePLC)xs.Deserialize(fs);

						return Presenters.ElementAt(0).ToString();
					}
				default:
					throw new RemoteDisplayException("There are more than 1 'Presenter' element in the XML file " + XMLFileName, eRemotePlcException.BadPlcXmlConfiguration);
			}
		}


		private static string getXMLFileName(string PLCModel)
		{
			// This makes sure the XML folder exists before any per-model file is written into it.
			if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.XML))
			{
				if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName))
				{
					Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName);
				}
				Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.XML);
			}

			XDocument doc = null;
			//If file doesn't exist
			if (!File.Exists(Utils.AssemblyPath() + Utils.Paths.PlcModels))
			{
				try
				{
					File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.PlcModels, RemoteAccessResource.RemoteAccessPlcModelsXML);
				}
				catch (Exception ex)
				{
					throw new RemoteDisplayException("Cannot create file: " + Utils.AssemblyPath() + Utils.Paths.PlcModels + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
				}

			}
			else
			{
				var FileVersion = getPlcModelsXmlVersionFromFile(Utils.AssemblyPath() + Utils.Paths.PlcModels);
				var VersionInRemoteAccess = getPlcModelsXmlVersionForFileInRemoteAccess();

				// The same refresh rule as for the per-model files applies: a higher embedded
				// version overwrites the copy on disk.
				if (VersionInRemoteAccess > FileVersion)
				{
					try
					{
						File.WriteAllText(Utils.AssemblyPath() + Utils.Paths.PlcModels, RemoteAccessResource.RemoteAccessPlcModelsXML);
					}
					catch (Exception ex)
					{
						throw new RemoteDisplayException("Cannot create file: " + Utils.AssemblyPath() + Utils.Paths.PlcModels + "\r\nError: " + ex.Message, eRemotePlcException.CannotCreateFile);
					}
				}
			}

			doc = XDocument.Load(Utils.AssemblyPath() + Utils.Paths.PlcModels);
			// The model attribute must equal the PLC model string exactly, and the comparison is
			// case-sensitive.
			var List = from c in doc.Descendants(Utils.XmlElements.PlcModelsPLCElement)
					   where (string)c.Attribute(Utils.XmlElements.PlcModelAttribute) == PLCModel
					   select c.Attribute(Utils.XmlElements.PlcModelsXmlFileName).Value;


			// A model with no entry is unsupported. Duplicate entries for one model are a
			// configuration error.
			switch (List.Count())
			{
				case 0:
					throw new RemoteDisplayException("Unsupported Plc Model", eRemotePlcException.UnsupportedPlcModel);
				case 1:
					return List.ElementAt(0).ToString();
				default:
					throw new RemoteDisplayException("There are several plc models in the XML file with the same name", eRemotePlcException.BadPlcXmlConfiguration);
			}
		}

		private static int getPlcModelsXmlVersionFromFile(string path)
		{
			XmlDocument doc = new XmlDocument();
			// Clearing the resolver stops XmlDocument from fetching external DTDs or entities
			// while it loads.
			doc.XmlResolver = null;
			doc.Load(path);
			return getXmlVersionFromXmlDocument(doc);
		}

		private static int getPlcModelsXmlVersionForFileInRemoteAccess()
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// The embedded text is encoded as ASCII bytes so that XmlDocument can load it from a
			// stream.
			MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(RemoteAccessResource.RemoteAccessPlcModelsXML));

			doc.Load(ms);
			return getXmlVersionFromXmlDocument(doc);
		}

		/// <summary>
		/// Per-model files carry their version in the RemotePLC Version property. Any read or
		/// deserialization error yields 0.
		/// </summary>
		private static int getPlcXmlVersionFromFile(string XMLFileName)
		{
			try
			{
				using (FileStream fs = new FileStream(Utils.AssemblyPath() + Utils.Paths.XML + "\\" + XMLFileName, FileMode.Open))
				{
					XmlSerializer xs = new XmlSerializer(typeof(RemotePLC));
					RemotePLC rp = (RemotePLC)xs.Deserialize(fs);
					return getVersionFromString(rp.Version);
				}
			}
			catch
			{
				return 0;
			}
		}
		private static int getPlcXmlVersionForFileInRemoteAccess(string XMLFileName)
		{
			try
			{
				var xml = (string)RemoteAccessResource.ResourceManager.GetObject(XMLFileName.Replace(".", ""), RemoteAccessResource.Culture);

				MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(xml));
				XmlSerializer xs = new XmlSerializer(typeof(RemotePLC));
				RemotePLC rp = (RemotePLC)xs.Deserialize(ms);
				return getVersionFromString(rp.Version);
			}
			catch
			{
				return 0;
			}
		}

		private static int getXmlVersionFromXmlDocument(XmlDocument xmlDoc)
		{
			// Only the first RemoteAccessPlcsModels element is checked. A missing element or a
			// missing Version attribute counts as version 0.
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName("RemoteAccessPlcsModels");

			IEnumerator ienum = nodeList.GetEnumerator();

			if (ienum.MoveNext())
			{
				XmlElement rootNode = (XmlElement)ienum.Current;

				if (rootNode.HasAttribute("Version"))
				{
					var VersionCode = rootNode.Attributes["Version"].Value.ToString();
					return getVersionFromString(VersionCode);
				}
				else
					return 0;
			}
			else
				return 0;
		}

		private static int getVersionFromString(string versionAsString)
		{
			if (Regex.IsMatch(versionAsString, "^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$"))
			{
				string[] number = Regex.Split(versionAsString, "^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$");

				int v = int.Parse(number[4]) + (int.Parse(number[3]) * 100) + (int.Parse(number[2]) * 10000) + (int.Parse(number[1]) * 100000000);

				return v;
			}
			else
				return 0;
		}

		#endregion Functions
	}
}
