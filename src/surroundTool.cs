using System.Windows.Forms;

namespace Convert_V2
{
	/// <summary>The surround tool window; the main window only creates it.</summary>
	public class surroundTool : Form
	{
	}
}
