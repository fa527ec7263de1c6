using System.IO;
using Convert_V2.Properties;
using Xunit;

namespace Convert_V2.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowLoadsWithLogTempFolderAndSavedOutputFolder()
		{
			string output = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cv2-out")).FullName;
			Settings.Default.rootDir = output;
			Settings.Default.Save();

			using (var form = Forms.Main())
			{
				Assert.Equal(output, form.textBoxRootDir.Text);
				string log = Forms.Get<string>(form, "logFileDir") + "\\" + Forms.Get<string>(form, "logFileName");
				Assert.StartsWith("FenriNia Convert V2", File.ReadAllText(log));
				Assert.True(Directory.Exists(Forms.Get<string>(form, "tmpDirRoot")));
				Assert.True(Directory.Exists(Forms.Get<string>(form, "imageTemp")));
				form.Close();
			}
		}
	}
}
