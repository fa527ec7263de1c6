/*
 * Part of a Windows Forms window that keeps a drag-and-drop list of video clips for batch
 * processing, works out each clip's start timecode by running external command-line tools, and
 * steps the codec and option buttons through their labels. For each dropped clip, getFileSpecs
 * runs a chain of probes through doProcess and reads the text that later sits in probeError,
 * probeOutput or error, splitting it on whitespace and looking for marker words. Parsed values
 * land in the shared hours, minutes, seconds and frames fields, which updateTC copies into the
 * four text boxes; noTC fills them from the file's last-write time while hasTimecode is still 0.
 * ErrorHandler and ErrorHandler2 append each line of a child process's error stream to a log file
 * and show frame and rate progress in labelLog. On closing, temporary images are deleted and
 * window position and paths are saved to settings.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Convert_V2.Properties;

namespace Convert_V2
{
    public partial class Minimal : Form
    {




        //check if conversion is finished and assign correct text to labels
        private void bwConvert_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A cancelled run calls CancelAsync again and resets the list selection, button text
            // and status label here.
            if (e.Cancelled == true)
            {
                bwConvert.CancelAsync();

                this.listView1.SelectedItems.Clear();
                buttonConvert.Text = "batch process";
                labelConvertStatus.Visible = false;
            }
            // The same resets run after the cancelled branch as well, so every completed run ends
            // with no rows selected, the button reading "batch process" and the status label
            // hidden.
            this.listView1.SelectedItems.Clear();
            buttonConvert.Text = "batch process";
            labelConvertStatus.Visible = false;
        }


        /// <summary>
        /// Runs on each timer tick: refreshes the clip count, blinks the status label, shows CPU
        /// load, and updates the elapsed-time label while a process with ffmbc or ffmpeg in its
        /// name exists.
        /// </summary>
        private void timerSeconds_Tick(object sender, EventArgs e)
        {
            label1NumClips.Text = listView1.Items.Count.ToString();

            // Swapping between Goldenrod and Black on every tick makes the label blink with a
            // period of two ticks.
            if (labelConvertStatus.ForeColor == Color.Goldenrod)
            {
                labelConvertStatus.ForeColor = Color.Black;
            }
            else
            {
                labelConvertStatus.ForeColor = Color.Goldenrod;
            }

            //get current CPU usage
            float cpuUsage;
            double roundCpu;
            try
            {
                // Any exception from the performance counter is swallowed, so the CPU label keeps
                // its last value. Rounding keeps two decimals: 12.3456 shows as 12.35.
                cpuUsage = performanceCounter1.NextValue();
                roundCpu = Math.Round(cpuUsage, 2);
                labelCPU.Text = roundCpu.ToString();
            }
            catch { }

            //run timer
            foreach (Process proc in Process.GetProcesses())
            {
                // A process that ended since the list was taken has no name to read any more.
                bool running;
                // Contains is a substring test, so any process whose name merely includes ffmbc or
                // ffmpeg starts the clock display.
                try { running = proc.ProcessName.Contains("ffmbc") || proc.ProcessName.Contains("ffmpeg"); }
                catch (InvalidOperationException) { running = false; }

                if (running)
                {
                    // Elapsed time runs from the startTime field. Only the Hours component (0 to
                    // 23) is printed, so a span of 1 day 2 h 5 m 7 s shows as "2h 5m 7s".
                    TimeSpan elapsedSpan = DateTime.Now.Subtract(startTime);
                    var elapsedTime = string.Format("{0}h {1}m {2}s", elapsedSpan.Hours, elapsedSpan.Minutes, elapsedSpan.Seconds);
                    labelTime.Text = elapsedTime;

                }

            }

        }


        //figure out clip timecode


        private void getFileSpecs(int op)
        {

            // With no file at origFile the method returns at once and every shared field keeps its
            // earlier value; the drag-drop handler still adds a row built from those values.
            if (File.Exists(origFile) == false) { return; }

            //if no timecode checked, then set to 00:00:00:00
            if (checkBoxTC.Checked == true)
            {
                // With the box ticked, no timecode probe runs and the clip gets a zero start time;
                // its size, rate, duration and file size are still read.
                listViewInfo();
                // With the box ticked, noTC is needed here for the fileSize it sets; any time it
                // writes is replaced by the zeros on the next lines before updateTC shows them.
                noTC();
                hours = "00";
                minutes = "00";
                seconds = "00";
                frames = "00";
                updateTC();
                return;
            }

            // Per-clip reset before probing: interlace marker hidden, separator back to ":",
            // hasTimecode cleared so later steps can tell whether any probe succeeded.
            labelI.Visible = false;
            labelTCChar.Text = ":";
            hasTimecode = 0;
            hours = ""; minutes = ""; seconds = ""; frames = "";
            listViewInfo();
            // argz is a shared field read by doProcess; the path is quoted so names with spaces
            // stay one argument.
            argz = " -i " + "\"" + origFile + "\"";
            // The output of this run is read from probeError below.
            doProcess("ffmbc.exe", 1, 0, 1, 0);

            //get timecode here

            string[] wordsx = Regex.Split(probeError, @"\s+");
            // Each word is tested on its own, so the anchored patterns amount to exact matches on
            // "timecode" and "tff". A later match overwrites an earlier one, so the last timecode
            // found wins.
            for (int i = 0; i < wordsx.Length; i++)
            {
                if (Regex.IsMatch(wordsx[i], @"(^|\s)timecode(\s|$)"))
                {
                    // The value is taken two words after the marker and cut at fixed offsets:
                    // "timecode : 01:02:03:04" gives 01, 02, 03 and 04.
                    timecode2 = wordsx[i + 2];
                    hours = timecode2.Substring(0, 2);
                    minutes = timecode2.Substring(3, 2);
                    seconds = timecode2.Substring(6, 2);
                    frames = timecode2.Substring(9, 2);
                    hasTimecode = 1;
                }

                if (Regex.IsMatch(wordsx[i], @"(^|\s)tff(\s|$)"))
                {
                    // A "tff" word marks the clip as interlaced; the label and the ";" separator
                    // change with it.
                    interlaced = 1;
                    labelI.Visible = true;
                    labelTCChar.Text = ";";
                }
            }

            // On success the first probe's result is shown and the method ends; otherwise
            // file-time values are shown now and the later probes may overwrite them.
            if (hasTimecode == 0) { noTC(); updateTC(); }
            else { updateTC(); return; }



            //get AVCHD, MXF, and MTS clips with media info timecode - try first
            if (op == 3)
            {
                // Only reached when op is 3; the drag-drop handler passes 0.
                argz = " -i " + "\"" + origFile + "\" -pretty";
                exeFile = "mediainfo.exe";
                doProcess("mediainfo.exe", 1, 0, 1, 0);
                try
                {
                    string[] wordsz = Regex.Split(probeOutput, @"\s+");
                    for (int i = 0; i < wordsz.Length; i++)
                    {

                        // The value three words after "Encoded" has colons and semicolons removed,
                        // then characters 8 to 13 give hours, minutes and seconds: a stripped word
                        // aaaaaaaa134502 gives 13, 45, 02, with frames fixed at "00".
                        if (Regex.IsMatch(wordsz[i], @"(^|\s)Encoded(\s|$)"))
                        {
                            timecode2 = wordsz[i + 3];
                            timecode2 = Regex.Replace(timecode2, ":", "");
                            timecode2 = Regex.Replace(timecode2, ";", "");
                            hours = timecode2.Substring(8, 2);
                            minutes = timecode2.Substring(10, 2);
                            seconds = timecode2.Substring(12, 2);
                            frames = "00";
                            hasTimecode = 1;
                        }
                    }
                    // This branch returns whether or not a value was found; an exception while
                    // parsing skips the return and falls through to the .MOV and exiftool probes.
                    if (hasTimecode == 0) { noTC(); updateTC(); }
                    else { updateTC(); }
                    return;
                }
                catch { }
            }

            //get quicktime Canon timecode (old school...)

            if (Path.GetExtension(origFile).ToUpper() == ".MOV")
            {
                // getCanonTime runs ffprobe on the clip; its text is then read from the error
                // field.
                getCanonTime(origFile);
                string[] wordsx2 = Regex.Split(error, @"\s+");
                for (int i = 0; i < wordsx2.Length; i++)
                {
                    // Commas are removed from each word before matching, so a trailing comma does
                    // not stop the marker or value from matching.
                    wordsx2[i] = Regex.Replace(wordsx2[i], ",", "");
                    if (Regex.IsMatch(wordsx2[i], @"(^|\s)creation_time(\s|$)"))
                    {
                        // The value three words after creation_time is cut at fixed offsets; a
                        // short value such as 12:34:56 gives 12, 34, 56, and the frames Substring
                        // throws so frames falls back to "00".
                        timecode2 = wordsx2[i + 3];
                        hasTimecode = 1;
                        hours = timecode2.Substring(0, 2);
                        minutes = timecode2.Substring(3, 2);
                        seconds = timecode2.Substring(6, 2);
                        try
                        {
                            frames = timecode2.Substring(9, 2);
                        }
                        catch { frames = "00"; }

                        TCFrame.Visible = true;




                    }

                }
                // Set for every .MOV file, found or not, so the check after the exiftool probe
                // returns with whatever values the fields then hold, including file-time values
                // from noTC.
                hasTimecode = 1;
            }
            //get XML timecode

            argz = "-*Time* \"" + origFile + "\"";

            // Failures of the exiftool run are ignored; parsing then works on whatever probeOutput
            // holds.
            try
            {
                exeFile = "exiftool.exe";
                doProcess("exiftool.exe", 1, 0, 1, 0);
            }
            catch { }
            //now, a long ass array of places to probe...

            try
            {
                // Any exception inside the loop, such as a marker near the end of the text or a
                // non-numeric hour, ends the whole scan; values already set stay.
                string[] wordsy = Regex.Split(probeOutput, @"\s+");
                for (int i = 0; i < wordsy.Length; i++)
                {
                    wordsy[i] = Regex.Replace(wordsy[i], ",", "");

                    // For "Codes" and "Code" the value sits two words on, past the ":" separator:
                    // "Time Code : 01:00:00:00" gives 01, 00, 00, 00.
                    if (Regex.IsMatch(wordsy[i], @"(^|\s)Codes(\s|$)"))
                    {
                        timecode2 = wordsy[i + 2];
                        hasTimecode = 1;
                        hours = timecode2.Substring(0, 2);
                        minutes = timecode2.Substring(3, 2);
                        seconds = timecode2.Substring(6, 2);
                        frames = timecode2.Substring(9, 2);

                    }
                    if (Regex.IsMatch(wordsy[i], @"(^|\s)Code(\s|$)"))
                    {
                        timecode2 = wordsy[i + 2];
                        hasTimecode = 1;
                        hours = timecode2.Substring(0, 2);
                        minutes = timecode2.Substring(3, 2);
                        seconds = timecode2.Substring(6, 2);
                        frames = timecode2.Substring(9, 2);
                    }
                    if (Regex.IsMatch(wordsy[i], @"(^|\s)Timecode(\s|$)"))
                    {
                        // A "Value" word two places after "Timecode" puts the timecode four words
                        // after the marker.
                        if (Regex.IsMatch(wordsy[i + 2], @"(^|\s)Value(\s|$)"))
                        {
                            timecode2 = wordsy[i + 4];
                            hasTimecode = 1;
                            hours = timecode2.Substring(0, 2);
                            minutes = timecode2.Substring(3, 2);
                            seconds = timecode2.Substring(6, 2);
                            frames = timecode2.Substring(9, 2);
                        }
                        // A "Start" word four places after "Timecode" puts the value seven words
                        // on; it is split on ":" and a one-digit hour is padded: 9:05:30 gives 09,
                        // 05, 30 with frames "00".
                        if (Regex.IsMatch(wordsy[i + 4], @"(^|\s)Start(\s|$)"))
                        {
                            timecode2 = wordsy[i + 7];
                            string[] tc = Regex.Split(timecode2, ":");
                            hours = tc[0];
                            if (int.Parse(hours) < 10)
                            {
                                hours = "0" + hours;
                            }
                            minutes = tc[1];
                            seconds = tc[2];
                            frames = "00";
                            hasTimecode = 1;

                        }
                    }
                }


            }
            catch { }
            // Returns if any probe so far set the flag, including the forced flag for .MOV files.
            if (hasTimecode == 1) { updateTC(); return; }


            //go through the XML dance...new path
            if (ext != ".MOV" && ext != ".RAW" && ext != ".MLV")
            {
                // The -u option makes exiftool list unknown tags too, which this lookup of the
                // 0x0013 tag relies on.
                argz = "-u -*0x0013* \"" + origFile + "\"";
                doProcess("exiftool.exe", 1, 0, 1, 0);

                try
                {
                    string[] wordsz = Regex.Split(probeOutput, @"\s+");
                    // The tag label, colons and spaces are stripped, then two-character pieces are
                    // read at fixed offsets in reverse order: stripped text ab04302112 gives
                    // frames 04, seconds 30, minutes 21, hours 12. Text shorter than ten
                    // characters throws and leaves hasTimecode at 0.
                    string xx1 = Regex.Replace(probeOutput, "MDPM 0x0013", "");
                    xx1 = Regex.Replace(xx1, ":", "");
                    xx1 = Regex.Replace(xx1, @" ", "");

                    hours = xx1.Substring(8, 2);
                    minutes = xx1.Substring(6, 2);
                    seconds = xx1.Substring(4, 2);
                    frames = xx1.Substring(2, 2);
                    hasTimecode = 1;

                }
                catch { }

            }

            if (hasTimecode == 1) { updateTC(); return; }


            //none of the above...fall back to the file time
            noTC(); updateTC(); return;
        }


        /// <summary>
        /// The only place in this code that moves the shared time fields into the four text boxes.
        /// </summary>
        private void updateTC()
        {
            textBoxHour.Text = hours;
            textBoxMin.Text = minutes;
            textBoxSec.Text = seconds;
            textBoxFrames.Text = frames;
        }
        /// <summary>
        /// Sets fileSize in whole megabytes and, only while hasTimecode is 0, fills the time fields
        /// from the file's last-write time, then shows them. Any exception is swallowed and leaves
        /// all fields as they were.
        /// </summary>
        private void noTC()
        {
            try
            {
                FileInfo fi = new FileInfo(origFile);
                // Integer division drops the fraction: 5,767,168 bytes is 5.5 MB and shows as
                // "5Mb".
                long l = (fi.Length / 1024 / 1024);
                fileSize = l.ToString() + "Mb";

                if (hasTimecode == 0)
                {
                    // Each part is zero-padded to two digits: a write at 7:03:09 gives 07, 03, 09,
                    // with frames always "00".
                    hours = fi.LastWriteTime.Hour.ToString();
                    if (int.Parse(hours) < 10)
                    {
                        hours = "0" + fi.LastWriteTime.Hour.ToString();
                    }
                    minutes = fi.LastWriteTime.Minute.ToString();
                    if (int.Parse(minutes) < 10)
                    {
                        minutes = "0" + fi.LastWriteTime.Minute.ToString();
                    }
                    seconds = fi.LastWriteTime.Second.ToString();
                    if (int.Parse(seconds) < 10)
                    {
                        seconds = "0" + fi.LastWriteTime.Second.ToString();
                    }
                    frames = "00";
                }
                updateTC();
                return;

            }
            catch { }


        }



        private void textBoxAudio_TextChanged(object sender, EventArgs e)
        {
        }

        private void panel2_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Mouse capture is released first so the caption message can start the window's
                // own move.
                ReleaseCapture();
                // A non-client left-button-down on the caption lets the user drag the window by
                // this panel.
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }



        private void buttonOptions_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each DVD menu item only sets the codec label and resets the option controls through
        /// disableButtons.
        /// </summary>
        private void filmDVDVOBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buttonCodec.Text = "Film DVD";
            disableButtons();

        }

        private void pALDVDVOBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buttonCodec.Text = "PAL DVD";
            disableButtons();
        }

        private void nTSCDVDVOBToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buttonCodec.Text = "NTSC DVD";
            disableButtons();
        }
        private void buttonSnap_Click(object sender, EventArgs e)
        {
        }
        private void label1NumClips_Click(object sender, EventArgs e)
        {
        }


        private void label4_Click(object sender, EventArgs e)
        { }





        /// <summary>
        /// Saves ref.jpg from the temporary folder as a TIFF at the chosen path; if ref.jpg is
        /// missing, nothing happens and no message is shown.
        /// </summary>
        private void toolStripMenuItem45_Click(object sender, EventArgs e)
        {
            SaveFileDialog outSave = new SaveFileDialog();
            outSave.Filter = "TIFF Image (.tif)|*.tif";
            DialogResult outFile = outSave.ShowDialog();
            if (outFile == DialogResult.OK)
            {
                if (File.Exists(tmpDirRoot + "\\ref.jpg"))
                {
                    // The bytes are read into memory first, so ref.jpg is not kept open while the
                    // bitmap is saved.
                    using (Bitmap sBit = (Bitmap)Image.FromStream(new MemoryStream(File.ReadAllBytes(tmpDirRoot + "\\ref.jpg")), true))
                        sBit.Save(outSave.FileName, System.Drawing.Imaging.ImageFormat.Tiff);
                }
            }
        }
        /// <summary>
        /// Each click moves buttonOptions to its next label according to the codec and quality
        /// labels. The first rule that matches returns, so the order of the checks decides the
        /// cycle; moving a rule changes which label comes next.
        /// </summary>
        private void buttonOptions_Click_1(object sender, EventArgs e)
        {
            // Scaling is cleared on every click; only the Vimeo and YT 4K steps below set it
            // again.
            checkBoxScale.Checked = false;
            textBoxWidth.Text = ""; textBoxHeight.Text = "";

            // The tooltip is cleared; only the ffmpeg and ffmbc steps set a new one.
            toolTip1.SetToolTip(buttonOptions, "");
            // MPEG Intra toggles between full and 1/2 before any other rule can see those labels.
            if (buttonCodec.Text == "MPEG Intra" && buttonOptions.Text == "full") { buttonOptions.Text = "1/2"; return; }
            if (buttonCodec.Text == "MPEG Intra" && buttonOptions.Text == "1/2") { buttonOptions.Text = "full"; return; }

            // 8 bit moves to 10 bit only with hq quality; 10 bit always returns to 8 bit.
            if (buttonOptions.Text == "8 bit" && buttonQuality.Text == "hq") { buttonOptions.Text = "10 bit"; return; }
            if (buttonOptions.Text == "10 bit") { buttonOptions.Text = "8 bit"; return; }


            if (buttonOptions.Text == "4:2:0" && buttonCodec.Text == "ProRes HD") { buttonOptions.Text = "4:2:2"; return; }

            if (buttonOptions.Text == "4:4:4" && buttonCodec.Text == "ProRes HD") { buttonOptions.Text = "4:2:2"; return; }

            // 4:2:2 goes to 4:2:0 for MPEG Intra and MJPEG 220M, stays put for std or lt quality
            // and ProRes 4K, and otherwise goes to 4:4:4; with ProRes HD the rules above bring
            // 4:4:4 back to 4:2:2.
            if (buttonOptions.Text == "4:2:2")
            {
                if (buttonCodec.Text == "MPEG Intra" || buttonCodec.Text == "MJPEG 220M") { buttonOptions.Text = "4:2:0"; return; }
                if (buttonQuality.Text == "std" || buttonQuality.Text == "lt" || buttonCodec.Text == "ProRes 4K") { return; }
                buttonOptions.Text = "4:4:4"; return;
            }


            //HEVC bit rates
            if (buttonOptions.Text == "4:4:4" && buttonCodec.Text == "H.265") { buttonOptions.Text = "4:2:0"; buttonQuality.Text = "MP4"; radioButton1.Visible = true; radioButton2.Visible = true; return; }
            // H.265 cycles 4:4:4, then 4:2:0 with MP4 and the radio buttons shown, then hevc with
            // MP4, then back to 4:4:4 with MOV.
            if (buttonOptions.Text == "4:2:0" && buttonCodec.Text == "H.265") { buttonOptions.Text = "hevc"; buttonQuality.Text = "MP4"; radioButton1.Visible = false; radioButton2.Visible = false; return; }
            if (buttonOptions.Text == "hevc" && buttonCodec.Text == "H.265") { buttonOptions.Text = "4:4:4"; buttonQuality.Text = "MOV"; radioButton1.Visible = false; radioButton2.Visible = false; return; }

            //DNxHD bit rates
            if (buttonOptions.Text == "1/2") { buttonOptions.Text = "full"; return; }

            // full goes to 1/2 unless the codec is DNxHD or the op field is "images"; the MPEG
            // Intra case was already handled above.
            if (buttonOptions.Text == "full" && buttonCodec.Text != "DNxHD" && op != "images") { buttonOptions.Text = "1/2"; if (checkBoxScale.Checked == true) { checkBoxScale.Checked = false; } return; }
            // DNxHD goes to XDCAM for any codec but 4K DownScale, which is handled further down.
            if (buttonOptions.Text == "DNxHD" && buttonCodec.Text != "4K DownScale") { buttonOptions.Text = "XDCAM"; checkBoxBurn.Enabled = true; checkBoxLUT.Enabled = true; return; }

            //XDCAM drilldown
            if (buttonOptions.Text == "XDCAM" && buttonCodec.Text == "OP Atom MXF") { buttonOptions.Text = "MXF in"; checkBoxBurn.Checked = false; checkBoxLUT.Checked = false; checkBoxBurn.Enabled = false; checkBoxLUT.Enabled = false; return; }
            // For OP Atom MXF the cycle is XDCAM, MXF in, DNxHD, with burn-in and LUT unchecked
            // and disabled only at MXF in; other codecs toggle XDCAM and HQ 250M.
            if (buttonOptions.Text == "MXF in") { buttonOptions.Text = "DNxHD"; checkBoxBurn.Enabled = true; checkBoxLUT.Enabled = true; return; }
            if (buttonOptions.Text == "XDCAM" && buttonCodec.Text != "OP Atom MXF") { buttonOptions.Text = "HQ 250M"; return; }
            if (buttonOptions.Text == "HQ 250M") { buttonOptions.Text = "XDCAM"; return; }

            //wrap to mov drilldown
            if (buttonOptions.Text == "ffmpeg")
            {
                // The reel picture is shown only while ffmbc is selected, the tool the tooltip
                // names for reel names.
                toolTip1.SetToolTip(buttonOptions, "Use when reelname assignment is required...");
                buttonOptions.Text = "ffmbc";
                pictureBoxReel.Visible = true;
                return;
            }

            if (buttonOptions.Text == "ffmbc")
            {
                toolTip1.SetToolTip(buttonOptions, "Use with most formats - does not pass through reelname...");
                buttonOptions.Text = "ffmpeg";
                pictureBoxReel.Visible = false;
                return;
            }

            //YouTube scaling drilldown
            if (buttonOptions.Text == "BluRay")
            {
                // The scaling cycle runs BluRay, Vimeo at 1280x720, YT 4K at 3840x2160, then 4:4:4
                // with scaling off; H.264 at 4:4:4 re-enters it at BluRay.
                buttonOptions.Text = "Vimeo";
                checkBoxScale.Checked = true;
                textBoxWidth.Text = "1280"; textBoxHeight.Text = "720";
                return;
            }
            if (buttonOptions.Text == "Vimeo")
            {
                buttonOptions.Text = "YT 4K";
                checkBoxScale.Checked = true;
                textBoxWidth.Text = "3840"; textBoxHeight.Text = "2160";
                return;
            }
            if (buttonOptions.Text == "YT 4K")
            {
                buttonOptions.Text = "4:4:4";
                checkBoxScale.Checked = false;
                textBoxWidth.Text = ""; textBoxHeight.Text = "";
                return;

            }


            //AVC Wrap drilldown
            if (buttonOptions.Text == "4:4:4" && buttonCodec.Text == "H.264") { buttonOptions.Text = "BluRay"; return; }
            // ProRes goes to DNxHD with quality 4:2:2; with 4K DownScale, DNxHD goes back to
            // ProRes with quality 4:4:4 and the radio buttons shown.
            if (buttonOptions.Text == "ProRes") { buttonOptions.Text = "DNxHD"; buttonQuality.Text = "4:2:2"; return; }


            if (buttonOptions.Text == "DNxHD" && buttonCodec.Text == "4K DownScale") { buttonOptions.Text = "ProRes"; buttonQuality.Text = "4:4:4"; radioButton1.Visible = true; radioButton2.Visible = true; return; }

            if (buttonOptions.Text == "H.265") { buttonOptions.Text = "ProRes"; buttonQuality.Text = "4:4:4"; radioButton1.Visible = true; radioButton2.Visible = true; return; }

            // The container label only moves from .MP4 to .MOV here; .MOV has no rule and stays.
            if (buttonOptions.Text == ".MP4") { buttonOptions.Text = ".MOV"; return; }


        }




        private void listView1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; anything else shows the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }

        private void listView1_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileList = ((string[])e.Data.GetData(DataFormats.FileDrop, false));
            // Starting at the current count, i is the index of the next appended row, so the
            // SubItems calls below reach the row just added.
            int i = listView1.Items.Count;

            if (listView1.Items.Count == 0)
            {
                // Columns are added only when the list is empty.
                addColumns(0);
            }
            int index;
            // The wait cursor covers the probes, which run once per file before the handler
            // returns.
            Cursor.Current = Cursors.WaitCursor;


            for (index = 0; index != fileList.Length; ++index)
            {
                origFile = fileList[index];
                //timecode
                string xext = Path.GetExtension(origFile).ToUpper();
                // Extensions are compared in upper case; files with any other extension are
                // skipped without a message.
                if (xext == ".MTS" || xext == ".MOV" || xext == ".M2V" || xext == ".MP4" || xext == ".M2T" || xext == ".M2TS" || xext == ".MXF" || xext == ".WMV" || xext == ".MPG" || xext == ".M4V" || xext == ".AVI")
                {
                    //evidential bull: if ext = .mov, try timecode, then check quicktime....
                    getFileSpecs(0);
                    // The row reads the resolution, fps, fileSize and duration fields as they
                    // stand after getFileSpecs.
                    listView1.Items.Add(origFile, 0);
                    listView1.Items[i].SubItems.Add("waiting");
                    listView1.Items[i].SubItems.Add(resolution + " @" + fps + " fps");
                    listView1.Items[i].SubItems.Add(fileSize);
                    listView1.Items[i].SubItems.Add(duration);
                    i++;

                    // The list grows 50 pixels per added clip; clearing the list resets it to the
                    // panel height.
                    this.listView1.Height = this.listView1.Height + 50;


                }
            }
            Cursor.Current = Cursors.Default;

        }

        private void contextMenuStripCodec_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// disableButtons runs before enableButtons, so every option box ends unchecked but
        /// enabled; the two menu items are then disabled again after disableButtons enabled them.
        /// </summary>
        private void oP1aMXFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buttonCodec.Text = "MPEG MXF";
            buttonOptions.Text = "HQ 250M";
            buttonQuality.Text = "";
            if (op == "images") { textBoxAudio.Visible = true; checkBoxAudio.Visible = true; }
            disableButtons();
            enableButtons();
            button3.Enabled = true;
            checkBoxStereo.Enabled = true;
            telecineToolStripMenuItem.Enabled = true;
            toolStripMenuItem10.Enabled = false;
            toolStripMenuItem11.Enabled = false;
            toolTip1.SetToolTip(buttonOptions, "");
        }

        /// <summary>
        /// The radio buttons are shown after disableButtons has hidden them, so this order is
        /// needed for them to appear.
        /// </summary>
        private void h265444ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            buttonCodec.Text = "H.265";
            buttonOptions.Text = "4:2:0";
            buttonQuality.Text = "MP4";
            if (op == "images") { textBoxAudio.Visible = true; checkBoxAudio.Visible = true; }
            disableButtons();
            enableButtons();
            button3.Enabled = true;
            checkBoxStereo.Enabled = true;
            telecineToolStripMenuItem.Enabled = true;
            toolStripMenuItem10.Enabled = false;
            toolStripMenuItem11.Enabled = false;
            radioButton1.Visible = true;
            radioButton2.Visible = true;
            toolTip1.SetToolTip(buttonOptions, "");
        }

        private void Minimal_FormClosing(object sender, FormClosingEventArgs e)
        {

            //delete converted images from tmp
            try
            {
                // Deletes every file under imgTmp and its subfolders, leaving the folders. The
                // first failure, such as a missing folder, stops the rest and is ignored.
                System.Array.ForEach(
            Directory.GetFiles(bootDrive + "imgTmp", "*.*", SearchOption.AllDirectories),
            delegate (string path) { File.Delete(path); });
            }
            catch { }

            //save app settings
            if (this.WindowState == FormWindowState.Normal)
            {
                Settings.Default.convertLoc = this.Location;
            }
            else
            {

                // When minimized or maximized, RestoreBounds gives the normal-state position, so
                // the next start opens at a usable place.
                Settings.Default.convertLoc = this.RestoreBounds.Location;

            }


            Settings.Default.backup1 = archives.backup1;
            Settings.Default.backup2 = archives.backup2;
            Settings.Default.backup3 = archives.backup3;
            Settings.Default.rootDir = rootDir;

            // Nothing above reaches disk until Save is called.
            Settings.Default.Save();



        }



        private void showScopesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            archives.Show();

        }

        private void checkBoxInterlace_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the frame-rate menu just under the button: the point (0, button height) is
        /// converted from button to screen coordinates.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var senderButton = (Button)sender;
            System.Drawing.Point loc = new System.Drawing.Point(0, senderButton.Height);
            //translate to screen location (client to screen)
            loc = senderButton.PointToScreen(loc);
            //show the context menu
            contextMenuStripFrameRate.Show(loc);
        }


        private void contextMenuStripPTS_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }


        /// <summary>
        /// Each frame-rate item writes the same text to three controls so they always agree.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            buttonPTS.Text = "24 fps"; button1.Text = "24 fps"; labelFPS1.Text = "24 fps";
        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            buttonPTS.Text = "25 fps"; button1.Text = "25 fps"; labelFPS1.Text = "25 fps";
        }

        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            buttonPTS.Text = "30 fps"; button1.Text = "30 fps"; labelFPS1.Text = "30 fps";
        }

        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            buttonPTS.Text = "50 fps"; button1.Text = "50 fps"; labelFPS1.Text = "50 fps";
        }

        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            buttonPTS.Text = "60 fps"; button1.Text = "60 fps"; labelFPS1.Text = "60 fps";
        }

        private void toolStripMenuItem7_Click(object sender, EventArgs e)
        {

        }

        private void button2_Click(object sender, EventArgs e)
        {
            panelFR.Visible = false;
        }

        private void contextMenuStripFrameRate_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }




        /// <summary>
        /// Unlike the other codec items, enableButtons is not called, so most option controls stay
        /// disabled; the option label starts at XDCAM, which the options button cycles through MXF
        /// in and DNxHD.
        /// </summary>
        private void toolStripMenuItem7_Click_1(object sender, EventArgs e)
        {
            buttonCodec.Text = "OP Atom MXF";
            buttonOptions.Text = "XDCAM";
            buttonQuality.Text = "";
            if (op == "images") { textBoxAudio.Visible = true; checkBoxAudio.Visible = true; }
            disableButtons();
            checkBoxConform.Checked = false;
            button3.Enabled = false;
            checkBoxScale.Checked = false;
            checkBoxScale.Enabled = false;
            checkBoxH.Enabled = false;
            checkBoxV.Enabled = false;
            toolTip1.SetToolTip(buttonOptions, "");

        }

        /// <summary>
        /// Runs exeFile with the shared argz in a hidden window, sending each error-stream line to
        /// ErrorHandler2. With wait4Exit equal to 1 the call blocks until the process ends; any
        /// exception, including a missing program, is swallowed.
        /// </summary>
        private void doRetProcess(string exeFile, int wait4Exit)
        {

            //initializer process

            try
            {
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = exeFile;
                proc.StartInfo.Arguments = argz;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.LoadUserProfile = true;
                proc.SynchronizingObject = this;
                proc.ErrorDataReceived += new DataReceivedEventHandler(ErrorHandler2);
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.Start();

                proc.BeginErrorReadLine();
                // Output is read asynchronously with no handler attached, so its lines are
                // dropped; reading it keeps the child from stalling on a full pipe.
                proc.BeginOutputReadLine();
                if (wait4Exit == 1)
                {
                    proc.WaitForExit();


                }
                proc.Close();

            }
            catch { }

        }


        /// <summary>
        /// For each non-null line: appends it to the log, and if it carries an fps field, shows
        /// frame count, rate and, when above zero, the extra figure in labelLog.
        /// </summary>
        private void ErrorHandler2(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
        {

            if (outLine.Data != null)
            {
                try
                {
                    StreamWriter log;
                    // The log is opened and closed per line; WriteLine plus the added "\n" leaves
                    // a blank line between entries. Logging failures are ignored.
                    log = File.AppendText(logFileDir + @"\" + logFileName);
                    log.WriteLine(outLine.Data.ToString() + "\n");
                    log.Close();

                }
                catch { }


                // With "=" replaced by spaces, "frame=  120 fps= 30 q=2.0" splits into frame, 120,
                // fps, 30, so words[1] is the frame count and words[3] the rate. A line starting
                // with whitespace yields an empty first word and shifts every index by one.
                string data2 = Regex.Replace(outLine.Data.ToString(), "[=]", " ");
                if (Regex.IsMatch(outLine.Data.ToString(), @"(^|\s)fps=(\s|$)") || Regex.IsMatch(data2, @"(^|\s)fps(\s|$)"))
                {
                    string[] words = Regex.Split(data2, @"\s+");

                    string fps = Regex.Replace(words[3], "[=]", "");
                    fps = "fps " + fps;

                    try
                    {

                        FRAMES = Regex.Replace(words[0], "[=]", "");
                        FRAMES = "frame " + words[1];
                        string error = Regex.Replace(words[13], "[=]", " - ");
                        // The last three characters are dropped before parsing, so a word such as
                        // 4.50abc becomes 4.50.
                        error = error.Remove(error.Length - 3);
                        if (double.Parse(error, CultureInfo.InvariantCulture) > 0)
                        {
                            labelLog.Text = FRAMES + "    " + fps + "    " + error;
                        }
                        else
                        {
                            labelLog.Text = FRAMES + "    " + fps;
                        }
                    }
                    // A line without the error figure shows the frame and the rate alone.
                    catch { labelLog.Text = FRAMES + "    " + fps; }
                }
            }

        }

        private void getCanonTime(string inFile)
        {
            argz = "-i " + "\"" + inFile + "\"";
            // The text from this run is read from the error field by getFileSpecs.
            doProcess("ffprobe.exe", 1, 1, 1, 0);
        }

        private void wrapToMOVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // disableButtons runs before the image check, so even a refused choice leaves the
            // option boxes cleared.
            disableButtons();
            if (op == "images")
            {
                MessageBox.Show("Cannot wrap an image sequence! Please select another codec...");
                return;
            }
            buttonCodec.Text = "Wrap to MOV";
            buttonOptions.Text = "ffmpeg";
            buttonQuality.Text = "";
            checkBoxBurn.Enabled = false;
            disableButtons();
            checkBoxScale.Checked = false; checkBoxScale.Enabled = false;
            checkBoxConform.Checked = false; checkBoxConform.Enabled = false;
            checkBoxInterlace.Checked = false; checkBoxInterlace.Enabled = false;
            button3.Enabled = false;
            checkBoxInterlace.Enabled = false;
            // Starts at ffmpeg with the tooltip the options button shows for that label.
            toolTip1.SetToolTip(buttonOptions, "Use with most formats - does not pass through reelname...");
        }

        /// <summary>
        /// Puts the option controls back to a baseline: unchecks burn-in, interlace, LUT, the V and
        /// H flips and stereo, disables most of them but leaves interlace enabled, and hides the
        /// reel picture and radio buttons. Conform, scale and 4K are not touched here.
        /// </summary>
        private void disableButtons()
        {
            checkBoxBurn.Checked = false; checkBoxBurn.Enabled = false;
            checkBoxInterlace.Checked = false; checkBoxInterlace.Enabled = true;
            checkBoxLUT.Checked = false; checkBoxLUT.Enabled = false;
            checkBoxV.Checked = false; checkBoxV.Enabled = false;
            checkBoxH.Checked = false; checkBoxH.Enabled = false;
            checkBoxStereo.Checked = false; checkBoxStereo.Enabled = false;
            button3.Enabled = false;
            telecineToolStripMenuItem.Enabled = false;
            checkBoxInterlace.Text = "de-interlace";
            toolStripMenuItem10.Enabled = true;
            toolStripMenuItem11.Enabled = true;
            pictureBoxReel.Visible = false;
            radioButton1.Visible = false;
            radioButton2.Visible = false;

        }
        /// <summary>
        /// Enables controls without checking any, so after disableButtons everything is unchecked
        /// but usable.
        /// </summary>
        private void enableButtons()
        {
            checkBoxConform.Enabled = true;
            button3.Enabled = true;
            checkBoxScale.Enabled = true;
            checkBox4K.Enabled = true;
            checkBoxBurn.Enabled = true;
            checkBoxInterlace.Enabled = true;
            checkBoxLUT.Enabled = true;
            checkBoxStereo.Enabled = true;
            checkBoxV.Enabled = true;
            checkBoxH.Enabled = true;
            checkBoxInterlace.Enabled = true;

        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {

            foreach (ListViewItem listItem in listView1.Items)
            {

                listItem.Selected = true;


            }


        }

        private void clearSelectionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listView1.SelectedItems.Clear();
        }

        private void clearListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listView1.Items.Clear();
            // Undoes the 50-pixel growth per clip from drag-drop and clears the preview image.
            listView1.Height = panel1.Height;
            pictureBox1.Image = null;
        }

        private void overwriteExistingFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The colour follows the item's Checked state as it stands when the click handler
            // runs.
            if (overwriteExistingFilesToolStripMenuItem.Checked == true)
            {
                overwriteExistingFilesToolStripMenuItem.ForeColor = Color.Orange;
            }
            else
            {
                overwriteExistingFilesToolStripMenuItem.ForeColor = Color.Gray;
            }
        }



        private void toolTipsToolStripMenuItem_Click(object sender, EventArgs e)
        {


        }

        private void softKillCurrentlyRunningConversionToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }







        /// <summary>
        /// Clears the preview image and removes each selected row.
        /// </summary>
        private void removeSelectedFromListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem listItem in listView1.SelectedItems)
            {
                pictureBox1.Image = null;


                listView1.Items.Remove(listItem);
            }
        }
        /// <summary>
        /// Matches ErrorHandler2 line for line: logs each line and shows progress parsed from lines
        /// that carry an fps field.
        /// </summary>
        private void ErrorHandler(Object sendingProcess, DataReceivedEventArgs outLine)
        {

            if (outLine.Data != null)
            {
                try
                {
                    StreamWriter log;
                    log = File.AppendText(logFileDir + @"\" + logFileName);
                    log.WriteLine(outLine.Data.ToString() + "\n");
                    log.Close();

                }
                catch { }


                string data2 = Regex.Replace(outLine.Data.ToString(), "[=]", " ");
                if (Regex.IsMatch(outLine.Data.ToString(), @"(^|\s)fps=(\s|$)") || Regex.IsMatch(data2, @"(^|\s)fps(\s|$)"))
                {
                    string[] words = Regex.Split(data2, @"\s+");

                    string fps = Regex.Replace(words[3], "[=]", "");
                    fps = "fps " + fps;

                    try
                    {

                        FRAMES = Regex.Replace(words[0], "[=]", "");
                        FRAMES = "frame " + words[1];
                        string error = Regex.Replace(words[13], "[=]", " - ");
                        error = error.Remove(error.Length - 3);
                        if (double.Parse(error, CultureInfo.InvariantCulture) > 0)
                        {
                            labelLog.Text = FRAMES + "    " + fps + "    " + error;
                        }
                        else
                        {
                            labelLog.Text = FRAMES + "    " + fps;
                        }
                    }
                    // A line without the error figure shows the frame and the rate alone.
                    catch { labelLog.Text = FRAMES + "    " + fps; }
                }
            }

        }





    }
}
