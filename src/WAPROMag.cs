/*
 * Finds the install folder of the product listed as "WAPRO Mag" by scanning the local machine's
 * Uninstall registry key, then its Wow6432Node counterpart. Separately, it loads and saves one
 * setting, NetPath, in an XML file next to the running executable, using code page 1250. Loading
 * returns an empty config when the file is missing.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Konfig_Calravel_WAPROMag
{
	internal static class Mag_Registry
	{
		/// <summary>
		/// Returns the InstallLocation of the first subkey whose DisplayName is exactly "WAPRO Mag"
		/// and whose location is a non-empty string. A match with an empty location lets the scan
		/// go on, and null means no usable match.
		/// </summary>
		private static string ScanInstallLocation(string uninstRegPath)
		{
			using (RegistryKey uninstRootKey = Registry.LocalMachine.OpenSubKey(uninstRegPath))
			{
				if (uninstRootKey == null)
				{
					return null;
				}

				string[] subkeyNames = uninstRootKey.GetSubKeyNames();
				if (subkeyNames == null)
				{
					return null;
				}

				foreach (string subkeyName in subkeyNames)
				{
					using (RegistryKey productKey = uninstRootKey.OpenSubKey(subkeyName))
					if (productKey != null)
					{
						object DisplayName = productKey.GetValue("DisplayName");
						// The type check skips non-string values before the case-sensitive
						// comparison.
						if (DisplayName is string && (string)DisplayName == "WAPRO Mag")
						{
							object InstallLocation = productKey.GetValue("InstallLocation");
							if (InstallLocation is string)
							{
								string str = (string)InstallLocation;
								if (str.Length > 0)
								{
									return str;
								}
							}
						}
					}
				}
			}

			return null;
		}

		public static string GetInstallLocation()
		{
			string result = ScanInstallLocation("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");

			// Try 32-bit path if 64-bit one is not valid.
			if (result == null)
			{
				result = ScanInstallLocation("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
			}

			return result;
		}
	}

	[XmlRoot(ElementName = "Ustawienia")]
	public class XmlConfig
	{
		/// <summary>
		/// For example, C:\App\Konfig.exe maps to C:\App\Konfig.xml.
		/// </summary>
		private static string filePath = Path.ChangeExtension(Process.GetCurrentProcess().MainModule.FileName, "xml");
		private static Encoding fileEncoding = Encoding.GetEncoding(codePage);
		private const int codePage = 1250;

		public XmlConfig()
		{ }

		private string netPath;
		[XmlElement(ElementName = "NetPath", DataType = "string")]
		public string NetPath
		{
			get
			{
				return netPath;
			}
			set
			{
				netPath = value;
			}
		}

		public static XmlConfig LoadFromFile()
		{
			TextReader reader = null;

			try
			{
				// Only FileNotFoundException is caught, so a missing directory or malformed XML
				// still throws.
				reader = new StreamReader(filePath, fileEncoding);
				XmlReaderSettings settings = new XmlReaderSettings();
				// With DTDs ignored and no resolver, reading never fetches external entities.
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(typeof(XmlConfig));
				using (XmlReader xmlReader = XmlReader.Create(reader, settings))
				{
					return (XmlConfig)serializer.Deserialize(xmlReader);
				}
			}
			catch (FileNotFoundException)
			{
				// Use file defaults, if the XML can't be found.
			}
			finally
			{
				// The finally block closes the reader whether deserialization returns or throws.
				if (reader != null)
					reader.Close();
			}

			return new XmlConfig();
		}

		public void SaveToFile()
		{
			// Passing false truncates any existing file instead of appending.
			using (TextWriter writer = new StreamWriter(filePath, false, fileEncoding))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(XmlConfig));
				serializer.Serialize(writer, this);
			}
		}
	}
}
