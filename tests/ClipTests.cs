/*
 * Exercise the main window's clip list: adding clips by menu and by drop, and the row facts and
 * timecode shown for the selected clip. They also cover the preview image and its flip,
 * image-sequence import, TIFF snapshots, playing in mpv, list upkeep, scrolling and the status
 * timer. Each test opens its own window through Forms.Main, answers file prompts through
 * Forms.Answer, and calls the private handlers by name through Forms.Call and Forms.Click. Row and
 * Timecode turn the list row and the four timecode boxes into strings for comparison.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>The clip jobs of the main window, through its own handlers and the tool stand-ins.</summary>
	public class ClipTests
	{
		/// <summary>
		/// Skips sub-item 0, the file path, and joins the rest with " | ". The result reads as
		/// status, format, size, duration.
		/// </summary>
		static string Row(ListViewItem item) => string.Join(" | ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text));

		static string Timecode(Minimal form) =>
			form.textBoxHour.Text + ":" + form.textBoxMin.Text + ":" + form.textBoxSec.Text + ":" + form.textBoxFrames.Text;

		/// <summary>
		/// Both clips are listed as waiting, with their size, scan, rate and duration. The first
		/// row is selected, so the timecode boxes show its embedded 10:00:05:12.
		/// </summary>
		[Fact]
		public void AddClipsFromTheMenuListsThemAndSelectsTheFirst()
		{
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Media.Timecoded, Media.Interlaced));
				Forms.Click(form, "toolStripMenuItem1_Click");

				Assert.Equal(2, form.listView1.Items.Count);
				Assert.Equal("waiting | 320x240p @25.00 fps | 0Mb | 00:00:02.00", Row(form.listView1.Items[0]));
				Assert.Equal("waiting | 720x576i @25.00 fps | 0Mb | 00:00:02.00", Row(form.listView1.Items[1]));
				Assert.True(form.listView1.Items[0].Selected);
				Assert.Equal("10:00:05:12", Timecode(form));
			}
		}

		/// <summary>
		/// The text file in the drop is skipped and only the clip is listed. A second drop with the
		/// no-timecode box ticked still reads the clip's format and duration.
		/// </summary>
		[Fact]
		public void DroppedClipsAreAddedAndOtherFilesSkipped()
		{
			string notes = Path.Combine(Media.Dir, "notes.txt");
			File.WriteAllText(notes, "not a clip");
			using (var form = Forms.Main())
			{
				var data = new DataObject(DataFormats.FileDrop, new[] { Media.Interlaced, notes });
				Forms.Call(form, "listView1_DragDrop", form.listView1, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));

				Assert.Equal(new[] { Media.Interlaced }, form.listView1.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal("waiting | 720x576i @25.00 fps | 0Mb | 00:00:02.00", Row(form.listView1.Items[0]));

				// with the no-timecode box ticked a dropped clip still gets its own facts
				Forms.Get<CheckBox>(form, "checkBoxTC").Checked = true;
				data = new DataObject(DataFormats.FileDrop, new[] { Media.Timecoded });
				Forms.Call(form, "listView1_DragDrop", form.listView1, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				Assert.Equal("waiting | 320x240p @25.00 fps | 0Mb | 00:00:02.00", Row(form.listView1.Items[1]));
			}
		}

		/// <summary>
		/// The two-second 25 fps clip shows 50 frames and a 160x90 preview.
		/// </summary>
		[Fact]
		public void SelectingAClipShowsItsTimecodeFramesAndPreview()
		{
			string wide = Media.Make("wide.mov", "-f lavfi -i testsrc=size=640x360:rate=25 -t 1 -c:v mpeg4");
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Media.Timecoded, Media.Interlaced, wide));
				Forms.Click(form, "toolStripMenuItem1_Click");
				var picture = Forms.Get<PictureBox>(form, "pictureBox1");
				Assert.Equal("50", form.labelDuration.Text);
				Assert.Equal(new Size(160, 90), picture.Image.Size);
				// The pixel 10 px from the left at mid-height is kept to compare against the
				// flipped preview.
				Color left = ((Bitmap)picture.Image).GetPixel(10, 45);

				// a 16:9 clip's frame fills the 160x90 box at its own size and shows on the screen
				form.listView1.Items[0].Selected = false;
				form.listView1.Items[2].Selected = true;
				Assert.True(Forms.ColoursOnScreen(picture) > 1, "the preview shows black");
				form.listView1.Items[2].Selected = false;

				// an interlaced clip without timecode: the i label and the file's time
				form.listView1.Items[1].Selected = true;
				var time = File.GetLastWriteTime(Media.Interlaced);
				Assert.True(Forms.Get<Label>(form, "labelI").Visible);
				// With no embedded timecode, the boxes take the file's last-write time to the
				// second, with frames 00.
				Assert.Equal(time.ToString("HH:mm:ss") + ":00", Timecode(form));

				// the no-timecode box gives zeros
				form.listView1.Items[1].Selected = false;
				Forms.Get<CheckBox>(form, "checkBoxTC").Checked = true;
				form.listView1.Items[0].Selected = true;
				Assert.Equal("00:00:00:00", Timecode(form));

				// the flipped preview shows the left edge on the right
				form.listView1.Items[0].Selected = false;
				Forms.Get<CheckBox>(form, "checkBoxH").Checked = true;
				form.listView1.Items[0].Selected = true;
				// Pixel 149 is the mirror of pixel 10 in a 160-wide image (159 - 10). After a
				// horizontal flip it should match the earlier colour, with a summed RGB difference
				// under 60.
				Color right = ((Bitmap)picture.Image).GetPixel(149, 45);
				Assert.True(Math.Abs(left.R - right.R) + Math.Abs(left.G - right.G) + Math.Abs(left.B - right.B) < 60, left + " " + right);
			}
		}

		/// <summary>
		/// Importing f001.tif lists all five frames, shows the rate panel and links each frame into
		/// the job folder. The fifth frame, 10000004.tif, resolves to f005.tif.
		/// </summary>
		[Fact]
		public void ImportingAnImageSequenceLinksItsFramesAndTakesItsRateAndAudio()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Media.Dir, "frames")).FullName;
			Media.Run("ffmpeg", "-hide_banner -loglevel error -f lavfi -i testsrc=size=320x240:rate=25 -frames:v 5 -y \"" + dir + "/f%03d.tif\"");
			string wav = Media.Make("tone.wav", "-f lavfi -i sine -t 1");
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Path.Combine(dir, "f001.tif")));
				Forms.Click(form, "importImageSequenceToolStripMenuItem_Click");

				string job = Forms.Get<string>(form, "imageTemp").Replace('\\', '/');
				Assert.Equal(5, form.listView1.Items.Count);
				// readlink resolves the link, so this checks the job folder links to the source
				// frame instead of holding a copy.
				Assert.Equal(Path.Combine(dir, "f005.tif"), ReadLink(job + "/10000004.tif"));
				Assert.True(Forms.Get<Panel>(form, "panelFR").Visible);

				Forms.Click(form, "toolStripMenuItem3_Click");
				Assert.Equal("25 fps", Forms.Get<Button>(form, "buttonPTS").Text);

				Forms.Answer(Forms.Files(wav));
				Forms.Click(form, "textBoxAudio_Click");
				Assert.Equal(wav, Forms.Get<TextBox>(form, "textBoxAudio").Text);
				Assert.True(Forms.Get<CheckBox>(form, "checkBoxAudio").Checked);

				// a frame whose file is gone is taken off the list when its row is selected
				File.Delete(Path.Combine(dir, "f005.tif"));
				Forms.Messages.Clear();
				// The OK reply dismisses the not-found message that selecting the deleted frame's
				// row raises.
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.listView1.Items[0].Selected = false;
				form.listView1.Items[4].Selected = true;
				Assert.Equal(new[] { "File not found - removing..." }, Forms.Messages);
				// The missing frame's row is removed, leaving 4 of the 5.
				Assert.Equal(4, form.listView1.Items.Count);
			}
		}

		/// <summary>
		/// Runs readlink on the path and trims the trailing newline.
		/// </summary>
		static string ReadLink(string path) => Media.Run("readlink", "\"" + path + "\"").Trim();

		/// <summary>
		/// Saving the preview writes a TIFF of the preview's own 160x90 size.
		/// </summary>
		[Fact]
		public void ThePreviewSavesAsTiff()
		{
			string tiff = Path.Combine(Media.Dir, "snap.tif");
			File.Delete(tiff);
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Media.Timecoded));
				Forms.Click(form, "toolStripMenuItem1_Click");
				Forms.Answer(Forms.Files(tiff));
				Forms.Click(form, "toolStripMenuItem45_Click");
				Assert.Equal("tiff,160,90", Media.Probe(tiff));
			}
		}

		/// <summary>
		/// The one-and-a-half-second sleep gives mpv time to start. The text Media.EndPlayers
		/// returns for mpv must name the clip and looping.
		/// </summary>
		[Fact]
		public void DoubleClickingARowPlaysItInMpv()
		{
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Media.Timecoded));
				Forms.Click(form, "toolStripMenuItem1_Click");
				Forms.Call(form, "listView1_MouseDoubleClick", form.listView1, new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0));
				System.Threading.Thread.Sleep(1500);
				string players = Media.EndPlayers("mpv");
				Assert.Contains("--loop=inf", players);
				Assert.Contains(Media.Timecoded, players);
			}
		}

		/// <summary>
		/// Select all, then clear selection, then removal of the selected second row. The overwrite
		/// entry toggles on and turns orange.
		/// </summary>
		[Fact]
		public void ListUpkeepAndScrolling()
		{
			using (var form = Forms.Main())
			{
				Forms.Answer(Forms.Files(Media.Timecoded, Media.Interlaced));
				Forms.Click(form, "toolStripMenuItem1_Click");
				var list = form.listView1;

				Forms.Click(form, "selectAllToolStripMenuItem_Click");
				Assert.Equal(2, list.SelectedItems.Count);
				Forms.Click(form, "clearSelectionsToolStripMenuItem_Click");
				Assert.Equal(0, list.SelectedItems.Count);

				list.Items[1].Selected = true;
				Forms.Click(form, "removeSelectedFromListToolStripMenuItem_Click");
				Assert.Equal(new[] { Media.Timecoded }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

				var overwrite = Forms.Get<ToolStripMenuItem>(form, "overwriteExistingFilesToolStripMenuItem");
				overwrite.PerformClick();
				Assert.True(overwrite.Checked);
				Assert.Equal(Color.Orange, overwrite.ForeColor);

				// a wheel notch down moves the list up 10 px; the side bar drags it and a double-click brings it back
				Forms.Call(form, "listView1_MouseWheel", list, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
				Assert.Equal(-10, list.Top);
				var bar = Forms.Get<Panel>(form, "panelVScroll");
				Forms.Call(form, "panelVScroll_MouseDown", bar, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Forms.Call(form, "panelVScroll_MouseMove", bar, new MouseEventArgs(MouseButtons.Left, 0, 0, 270, 0));
				// A drag of 270 px on the side bar gives -(540 * 1 / 27) = -20 in integer
				// arithmetic.
				Assert.Equal(-(540 * 1 / 27), list.Top);
				Forms.Call(form, "panelVScroll_MouseDoubleClick", bar, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.Equal(0, list.Top);

				// the status timer counts the clips and reads the processor load; Show Scopes opens the archive window
				Forms.Click(form, "timerSeconds_Tick");
				Assert.Equal("1", Forms.Get<Label>(form, "label1NumClips").Text);
				Assert.True(double.TryParse(Forms.Get<Label>(form, "labelCPU").Text, out _));
				Forms.Click(form, "showScopesToolStripMenuItem_Click");
				// The window's private archives field holds the ArchiveOps form, and it is shown.
				Assert.True(Forms.Get<ArchiveOps>(form, "archives").Visible);

				// a left drag on the background goes to the window manager and throws nothing
				Forms.Call(form, "Minimal_MouseDown", form, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));

				Forms.Click(form, "clearListToolStripMenuItem_Click");
				Assert.Empty(list.Items);
			}
		}
	}
}
