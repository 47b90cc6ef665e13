/*
 * Opens a window with one text box for the network path, filled from the saved XML settings or the
 * registry install folder. The Zapisz button writes the edited text back to the settings and
 * closes the window.
 */
using System;
using System.Windows.Forms;

namespace Konfig_Calravel_WAPROMag
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new MainForm());
		}
	}

	public class MainForm : Form
	{
		private XmlConfig config = XmlConfig.LoadFromFile();
		private TextBox netPathBox = new TextBox();
		private Button saveButton = new Button();

		public MainForm()
		{
			Text = "Konfig_Calravel_WAPROMag";
			netPathBox.Dock = DockStyle.Top;
			// ?? falls back only on null, so a saved empty path stays empty.
			netPathBox.Text = config.NetPath ?? Mag_Registry.GetInstallLocation();
			saveButton.Dock = DockStyle.Bottom;
			saveButton.Text = "Zapisz";
			saveButton.Click += SaveButton_Click;
			Controls.Add(netPathBox);
			Controls.Add(saveButton);
		}

		private void SaveButton_Click(object sender, EventArgs e)
		{
			config.NetPath = netPathBox.Text;
			config.SaveToFile();
			Close();
		}
	}
}
