/*
 * Each test makes a clip, opens a batch window on it, picks this codec through its menu handler,
 * presses the options button a set number of times, runs the batch and then checks what ffprobe
 * reads of every file left in the output folder. The option button's text after those presses
 * shows which branch ran: none gives XDCAM, one gives "MXF in" and two give DNxHD for a 1920x1080
 * clip.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>The OP Atom MXF codec: ffmpeg's WAV and raw essence, then raw2bmx or bmxtranswrap.</summary>
	public class OpAtomTests
	{
		/// <summary>
		/// A 1920x1080 25 fps clip with a tone and 0.4 seconds long; Media.Make reuses it if it
		/// already exists.
		/// </summary>
		static string Hd25 => Media.Make("hd25.mov", "-f lavfi -i testsrc=size=1920x1080:rate=25 -f lavfi -i sine -t 0.4 -c:v mpeg4 -q:v 5 -c:a pcm_s16le");

		/// <summary>
		/// With no audio input, the wrap should leave only a video file.
		/// </summary>
		static string Silent => Media.Make("silent.mov", "-f lavfi -i testsrc=size=320x240:rate=25 -t 0.4 -c:v mpeg4");

		/// <summary>The files the batch left, each with what ffprobe reads: codec and timecode.</summary>
		static string Files(Minimal form) => string.Join(" ", Directory.GetFiles(form.textBoxRootDir.Text).OrderBy(f => f).Select(f =>
			Path.GetFileName(f) + "=" + Media.Run("ffprobe", "-v error -show_entries stream=codec_name:format_tags=timecode -of csv=p=0 \"" + f + "\"").Split(new[] { '\n', ',' }, System.StringSplitOptions.RemoveEmptyEntries).Aggregate((a, b) => a + "," + b)));

		static Minimal OpAtom(string name, string clip, int optionClicks)
		{
			var form = BatchTests.Window(name, clip);
			Forms.Click(form, "toolStripMenuItem7_Click_1");
			// The options handler steps through the choices, so the click count picks the branch.
			for (int i = 0; i < optionClicks; i++) Forms.Click(form, "buttonOptions_Click_1");
			BatchTests.Convert(form);
			return form;
		}

		[Fact]
		public void XdcamOfAnySizeWithItsAudioChannels()
		{
			using (var form = OpAtom("opatom-xdcam", BatchTests.Short, 0))
				Assert.Equal("short_a1.mxf=pcm_s16le,10:00:05:12 short_a2.mxf=pcm_s16le,10:00:05:12 short_v1.mxf=mpeg2video,10:00:05:12", Files(form));
		}

		[Fact]
		public void DnxhdFromHdAndXdcamForAnotherSize()
		{
			using (var form = OpAtom("opatom-dnxhd", Hd25, 2))
			{
				Assert.Equal("DNxHD", Forms.Get<Button>(form, "buttonOptions").Text);
				// The backreference requires the audio and video files to carry the same timecode,
				// whatever it is.
				Assert.Matches("^hd25_a1.mxf=pcm_s16le,([0-9:]+) hd25_v1.mxf=dnxhd,\\1$", Files(form));
			}
			// The same two presses on a clip of another size end on XDCAM.
			using (var form = OpAtom("opatom-switch", BatchTests.Short, 2))
			{
				Assert.Equal("XDCAM", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Contains("short_v1.mxf=mpeg2video", Files(form));
			}
		}

		[Fact]
		public void SilentClipIsWrappedWithoutWave()
		{
			using (var form = OpAtom("opatom-silent", Silent, 0))
			{
				Assert.Matches("^silent_v1.mxf=mpeg2video,[0-9:]+$", Files(form));
				// The command kept in argz must hold no --wave argument when there is no audio.
				Assert.DoesNotContain("--wave", Forms.Get<string>(form, "argz"));
			}
		}

		[Fact]
		public void MxfInIsRewrappedDirectly()
		{
			using (var form = OpAtom("opatom-mxfin", BatchTests.TwoMonoMxf, 1))
			{
				Assert.Equal("MXF in", Forms.Get<Button>(form, "buttonOptions").Text);
				Assert.Matches("^twomono_a1.mxf=pcm_s16le,([0-9:]+) twomono_a2.mxf=pcm_s16le,\\1 twomono_v1.mxf=mpeg2video,\\1$", Files(form));
			}
		}
	}
}
