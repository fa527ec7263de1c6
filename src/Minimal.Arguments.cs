/*
 * Builds one render's command line from the current state of the form's controls. The command goes
 * into the shared argz field, the program to run into proc and the output extension into movie.
 * First come the frame-rate values, the reel-name check, the render folder and the timecode and
 * reel metadata. Then audio options, scaling and a comma-separated -vf chain are built in a fixed
 * order, and a per-codec block writes argz from argzHead plus its own encoder options. Conform
 * retiming and the OP Atom MXF job return early; the MPEG MXF and OP Atom MXF blocks call
 * doRetProcess themselves.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Forms.VisualStyles;
namespace Convert_V2
{
	public partial class Minimal : Form
	{
		private void getArgz(int argzOp)
		{
			// Set to 1 by the retimed conform cases, which then return before the generic audio
			// and filter handling runs.
			int ignoreAudio = 0;
			// Accumulates the -vf chain; it stays empty when no filter is chosen, so then no -vf
			// option is emitted.
			string vfFilters = "";
			// Default audio is a stream copy; later blocks replace it per codec, output option or
			// conform state.
			string audioString = " -acodec copy -strict experimental";
			string resizeVals = "";
			string storePTS = "";
			string channelMap = "";
			string mxfChannelMap = "";
			// Upper-cased so the .MXF tests below match .mxf and .Mxf sources alike.
			string fileExtension = Path.GetExtension(origFile).ToUpper();
			int doVfFilter = 0;
			string imageName = $"1%07d{Path.GetExtension(origFile)}";
			// preFPS, postFPS and arVal start at the 25 fps values and are read only by the OP
			// Atom MXF wrap further down.
			string preFPS = "25";
			string postFPS = "25";
			string arVal = "175M";


			// These are separate ifs, not else-ifs, so a later match overwrites an earlier one;
			// pix_fmt is a shared field that the ProRes std, lt and proxy commands also read.
			if (op != "images")
			{
				// Rounding to two places lets 23.976 and 23.98 both pick this set: preFPS 23976,
				// postFPS 23.976, and 90M instead of 175M when the source label reads 1280x720.
				// double.Parse throws FormatException if fps is not a number.
				if (Math.Round(double.Parse(fps, CultureInfo.InvariantCulture), 2) == 23.98)
				{
					preFPS = "23976";
					postFPS = "23.976";
					arVal = "175M";
					pix_fmt = "yuv422p10le";
					if (labelRez1.Text == "1280x720") arVal = "90M";
				}
				// 24 and 25 are compared exactly and apply only with the DNxHD option; 25 picks
				// 185M.
				if (double.Parse(fps, CultureInfo.InvariantCulture) == 24 && buttonOptions.Text == "DNxHD")
				{
					preFPS = "24";
					postFPS = "24";
					arVal = "175M";
					pix_fmt = "yuv422p10le";
					if (labelRez1.Text == "1280x720") arVal = "90M";
				}
				if (double.Parse(fps, CultureInfo.InvariantCulture) == 25 && buttonOptions.Text == "DNxHD")
				{
					preFPS = "25";
					postFPS = "25";
					arVal = "185M";
					pix_fmt = "yuv422p10le";
					if (labelRez1.Text == "1280x720") arVal = "90M";
					// With labelI visible the bitrate stays 185M and pix_fmt becomes the value
					// written with a leading space.
					if (labelI.Visible) {
						arVal = "185M";
						pix_fmt = " yuv422p10";
					}
				}
				// Rounding to whole numbers sends both 29.97 and 30 here (2997, 220M, or 110M at
				// 1280x720); 50 and 59.94 are handled the same way below, with 59.94 rounding to
				// 60.
				if (Math.Round(double.Parse(fps, CultureInfo.InvariantCulture), 0) == 30)
				{
					preFPS = "2997";
					postFPS = "29.97";
					arVal = "220M";
					pix_fmt = "yuv422p";
					if (labelRez1.Text == "1280x720") arVal = "110M";
					if (labelI.Visible) {
						arVal = "220M";
						pix_fmt = " yuv422p10";
					}
				}
				if (Math.Round(double.Parse(fps, CultureInfo.InvariantCulture), 0) == 50)
				{
					preFPS = "50";
					postFPS = "50";
					arVal = "365M";
					pix_fmt = "yuv422p10le";
					if (labelRez1.Text == "1280x720") arVal = "180M";
				}
				if (Math.Round(double.Parse(fps, CultureInfo.InvariantCulture), 0) == 60)
				{
					preFPS = "5994";
					postFPS = "59.94";
					arVal = "440M";
					pix_fmt = "yuv422p10le";
					if (labelRez1.Text == "1280x720") arVal = "220M";
				}
			}

			currFileName = Path.GetFileNameWithoutExtension(origFile);
			channelMap = "";
			// A reel name left at the placeholder while sub-folders are on aborts the build: argz
			// is not touched, and the convert button text goes back to batch process.
			if (textBoxPrefix.Text == "<reelname>" && checkBoxSubDir.Checked) {
                        MessageBox.Show("Please set reel name to continue");
                        buttonConvert.Text = "batch process";
						return;
                    }
			// setRenderDir runs before renderDir appears in any output path below.
			setRenderDir();
			// Joins the four boxes as HH:MM:SS:FF; e.g. 01, 00, 00, 00 with prefix A001 gives
			// TimeCode " -timecode 01:00:00:00 -metadata reel_name=A001". renderTimecode on its
			// own is reused in the OP Atom MXF wrap arguments.
			renderTimecode = $"{textBoxHour.Text}:{textBoxMin.Text}:{textBoxSec.Text}:{textBoxFrames.Text}";
			sessionReelname = " -metadata reel_name=" + textBoxPrefix.Text;
			TimeCode = " -timecode " + renderTimecode;
			TimeCode = TimeCode + sessionReelname;
			string addenda = "";

			// Conform: the codec switch mainly prepares addenda, movie and proc for the six
			// audio-retiming cases of the PTS switch. Any other PTS choice falls out of this block
			// to the speed and frame-rate filters further down.
			if ((checkBoxConform.Checked))
			{


			switch (buttonCodec.Text)
			{
				case "ProRes HD":
					addenda = "-vcodec prores -profile hq -pix_fmt yuv422p10le ";
					movie = ".mov";
					proc = "ffmbc.exe";
					break;
				case "ProRes 4K":
					addenda = "-c:v prores -profile:v 3 -pix_fmt yuv422p10le ";
					movie = ".mov";
					proc = "ffmpeg.exe";
					break;
				// Under H.264 each output option sets its own libx264 arguments, extension and
				// audio; option text not listed leaves addenda empty.
				case "H.264":
					proc = "ffmpeg.exe";
					if (buttonOptions.Text == "BluRay")
					{
						if (op != "images")
						{
							audioString = "-acodec ac3 -ab 448k -ar 48000 -strict experimental";
						}
						else
						{
							audioString = "-acodec copy -strict experimental";
						}
						
						if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
						bitrate = "-b:v 40M -profile:v main -level 4.1";
						addenda = $" -vcodec libx264 -pix_fmt yuv420p {bitrate}";
						movie = ".m2ts";
					}
					if (buttonOptions.Text == "Vimeo")
					{
						addenda = " -vcodec libx264 -pix_fmt yuv420p -b 10M -profile:v high -level 3.1";
						movie = ".mp4";
						if (op != "images")
						{
							audioString = "-acodec aac -ab 320k -ar 48000 -strict experimental";
						}
                        else
                        {
							audioString = "-acodec copy -strict experimental";
                        }

						if (checkBoxStereo.Checked == false) {
							if (labelChannels.Text == "1" && fileExtension == ".MXF") {
								channelMap = " -map_audio_channel 0:1:0:0:1:0 -map_audio_channel 0:2:0:0:1:1";
								audioString = " -acodec pcm_s24le -ar 48000";
							}
							if (labelChannels.Text == "1" && fileExtension != ".MXF") {
								audioString = " -acodec copy -strict experimental";
							}
							if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
						}
					}
					
					if (buttonOptions.Text == "YT 4K"){
						resizeVals = " -s 3840x2160";
						audioString = " -acodec aac -ab 384k -ar 48000 -strict experimental";
						if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
						addenda = " -vcodec libx264 -pix_fmt yuv420p -profile:v high -level 5.1 -bf 2 -q:v 1 -b 35000k -minrate 30000k -maxrate 40000k -bufsize 400000k -movflags faststart";
						movie = ".mp4";
					}
					
					if (buttonOptions.Text == "4:4:4")
					{
						if (op != "images")
						{
							audioString = "-acodec ac3 -ab 448k -ar 48000 -strict experimental";
						}
						else
						{
							audioString = "-acodec copy -strict experimental";
						}	
						
						if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
						addenda = " -vcodec libx264 -pix_fmt yuv444p -b:v 120M -profile:v high444 -level 5.1 -qscale 1 -qmin 1 ";
						movie = ".mts";
					}
					break;
				case "H.265":
					proc = "ffmpeg.exe";
					// The pixel format is interpolated when addenda is built, so each option
					// branch below rebuilds addenda after changing h265PixFmt.
					string h265PixFmt = "yuv444p ";
					addenda = $" -c:v libx265 -x265-params crf=20 -pix_fmt {h265PixFmt}";
					movie = ".mov";
					if (buttonOptions.Text == "hevc")
					{
						h265PixFmt = "yuv420p ";
						movie = ".mp4";
						addenda = $" -c:v hevc -b:v 50M -pix_fmt {h265PixFmt}";
					}
					if (buttonOptions.Text == "4:2:0")
					{
						h265PixFmt = "yuv420p ";
						movie = ".mp4";
						addenda = $" -c:v libx265 -x265-params crf=20 -pix_fmt {h265PixFmt}";
					}
					break;
				case "MPEG MXF":
					// 250M by default, 50M for the XDCAM option.
					string mpegBitrate = "250M";
					if (buttonOptions.Text == "XDCAM") mpegBitrate = "50M";
					addenda = $"-c:v mpeg2video -b:v {mpegBitrate} -pix_fmt yuv422p ";
					movie = ".mxf";
					proc = "ffmpeg.exe";
					break;
				case "DNxHD":
					addenda = "-c:v dnxhd -b 220M -pix_fmt yuv422p ";
					movie = ".mov";
					proc = "ffmpeg.exe";
					break;
				case "MPEG Intra":
					addenda = "-c:v mpeg2video -intra -qscale 1 -qmin 1 -pix_fmt yuv422p ";
					movie = ".m2v";
					proc = "ffmpeg.exe";
					break;
				case "QT RLE RGBA":
					addenda = "-c:v qtrle -pix_fmt argb ";
					movie = ".mov";
					proc = "ffmpeg.exe";
					break;
				case "MJPEG 220M":
					addenda = "-c:v mjpeg -b 220M -pix_fmt yuvj422p ";
					movie = ".mov";
					proc = "ffmpeg.exe";
					break;
			}

			// argzHead here holds only the input and the timecode metadata; the -vf chain, output
			// rate and aspect are not part of the retimed commands.
			argzHead = "-threads 8 -i \"" + origFile  + "\"" + TimeCode;
				// Each case stamps frame N at N/(rate*TB), keeping every source frame but playing
				// it at the target rate, and atempo changes the audio speed by the same ratio to
				// stay in sync. E.g. 24-30 uses 1.25 = 30/24, and 25-24 uses 0.959040959 =
				// 23.976/25. The two -map options send just the filtered [v] and [a] streams to
				// the output.
				switch (buttonPTS.Text)
				{
					case "24-25 fps":
						argz = $"{argzHead} -r 25 -filter_complex [0:v]setpts=N/(25*TB)[v];[0:a]atempo=1.042708333333333[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
					case "25-24 fps":
						argz = $"{argzHead} -r 24 -filter_complex [0:v]setpts=N/(24*TB)[v];[0:a]atempo=0.959040959[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
					case "25-30 fps":
						argz = $"{argzHead} -r 30 -filter_complex [0:v]setpts=N/(30*TB)[v];[0:a]atempo=1.198801198801199[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
					case "24-30 fps":
						argz = $"{argzHead} -r 30 -filter_complex [0:v]setpts=N/(30*TB)[v];[0:a]atempo=1.25[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
					case "30-25 fps":
						argz = $"{argzHead} -r 25 -filter_complex [0:v]setpts=N/(25*TB)[v];[0:a]atempo=0.8341666666666667[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
					case "30-24 fps":
						argz = $"{argzHead} -r 24 -filter_complex [0:v]setpts=N/(24*TB)[v];[0:a]atempo=0.8000000000000001[a] {addenda} -map [v] -map [a] -y \"{renderDir}\\{currFileName}{movie}\"";
						ignoreAudio = 1;
						break;
				}
				// A retimed command is complete here, so the rest of the method, including the
				// per-codec blocks that would overwrite argz, is skipped.
				if (ignoreAudio == 1) return;
			}
			
			// The stereo box's text chooses PCM sample rate and depth; this applies only when
			// argzOp is 0, and No Audio drops the audio stream.
			if (checkBoxStereo.Checked && argzOp == 0)
			{
				if (checkBoxStereo.Text == "44.1k 16-bit") audioString = " -acodec pcm_s16le -ar 44100";
				if (checkBoxStereo.Text == "44.1k 24-bit") audioString = " -acodec pcm_s24le -ar 44100";
				if (checkBoxStereo.Text == "48k 16-bit") audioString = " -acodec pcm_s16le -ar 48000";
				if (checkBoxStereo.Text == "48k 24-bit") audioString = " -acodec pcm_s24le -ar 48000";
				if (checkBoxStereo.Text == "No Audio") audioString = " -an";
			}

			// Custom size: e.g. 1280 and 720 give " -s 1280x720 -sws_flags lanczos ". An empty
			// width or height clears it, and a non-zero argzOp leaves no resize.
			if (checkBoxScale.Checked && argzOp == 0)
			{
				resizeVals = " -s " + textBoxWidth.Text + "x" + textBoxHeight.Text + " -sws_flags lanczos ";
				if (textBoxWidth.Text == "" || textBoxHeight.Text == "") resizeVals = "";
			}
			else
			{
				resizeVals = "";
			}
			// A 1920x1088 source is scaled to 1920x1080 even when custom scaling is off or argzOp
			// is non-zero.
			if (labelRez1.Text == "1920x1088") resizeVals = " -s 1920x1080";

			// The shared hyperdeck flag follows the channel-count label: 1 for 16 channels, 0 for
			// any other text.
			if (labelChannels.Text == "16")
				hyperdeck = 1;
			else
				hyperdeck = 0;
			
			string imageFPS = "";

			if (checkBoxConform.Checked && op != "images")
			{
				// Chain rule used by every filter block below: the first filter starts the string
				// with -vf and an opening double quote, each later one adds a comma, and
				// doVfFilter counts them. The closing quote is added once after the last block, so
				// filters run in the order these blocks appear.
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				// Speed choices scale each timestamp and drop audio; e.g. 2x spd gives
				// setpts=(1/2)*PTS, halving timestamps so playback runs twice as fast, while 1/2
				// spd doubles them. The fps choices restamp frames at the new rate and also
				// rewrite fps, which the burned-in timecode reads.
				switch (buttonPTS.Text)
				{
					case "20x spd":
						vfFilters = $"{vfFilters}setpts=(1/20)*PTS";
						audioString = " -an";
					break;
					case "10x spd":
						vfFilters = $"{vfFilters}setpts=(1/10)*PTS";
						audioString = " -an";
					break;
					case "2x spd":
						vfFilters = $"{vfFilters}setpts=(1/2)*PTS";
						audioString = " -an";
					break;
					case "2/3 spd":
						vfFilters = $"{vfFilters}setpts=(1/.666)*PTS";
						audioString = " -an";
					break;
					case "3/4 spd":
						vfFilters = $"{vfFilters}setpts=(1/.75)*PTS";
						audioString = " -an";
					break;
					case "4/5 spd":
						vfFilters = $"{vfFilters}setpts=(1/.8)*PTS";
						audioString = " -an";
					break;
					case "1/3 spd":
						vfFilters = $"{vfFilters}setpts=(1/.33)*PTS";
						audioString = " -an";
					break;
					case "1/2 spd":
						vfFilters = $"{vfFilters}setpts=(1/.5)*PTS";
						audioString = " -an";
					break;
					case "1/4 spd":
						vfFilters = $"{vfFilters}setpts=(1/.25)*PTS";
						audioString = " -an";
					break;
					case "1/5 spd":
						vfFilters = $"{vfFilters}setpts=(1/.2)*PTS";
						audioString = " -an";
					break;
					case "25 fps" when op != "images":
						vfFilters = $"{vfFilters}setpts=N/(25*TB)";
						fpsVal = "25";
						fps = "25";
					break;
					case "24 fps" when op != "images":
						vfFilters = $"{vfFilters}setpts=N/(24*TB)";
						fpsVal = "24";
						// The 24 fps case sets fps to 23.976 and the 30 fps case sets it to 29.97,
						// while fpsVal, used for -r, holds the whole numbers.
						fps = "23.976";
					break;
					case "30 fps" when op != "images":
						vfFilters = $"{vfFilters}setpts=N/(30*TB)";
						fpsVal = "30";
						fps = "29.97";
					break;
				}
				// The fps choices take the output rate from fpsVal; every other choice takes it
				// from NTSC, where 1 gives 23.98, 0 gives 25 and 2 leaves no -r.
				if (buttonPTS.Text == "24 fps" || buttonPTS.Text == "25 fps" || buttonPTS.Text == "30 fps")
				{
					storePTS = $" -r {fpsVal} ";
				}
				else
				{	
					if (NTSC == 1) storePTS = " -r 23.98 "; //23.98
					if (NTSC == 0) storePTS = " -r 25 ";
					if (NTSC == 2) 
					{
						storePTS = "";
					}
				}
			}
			
			// MJPEG and MPEG Intra outputs get a BT.709 to BT.601 colour matrix conversion.
			if (buttonCodec.Text == "MJPEG 220M" || buttonCodec.Text == "MPEG Intra")
			{
                        if (doVfFilter == 0)
                        { vfFilters = " -vf \""; }
                        else
                        { vfFilters = vfFilters + ","; }

                        doVfFilter = doVfFilter + 1;
			vfFilters = vfFilters + "colormatrix=bt709:bt601";
			}

			// The LUT filter is blanked when the file is missing or the box is unchecked, and a
			// blank one adds no -vf entry.
			LUT = "lut3d=file=\"" + lutName + "\"";
			if (!File.Exists(lutName) || checkBoxLUT.Checked == false) LUT = "";
			
			if (LUT != "")
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				vfFilters = vfFilters + LUT;
			}

			// The LUT, horizontal flip and vertical flip join the chain in that order.
			if (checkBoxH.Checked)
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}
				
				doVfFilter = doVfFilter + 1;
				vfFilters = vfFilters + "hflip";
			}

			if (checkBoxV.Checked)
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				vfFilters = vfFilters + "vflip";
			}
			
			var arParam = "";
			// Display aspect: ProRes HD, DNxHD, QT RLE RGBA, Wrap to MOV and 4K DownScale get an
			// -aspect flag. Every other codec gets a setdar filter instead, and 4K DownScale gets
			// both.
			if (checkBoxDAR.Checked)
			{
				if (buttonCodec.Text == "4K DownScale" || buttonCodec.Text == "ProRes HD" || buttonCodec.Text == "DNxHD" || buttonCodec.Text == "QT RLE RGBA" || buttonCodec.Text == "Wrap to MOV" || buttonCodec.Text == "4K DownScale")
				{
					string temp = "1.77777";
					// Maps the ratio text to a decimal, e.g. 2.35:1 gives " -aspect 2.35 ";
					// unlisted text keeps 1.77777.
					switch (checkBoxDAR.Text)
					{
						case "2:1":
							temp = "2";
							break;
						case "4:3":
							temp = "1.33333";
							break;
						case "16:9":
							temp = "1.77777";
							break;
						case "16:10":
							temp = "1.6";
							break;
						case "1.85:1":
							temp = "1.85";
							break;
						case "2.35:1":
							temp = "2.35";
							break;
					}
					arParam = $" -aspect {temp} ";
				}

				if (buttonCodec.Text != "ProRes HD" && buttonCodec.Text != "DNxHD" && buttonCodec.Text != "QT RLE RGBA" && buttonCodec.Text != "Wrap to MOV")
				{
					if (doVfFilter == 0)
					{ 
						vfFilters = " -vf \""; 
					}
					else
					{ 
						vfFilters = vfFilters + ","; 
					}

					doVfFilter = doVfFilter + 1;
					// The value is the box text followed by /1, e.g. 16:9 gives
					// setdar=dar='16:9/1'.
					vfFilters += "setdar=dar='" + checkBoxDAR.Text + "/1'";

				    if (buttonCodec.Text != "4K DownScale") arParam = "";
				}
			}

			if (checkBoxBurn.Checked)
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				// Burned-in timecode starts from the hours, minutes, seconds and frames fields and
				// counts at fps. Each doubled backslash in the C# string becomes one backslash
				// before a colon, so the filter parser does not read those colons as option
				// separators.
				vfFilters += $"drawtext=fontfile=arial.ttf:fontsize=24:timecode='{hours}\\:{minutes}\\:{seconds}\\:{frames}':rate={fps}:x=(w-tw)/2:y=h-(2*lh):fontcolor=white:fontsize=36";
			}



			// Non-MXF codecs get the mp=eq2 forms of the interlace and telecine filters, and MPEG
			// MXF gets the plain forms in the next block; de-interlace uses the same yadif filter
			// in both.
			if (checkBoxInterlace.Checked && buttonCodec.Text != "MPEG MXF")
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				if (checkBoxInterlace.Text == "de-interlace") vfFilters = vfFilters + "yadif=0:1";
				if (checkBoxInterlace.Text == "interlace -tff") vfFilters = vfFilters + "mp=eq2,scale=iw:ih:interl=1";
				if (checkBoxInterlace.Text == "interlace -bff") vfFilters = vfFilters + "mp=eq2,scale=iw:ih:interl=1";
				if (checkBoxInterlace.Text == "telecine") vfFilters = vfFilters + "mp=eq2,telecine=pattern=2332";

			}
			
			if (checkBoxInterlace.Checked && buttonCodec.Text == "MPEG MXF")
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				if (checkBoxInterlace.Text == "de-interlace") vfFilters = vfFilters + "yadif=0:1";
				if (checkBoxInterlace.Text == "interlace -tff") vfFilters = vfFilters + "interlace";
				if (checkBoxInterlace.Text == "interlace -bff") vfFilters = vfFilters + "interlace";
				if (checkBoxInterlace.Text == "telecine") vfFilters = vfFilters + "telecine=pattern=2332";
			}
			
			// MPEG MXF also gets the BT.709 to BT.601 matrix, placed after any interlace filter.
			if (buttonCodec.Text == "MPEG MXF" && buttonCodec.Text != "H.264")
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				vfFilters = vfFilters + "colormatrix=bt709:bt601";
			}
			
			// When radioButton2 is shown and selected the output is expanded to full range; the
			// H.265 and 4K DownScale blocks read radioButton2 as well.
			if (radioButton2.Visible && radioButton2.Checked == true)
			{
				if (doVfFilter == 0)
				{ 
					vfFilters = " -vf \""; 
				}
				else
				{ 
					vfFilters = vfFilters + ","; 
				}

				doVfFilter = doVfFilter + 1;
				vfFilters = vfFilters + "scale=out_range=full";
			}
			
			// Closes the quote opened by the first filter; nothing is added when the chain is
			// empty.
			if (vfFilters != "")
			{
				vfFilters = vfFilters + "\"";
			}

			// Field-order flags are encoder options, so they go after the closing quote instead of
			// into the chain; -tff or -bff is the one difference between the two interlace
			// choices.
			if (checkBoxInterlace.Checked && buttonCodec.Text != "MPEG MXF")
			{
				if (checkBoxInterlace.Text == "interlace -tff") vfFilters = vfFilters + " -flags +ildct+ilme -tff";
				if (checkBoxInterlace.Text == "interlace -bff") vfFilters = vfFilters + " -flags +ildct+ilme -bff";
			}

			// For an MXF source labelled as 1 channel, with the stereo box unchecked,
			// mxfChannelMap gets two map_audio_channel entries and audio becomes two-channel
			// 24-bit PCM at 48 kHz. Only the ProRes blocks append mxfChannelMap.
			if (checkBoxStereo.Checked == false && fileExtension == ".MXF") {
							if (labelChannels.Text == "1" && fileExtension == ".MXF") {
								mxfChannelMap = " -map_audio_channel 0:1:0:0:1:0 -map_audio_channel 0:2:0:0:1:1";
								audioString = " -acodec pcm_s24le -ar 48000 -ac 2";
							}
			}
			
			// For an image sequence the input becomes the numbered frames in imageTemp. The
			// pattern 1%07d expects names such as 10000001.ext. The frame rate comes from the PTS
			// button and defaults to 23.98; the frames are read at it (-framerate, before the
			// input) and written at it.
			if (op == "images")
			{
				imageFPS = "23.98 ";
				switch (buttonPTS.Text)
                {
				case "25 fps":
						imageFPS = "25 ";
						break;

				case "24 fps":
						imageFPS = "24 ";
						break;

				case "23.976":
					imageFPS = "23.976 ";
					break;

				case "30 fps":
						imageFPS = "29.97 ";
						break;

				case "50 fps":
						imageFPS = "50 ";
						break;

				case "60 fps":
						imageFPS = "59.94 ";
						break;
				} // end image handling
				
				origFile = $"{imageTemp}\\{imageName}";
				storePTS = $" -r {imageFPS}";
			}

			// -framerate is an input option, so it goes before -i and sets the rate the image
			// files are read at; for video input it is empty.
			string inputRate = op == "images" ? " -framerate " + imageFPS : "";
			// The order is input rate, input, output rate, timecode and reel metadata, aspect,
			// then the -vf chain; each piece carries its own leading space or is empty.
			argzHead = "-threads 8" + inputRate + " -i \"" + origFile + "\""  + storePTS + TimeCode + arParam + vfFilters;
			if (checkBoxAudio.Checked)
			{
				// An external audio file is added as a second input; in this form storePTS follows
				// the timecode and arParam is not included.
				argzHead = "-threads 8" + inputRate + " -i \"" + origFile + "\" -i \"" + textBoxAudio.Text + "\"" + TimeCode + storePTS + vfFilters;
			}

			doVfFilter = 0;
			// The H.264 command is rebuilt here from bitrate and movie, and tail puts
			// fullrange=off into the x264 colour options.
			if (buttonCodec.Text == "H.264")
			{
				string tail = "off";
				proc = "ffmpeg.exe";

				if (buttonOptions.Text == "BluRay")
				{
					if (op != "images")
					{
						audioString = "-acodec ac3 -ab 448k -ar 48000 -strict experimental";
					}
					else
					{
						audioString = "-acodec copy -strict experimental";
					}
					
					if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
					bitrate = "-b:v 40M -profile:v main -level 4.1";
					movie = ".m2ts";
				}
				if (buttonOptions.Text == "Vimeo")
				{
					bitrate = "-b:v 10M -profile:v high -level 3.1";
					movie = ".mp4";
					if (op != "images")
					{
						audioString = "-acodec aac -ab 320k -ar 48000 -strict experimental";
					}
					else
					{
						audioString = "-acodec copy -strict experimental";
					}

					if (checkBoxStereo.Checked == false) {
							if (labelChannels.Text == "1" && fileExtension == ".MXF") {
								channelMap = " -map_audio_channel 0:1:0:0:1:0 -map_audio_channel 0:2:0:0:1:1";
								audioString = " -acodec pcm_s24le -ar 48000";
							}
							if (labelChannels.Text == "1" && fileExtension != ".MXF") {
								audioString = " -acodec copy -strict experimental";
							}
							if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
					}

				}
				
				// YT 4K replaces any custom size with 3840x2160.
				if (buttonOptions.Text == "YT 4K") {
					resizeVals = " -s 3840x2160";
					audioString = " -acodec aac -ab 384k -ar 48000 -strict experimental";
					if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
					bitrate = "-profile:v high -level 5.1 -bf 2 -q:v 1 -b 35000k -minrate 30000k -maxrate 40000k -bufsize 400000k -movflags faststart";
					movie = ".mp4";
					argz = argzHead + resizeVals + channelMap + storePTS + " -vcodec libx264 " + bitrate + " -x264opts crf=20:colorprim=bt709:transfer=bt709:colormatrix=bt709:fullrange=" + tail + " -pix_fmt yuv420p " + audioString + " -y \"" +  renderDir + "\\" + currFileName + movie + "\"";
				}
				else
				{
					argz = argzHead + resizeVals + channelMap + storePTS + " -vcodec libx264 " + bitrate + " -x264opts crf=20:colorprim=bt709:transfer=bt709:colormatrix=bt709:fullrange=" + tail + " -pix_fmt yuv420p " + audioString + " -y \"" +  renderDir + "\\" + currFileName + movie + "\"";
				}

				// 4:4:4 first gets the yuv420p command from the branch above, then replaces it
				// with a yuv444p one that uses its own bitrate, extension and audio.
				if (buttonOptions.Text == "4:4:4")
				{			
					if (op != "images")
					{
						audioString = "-acodec ac3 -ab 448k -ar 48000 -strict experimental";
					}
					else
					{
						audioString = "-acodec copy -strict experimental";
					}
					
					if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
					bitrate = "-b:v 120M -profile:v high444 -level 5.1";
					movie = ".mts";
					argz = argzHead + resizeVals + channelMap + storePTS + " -vcodec libx264 " + bitrate + " -x264opts crf=20:colorprim=bt709:transfer=bt709:colormatrix=bt709:fullrange=" + tail + " -pix_fmt yuv444p " + audioString + " -y \"" +  renderDir + "\\" + currFileName + movie + "\"";
				}
			}
			
			// ProRes HD runs through ffmbc. Quality picks the profile; for hq the options pick
			// 4:4:4 or 4:2:2 10-bit, while std, lt and proxy use the shared pix_fmt, which is set
			// to 10-bit 4:2:2 for the 4:2:2, full and 1/2 options.
			if (buttonCodec.Text == "ProRes HD")
			{
				proc = "ffmbc.exe";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
				if (buttonOptions.Text == "4:2:2" || buttonOptions.Text == "full" || buttonOptions.Text == "1/2") pix_fmt = "yuv422p10le";

				if (buttonQuality.Text == "hq" && (buttonOptions.Text == "4:4:4"))
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile hq -pix_fmt yuv444p10le " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "hq" && (buttonOptions.Text == "4:2:2" || buttonOptions.Text == "full" || buttonOptions.Text == "1/2"))
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile hq -pix_fmt yuv422p10le " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "std")
				{	
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile std -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "lt")
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile lt -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "proxy" && buttonOptions.Text == "full")
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile proxy -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "proxy" && buttonOptions.Text == "1/2")
				{
					double width;
					double height;

					// Half-size proxy: the source label WxH is split on x and halved, e.g.
					// 1920x1080 gives " -s 960x540", replacing any earlier resize.
					string[] TmpRez = Regex.Split(labelRez1.Text, "x");
					width = double.Parse(TmpRez[0], CultureInfo.InvariantCulture) / 2;
					height = double.Parse(TmpRez[1], CultureInfo.InvariantCulture) / 2;

					resizeVals = " -s " + width.ToString() + "x" + height.ToString();
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile proxy -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
			}
			
			// ProRes 4K runs through ffmpeg with numeric profiles (hq 3, std 2, lt 1), all 10-bit
			// 4:2:2.
			if (buttonCodec.Text == "ProRes 4K")
			{
				proc = "ffmpeg.exe";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";

				if (buttonQuality.Text == "hq")
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile 3 -pix_fmt yuv422p10le " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "std")
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile 2 -pix_fmt yuv422p10le " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "lt")
				{
					argz = argzHead + resizeVals + channelMap + mxfChannelMap + " -vcodec prores -profile 1 -pix_fmt yuv422p10le " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";       
				}
			}
			
			// The DNxHD bitrate follows quality (hq 220M, std 145M, proxy 36M) and the 10 bit
			// option picks 10-bit 4:2:2; no channel maps are added here.
			if (buttonCodec.Text == "DNxHD")
			{
				proc = "ffmpeg.exe";
				if (buttonOptions.Text == "10 bit")
				{ 
					pix_fmt = "yuv422p10le ";
				}
				else
				{
					pix_fmt = "yuv422p ";
				}
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";

				if (buttonQuality.Text == "hq")
				{
					argz = argzHead + resizeVals + " -vcodec dnxhd -b 220M -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "std")
				{
						argz = argzHead + resizeVals + " -vcodec dnxhd -b 145M -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
				if (buttonQuality.Text == "proxy")
				{
						argz = argzHead + resizeVals + " -vcodec dnxhd -b 36M -pix_fmt " + pix_fmt + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				}
			}
			
			if (buttonCodec.Text == "MPEG Intra")
			{
				// 4:2:2 unless the 4:2:0 option is set; every frame is intra-coded at the lowest
				// quantiser.
				pix_fmt = "yuv422p ";
				if (buttonOptions.Text == "4:2:0") pix_fmt = "yuv420p ";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
				proc = "ffmpeg.exe";
				argz = argzHead + resizeVals + " -vcodec mpeg2video -intra -qscale 1 -qmin 1 -pix_fmt " + pix_fmt + audioString +"  -y \"" +  renderDir + "\\" + currFileName + ".m2v\"";
			}
			
			if (buttonCodec.Text == "MJPEG 220M")
			{
				proc = "ffmpeg.exe";
				// MJPEG carries 16-bit 48 kHz PCM whatever earlier blocks chose, unless conform or
				// No Audio drops it.
				audioString = " -acodec pcm_s16le -ar 48000 ";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
			       argz = argzHead + resizeVals + " -vcodec mjpeg -b 220M -q:v 1 -pix_fmt yuvj422p " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
			}
			
			if (buttonCodec.Text == "H.265")
			{
			string tail = "off";
			// tail turns fullrange on in the x265 colour parameters when radioButton2 is shown and
			// selected.
			if (radioButton2.Visible && radioButton2.Checked == true) tail = "on";
			
				proc = "ffmpeg.exe";
				string hevcPixFmt = "yuv444p ";
				string hevcParams = $" -c:v libx265 -x265-params crf=20:colorprim=bt709:transfer=bt709:colormatrix=bt709:fullrange={tail}";
				movie = ".mov";
				// The hevc option uses the hevc encoder at 50M without the x265 colour parameters.
				// hevc and 4:2:0 both write 4:2:0 MP4 with AAC; the default is 4:4:4 MOV.
				if (buttonOptions.Text == "hevc")
				{
					hevcPixFmt = "yuv420p ";
					movie = ".mp4";
					hevcParams = " -c:v hevc -b:v 50M ";
					audioString = "-acodec aac -ab 320k -ar 48000 -strict experimental";
				}
				if (buttonOptions.Text == "4:2:0")
				{
					hevcPixFmt = "yuv420p ";
					movie = ".mp4";
					hevcParams = $" -c:v libx265 -x265-params crf=20:colorprim=bt709:transfer=bt709:colormatrix=bt709:fullrange={tail}";
					audioString = "-acodec aac -ab 320k -ar 48000 -strict experimental";
				}
				
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = "-an";
				// channelMap comes before resizeVals here, unlike in the H.264 command.
				argz = $"{argzHead}{channelMap}{resizeVals}{hevcParams} -pix_fmt {hevcPixFmt}{audioString} -y \"{renderDir}\\{currFileName}{movie}\"";
				
			}

			if (buttonCodec.Text == "QT RLE RGBA")
			{
				// QT RLE RGBA runs through ffmbc in ARGB; no resize is applied.
				proc = "ffmbc.exe";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
				argz = argzHead + " -vcodec qtrle -pix_fmt argb" + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
			}
			
			// Video to TIFF: frames go into a new sub-folder named after the source, numbered with
			// eight digits. CreateDirectory does nothing if the folder exists, and with interlace
			// checked the command adds a yadif de-interlace.
			if (buttonCodec.Text == "TIFF 48-bit" && op != "images")
			{
				renderDir = renderDir + "\\" + Path.GetFileNameWithoutExtension(origFile);
				System.IO.Directory.CreateDirectory(renderDir);
				proc = "ffmpeg.exe";
				argz = argzHead + resizeVals + storePTS + " -pix_fmt rgb48le -y \"" + renderDir + "\\" + currFileName + "%08d.tif\"";
				if (checkBoxInterlace.Checked) argz = argzHead + resizeVals + storePTS + " -vf yadif=0:-1:0 -pix_fmt rgb48le -y \"" + renderDir + "\\" + currFileName + "%08d.tif\"";
			}
			
			// Audio becomes 16-bit PCM unless the stereo box is checked, and the XDCAM option
			// selects 50M instead of 250M.
			if (buttonCodec.Text == "MPEG MXF")
			{
                if (checkBoxStereo.Checked == false) audioString = " -acodec pcm_s16le -ar 48000";
				if (checkBoxConform.Checked || checkBoxStereo.Text == "No Audio") audioString = " -an";
				proc = "ffmpeg.exe";
				if (buttonOptions.Text == "XDCAM")
				{
					argz = argzHead + channelMap + resizeVals + " -vcodec mpeg2video -b:v 50M -pix_fmt yuv422p -strict -1 " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mxf\"";
				} 
				else 
				{
					argz = argzHead + channelMap + resizeVals + " -vcodec mpeg2video -b:v 250M -pix_fmt yuv422p -strict -1 " + audioString + " -y \"" +  renderDir + "\\" + currFileName + ".mxf\"";
				}
				// doRetProcess is called from inside this method right after argz is built, with
				// raw2bmx.exe and 1.
				doRetProcess("raw2bmx.exe",1);
			}
			
			// OP Atom MXF runs its own multi-step job here and returns: extract a WAV, encode raw
			// video, then wrap with raw2bmx. For MXF in, it rewraps the source with bmxtranswrap
			// instead.
			if (buttonCodec.Text == "OP Atom MXF")
			{
				resizeVals = labelRez1.Text;
				// The essence flag is --vc3 by default, --mpeg2lg for XDCAM and --avid_alpha_1080p
				// for MXF in.
				essence = " --vc3 ";
				if (buttonOptions.Text == "XDCAM") essence = " --mpeg2lg ";
				if (buttonOptions.Text == "MXF in") essence = " --avid_alpha_1080p ";
				// Unless MXF in is selected, a source other than 1920x1080 is forced to XDCAM, and
				// the option button itself is changed.
				if (resizeVals != "1920x1080" && buttonOptions.Text != "MXF in") {
					essence = " --mpeg2lg ";
					labelLog.Text = "switching to xdcam...";
					buttonOptions.Text = "XDCAM";
				}
				string tempFile = Path.GetFileName(origFile);
				string fileTitle = Path.GetFileNameWithoutExtension(origFile);
				string dirPath = Path.GetDirectoryName(origFile);
				DirectoryInfo di = new DirectoryInfo(dirPath);
				// When the source folder has no parent, as with a drive root, a backslash is
				// appended before it is passed as --project.
				if (di.Parent == null) dirPath = dirPath + "\\";

				if (buttonOptions.Text != "MXF in")
				{
					// Stage one: audio only, 16-bit PCM at 48 kHz at the postFPS rate, written as
					// a WAV in the render folder.
					argz = "-threads 8 -i \"" +  origFile + "\" -r " + postFPS   +" -vn -acodec pcm_s16le -ar 48000 -y \"" + renderDir + "\\" + currFileName + ".wav\"";
					// Log writes sit in try blocks, so a failure to open or write the log file is
					// ignored and the job goes on.
					try
					{
                        StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
                    	sw.WriteLine("\n stage one - create wav file \n");
                    	sw.WriteLine("\n " + argz + "\n");
                    	sw.Close();
					}
					catch
					{}
					doRetProcess("ffmpeg.exe",1);
	
					// Stage two: raw DNxHD or intra MPEG-2 video at postFPS and the source
					// resolution, with arVal and pix_fmt from the frame-rate table at the top;
					// only the DNxHD form drops audio with -an.
					if (buttonOptions.Text == "DNxHD") argz = argzHead + channelMap + " -r " + postFPS + " -s " + resizeVals + " -vf colormatrix=bt709:bt601 -vcodec dnxhd -b:v " + arVal + " -pix_fmt " + pix_fmt + " -f rawvideo -an -y \"" + renderDir + "\\" + currFileName + ".mov\"";
					if (buttonOptions.Text == "XDCAM") argz = argzHead + channelMap + " -r " + postFPS + " -s " + resizeVals + " -vf colormatrix=bt709:bt601 -vcodec mpeg2video -b:v 50M -q:v 1 -qmin 1 -pix_fmt yuv422p -intra -f rawvideo -y \"" + renderDir + "\\" + currFileName + ".mov\"";
					
					try
					{
                        StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
                    	sw.WriteLine("\n stage two - create raw video \n");
                    	sw.WriteLine("\n " + argz + "\n");
                    	sw.Close();
                    }
                    catch
					{}
					doRetProcess("ffmpeg.exe", 1);
					
					// A missing or empty WAV means the source had no audio, so the wrap is done
					// without --wave.
					FileInfo wav = new FileInfo(renderDir + "\\" + currFileName + ".wav");
					if (!wav.Exists || wav.Length == 0)
					{		
						argz = "-t avid --project  \"" +  dirPath + "\" -f " + preFPS + " -o  \"" + renderDir + "\\" + fileTitle + "\" --clip  \"" +  currFileName + "\" -y " + renderTimecode + " --tape " + textBoxPrefix.Text + essence + " \"" + renderDir + "\\" + currFileName + ".mov\"";
						try
						{
							StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
                    		sw.WriteLine("\n no wav file created \n");
                    		sw.WriteLine("\n " + argz + "\n");
                    		sw.Close();
						}
						catch
						{}
					}
					else
					{
						// raw2bmx gets preFPS (e.g. 23976 for 23.976 fps), the timecode, the reel
						// name as tape, the essence flag and the raw video, plus --wave with the
						// stage-one WAV.
						argz = "-t avid --project  \"" +  dirPath + "\" -f " + preFPS + " -o  \"" + renderDir + "\\" + fileTitle + "\" --clip  \"" +  currFileName + "\" -y " + renderTimecode + " --tape " + textBoxPrefix.Text + essence + " \"" + renderDir + "\\" + currFileName + ".mov\" --wave  \"" + renderDir + "\\" + currFileName + ".wav\"";
						try
						{
							StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
							sw.WriteLine("\n created wav file " +  renderDir + "\\" + currFileName + ".wav\n");
                    		sw.WriteLine("\n " + argz + "\n");
                    		sw.Close();
						}
						catch
						{}
					}
				doRetProcess("raw2bmx.exe",1);
				}
				else
				{
					// MXF in skips the encode stages and hands the source file straight to
					// bmxtranswrap.
					argz = "-t avid -o  \"" + renderDir + "\\" + currFileName + "\" -y " + renderTimecode + " --project  \"" +  dirPath + "\" --clip  \"" +  currFileName + "\" --tape " + textBoxPrefix.Text + "  \"" + origFile + "\"";
					try
						{
							StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
                    		sw.WriteLine("\n mxf in - wrap directly to mxf\n");
                    		sw.Close();
						}
						catch
						{}
				doRetProcess("bmxtranswrap.exe",1);
				}
				
				labelLog.Text = "wrapping video essence...";
				
				// A _v1.mxf file in the render folder counts as success, and the intermediate MOV
				// and WAV are deleted with errors ignored. Otherwise a message is shown and the
				// last argz is logged.
				if (System.IO.File.Exists(renderDir + "\\" + currFileName + "_v1.mxf") == true)
				{
				try {
					System.IO.File.Delete(renderDir + "\\" + currFileName + ".mov");
					System.IO.File.Delete(renderDir + "\\" + currFileName + ".wav");
					}
				catch{}
				}
				else
				{
				MessageBox.Show("problem wrapping video...");
				try
						{
							StreamWriter sw = File.AppendText(logFileDir + "\\" + logFileName);
                    		sw.WriteLine("\n" + argz + "\n");
                    		sw.Close();
						}
						catch
						{}
				}
				labelLog.Text = "done...";
				// Returning here keeps the later codec blocks from overwriting argz after the wrap
				// has run.
				return;
				
			}
			
			// TIFF from an image sequence has no command of its own here, so the method ends.
			if (buttonCodec.Text == "TIFF 48-bit" && op == "images") return;
			
			// DPX follows the TIFF layout, with a per-source sub-folder and eight-digit frame
			// numbers, and writes 10-bit planar RGB with MPEG range kept on both sides of the
			// scale.
			if (buttonCodec.Text == "DPX 30-bit")
			{
				renderDir = renderDir + "\\" + Path.GetFileNameWithoutExtension(origFile);
				System.IO.Directory.CreateDirectory(renderDir);
				proc = "ffmpeg.exe";
				argz = argzHead + resizeVals + storePTS + " -vf scale=in_range=mpeg:out_range=mpeg -vcodec dpx -pix_fmt gbrp10le -y \"" + renderDir + "\\" + currFileName + "%08d.dpx\"";
				if (checkBoxInterlace.Checked) argz = argzHead + resizeVals + storePTS + " -vf scale=in_range=mpeg:out_range=mpeg -vf yadif=0:-1:0 -pix_fmt gbrp10le -y \"" + renderDir + "\\" + currFileName + "%08d.dpx\"";
			}
			
			if (buttonCodec.Text == "4K DownScale")
			{
				// int.Parse throws FormatException on non-numeric rezWidth or rezHeight; integer
				// division halves them, e.g. 3840x2160 gives scale=w=1920:h=1080.
				int int_width = int.Parse(rezWidth) / 2;
				int int_height = int.Parse(rezHeight) / 2;
				string sws = $"scale=w={int_width}:h={int_height}";
				
				movie = ".mov";
				if (buttonOptions.Text == "H.265") 
				{
					movie = ".mp4";
					audioString = " aac -ab 320k -ar 48000 -strict experimental";
				}
				
				proc = "ffmpeg.exe";
				// inout sets full input range by default and full output range when radioButton2
				// is checked; the H.265 command below uses fixed MPEG range instead.
				string inout = ":in_range=full";
				if (radioButton2.Checked == true) inout = ":out_range=full";
				// The filter splits the planes, scales both chroma planes up to rezWidth by
				// rezHeight with nearest-neighbour sampling, merges them with luma as 4:4:4 and
				// converts to 10-bit before the bicubic half-size scale. E.g. for a 3840x2160
				// 4:2:0 source the 1920x1080 chroma planes become 3840x2160 before the frame goes
				// to 1920x1080. -map 0 with the copy codecs carries audio, subtitle, data and
				// attachment streams through.
				if (buttonOptions.Text == "ProRes")
				{
					argz = $"-threads 8{inputRate} -i \"{origFile}\"{storePTS}{TimeCode}{arParam} -filter_complex \"extractplanes=y+u+v[y][u][v]; [u] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [us]; [v] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [vs]; [y][us][vs]mergeplanes=0x001020:yuv444p,format=pix_fmts=yuv444p10le,{sws}:flags=print_info+bicubic+full_chroma_inp+full_chroma_int{inout}\" -sws_dither none -q 0 -quant_mat hq -c:v prores_ks -profile:v 4 -c:a copy -c:s copy -c:d copy -c:t copy -map 0  -y \"{renderDir}\\{currFileName}.mov\"";
				}
				if (buttonOptions.Text == "MJPEG")
				{
					argz = $"-threads 8{inputRate} -i \"{origFile}\"{storePTS}{TimeCode}{arParam} -filter_complex \"extractplanes=y+u+v[y][u][v]; [u] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [us]; [v] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [vs]; [y][us][vs]mergeplanes=0x001020:yuv444p,format=pix_fmts=yuv444p10le,{sws}:flags=print_info+bicubic+full_chroma_inp+full_chroma_int{inout}\" -sws_dither none -q 0 -quant_mat hq -c:v ljpeg -pix_fmt yuvj444p -c:a copy -c:s copy -c:d copy -c:t copy -map 0  -y \"{renderDir}\\{currFileName}.mov\"";	
				}
				if (buttonOptions.Text == "DNxHD" && buttonQuality.Text == "4:2:2")
				{
					argz = $"-threads 8{inputRate} -i \"{origFile}\"{storePTS}{TimeCode}{arParam} -filter_complex \"extractplanes=y+u+v[y][u][v]; [u] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [us]; [v] scale=w={rezWidth}:h={rezHeight}:flags=print_info+neighbor+bitexact{inout} [vs]; [y][us][vs]mergeplanes=0x001020:yuv444p,format=pix_fmts=yuv444p10le,{sws}:flags=print_info+bicubic+full_chroma_inp+full_chroma_int{inout}\" -sws_dither none -q 0 -quant_mat hq -s 1920x1080 -c:v dnxhd -b:v 220M -pix_fmt yuv422p -c:a copy -c:s copy -c:d copy -c:t copy -map 0  -y \"{renderDir}\\{currFileName}.mov\"";
				}
				if (buttonOptions.Text == "DNxHD" && buttonQuality.Text == "proxy")
				{
					// The proxy variant skips the plane filter and resizes straight to 1920x1080
					// at 145M.
					argz = $"-threads 8{inputRate} -i \"{origFile}\"{storePTS}{TimeCode} -s 1920x1080 {arParam} -c:v dnxhd -b:v 145M -pix_fmt yuv422p -c:a copy -strict experimental -y \"{renderDir}\\{currFileName}.mov\"";
				}
				if (buttonOptions.Text == "H.265")
				{
					argz = "-threads 8" + inputRate + " -i \"" + origFile + "\"" + storePTS  + TimeCode + arParam + " -filter_complex \"extractplanes=y+u+v[y][u][v]; [u] scale=w=" + rezWidth + ":h=" + rezHeight + ":flags=print_info+neighbor+bitexact [us]; [v] scale=w=" + rezWidth + ":h=" + rezHeight + ":flags=print_info+neighbor+bitexact [vs]; [y][us][vs]mergeplanes=0x001020:yuv444p,format=pix_fmts=yuv444p," + sws +":flags=print_info+bicubic+full_chroma_inp+full_chroma_int:in_range=mpeg:out_range=mpeg\" -sws_dither none -q 0 -quant_mat hq -c:v libx265 -x265-params crf=20 -pix_fmt yuv420p -c:a copy -c:s copy -c:d copy -c:t copy -map 0  -y \"" + renderDir + "\\" + currFileName + ".mov\"";
				}
			}
			
			// DVD outputs use ffmpeg's -target presets for codec, rate and size, and write a VOB
			// with a 16:9 aspect flag and copied audio.
			if (buttonCodec.Text == "Film DVD")
			{
				proc = "ffmpeg.exe";
				argz = argzHead + " -sws_dither none -q 0 -quant_mat hq -target film-dvd -q:a 0 -q:v 0 -sws_flags print_info+bicubic+full_chroma_inp+full_chroma_int -aspect 16:9 -acodec copy -strict experimental -y \"" +  renderDir + "\\" + currFileName + ".vob\"";      
			}
			
			if (buttonCodec.Text == "PAL DVD")
			{
				proc = "ffmpeg.exe";
				argz = argzHead + " -target pal-dvd -q:a 0 -q:v 0 -sws_flags bicubic+full_chroma_int+accurate_rnd -aspect 16:9 -acodec copy -strict experimental -y \"" +  renderDir + "\\" + currFileName + ".vob\"";
			}
			
			if (buttonCodec.Text == "NTSC DVD")
			{
				proc = "ffmpeg.exe";
				argz = argzHead + " -target ntsc-dvd -q:a 0 -q:v 0 -sws_flags bicubic+full_chroma_int+accurate_rnd -aspect 16:9 -acodec copy -strict experimental -y \"" +  renderDir + "\\" + currFileName + ".vob\"";
			}
			
			// Rewrap without re-encoding: video and audio are stream-copied into MOV, through
			// ffmpeg when that option is chosen and through ffmbc otherwise.
			if (buttonCodec.Text == "Wrap to MOV")
			{
				if (buttonOptions.Text == "ffmpeg") {proc = "ffmpeg.exe";} else {proc = "ffmbc.exe";}
				argz = argzHead + " -vcodec copy -acodec copy -y \"" +  renderDir + "\\" + currFileName + ".mov\"";
				
			}
		}


	}
}
