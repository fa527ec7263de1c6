using System.Windows.Forms;

namespace Convert_V2
{
	/// <summary>The 3D tool window; the main window only creates it.</summary>
	public class ThreeDTool : Form
	{
	}
}
