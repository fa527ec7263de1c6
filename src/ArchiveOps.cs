using System.Windows.Forms;
using Convert_V2.Properties;

namespace Convert_V2
{
	/// <summary>
	/// The archive window ("Show Scopes"): it keeps the three backup folders, which start from
	/// the saved settings and are saved back when the main window closes.
	/// </summary>
	public class ArchiveOps : Form
	{
		public string backup1 = Settings.Default.backup1;
		public string backup2 = Settings.Default.backup2;
		public string backup3 = Settings.Default.backup3;
	}
}
