/*
 * The test saves an output folder into the settings before opening the window, then checks that
 * the window takes it up, writes a log that starts with the program's name and creates its temp
 * folders. Closing must delete a frame left under the image temp folder and save the rootDir field
 * as the new setting.
 */
using System.IO;
using Convert_V2.Properties;
using Xunit;

namespace Convert_V2.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowStartsWithItsFoldersAndLogAndClosesSavingItsSettings()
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
				string imageTemp = Forms.Get<string>(form, "imageTemp");
				Assert.True(Directory.Exists(imageTemp));

				// closing removes the temp images and saves the output folder chosen since
				string image = Path.Combine(Directory.CreateDirectory(Path.Combine(imageTemp, "job")).FullName, "10000000.tif");
				File.WriteAllText(image, "frame");
				string chosen = Directory.CreateDirectory(Path.Combine(output, "chosen")).FullName;
				Forms.Set(form, "rootDir", chosen);
				form.Close();
				Assert.False(File.Exists(image));
				// Reload reads back the stored settings, so the assert checks what Close saved and
				// not a value kept in memory.
				Settings.Default.Reload();
				Assert.Equal(chosen, Settings.Default.rootDir);
			}
		}
	}
}
