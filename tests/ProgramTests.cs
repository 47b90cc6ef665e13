/*
 * Runs the settings program against a throwaway registry and settings file. A static constructor
 * points MONO_REGISTRY_PATH at a fresh temp folder, and each test starts by deleting HKLM\SOFTWARE
 * and the XML file next to the test host. The tests cover which uninstall entry supplies the
 * install folder, how Polish letters round-trip through code page 1250, and how the window loads
 * and saves.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Konfig_Calravel_WAPROMag
{
	public class ProgramTests : IDisposable
	{
		private const string Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
		private const string Wow = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
		/// <summary>
		/// The tests expect XmlConfig to store its file here: the main module's path with the
		/// extension changed to xml.
		/// </summary>
		private static string settingsPath = Path.ChangeExtension(Process.GetCurrentProcess().MainModule.FileName, "xml");

		static ProgramTests()
		{
			string registryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(registryPath);
			// This is set in the static constructor so it is in place before any test touches
			// Registry.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryPath);
		}

		public ProgramTests()
		{
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
			File.Delete(settingsPath);
		}

		public void Dispose()
		{
			File.Delete(settingsPath);
		}

		private static void Install(string uninstallPath, string displayName, string installLocation)
		{
			// A random subkey name lets the same display name be installed several times without
			// overwriting.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(uninstallPath + Path.GetRandomFileName()))
			{
				key.SetValue("DisplayName", displayName);
				key.SetValue("InstallLocation", installLocation);
			}
		}

		[Fact]
		public void InstallLocationIsTheFirstWaproMagEntryWithAFolder()
		{
			Assert.Null(Mag_Registry.GetInstallLocation());
			Install(Uninstall, "Other", "/opt/other");
			Install(Uninstall, "WAPRO Mag", "");
			Assert.Null(Mag_Registry.GetInstallLocation());
			// The empty-folder entry stays ignored and the Wow6432Node folder is found, but a
			// later native Uninstall entry is preferred.
			Install(Wow, "WAPRO Mag", "/opt/mag32");
			Assert.Equal("/opt/mag32", Mag_Registry.GetInstallLocation());
			Install(Uninstall, "WAPRO Mag", "/opt/mag64");
			Assert.Equal("/opt/mag64", Mag_Registry.GetInstallLocation());
		}

		[Fact]
		public void SettingsKeepPolishLettersInCodePage1250()
		{
			Assert.Null(XmlConfig.LoadFromFile().NetPath);
			new XmlConfig { NetPath = "/mnt/Źródła" }.SaveToFile();
			Assert.Equal("/mnt/Źródła", XmlConfig.LoadFromFile().NetPath);
			Assert.Contains("<NetPath>/mnt/Źródła</NetPath>", File.ReadAllText(settingsPath, Encoding.GetEncoding(1250)));
		}

		[Fact]
		public void WindowShowsRegistryFolderAndSavesTheEditedPath()
		{
			Install(Uninstall, "WAPRO Mag", "/opt/mag");
			MainForm form = new MainForm();
			TextBox netPathBox = form.Controls.OfType<TextBox>().Single();
			Assert.Equal("/opt/mag", netPathBox.Text);
			netPathBox.Text = "/srv/mag";
			form.Show();
			form.Controls.OfType<Button>().Single(b => b.Text == "Zapisz").PerformClick();
			Assert.True(form.IsDisposed);
			Assert.Equal("/srv/mag", XmlConfig.LoadFromFile().NetPath);
			Assert.Equal("/srv/mag", new MainForm().Controls.OfType<TextBox>().Single().Text);
		}
	}
}
