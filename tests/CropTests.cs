/*
 * Drive the 4K crop window opened from the main window. Each test opens it through the main
 * window's menu handler, loads a clip through its import handler or a simulated drop, then calls
 * its handlers by name. The tests cover moving through frames, marking in and out, playing,
 * panning and zooming, rendering to ProRes and DNxHD, and previewing in ffplay. Rendered files are
 * checked with ffprobe through Media.Probe, and by the colour at the middle of their first frame.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>The 4K crop window, opened from the main window and driven through its own handlers.</summary>
	public class CropTests
	{
		/// <summary>3840x2160 at 25 fps, 2 s: red left half with a white box on its right edge, blue right half.</summary>
		static string Uhd => Media.Make("uhd.mov", "-f lavfi -i color=red:s=1920x2160:r=25 -f lavfi -i color=blue:s=1920x2160:r=25 -filter_complex \"[0][1]hstack,drawbox=x=1800:y=900:w=240:h=360:color=white:t=fill\" -t 2 -c:v mpeg4 -q:v 5");

		/// <summary>
		/// A 29.97 fps 4K test pattern of one second, used for the trimmed DNxHD render.
		/// </summary>
		static string Uhd2997 => Media.Make("uhd2997.mov", "-f lavfi -i testsrc=size=3840x2160:rate=30000/1001 -t 1 -c:v mpeg4 -q:v 5");

		/// <summary>
		/// Takes the last open crop window, the one this click just created, since earlier tests or
		/// steps can leave others open.
		/// </summary>
		static _4K_Crop Open(Minimal main)
		{
			Forms.Click(main, "toolStripMenuItem8_Click");
			return Application.OpenForms.OfType<_4K_Crop>().Last();
		}

		/// <summary>
		/// Answers the crop window's file prompt with the clip, then runs its import handler.
		/// </summary>
		static _4K_Crop Loaded(Minimal main, string clip)
		{
			var crop = Open(main);
			Forms.Answer(Forms.Files(clip));
			Forms.Click(crop, "toolStripMenuItem2_Click");
			return crop;
		}

		/// <summary>
		/// Answers the save prompt with the output path and waits while the button reads "cancel".
		/// There is no time limit, so a render that never ends holds the test.
		/// </summary>
		static void Render(_4K_Crop crop, string output)
		{
			Forms.Answer(Forms.Files(output));
			Forms.Click(crop, "buttonConvert_Click");
			while (crop.buttonConvert.Text == "cancel") { Application.DoEvents(); Thread.Sleep(50); }
		}

		/// <summary>The colour at the middle of a file's first frame.</summary>
		static Color Middle(string video)
		{
			// ffmpeg writes the first frame beside the video as a PNG.
			string png = video + ".png";
			Media.Run("ffmpeg", "-v error -i \"" + video + "\" -frames:v 1 -y \"" + png + "\"");
			// The PNG is read into memory first so the Bitmap does not keep the file open.
			using (var frame = new Bitmap(new MemoryStream(File.ReadAllBytes(png))))
				return frame.GetPixel(frame.Width / 2, frame.Height / 2);
		}

		/// <summary>
		/// The X label and the Exit menu item each dispose the crop window, while the main window
		/// stays visible.
		/// </summary>
		[Fact]
		public void OpensFromTheMainWindowAndClosesByItsXAndExit()
		{
			using (var main = Forms.Main())
			{
				var crop = Open(main);
				Assert.True(crop.Visible);
				Forms.Click(crop, "label15_Click");
				Assert.True(crop.IsDisposed);

				crop = Open(main);
				Forms.Click(crop, "toolStripMenuItem1_Click");
				Assert.True(crop.IsDisposed);
				Assert.True(main.Visible);
			}
		}

		[Fact]
		public void LoadsAClipByImportAndByDrop()
		{
			using (var main = Forms.Main())
			{
				// The 3840x2160 source previews at 1920x1080. Two seconds at 25 fps gives 50
				// frames, so the slider's maximum is 49.
				var crop = Loaded(main, Uhd);
				Assert.Equal(new Size(1920, 1080), crop.pictureBox1.Image.Size);
				Assert.Equal("25", crop.labelFPS1.Text);
				Assert.Equal("50", crop.labelDur.Text);
				Assert.Equal(49, crop.trackBar1.Maximum);
				crop.Close();

				string notes = Path.Combine(Media.Dir, "notes.txt");
				File.WriteAllText(notes, "not a clip");
				crop = Open(main);
				// Dropping a file that is not a clip on an empty window loads no image and leaves
				// the duration at 0.
				Forms.Call(crop, "_4K_Crop_DragDrop", crop, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { notes }), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				Assert.Null(crop.pictureBox1.Image);
				Assert.Equal("0", crop.labelDur.Text);
				Forms.Call(crop, "_4K_Crop_DragDrop", crop, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Uhd }), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				Assert.Equal(new Size(1920, 1080), crop.pictureBox1.Image.Size);
				Assert.Equal("50", crop.labelDur.Text);
				// another file dropped on a loaded clip leaves the clip to render
				Forms.Call(crop, "_4K_Crop_DragDrop", crop, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { notes }), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				Assert.Equal(Uhd, Forms.Get<string>(crop, "origFile"));
				crop.Close();

				// a clip ffmpeg cannot be started for shows why and loads nothing
				string path = System.Environment.GetEnvironmentVariable("PATH");
				crop = Open(main);
				Forms.Messages.Clear();
				Forms.Answer(Forms.Files(Uhd), Forms.Reply(DialogResult.OK));
				System.Environment.SetEnvironmentVariable("PATH", Media.Dir);
				try { Forms.Click(crop, "toolStripMenuItem2_Click"); }
				finally { System.Environment.SetEnvironmentVariable("PATH", path); }
				Assert.Single(Forms.Messages);
				Assert.Null(crop.pictureBox1.Image);
				crop.Close();
			}
		}

		[Fact]
		public void MovesThroughTheFramesAndMarksInAndOut()
		{
			using (var main = Forms.Main())
			{
				var crop = Loaded(main, Uhd);
				var slider = crop.trackBar1;
				// Frame 10 at 25 fps is 0.4 s, the value kept in frameNum.
				slider.Value = 10;
				Forms.Click(crop, "trackBar1_Scroll");
				Forms.Call(crop, "trackBar1_MouseUp", slider, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("10", crop.textBoxFrameNum.Text);
				Assert.Equal(0.4, Forms.Get<double>(crop, "frameNum"));

				// After >> moves to frame 11, In is marked there. << then returns the slider to
				// 10, and Out is marked at 20. Double-clicking the In label seeks back to 11.
				Forms.Click(crop, "button5_Click");
				Assert.True(Forms.ColoursOnScreen(crop.pictureBox1) > 1, "the frame shows black after >>");
				Forms.Click(crop, "buttonIn_Click");
				Forms.Click(crop, "button4_Click_1");
				Assert.Equal(10, slider.Value);
				slider.Value = 20;
				Forms.Click(crop, "buttonOut_Click");
				Assert.Equal("11", crop.labelMarkIn.Text);
				Assert.Equal("20", crop.labelMarkOut.Text);
				Forms.Call(crop, "labelMarkIn_MouseDoubleClick", crop.labelMarkIn, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.Equal(11, slider.Value);

				// play runs the slider on, pause stops it and shows the frame
				Forms.Click(crop, "buttonPlay_Click");
				// About half a second of pumped messages lets the frame timer advance the slider
				// before the second click pauses it.
				for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(25); }
				Forms.Click(crop, "buttonPlay_Click");
				Assert.False(crop.timerFrames.Enabled);
				Assert.True(slider.Value > 11);

				// the 2.35:1 box grabs the wider preview
				Forms.Get<CheckBox>(crop, "checkBoxAspect").Checked = true;
				// At 2.35:1 the 1080-line preview is 1080 × 2.35 = 2538 wide.
				Assert.Equal(new Size(2538, 1080), crop.pictureBox1.Image.Size);
				crop.Close();
			}
		}

		[Fact]
		public void DraggingPansThePreviewAndZoomToggles()
		{
			using (var main = Forms.Main())
			{
				var crop = Loaded(main, Uhd);
				// A drag from (1000, 500) to (400, 400) moves the image by (-600, -100). The
				// coordinate label shows the offset as positive numbers.
				Forms.Call(crop, "pictureBox1_MouseDown_1", crop.pictureBox1, new MouseEventArgs(MouseButtons.Left, 1, 1000, 500, 0));
				Forms.Call(crop, "pictureBox1_MouseMove", crop.pictureBox1, new MouseEventArgs(MouseButtons.Left, 0, 400, 400, 0));
				Assert.True(new Point(-600, -100) == crop.pictureBox1.Location, Forms.Get<Panel>(crop, "panel1").Size + " " + crop.pictureBox1.Location);
				Assert.Equal("600, 100", Forms.Get<Label>(crop, "lbCordinates").Text);

				var zoom = Forms.Get<CheckBox>(crop, "checkBoxZoom");
				zoom.Checked = true;
				Assert.Equal(PictureBoxSizeMode.Zoom, crop.pictureBox1.SizeMode);
				zoom.Checked = false;
				Assert.Equal(PictureBoxSizeMode.AutoSize, crop.pictureBox1.SizeMode);
				crop.Close();
			}
		}

		[Fact]
		public void RendersTheDraggedCropToProResAndTrimmedToDNxHD()
		{
			string prores = Path.Combine(Media.Dir, "crop-prores.mov"), dnxhd = Path.Combine(Media.Dir, "crop-dnxhd.mov");
			File.Delete(prores);
			File.Delete(dnxhd);
			using (var main = Forms.Main())
			{
				// The source's middle is red. Dragging 600 px left moves the crop right, so the
				// rendered 1920x1080 ProRes has a blue middle.
				var crop = Loaded(main, Uhd);
				Assert.Equal(Color.Red.R, Middle(Uhd).R);
				Forms.Call(crop, "pictureBox1_MouseDown_1", crop.pictureBox1, new MouseEventArgs(MouseButtons.Left, 1, 1000, 500, 0));
				Forms.Call(crop, "pictureBox1_MouseMove", crop.pictureBox1, new MouseEventArgs(MouseButtons.Left, 0, 400, 500, 0));
				Forms.Get<RadioButton>(crop, "radioButtonProRes").Checked = true;
				Render(crop, prores);
				Assert.Equal("prores,1920,1080", Media.Probe(prores));
				Color middle = Middle(prores);
				Assert.True(middle.B > 200 && middle.R < 60, middle.ToString());
				crop.Close();

				crop = Loaded(main, Uhd2997);
				// With trim on, a convert click on the 29.97 clip shows the rate panel. In at 5
				// and Out at 20 then give a 15-frame 1920x1080 DNxHD render.
				crop.checkBoxTrim.Checked = true;
				Forms.Click(crop, "buttonConvert_Click");
				Assert.True(Forms.Get<Panel>(crop, "panelFR").Visible);
				crop.trackBar1.Value = 5;
				Forms.Click(crop, "buttonIn_Click");
				crop.trackBar1.Value = 20;
				Forms.Click(crop, "buttonOut_Click");
				Render(crop, dnxhd);
				Assert.Equal("dnxhd,1920,1080,15", Media.Probe(dnxhd, "codec_name,width,height,nb_frames"));
				crop.Close();
			}
		}

		/// <summary>
		/// Without a drag, the crop starts at the top-left corner, so ffplay's arguments hold
		/// crop=1920:1080:0:0. The sleep gives ffplay time to start before Media.EndPlayers reads
		/// it.
		/// </summary>
		[Fact]
		public void PreviewsTheCropInFfplay()
		{
			using (var main = Forms.Main())
			{
				var crop = Loaded(main, Uhd);
				Forms.Click(crop, "button1_Click");
				Thread.Sleep(1500);
				string players = Media.EndPlayers("ffplay");
				Assert.Contains("crop=1920:1080:0:0", players);
				crop.Close();
			}
		}
	}
}
