using System.Windows.Forms;

namespace Convert_V2
{
	/// <summary>
	/// The scopes window: the main window hands it the version, the selected clip, its frame
	/// range and the always-on-top choice.
	/// </summary>
	public class ScopeViewer : Form
	{
		public Label labelVersion = new Label();
		public Label labelFileName = new Label();
		public TrackBar trackBar1 = new TrackBar();
		public CheckBox checkBoxTop = new CheckBox();
		public TextBox textBoxFrameNum = new TextBox();
		public Timer timerLoad = new Timer();
		public int frameNum;
	}
}
