/*
 * Every test opens the main window with the timecoded clip loaded, makes choices by raising the
 * option handlers directly and then checks the ffmpeg command. That command is read from the argz
 * field after getArgz runs, because getArgz stores it there and the tests do not use a return
 * value. Dialogs that a handler opens are answered through Forms.Answer, which must be queued
 * before the call that opens them.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>Each choice of the option menus, made through its handler, reaches the command getArgz builds.</summary>
	public class SettingsTests
	{
		static Minimal WithClip()
		{
			var form = Forms.Main();
			form.textBoxRootDir.Text = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cv2-out")).FullName;
			// This is queued first because the menu handler blocks inside the modal open dialog,
			// and the timer answers it from that dialog's message loop.
			Forms.Answer(Forms.Files(Media.Timecoded));
			Forms.Click(form, "toolStripMenuItem1_Click");
			return form;
		}

		static string Command(Minimal form)
		{
			Forms.Call(form, "getArgz", 0);
			return Forms.Get<string>(form, "argz");
		}

		[Fact]
		public void DisplayAspectChoiceGivesTheAspectFlag()
		{
			using (var form = WithClip())
			{
				Forms.Click(form, "toolStripMenuItem34_Click");
				Forms.Click(form, "toolStripMenuItem19_Click");
				// The second menu choice also relabels the aspect box, which is the text checked
				// here.
				Assert.Equal("2.35:1", Forms.Get<CheckBox>(form, "checkBoxDAR").Text);
				Assert.Contains("-aspect 2.35", Command(form));
			}
		}

		[Fact]
		public void ConformAndSpeedChoicesRetimeTheClip()
		{
			using (var form = WithClip())
			{
				Forms.Get<CheckBox>(form, "checkBoxConform").Checked = true;
				Forms.Click(form, "fpsToolStripMenuItem9_Click");
				Assert.Contains("-r 24 -filter_complex [0:v]setpts=N/(24*TB)[v];[0:a]atempo=0.959040959[a]", Command(form));
				// H.264 BluRay names its encoder in the conform command
				Forms.Click(form, "toolStripMenuItem33_Click");
				Assert.Contains("[a]  -vcodec libx264 -pix_fmt yuv420p -b:v 40M", Command(form));

				Forms.Click(form, "toolStripMenuItem30_Click");
				// The speed choice shows panel4 for its sub-choice, and the NTSC button both sets
				// the speed and hides the panel again.
				Assert.True(Forms.Get<Panel>(form, "panel4").Visible);
				Forms.Click(form, "buttonNTSC_Click");
				Assert.False(Forms.Get<Panel>(form, "panel4").Visible);
				string command = Command(form);
				Assert.Contains("setpts=(1/.5)*PTS", command);
				Assert.Contains("-r 23.98", command);
			}
		}

		[Fact]
		public void NoAudioDropsTheAudio()
		{
			using (var form = WithClip())
			{
				Forms.Click(form, "noAudioToolStripMenuItem_Click");
				Assert.Equal("No Audio", Forms.Get<CheckBox>(form, "checkBoxStereo").Text);
				Assert.Contains(" -an -y", Command(form));
			}
		}

		[Fact]
		public void ChosenLutIsAppliedAndNoChoiceUnchecksTheBox()
		{
			string cube = Path.Combine(Media.Dir, "id.cube");
			// A .cube table of size 2 needs eight entries, one for each corner of the colour cube.
			File.WriteAllText(cube, "LUT_3D_SIZE 2\n0 0 0\n1 0 0\n0 1 0\n1 1 0\n0 0 1\n1 0 1\n0 1 1\n1 1 1\n");
			using (var form = WithClip())
			{
				Forms.Click(form, "toolStripMenuItem33_Click");
				var lut = Forms.Get<CheckBox>(form, "checkBoxLUT");
				// Setting Checked opens a file dialog from the box's handler. Cancelling it leaves
				// the box unchecked, while choosing a file keeps it checked and puts the file into
				// lut3d.
				Forms.Answer(Forms.Cancel);
				lut.Checked = true;
				Assert.False(lut.Checked);

				Forms.Answer(Forms.Files(cube));
				lut.Checked = true;
				Assert.True(lut.Checked);
				Assert.Contains("lut3d=file=\"" + cube + "\"", Command(form));
			}
		}
	}
}
