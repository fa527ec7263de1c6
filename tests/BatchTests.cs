/*
 * Drive the main window's batch conversion end to end. Each test builds small clips with ffmpeg
 * through Media.Make, loads them with Window, and picks a codec or option through the window's own
 * handlers. It then runs Convert and reads the written file back with ffprobe, through Output or
 * Media.Probe. Output deletes each file after probing it, so the next conversion to the same name
 * meets no existing-target prompt. Each test's output folder sits under the temp path and is wiped
 * before use, so files from an earlier run cannot satisfy an assertion.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>The batch job: clips in the list, a codec, then the convert button, through the stand-ins.</summary>
	public class BatchTests
	{
		/// <summary>320x240 at 25 fps, 0.4 s, a stereo tone, timecode 10:00:05:12.</summary>
		internal static string Short => Media.Make("short.mov", "-f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine -t 0.4 -ac 2 -timecode 10:00:05:12 -c:v mpeg4 -c:a pcm_s16le");

		/// <summary>1920x1080 at 29.97, 0.3 s, with a tone: the size and rate DNxHD 220M and 145M take.</summary>
		static string Hd2997 => Media.Make("hd2997.mov", "-f lavfi -i testsrc=size=1920x1080:rate=30000/1001 -f lavfi -i sine -t 0.3 -c:v mpeg4 -q:v 5 -c:a pcm_s16le");

		/// <summary>1920x1080 at 24 fps, 0.3 s: the rate DNxHD 36M takes.</summary>
		static string Hd24 => Media.Make("hd24.mov", "-f lavfi -i testsrc=size=1920x1080:rate=24 -t 0.3 -c:v mpeg4 -q:v 5");

		/// <summary>3840x2160 at 29.97, 0.2 s, with a tone.</summary>
		static string Uhd2997 => Media.Make("uhd2997s.mov", "-f lavfi -i testsrc=size=3840x2160:rate=30000/1001 -f lavfi -i sine -t 0.2 -c:v mpeg4 -q:v 5 -c:a pcm_s16le");

		/// <summary>An MXF whose two mono tracks are separate streams.</summary>
		internal static string TwoMonoMxf => Media.Make("twomono.mxf", "-f lavfi -i testsrc=size=1920x1080:rate=25 -f lavfi -i sine=frequency=440 -f lavfi -i sine=frequency=880 -t 0.4 -map 0 -map 1 -map 2 -c:v mpeg2video -b:v 20M -c:a pcm_s16le -ar 48000");

		/// <summary>
		/// Builds a main window whose output folder is a fresh temp folder named after the test,
		/// with reel name REEL1, and loads the given clips. The folder is deleted recursively first
		/// so leftovers cannot count as output. The clip list goes to Forms.Answer before the
		/// add-clips handler runs, so the handler's file prompt receives those paths.
		/// </summary>
		internal static Minimal Window(string name, params string[] clips)
		{
			var form = Forms.Main();
			string dir = Path.Combine(Path.GetTempPath(), "cv2-batch", name);
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
			form.textBoxRootDir.Text = Directory.CreateDirectory(dir).FullName;
			Forms.Get<TextBox>(form, "textBoxPrefix").Text = "REEL1";
			Forms.Answer(Forms.Files(clips));
			Forms.Click(form, "toolStripMenuItem1_Click");
			return form;
		}

		/// <summary>
		/// Starts the batch and pumps the message loop until the worker is idle and the button no
		/// longer reads "cancel". Both are checked because the button can still read "cancel" for a
		/// moment after the worker ends. DoEvents lets progress and completion handlers run on this
		/// thread. The wait gives up after three minutes, so a hung conversion fails the assertions
		/// instead of blocking the run.
		/// </summary>
		internal static void Convert(Minimal form)
		{
			form.buttonConvert.PerformClick();
			var worker = Forms.Get<BackgroundWorker>(form, "bwConvert");
			var until = DateTime.Now.AddMinutes(3);
			while ((worker.IsBusy || form.buttonConvert.Text == "cancel") && DateTime.Now < until) { Application.DoEvents(); Thread.Sleep(20); }
		}

		/// <summary>Converts and gives what ffprobe reads of the file written, which is then removed.</summary>
		static string Output(Minimal form, string file, string entries = "codec_name,width,height")
		{
			Convert(form);
			string path = Path.Combine(form.textBoxRootDir.Text, file);
			// When no file was written, the probe result is replaced by the command line from
			// argz, with backslashes turned to slashes, so the failed assertion shows what was
			// run.
			string probe = File.Exists(path) ? Media.Probe(path, entries) : "no " + file + ": " + Forms.Get<string>(form, "argz").Replace("\\", "/");
			// Removing the file keeps the next Output call to the same name from reading this
			// result or meeting the overwrite prompt; File.Delete does nothing for a missing file.
			File.Delete(path);
			return probe;
		}

		/// <summary>The probe's bit rate, its last field, in whole Mb/s as DNxHD names them.</summary>
		static string Mbps(string probe)
		{
			// Splits at the last comma and rounds bits per second to megabits. For example,
			// "dnxhd,yuv422p,219700000" becomes "dnxhd,yuv422p,220".
			int comma = probe.LastIndexOf(',');
			return probe.Substring(0, comma + 1) + Math.Round(double.Parse(probe.Substring(comma + 1)) / 1e6);
		}

		/// <summary>
		/// Writes a button's text directly, which picks a variant without cycling through the ones
		/// before it.
		/// </summary>
		static void Set(Minimal form, string button, string text) => Forms.Get<Button>(form, button).Text = text;

		/// <summary>
		/// Reads the conversion log from the folder and file name the window keeps in its private
		/// fields.
		/// </summary>
		static string Log(Minimal form) =>
			File.ReadAllText(Forms.Get<string>(form, "logFileDir") + "/" + Forms.Get<string>(form, "logFileName"));

		/// <summary>
		/// With no codec chosen, both clips come out as 320x240 ProRes, and each row ends as
		/// "Done...". The log label and log file hold ffmpeg's "frame" progress lines, and the
		/// button returns to "batch process".
		/// </summary>
		[Fact]
		public void BatchConvertsEveryClipIntoTheOutputFolder()
		{
			using (var form = Window("batch", Media.Timecoded, Short))
			{
				Convert(form);
				Assert.Equal(new[] { "Done...", "Done..." }, form.listView1.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
				Assert.Equal("prores,320,240", Media.Probe(Path.Combine(form.textBoxRootDir.Text, "tc.mov")));
				Assert.Equal("prores,320,240", Media.Probe(Path.Combine(form.textBoxRootDir.Text, "short.mov")));
				Assert.StartsWith("frame ", Forms.Get<Label>(form, "labelLog").Text);
				Assert.Contains("frame=", Log(form));
				Assert.Equal("batch process", form.buttonConvert.Text);
			}
		}

		/// <summary>
		/// Each buttonOptions click moves to the next H.264 variant. In order, these give a 320x240
		/// m2ts, a 1280x720 mp4, a 3840x2160 mp4 and a 4:4:4 mts.
		/// </summary>
		[Fact]
		public void H264Options()
		{
			using (var form = Window("h264", Short))
			{
				Forms.Click(form, "toolStripMenuItem33_Click");
				Assert.Equal("h264,320,240", Output(form, "short.m2ts"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("h264,1280,720", Output(form, "short.mp4"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("h264,3840,2160", Output(form, "short.mp4"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("h264,320,240,yuv444p", Output(form, "short.mts", "codec_name,width,height,pix_fmt"));
			}
		}

		/// <summary>
		/// The H.265 entry starts as 4:2:0 mp4. Two option clicks reach a 4:4:4 mov.
		/// </summary>
		[Fact]
		public void H265Options()
		{
			using (var form = Window("h265", Short))
			{
				Forms.Click(form, "h265444ToolStripMenuItem_Click");
				Assert.Equal("hevc,yuv420p", Output(form, "short.mp4", "codec_name,pix_fmt"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("hevc,yuv420p", Output(form, "short.mp4", "codec_name,pix_fmt"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("hevc,yuv444p", Output(form, "short.mov", "codec_name,pix_fmt"));
			}
		}

		/// <summary>
		/// The ProRes menu starts at 4444, and one options click gives HQ. Each quality mouse-up
		/// then steps down one profile: Standard, LT, Proxy. At Proxy the options button reads
		/// "1/2" and halves the frame to 160x120. Another options click returns to full size. A
		/// second menu entry switches back to HQ.
		/// </summary>
		[Fact]
		public void ProResProfilesOnFfmbcAndFfmpeg()
		{
			using (var form = Window("prores", Short))
			{
				string profile() => Output(form, "short.mov", "profile,width,height");
				Forms.Click(form, "toolStripMenuItem34_Click");
				Assert.Equal("4444,320,240", profile());
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("HQ,320,240", profile());
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("Standard,320,240", profile());
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("LT,320,240", profile());
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("1/2", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Equal("Proxy,160,120", profile());
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("Proxy,320,240", profile());

				Forms.Click(form, "toolStripMenuItem20_Click");
				Assert.Equal("HQ,320,240", profile());
			}
		}

		[Fact]
		public void DNxHDBitratesAndDepths()
		{
			using (var form = Window("dnxhd", Hd2997, Hd24))
			{
				Forms.Click(form, "toolStripMenuItem35_Click");
				// The 24 fps clip is removed so only the 29.97 clip converts for the 220M and 145M
				// checks.
				form.listView1.Items.RemoveAt(1);
				Assert.Equal("dnxhd,yuv422p,220", Mbps(Output(form, "hd2997.mov", "codec_name,pix_fmt,bit_rate")));
				// 10 bit at 220M is an interlaced profile
				Forms.Click(form, "buttonOptions_Click_1");
				Forms.Click(form, "toolStripMenuItem10_Click");
				Assert.Equal("dnxhd,yuv422p10le", Output(form, "hd2997.mov", "codec_name,pix_fmt"));
				// Interlace is turned off before the quality step, so the next encode is 8-bit at
				// 145M.
				Forms.Get<CheckBox>(form, "checkBoxInterlace").Checked = false;
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("dnxhd,yuv422p,145", Mbps(Output(form, "hd2997.mov", "codec_name,pix_fmt,bit_rate")));
			}
			// A fresh window with only the 24 fps clip: two quality steps reach "proxy", which
			// encodes at 36M.
			using (var form = Window("dnxhd", Hd24))
			{
				Forms.Click(form, "toolStripMenuItem35_Click");
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Forms.Call(form, "buttonQuality_MouseUp", form.buttonQuality, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("proxy", form.buttonQuality.Text);
				Assert.Equal("dnxhd,36", Mbps(Output(form, "hd24.mov", "codec_name,bit_rate")));
			}
		}

		/// <summary>
		/// Covers OP1a MXF and its XDCAM option, the m2v, MJPEG and QuickTime RLE entries, and the
		/// TIFF sequence. The TIFF sequence writes into a folder named after the clip instead of a
		/// single file.
		/// </summary>
		[Fact]
		public void MpegMjpegRleAndTiffCodecs()
		{
			using (var form = Window("intra", Short))
			{
				Forms.Click(form, "oP1aMXFToolStripMenuItem_Click");
				Assert.Equal("mpeg2video,yuv422p", Output(form, "short.mxf", "codec_name,pix_fmt"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("XDCAM", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Equal("mpeg2video,yuv422p", Output(form, "short.mxf", "codec_name,pix_fmt"));

				Forms.Click(form, "toolStripMenuItem36_Click");
				Assert.Equal("mpeg2video,yuv422p", Output(form, "short.m2v", "codec_name,pix_fmt"));
				Forms.Click(form, "toolStripMenuItem37_Click");
				Assert.Equal("mjpeg,yuvj422p", Output(form, "short.mov", "codec_name,pix_fmt"));
				Forms.Click(form, "toolStripMenuItem38_Click");
				Assert.Equal("qtrle,argb", Output(form, "short.mov", "codec_name,pix_fmt"));
				Forms.Click(form, "toolStripMenuItem39_Click");
				Convert(form);
				string frames = Path.Combine(form.textBoxRootDir.Text, "short");
				// A 0.4 s clip at 25 fps has 10 frames, so the folder holds 10 TIFFs. The first is
				// numbered 00000001.
				Assert.Equal(10, Directory.GetFiles(frames).Length);
				Assert.Equal("tiff,rgb48le", Media.Probe(Path.Combine(frames, "short00000001.tif"), "codec_name,pix_fmt"));
			}
		}

		/// <summary>
		/// The 4K down-scale entry brings 3840x2160 to 1920x1080 for each target: ProRes first,
		/// DNxHD after one options click, then MJPEG and H.265 by setting the button text.
		/// </summary>
		[Fact]
		public void FourKDownScaleOptions()
		{
			using (var form = Window("downscale", Uhd2997))
			{
				Forms.Click(form, "k444DownScaleToolStripMenuItem_Click");
				Assert.Equal("prores,1920,1080", Output(form, "uhd2997s.mov"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("DNxHD", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Equal("dnxhd,1920,1080", Output(form, "uhd2997s.mov"));
				Set(form, "buttonOptions", "MJPEG");
				Assert.Equal("mjpeg,1920,1080", Output(form, "uhd2997s.mov"));
				Set(form, "buttonOptions", "H.265");
				Assert.Equal("hevc,1920,1080", Output(form, "uhd2997s.mov"));
			}
		}

		/// <summary>
		/// Wrapping keeps the source's mpeg4 video codec and size, on both the first option and
		/// "ffmbc".
		/// </summary>
		[Fact]
		public void WrapToMovOnFfmpegAndFfmbc()
		{
			using (var form = Window("wrap", Short))
			{
				Forms.Click(form, "wrapToMOVToolStripMenuItem_Click");
				Assert.Equal("mpeg4,320,240", Output(form, "short.mov"));
				Forms.Click(form, "buttonOptions_Click_1");
				Assert.Equal("ffmbc", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Equal("mpeg4,320,240", Output(form, "short.mov"));
			}
		}

		/// <summary>
		/// A 12-frame TIFF sequence imported from its first file converts as one job named after
		/// that file. Once a WAV is attached, the same job is written again with an audio stream.
		/// </summary>
		[Fact]
		public void ImageSequenceConvertsAsOneJobWithAndWithoutAudio()
		{
			// The frames are written under Media.Dir with ffmpeg's %03d pattern, giving s001.tif
			// to s012.tif.
			string dir = Directory.CreateDirectory(Path.Combine(Media.Dir, "seq")).FullName;
			Media.Run("ffmpeg", "-hide_banner -loglevel error -f lavfi -i testsrc=size=320x240:rate=25 -frames:v 12 -y \"" + dir + "/s%03d.tif\"");
			string wav = Media.Make("tone.wav", "-f lavfi -i sine -t 1");
			using (var form = Forms.Main())
			{
				// Same setup as Window, but the clips are added through the image-sequence import,
				// so the helper is not used.
				string output = Path.Combine(Path.GetTempPath(), "cv2-batch", "images");
				if (Directory.Exists(output)) Directory.Delete(output, true);
				form.textBoxRootDir.Text = Directory.CreateDirectory(output).FullName;
				Forms.Get<TextBox>(form, "textBoxPrefix").Text = "REEL1";
				Forms.Answer(Forms.Files(Path.Combine(dir, "s001.tif")));
				Forms.Click(form, "importImageSequenceToolStripMenuItem_Click");
				// every frame once, at the rate chosen
				Forms.Click(form, "toolStripMenuItem5_Click");
				Forms.Click(form, "toolStripMenuItem34_Click");
				// Twelve frames at the chosen rate of 50 give r_frame_rate 50/1 and nb_frames 12.
				Assert.Equal("prores,50/1,12", Output(form, "s001.mov", "codec_name,r_frame_rate,nb_frames"));


				Forms.Answer(Forms.Files(wav));
				Forms.Click(form, "textBoxAudio_Click");
				// Output already deleted s001.mov, so this run writes it again without an
				// overwrite prompt, and the file can be probed for audio.
				Convert(form);
				string audio = Media.Run("ffprobe", "-v error -select_streams a:0 -show_entries stream=codec_type -of csv=p=0 \"" + Path.Combine(output, "s001.mov") + "\"").Trim();
				Assert.Equal("audio", audio);
			}
		}

		/// <summary>
		/// With conform on, the frame-rate menu entry rewrites 25 fps as 24, and the PAL button as
		/// 25. The H.264 run then checks scaling to 640x360, a field order of tt, and the flip and
		/// burn-in filters in the ffmpeg command.
		/// </summary>
		[Fact]
		public void ConformSpeedScaleFlipsBurnInAndInterlace()
		{
			using (var form = Window("filters", Short))
			{
				Forms.Click(form, "toolStripMenuItem34_Click");
				Forms.Get<CheckBox>(form, "checkBoxConform").Checked = true;
				Forms.Click(form, "fpsToolStripMenuItem9_Click");
				Assert.Equal("prores,24/1", Output(form, "short.mov", "codec_name,r_frame_rate"));

				Forms.Click(form, "toolStripMenuItem30_Click");
				Forms.Click(form, "buttonPAL_Click");
				Assert.Equal("prores,25/1", Output(form, "short.mov", "codec_name,r_frame_rate"));
				Forms.Get<CheckBox>(form, "checkBoxConform").Checked = false;

				Forms.Click(form, "toolStripMenuItem33_Click");
				Forms.Get<CheckBox>(form, "checkBoxScale").Checked = true;
				Forms.Get<TextBox>(form, "textBoxWidth").Text = "640";
				Forms.Get<TextBox>(form, "textBoxHeight").Text = "360";
				Forms.Get<CheckBox>(form, "checkBoxH").Checked = true;
				Forms.Get<CheckBox>(form, "checkBoxV").Checked = true;
				Forms.Get<CheckBox>(form, "checkBoxBurn").Checked = true;
				Forms.Click(form, "toolStripMenuItem10_Click");
				// Scale, both flips and burn-in are set together, so a single encode and its argz
				// command cover all three.
				Assert.Equal("h264,640,360,tt", Output(form, "short.m2ts", "codec_name,width,height,field_order"));
				string command = Forms.Get<string>(form, "argz");
				Assert.Contains("hflip,vflip,drawtext=", command);
			}
		}

		/// <summary>
		/// Each bad setup is dismissed with OK and must stop the batch before anything is written.
		/// The four messages arrive in order: an empty reel with sub-dir on, the placeholder reel
		/// name, the clip's own folder as output, and a folder that does not exist.
		/// </summary>
		[Fact]
		public void ReelNameAndOutputFolderChecksStopTheBatch()
		{
			using (var form = Window("checks", Short))
			{
				var reel = Forms.Get<TextBox>(form, "textBoxPrefix");
				var subDir = form.checkBoxSubDir;
				Forms.Messages.Clear();
				subDir.Checked = true;
				reel.Text = "";
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.buttonConvert.PerformClick();
				reel.Text = "<reelname>";
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.buttonConvert.PerformClick();
				subDir.Checked = false;
				reel.Text = "";
				string output = form.textBoxRootDir.Text;
				// Media.Dir holds the source clip, so writing there is refused unless sub-dir is
				// on.
				form.textBoxRootDir.Text = Media.Dir;
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.buttonConvert.PerformClick();
				form.textBoxRootDir.Text = Path.Combine(output, "missing");
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.buttonConvert.PerformClick();

				Assert.Equal(new[] {
					"please enter a reelname to continue...",
					"Please set reel name to continue",
					"please select different output directory or click 'create subdir'...",
					"Please select a valid output directory!" }, Forms.Messages);
				Assert.Equal("batch process", form.buttonConvert.Text);
				// No file was written into the real output folder by any of the four refused runs.
				Assert.Empty(Directory.GetFiles(output));

				// with a reel name and the sub-dir box the file goes into the reel's folder
				reel.Text = "REEL2";
				subDir.Checked = true;
				form.textBoxRootDir.Text = output;
				Convert(form);
				Assert.True(File.Exists(Path.Combine(output, "REEL2", "short.mov")));

				// a reel whose folder cannot be made (a file has its name) stops the batch
				File.WriteAllText(Path.Combine(output, "REEL3"), "");
				reel.Text = "REEL3";
				Forms.Messages.Clear();
				Forms.Answer(Forms.Reply(DialogResult.OK));
				form.buttonConvert.PerformClick();
				Assert.Equal(new[] { "reelname characters not supported - please change to continue" }, Forms.Messages);
				Assert.False(Forms.Get<BackgroundWorker>(form, "bwConvert").IsBusy);
				Assert.Equal("batch process", form.buttonConvert.Text);
			}
		}

		/// <summary>
		/// With No the old file stays. With Yes it is replaced by the ProRes output. Once overwrite
		/// is ticked, no prompt appears, so the message count stays at the 2 from the first two
		/// runs.
		/// </summary>
		[Fact]
		public void AnExistingTargetIsOverwrittenOnlyWhenAllowed()
		{
			using (var form = Window("exists", Short))
			{
				string target = Path.Combine(form.textBoxRootDir.Text, "short.mov");
				File.WriteAllText(target, "old");
				Forms.Messages.Clear();
				Forms.Answer(Forms.Reply(DialogResult.No));
				Convert(form);
				Assert.Equal("old", File.ReadAllText(target));
				Assert.Equal(new[] { "File exists in target directory - overwrite?" }, Forms.Messages);

				Forms.Answer(Forms.Reply(DialogResult.Yes));
				Convert(form);
				Assert.Equal("prores,320,240", Media.Probe(target));

				File.WriteAllText(target, "old");
				Forms.Get<ToolStripMenuItem>(form, "overwriteExistingFilesToolStripMenuItem").PerformClick();
				Convert(form);
				Assert.Equal("prores,320,240", Media.Probe(target));
				Assert.Equal(2, Forms.Messages.Count);
			}
		}

		/// <summary>
		/// A 20 s 1080p clip keeps the encoder busy long enough to cancel. The wait for
		/// "Processing" plus a one-second sleep makes sure the process is running. The second
		/// button press, now "cancel", asks to kill, and Yes is given. The next clip must stay
		/// "waiting" and never be written.
		/// </summary>
		[Fact]
		public void CancelKillsTheRunningConversionAndStopsTheList()
		{
			string longClip = Media.Make("long.mov", "-f lavfi -i testsrc=size=1920x1080:rate=25 -t 20 -c:v mpeg4 -q:v 8");
			using (var form = Window("cancel", longClip, Short))
			{
				form.buttonConvert.PerformClick();
				var until = DateTime.Now.AddSeconds(20);
				while (form.listView1.Items[0].SubItems[1].Text != "Processing" && DateTime.Now < until) { Application.DoEvents(); Thread.Sleep(20); }
				Thread.Sleep(1000);
				Forms.Messages.Clear();
				Forms.Answer(Forms.Reply(DialogResult.Yes));
				form.buttonConvert.PerformClick();
				var worker = Forms.Get<BackgroundWorker>(form, "bwConvert");
				// This wait allows 30 seconds beyond the first deadline for the killed worker to
				// finish.
				while (worker.IsBusy && DateTime.Now < until.AddSeconds(30)) { Application.DoEvents(); Thread.Sleep(20); }

				Assert.Equal(new[] { "Force kill all running ffmbc conversions?" }, Forms.Messages);
				Assert.Equal("waiting", form.listView1.Items[1].SubItems[1].Text);
				Assert.False(File.Exists(Path.Combine(form.textBoxRootDir.Text, "short.mov")));
				Assert.Equal("batch process", form.buttonConvert.Text);
			}
		}

		/// <summary>
		/// The label shows 1 channel for the source, but the two separate mono tracks come out as
		/// one two-channel audio stream in the mov.
		/// </summary>
		[Fact]
		public void TwoMonoMxfTracksAreMappedToOneStereoPair()
		{
			using (var form = Window("mono", TwoMonoMxf))
			{
				Assert.Equal("1", Forms.Get<Label>(form, "labelChannels").Text);
				Forms.Click(form, "toolStripMenuItem34_Click");
				Convert(form);
				string audio = Media.Run("ffprobe", "-v error -select_streams a -show_entries stream=channels -of csv=p=0 \"" + Path.Combine(form.textBoxRootDir.Text, "twomono.mov") + "\"").Trim();
				Assert.Equal("2", audio);
			}
		}
	}
}
