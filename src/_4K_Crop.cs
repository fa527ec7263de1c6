/*
 * Loads a video clip, shows one frame of it, and renders a 1920x1080 crop of the clip with ffmpeg.
 * A clip comes from a drop or the open menu. paintPicture has ffmpeg extract one frame as a TIFF
 * in the temp folder and keeps ffmpeg's stderr in error, and getInfo then reads the frame rate and
 * duration from that text to size the frame slider, so it must run after paintPicture. Dragging
 * the preview sets the crop offset, and the in/out marks are slider frame numbers that frmrt turns
 * into seconds. Each action builds its ffmpeg command in the shared argz field just before the
 * process runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace Convert_V2;
public partial class _4K_Crop : Form
{
	[DllImport("kernel32.dll")]
	private static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

	/// <summary>
	/// Path of the current clip; every handler that runs ffmpeg or ffplay first checks that this
	/// file exists.
	/// </summary>
	private string origFile;

	private string saveFileName;

	/// <summary>
	/// Command line that is built by each caller just before doProcess, doRender or ffplay runs.
	/// </summary>
	private string argz;

	private string codec;

	private Point mouseDownLoc;

	private bool bHaveMouse;

	private Point ptOriginal;

	private Point ptLast;

	private Rectangle rectCropArea;

	private SaveFileDialog saveFile = new SaveFileDialog();

	private OpenFileDialog openFiles = new OpenFileDialog();

	/// <summary>
	/// Full stderr text of the last doProcess run, which getInfo parses.
	/// </summary>
	private string error;

	private string fps;

	private string duration;

	private string tmpDirRoot;

	/// <summary>
	/// Frames per second parsed from ffmpeg's output; a slider position divided by it gives
	/// seconds.
	/// </summary>
	private double frmrt;

	private int cropMode = 0;

	/// <summary>
	/// Seek position in seconds, not a frame index, that paintPicture passes to -ss.
	/// </summary>
	private double frameNum;

	/// <summary>
	/// inTime and outTime hold slider frame indices, which are also shown in the mark labels.
	/// </summary>
	private double inTime;

	private double outTime;

	private const int CS_DROPSHADOW = 0x20000;

	public const int WM_NCLBUTTONDOWN = 0xA1;

	public const int HT_CAPTION = 0x2;

	private Brush selectionBrush = new SolidBrush(Color.FromArgb(128, 72, 145, 220));

	[DllImport("user32.dll")]
	public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

	[DllImport("user32.dll")]
	public static extern bool ReleaseCapture();

	protected override CreateParams CreateParams
	{
		get
		{
			CreateParams createParams = base.CreateParams;
			// CS_DROPSHADOW gives the borderless window a shadow.
			createParams.ClassStyle |= CS_DROPSHADOW;
			return createParams;
		}
	}

	public _4K_Crop(string tmpD)
	{
		InitializeComponent();
		if (Directory.Exists(tmpD))
		{
			// tmpDirRoot stays null when the directory does not exist.
			tmpDirRoot = tmpD;
		}
	}

	private void _4K_Crop_DragEnter(object sender, DragEventArgs e)
	{
		if (e.Data.GetDataPresent(DataFormats.FileDrop))
		{
			e.Effect = DragDropEffects.All;
		}
		else
		{
			e.Effect = DragDropEffects.None;
		}
	}

	private void _4K_Crop_DragDrop(object sender, DragEventArgs e)
	{
		// A drop resets the slider, marks and trim option before the file is checked.
		trackBar1.Value = 0;
		trackBar1.Enabled = true;
		textBoxFrameNum.Text = "0";
		labelMarkIn.ForeColor = Color.Gray;
		labelMarkOut.ForeColor = Color.Gray;
		labelMarkIn.Text = "0";
		labelMarkOut.Text = "0";
		checkBoxTrim.Checked = false;
		frameNum = 0.0;
		string[] files;
		string dropped;
		try
		{
			files = (string[])e.Data.GetData(DataFormats.FileDrop, autoConvert: false);
			// Only the first dropped file is used; a failed read ends the drop quietly.
			dropped = files[0];
		}
		catch
		{
			return;
		}
		string extension = Path.GetExtension(dropped).ToUpper();
		// Any other extension leaves the previous clip, preview and frame data in place.
		if (extension == ".MTS" || extension == ".MOV" || extension == ".M2V" || extension == ".MP4" || extension == ".M2T" || extension == ".M2TS" || extension == ".MXF" || extension == ".WMV" || extension == ".MPG" || extension == ".M4V" || extension == ".AVI")
		{
			origFile = dropped;
			labelFilename.Text = origFile;
			paintPicture();
			getInfo();
		}
	}

	private void getInfo()
	{
		// Splits the stderr text on whitespace and strips commas; the last "fps" and "Duration:"
		// tokens win. Example: "Duration: 00:01:30.50," gives duration 00:01:30.50, and "25 fps,"
		// gives fps 25.
		string[] tokens = Regex.Split(error, "\\s+");
		for (int i = 0; i < tokens.Length; i++)
		{
			tokens[i] = Regex.Replace(tokens[i], ",", "");
			if (Regex.IsMatch(tokens[i], "(^|\\s)fps(\\s|$)"))
			{
				fps = tokens[i - 1];
				labelFPS1.Text = fps;
			}
			if (Regex.IsMatch(tokens[i], "(^|\\s)Duration:(\\s|$)"))
			{
				duration = Regex.Replace(tokens[i + 1], ",", "");
				labelDur.Text = duration;
			}
		}
		// duration and fps are fields, so output without them keeps the previous clip's values.
		if (duration != null)
		{
			string[] durationParts = Regex.Split(duration, ":");
			frmrt = double.Parse(fps, CultureInfo.InvariantCulture);
			double hours = double.Parse(durationParts[0], CultureInfo.InvariantCulture);
			double minutes = double.Parse(durationParts[1], CultureInfo.InvariantCulture);
			double seconds = double.Parse(durationParts[2], CultureInfo.InvariantCulture);
			// Example: 0 h, 1 min, 30.5 s at 25 fps gives 90.5 * 25 = 2262.5, which Math.Round (to
			// even) makes 2262 frames; the slider then runs 0 to 2261.
			double totalFrames = Math.Round((hours * 60.0 * 60.0 + minutes * 60.0 + seconds) * frmrt, 0);
			labelDur.Text = totalFrames.ToString();
			trackBar1.Maximum = (int)totalFrames - 1;
		}
	}

	private void paintPicture()
	{
		panel2.Visible = true;
		string seekSeconds = frameNum.ToString(CultureInfo.InvariantCulture);
		if (pictureBox1.Image != null)
		{
			pictureBox1.Image.Dispose();
			pictureBox1.Image = null;
		}
		pictureBox1.Invalidate();
		// A frame left by an earlier run is not shown for this one.
		File.Delete(tmpDirRoot + "\\cropref.tif");
		// -ss before -i seeks the input, and the frame is scaled to a 1920x1080 preview; the
		// aspect option makes it 2538x1080, about the 2.35 ratio used by setdar when rendering.
		argz = "-threads 8 -ss " + seekSeconds + " -i \"" + origFile + "\" -s 1920x1080 -vframes 1 -pix_fmt rgb24  -y \"" + tmpDirRoot + "\\cropref.tif\"";
		if (checkBoxAspect.Checked)
		{
			argz = "-threads 8 -ss " + seekSeconds + " -i \"" + origFile + "\" -s 2538x1080 -vframes 1 -pix_fmt rgb24  -y \"" + tmpDirRoot + "\\cropref.tif\"";
		}
		doProcess();
		if (File.Exists(tmpDirRoot + "\\cropref.tif"))
		{
			// A 32-bit copy: Mono draws a 24-bit image black at its own size.
			using (Image frame = Image.FromStream(new MemoryStream(File.ReadAllBytes(tmpDirRoot + "\\cropref.tif"))))
				pictureBox1.Image = new Bitmap(frame);
		}
		panel2.Visible = false;
	}

	private void doProcess()
	{
		try
		{
			// Runs synchronously on the window's thread and reads stderr to the end, so the call
			// returns only after ffmpeg exits.
			Process process = new Process();
			process.StartInfo.FileName = "ffmpeg.exe";
			process.StartInfo.Arguments = argz;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			process.StartInfo.RedirectStandardError = true;
			process.Start();
			error = process.StandardError.ReadToEnd();
			process.Close();
		}
		catch (Exception ex)
		{
			// The failure is shown, and getInfo finds no output of an earlier run to read.
			error = "";
			MessageBox.Show(ex.ToString());
		}
	}

	private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
	{
	}

	private void pictureBox1_MouseDown_1(object sender, MouseEventArgs e)
	{
		bHaveMouse = false;
		if (e.Button == MouseButtons.Left)
		{
			// The grab point is in picture-box coordinates; MouseMove measures later moves from
			// it.
			mouseDownLoc = e.Location;
		}
	}

	private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
	{
		if (e.Button != MouseButtons.Left)
		{
			return;
		}
		Point location = e.Location;
		int deltaX = location.X - mouseDownLoc.X;
		int deltaY = location.Y - mouseDownLoc.Y;
		try
		{
			int newX = pictureBox1.Location.X + deltaX;
			int newY = pictureBox1.Location.Y + deltaY;
			// The first test keeps X negative and the second keeps the image's right edge past the
			// panel's right edge, so the image always covers the panel. Example: a 1920-wide image
			// in a 1000-wide panel can sit between X = -919 and X = -1. The catch absorbs a drag
			// with no image loaded.
			if (newX + pictureBox1.Image.Width < pictureBox1.Image.Width && pictureBox1.Image.Width + newX > panel1.Width)
			{
				pictureBox1.Location = new Point(newX, pictureBox1.Location.Y);
			}
			if (newY + pictureBox1.Image.Height < pictureBox1.Image.Height && pictureBox1.Image.Height + newY > panel1.Height)
			{
				pictureBox1.Location = new Point(pictureBox1.Location.X, newY);
			}
			lbCordinates.Text = Math.Abs(pictureBox1.Location.X) + ", " + Math.Abs(pictureBox1.Location.Y);
		}
		catch
		{
		}
	}

	private void pictureBox1_Paint(object sender, PaintEventArgs e)
	{
		if (pictureBox1.Image != null && rectCropArea.Width > 0 && rectCropArea.Height > 0)
		{
			e.Graphics.FillRectangle(selectionBrush, rectCropArea);
		}
	}

	private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
	{
		bHaveMouse = false;
	}

	private void _4K_Crop_Load(object sender, EventArgs e)
	{
	}

	private void _4K_Crop_MouseDown(object sender, MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left && WindowState != FormWindowState.Maximized)
		{
			ReleaseCapture();
			// A caption hit lets dragging the client area move the borderless window like a title
			// bar.
			SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
		}
	}

	private void label15_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void buttonConvert_Click(object sender, EventArgs e)
	{
		// The button reads "cancel" while a render runs, so a click then does not start a second
		// one.
		if (buttonConvert.Text == "cancel")
		{
			return;
		}
		if (!File.Exists(origFile))
		{
			return;
		}
		// Trimming needs the in mark before the out mark; otherwise panelFR is shown and nothing
		// renders.
		if (checkBoxTrim.Checked && double.Parse(labelMarkIn.Text, CultureInfo.InvariantCulture) >= double.Parse(labelMarkOut.Text, CultureInfo.InvariantCulture))
		{
			panelFR.Visible = true;
			return;
		}
		// With neither codec option set, codec keeps its earlier value.
		if (radioButtonProRes.Checked)
		{
			saveFile.Filter = "1080P Video | *.mov";
			codec = " -c:v prores -profile 3 -pix_fmt yuv422p10le";
		}
		if (radioButtonAvid.Checked)
		{
			saveFile.Filter = "DNxHD 1080P Video | *.mov";
			codec = " -c:v dnxhd -b:v 220M -pix_fmt yuv422p";
		}
		if (saveFile.ShowDialog() != DialogResult.OK)
		{
			return;
		}
		buttonConvert.Text = "cancel";
		labelConvertStatus.Visible = true;
		saveFileName = saveFile.FileName;
		// The preview's offset is doubled to give the crop position. Example: the box at (-300,
		// -150) gives crop=1920:1080:600:300.
		string cropFilter = " -vf crop=1920:1080:" + Math.Abs(pictureBox1.Location.X * 2) + ":" + Math.Abs(pictureBox1.Location.Y * 2);
		if (checkBoxAspect.Checked)
		{
			cropFilter += ",setdar=dar=2.35/1";
		}
		argz = "-threads 8 -i \"" + origFile + "\"" + cropFilter + codec + " -c:a copy -strict experimental -y \"" + saveFileName + "\"";
		if (checkBoxTrim.Checked)
		{
			// -ss after -i seeks in the output, and -vframes limits the frame count. Example: in
			// 50, out 150 at 25 fps gives -ss 2 and -vframes 100.
			double startSeconds = double.Parse(labelMarkIn.Text) / frmrt;
			double frameCount = double.Parse(labelMarkOut.Text, CultureInfo.InvariantCulture) - double.Parse(labelMarkIn.Text, CultureInfo.InvariantCulture);
			argz = "-threads 8 -i \"" + origFile + "\" -ss " + startSeconds.ToString(CultureInfo.InvariantCulture) + " -vframes " + frameCount + cropFilter + codec + " -c:a copy -strict experimental -y \"" + saveFileName + "\"";
		}
		bwConvert.RunWorkerAsync();
	}

	private void bwConvert_DoWork(object sender, DoWorkEventArgs e)
	{
		// Runs on the worker thread; RunWorkerCompleted restores the button and labels once
		// doRender returns.
		doRender();
	}

	private void doRender()
	{
		try
		{
			Process process = new Process();
			process.StartInfo.FileName = "ffmpeg.exe";
			process.StartInfo.Arguments = argz;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			process.StartInfo.LoadUserProfile = true;
			// The progress handler sets labelLog: on the window's thread.
			process.SynchronizingObject = this;
			process.ErrorDataReceived += ErrorHandler;
			process.StartInfo.RedirectStandardError = true;
			process.Start();
			process.BeginErrorReadLine();
			// The worker stays blocked here until ffmpeg exits, while progress lines arrive
			// through ErrorHandler.
			process.WaitForExit();
			process.Close();
		}
		catch (Exception ex)
		{
			// The message box is marshalled to the window's thread because this catch runs on the
			// worker.
			Invoke((MethodInvoker)delegate { MessageBox.Show(ex.ToString()); });
		}
	}

	private void ErrorHandler(object sendingProcess, DataReceivedEventArgs outLine)
	{
		// This runs for each stderr line of the render, on the window's thread (the process's
		// SynchronizingObject).
		Control.CheckForIllegalCrossThreadCalls = false;
		string frame = "";
		if (outLine.Data != null)
		{
			// A progress line such as "frame=  120 fps= 30 q=..." becomes "frame 120 fps 30 ...",
			// so words[1] is the frame number and words[3] the speed.
			string input = Regex.Replace(outLine.Data.ToString(), "=", " ");
			if (Regex.IsMatch(outLine.Data.ToString(), "(^|\\s)fps=(\\s|$)") || Regex.IsMatch(input, "(^|\\s)fps(\\s|$)"))
			{
				string[] words = Regex.Split(input, "\\s+");
				string speed = Regex.Replace(words[3], "=", "");
				speed = "fps " + speed;
				try
				{
					frame = Regex.Replace(words[0], "=", "");
					frame = "rendering frame " + words[1];
					labelLog.Text = frame + "   speed " + speed;
				}
				catch
				{
				}
				labelLog.Text = frame + "   speed " + speed;
			}
		}
	}

	private void checkBoxAvid_CheckedChanged(object sender, EventArgs e)
	{
	}

	private void bwConvert_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		buttonConvert.Text = "crop clip";
		labelConvertStatus.Visible = false;
		labelLog.Text = "ready...";
	}

	private void trackBar1_MouseUp(object sender, MouseEventArgs e)
	{
		// Dragging only updates the position; a frame is extracted once the mouse is released.
		frameNum = trackBar1.Value / frmrt;
		paintPicture();
	}

	private void textBoxFrameNum_TextChanged(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Updates the shown frame number and seek time while scrolling without running ffmpeg.
	/// </summary>
	private void trackBar1_Scroll(object sender, EventArgs e)
	{
		textBoxFrameNum.Text = trackBar1.Value.ToString();
		frameNum = trackBar1.Value / frmrt;
	}

	private void buttonDAR_Click(object sender, EventArgs e)
	{
	}

	private void button4_Click_1(object sender, EventArgs e)
	{
		if (!File.Exists(origFile))
		{
			return;
		}
		if (trackBar1.Value == 0)
		{
			return;
		}
		// Steps back one frame and extracts it; at frame 0 nothing happens.
		trackBar1.Value--;
		textBoxFrameNum.Text = trackBar1.Value.ToString();
		frameNum = trackBar1.Value / frmrt;
		paintPicture();
	}

	private void button5_Click(object sender, EventArgs e)
	{
		if (!File.Exists(origFile))
		{
			return;
		}
		if (trackBar1.Value == trackBar1.Maximum)
		{
			return;
		}
		// Steps forward one frame and extracts it; at the slider's maximum nothing happens.
		trackBar1.Value++;
		textBoxFrameNum.Text = trackBar1.Value.ToString();
		frameNum = trackBar1.Value / frmrt;
		paintPicture();
	}

	private void buttonIn_Click(object sender, EventArgs e)
	{
		inTime = trackBar1.Value;
		labelMarkIn.Text = Math.Round(inTime, 2).ToString();
		labelMarkIn.ForeColor = Color.Tomato;
	}

	private void buttonOut_Click(object sender, EventArgs e)
	{
		outTime = trackBar1.Value;
		labelMarkOut.Text = Math.Round(outTime, 2).ToString();
		labelMarkOut.ForeColor = Color.Tomato;
	}

	private void label15_MouseEnter(object sender, EventArgs e)
	{
		label15.ForeColor = Color.Orange;
	}

	private void label15_MouseLeave(object sender, EventArgs e)
	{
		label15.ForeColor = Color.White;
	}

	private void label15_MouseDown(object sender, MouseEventArgs e)
	{
		label15.ForeColor = Color.Firebrick;
	}

	private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
	{
	}

	private void labelFilename_Click(object sender, EventArgs e)
	{
	}

	private void labelMarkIn_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		// Jumps the slider to the marked frame and extracts that frame; the label must hold a
		// whole number.
		trackBar1.Value = int.Parse(labelMarkIn.Text, CultureInfo.InvariantCulture);
		frameNum = trackBar1.Value / frmrt;
		textBoxFrameNum.Text = labelMarkIn.Text;
		paintPicture();
	}

	private void labelMarkOut_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		trackBar1.Value = int.Parse(labelMarkOut.Text, CultureInfo.InvariantCulture);
		frameNum = trackBar1.Value / frmrt;
		textBoxFrameNum.Text = labelMarkOut.Text;
		paintPicture();
	}

	private void timerSeconds_Tick(object sender, EventArgs e)
	{
		// Blinks the conversion status label by switching its colour on each tick.
		if (labelConvertStatus.ForeColor == Color.Goldenrod)
		{
			labelConvertStatus.ForeColor = Color.Black;
		}
		else
		{
			labelConvertStatus.ForeColor = Color.Goldenrod;
		}
	}

	private void labelMarkIn_Click(object sender, EventArgs e)
	{
	}

	private void button2_Click(object sender, EventArgs e)
	{
		panelFR.Visible = false;
	}

	private void button1_Click(object sender, EventArgs e)
	{
		// Uses the same crop as the render and plays it with ffplay in a 960x540 window without
		// audio; the process is not waited on, and start failures are ignored.
		string cropFilter = " -vf crop=1920:1080:" + Math.Abs(pictureBox1.Location.X * 2) + ":" + Math.Abs(pictureBox1.Location.Y * 2);
		argz = "-threads 8 -i \"" + origFile + "\"" + cropFilter + " -x 960 -y 540 -framedrop -an ";
		try
		{
			Process process = new Process();
			process.StartInfo.FileName = "ffplay.exe";
			process.StartInfo.Arguments = argz;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			process.StartInfo.RedirectStandardError = true;
			process.Start();
			process.Close();
		}
		catch
		{
		}
	}

	private void toolStripMenuItem1_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void toolStripMenuItem2_Click(object sender, EventArgs e)
	{
		// Resets the slider, marks and trim option the same way a drop does, then loads the chosen
		// file.
		trackBar1.Value = 0;
		trackBar1.Enabled = true;
		textBoxFrameNum.Text = "0";
		labelMarkIn.ForeColor = Color.Gray;
		labelMarkOut.ForeColor = Color.Gray;
		labelMarkIn.Text = "0";
		labelMarkOut.Text = "0";
		checkBoxTrim.Checked = false;
		frameNum = 0.0;
		openFiles.Filter = "Video files | *.mts;*.mov;*.m2t;*.m2ts;*.mp4;*.avi;*.mxf;| All Files | *.*";
		openFiles.Multiselect = false;
		if (openFiles.ShowDialog() == DialogResult.OK)
		{
			origFile = openFiles.FileName;
			labelFilename.Text = origFile;
			paintPicture();
			getInfo();
		}
	}

	private void _4K_Crop_Resize(object sender, EventArgs e)
	{
	}

	private void _4K_Crop_ResizeEnd(object sender, EventArgs e)
	{
	}

	private void checkBoxZoom_CheckedChanged(object sender, EventArgs e)
	{
		// Switches between a full-size image in a scrolling panel, scrolled to its middle, and a
		// zoomed image fitted to the panel at (2, 2).
		if (pictureBox1.SizeMode == PictureBoxSizeMode.Zoom)
		{
			pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			panel1.AutoScroll = true;
			panel1.AutoScrollPosition = new Point(panel1.AutoScrollMinSize.Width / 2 - panel1.ClientRectangle.Width / 2, panel1.AutoScrollMinSize.Height / 2 - panel1.ClientSize.Height / 2);
		}
		else
		{
			pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox1.Location = new Point(2, 2);
			pictureBox1.Invalidate();
			pictureBox1.Width = panel1.Width - 2;
			pictureBox1.Height = panel1.Height - 2;
		}
		pictureBox1.Refresh();
	}

	private void checkBoxTrim_CheckedChanged(object sender, EventArgs e)
	{
		if (checkBoxTrim.Checked)
		{
			checkBoxTrim.FlatAppearance.BorderColor = Color.DodgerBlue;
		}
		else
		{
			checkBoxTrim.FlatAppearance.BorderColor = Color.Gray;
		}
	}

	/// <summary>
	/// Playback only moves the slider and number; no frame is extracted until pause.
	/// </summary>
	private void timerFrames_Tick(object sender, EventArgs e)
	{
		if (trackBar1.Value < trackBar1.Maximum)
		{
			trackBar1.Value++;
		}
		textBoxFrameNum.Text = trackBar1.Value.ToString();
		// Stops the timer once the number passes Maximum - 1, that is, on reaching the last frame.
		if (double.Parse(textBoxFrameNum.Text, CultureInfo.InvariantCulture) > trackBar1.Maximum - 1)
		{
			timerFrames.Enabled = false;
		}
	}

	private void buttonPlay_Click(object sender, EventArgs e)
	{
		if (buttonPlay.Text == ">")
		{
			buttonPlay.Text = "||";
			pictureBox1.BackColor = Color.FromArgb(18, 18, 18);
			timerFrames.Enabled = true;
		}
		else if (buttonPlay.Text == "||")
		{
			buttonPlay.Text = ">";
			timerFrames.Enabled = false;
			// Pausing extracts and shows the frame at the slider's current position.
			frameNum = trackBar1.Value / frmrt;
			paintPicture();
		}
	}

	private void checkBoxAspect_CheckedChanged(object sender, EventArgs e)
	{
		// Re-extracts the frame so the preview size matches the aspect option.
		paintPicture();
	}
}
