/*
 * Reports facts about a video file as space-separated strings, keeping each parsed value in a
 * public field that later calls can read. getTimeFromFile reads the file's last-write time and
 * size from the file system. getDurFromFile and check4Interlace run ffprobe.exe on the file, split
 * its standard-error text on whitespace and scan the tokens one by one. check4Interlace also
 * derives an interlace flag, frame size, frame rate code and codec flags, and it shares the
 * duration and audio fields with getDurFromFile. Any exception is shown in a message box, and the
 * method still returns a string built from the fields.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace Convert_V2
{
    class v_probe
    {
        /// <summary>
        /// hours, minutes and seconds hold two-digit strings taken from the file's last-write time,
        /// set by getTimeFromFile.
        /// </summary>
        public string hours { get; set; }
        public string minutes { get; set; }
        public string seconds { get; set; }
        public string frames { get; set; }
        /// <summary>
        /// Rate code chosen by check4Interlace from the token before "fps", such as "2997" for
        /// 29.97. It is reset to null at the start of each call.
        /// </summary>
        public string mxfFrameRate { get; set; }
        /// <summary>
        /// Frame size as "WIDTHxHEIGHT", which check4Interlace defaults to "1920x1080" on every
        /// call.
        /// </summary>
        public string frameSize { get; set; }
        /// <summary>
        /// mpeg and OpAtom are 0 or 1 flags set when the matching token appears in the ffprobe
        /// output.
        /// </summary>
        public int mpeg;
        public int OpAtom;
        public string ProbeInfo { get; set; }
        /// <summary>
        /// audio and duration are not cleared between calls, so a file without these tokens returns
        /// the previous file's values.
        /// </summary>
        public string audio;
        public string duration;
        public string stuff { get; set; }
        /// <summary>
        /// Set to 1 when a "tff" token is seen, otherwise 0.
        /// </summary>
        public int interlaced { get; set; }
        public string framerate { get; set; }
        public string fileSize { get; set; }

        public string getTimeFromFile(string vFileName)
        {
            try
            {
                FileInfo fi = new FileInfo(vFileName);
                // Integer division truncates the size: 5,500,000 bytes / 1024 = 5371, then / 1024
                // = 5, which gives "5Mb".
                long iSizeConvert = fi.Length / 1024 / 1024;
                fileSize = iSizeConvert.ToString() + "Mb";
                hours = fi.LastWriteTime.Hour.ToString();
                // Pads single digits so that hour 9 becomes "09". minutes and seconds are padded
                // the same way.
                if (int.Parse(hours) < 10)
                    hours = "0" + fi.LastWriteTime.Hour.ToString();
                minutes = fi.LastWriteTime.Minute.ToString();
                if (int.Parse(minutes) < 10)
                    minutes = "0" + fi.LastWriteTime.Minute.ToString();
                seconds = fi.LastWriteTime.Second.ToString();
                if (int.Parse(seconds) < 10)
                    seconds = "0" + fi.LastWriteTime.Second.ToString();
                // The last-write time has no frame part, so frames is always "00".
                frames = "00";
            }
            catch (System.Exception ex) 
            {
                // After a failure the return still joins the fields, so it carries whatever values
                // they held before.
                MessageBox.Show(ex.ToString());
            }

            return hours + " " + minutes + " " + seconds + " " + frames + " " + fileSize;
        }

        public string getDurFromFile(string vFileName)
        {
            try
            {
                int check = 0;

                Process process = new Process();
                process.StartInfo.FileName = "ffprobe.exe";
                // Quotes are removed from the name before the whole path is wrapped in quotes, so
                // a path with spaces stays one argument.
                process.StartInfo.Arguments = "-i \"" + vFileName.Replace("\"", "") + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.LoadUserProfile = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                if (System.Environment.OSVersion.Version.Major >= 6) 
                {
                    process.StartInfo.Verb = "runas";
                }
                process.Start();

                // The report is read to the end before WaitForExit. Waiting first could block once
                // the process fills the redirected pipe.
                string theOutput = process.StandardError.ReadToEnd();
                process.WaitForExit();
                process.Close();

                // Splitting on runs of whitespace makes each word of the report its own token, so
                // a label and its value sit at neighbouring indexes.
                string[] lookFor = Regex.Split(theOutput, @"\s+");

                for (check = 0; check < lookFor.Length; check++)
                {
                    string aScan = Regex.Replace(lookFor[check], @",", "");
                    // Commas are stripped before matching, so "Duration:" is found even when a
                    // comma is attached to it.
                    if (Regex.IsMatch(aScan, @"(^|\s)Duration:(\s|$)"))
                    {
                        // The value is the next token. For example, "00:01:23.45," loses its
                        // comma, and the last three characters are cut, which leaves "00:01:23".
                        duration = Regex.Replace(lookFor[check + 1], @",", "");
                        duration = duration.Remove(duration.Length - 3);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return duration;
        }

        public string check4Interlace(string vFileName)
        {
            try
            {
                // These are reset on every call, unlike audio and duration, which keep their
                // earlier values when not found.
                mpeg = 0;
                OpAtom = 0;
                mxfFrameRate = null;

                Process process = new Process();
                process.StartInfo.FileName = "ffprobe.exe";
                process.StartInfo.Arguments = "-i \"" + vFileName.Replace("\"", "") + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.LoadUserProfile = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                if (System.Environment.OSVersion.Version.Major >= 6) 
                {
                    process.StartInfo.Verb = "runas";
                }
                process.Start();

                string theOutput = process.StandardError.ReadToEnd();
                process.WaitForExit();
                process.Close();

                string[] lookFor = Regex.Split(theOutput, @"\s+");

                int check = 0;
                // These defaults apply when the output has no "tff" token or no recognised size
                // token.
                interlaced = 0;
                frameSize = "1920x1080";

                for (check = 0; check < lookFor.Length; check++)
                {
                    string aScan = Regex.Replace(lookFor[check], @",", "");
                    if (Regex.IsMatch(aScan, @"(^|\s)tff(\s|$)"))
                    {
                        interlaced = 1;
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)OpAtom(\s|$)"))
                    {
                        OpAtom = 1;
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)mpeg2video(\s|$)"))
                    {
                        mpeg = 1;
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)Audio:(\s|$)"))
                    {
                        // Takes the token four places after "Audio:" and removes its commas.
                        audio = lookFor[check + 4];
                        audio = Regex.Replace(audio, @",", "");
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)Duration:(\s|$)"))
                    {
                        duration = Regex.Replace(lookFor[check + 1], @",", "");
                        duration = duration.Remove(duration.Length-3);
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)1920x1080p(\s|$)") 
                        || Regex.IsMatch(aScan, @"(^|\s)1280x720p(\s|$)")
                        || Regex.IsMatch(aScan, @"(^|\s)1920x1080i(\s|$)")
                        || Regex.IsMatch(aScan, @"(^|\s)1280x720i(\s|$)"))
                    {
                        // Drops the trailing scan letter, so "1280x720p" becomes "1280x720".
                        frameSize = aScan.Remove(aScan.Length - 1);
                    }
                    // 1440x1080p and 1920x1088p are both reported as 1920x1080.
                    if (Regex.IsMatch(aScan, @"(^|\s)1440x1080p(\s|$)") || Regex.IsMatch(aScan, @"(^|\s)1920x1088p(\s|$)"))
                    {
                        frameSize = "1920x1080";
                    }
                    if (Regex.IsMatch(aScan, @"(^|\s)fps(\s|$)"))
                    {
                        // The rate is the token just before "fps". For example, "29.97 fps" gives
                        // framerate "29.97" and mxfFrameRate "2997".
                        framerate = lookFor[check - 1];
                        switch (framerate)
                        {
                            case "23.98":
                                mxfFrameRate = "23976";
                                break;
                            case "24.00":
                                // This check depends on a size token that appeared earlier in the
                                // output. A 720 token that comes later does not count here.
                                if (frameSize == "1280x720")
                                {
                                    mxfFrameRate = "23976";
                                    break;
                                }
                                mxfFrameRate = "24";
                                break;
                            case "25.00":
                                mxfFrameRate = "25";
                                break;
                            case "29.97":
                                mxfFrameRate = "2997";
                                break;
                            case "30.00":
                                // A rate of 30.00 is reported as 29.97, both in framerate and in
                                // the rate code.
                                framerate = "29.97";
                                mxfFrameRate = "2997";
                                break;
                            case "50.00":
                                mxfFrameRate = "25";
                                break;
                            case "59.94":
                                // A rate of 59.94 forces the frame size to 1280x720, overriding
                                // any size token seen before.
                                frameSize = "1280x720";
                                mxfFrameRate = "5994";
                                break;
                        }

                        // Any rate not listed above falls back to "24" only when nothing was set
                        // earlier in this output. A value from an earlier "fps" token is kept.
                        if (mxfFrameRate == null)
                        {
                            mxfFrameRate = "24";
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            // Fields are joined in a fixed order: interlace flag, rate, rate code, size, mpeg
            // flag, duration, audio, OpAtom flag.
            return interlaced + " " + framerate + " " + mxfFrameRate + " " + frameSize + " " + mpeg + " " + duration + " " + audio + " " + OpAtom;
        }
    }
}
