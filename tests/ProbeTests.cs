using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Convert_V2.Tests
{
	/// <summary>v_probe's three calls on clips made here.</summary>
	public class ProbeTests
	{
		static string Progressive => Media.Make("p25.mov", "-f lavfi -i testsrc=size=1920x1080:rate=25 -f lavfi -i sine -t 3 -ac 2 -c:v mpeg4 -c:a pcm_s16le");
		static string Hd720 => Media.Make("p5994.mov", "-f lavfi -i testsrc=size=1280x720:rate=60000/1001 -t 1 -c:v mpeg4");

		[Fact]
		public void TimeFromFileIsTheWriteTimeAndWholeMegabytes()
		{
			var time = File.GetLastWriteTime(Media.Timecoded);
			Assert.Equal(time.ToString("HH mm ss") + " 00 0Mb", new v_probe().getTimeFromFile(Media.Timecoded));
		}

		[Fact]
		public void DurationFromFileDropsTheHundredths()
		{
			Assert.Equal("00:00:03", new v_probe().getDurFromFile(Progressive));
		}

		[Fact]
		public void InterlaceCheckReadsScanRateSizeCodecAndAudio()
		{
			var probe = new v_probe();
			// interlaced MPEG-2 at 25: the 25 rate, the default frame size
			Assert.Equal("1 25.00 25 1920x1080 1 00:00:02  0", probe.check4Interlace(Media.Interlaced));
			// 59.94 forces 1280x720 and the 5994 MXF rate
			Assert.Equal("0 59.94 5994 1280x720 0 00:00:01  0", new v_probe().check4Interlace(Hd720));
			// progressive 1080 at 25 with stereo audio
			Assert.Equal("0 25.00 25 1920x1080 0 00:00:03 2 0", new v_probe().check4Interlace(Progressive));

			// a probe that cannot start is shown, not read as a progressive 1080 clip
			string path = Environment.GetEnvironmentVariable("PATH");
			Forms.Messages.Clear();
			Forms.Answer(Forms.Reply(DialogResult.OK));
			Environment.SetEnvironmentVariable("PATH", Media.Dir);
			try { new v_probe().check4Interlace(Progressive); }
			finally { Environment.SetEnvironmentVariable("PATH", path); }
			Assert.Single(Forms.Messages);
		}
	}
}
