/*
 * A borderless Windows Forms window that loads a batch of video clips or one image sequence into a
 * list, lets the user pick a target codec and audio format from pop-up menus, and shows a 160x90
 * preview of the selected clip. Clips are probed by running ffmbc.exe and splitting its error
 * stream into tokens, and previews are rendered by ffmpeg.exe. The methods talk through shared
 * fields rather than parameters: argz must be set before doProcess runs, doProcess leaves its
 * output in error and probeOutput, and listViewInfo fills duration, fps, resolution and the
 * timecode parts that setListView and updateDuration then read. Selecting a row reloads that
 * clip's specs, frame count and preview, and updates the companion scope window.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Threading;
using System.Text;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;

namespace Convert_V2
{
	public partial class Minimal : Form
	{
		private ArchiveOps archives = new ArchiveOps();
		/// <summary>
		/// Companion window whose version label, file label, frame counter and frame slider this
		/// form sets whenever a clip is selected.
		/// </summary>
		private ScopeViewer scopes = new ScopeViewer();
		private ThreeDTool _3dTool = new ThreeDTool();
		private surroundTool surround = new surroundTool();
		private DateTime startTime = new DateTime();
		
		/// <summary>
		/// One dialog serves the video, image-sequence, audio and LUT pickers; each caller sets
		/// Filter and Multiselect before showing it, and setListView reads FileNames from it after
		/// getFiles closes it.
		/// </summary>
		private OpenFileDialog openFiles = new OpenFileDialog();

        /// <summary>
        /// Adds the drop-shadow class style each time the window handle is created, so the
        /// frameless form still stands out from what lies behind it.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

		public Minimal()
			{
			InitializeComponent();
			}

		/// <summary>
		/// Scrolls the clip list by moving the whole control inside its panel, not by scrolling its
		/// items: setListView makes the list 50 pixels taller per item than the panel, and getFiles
		/// puts it back at the top.
		/// </summary>
		void listView1_MouseWheel(object sender, MouseEventArgs e)
			{
			int buffer = 10;

			// A wheel notch is ±120. Any downward delta, a notch or part of one, moves the list up
			// 10 pixels; an upward one moves it down.
			if (e.Delta < 0) buffer = -10;

			listView1.Location = new Point(0, listView1.Location.Y + buffer);
			}

		void Minimal_Load(object sender, EventArgs e) {

            // Carries user settings over from an earlier installed build, once: the flag is saved
            // with the settings when the window closes.
            if (Convert_V2.Properties.Settings.Default.UpgradeRequired)
                {
                Convert_V2.Properties.Settings.Default.Upgrade();
                Convert_V2.Properties.Settings.Default.UpgradeRequired = false;
                }

			// The same version text goes to the scope window here and into the log header below.
			ver = "v 2.1.10";
			scopes.labelVersion.Text = ver;

			listView1.MouseWheel += listView1_MouseWheel;

			AppDir = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			// The separator is appended so GetPathRoot sees a full folder path; with the system
			// folder at C:\Windows\system32 this gives C:\, and the temp root becomes C:\imgTmp.
			bootDrive = Path.GetPathRoot(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar));

			if (!Directory.Exists(bootDrive + "imgTmp"))
				{
				try { Directory.CreateDirectory(bootDrive + "imgTmp"); }
				catch (Exception ex) { MessageBox.Show(ex.ToString()); }

				//http://stackoverflow.com/questions/9481935/setting-directory-access-control-in-c-sharp

				try
					{
					var directoryInfo = new DirectoryInfo(bootDrive + "imgTmp");
					var directorySecurity = directoryInfo.GetAccessControl();
					// The rule gives the Users group full control, and InheritOnly with both
					// inherit flags means it reaches the job folders and frames created inside,
					// not imgTmp itself.
					directorySecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
					directoryInfo.SetAccessControl(directorySecurity);
					}
				catch (PlatformNotSupportedException) { }
				}
			// This is the shared root; setListView points the field at a per-job subfolder when an
			// image sequence is loaded.
			imageTemp = bootDrive + "imgTmp";

			if (!Directory.Exists(AppDir + "\\FenriNia\\Convert-V2"))
				{
				try { Directory.CreateDirectory(AppDir + "\\FenriNia\\Convert-V2"); }
				catch (Exception ex) { MessageBox.Show(ex.ToString()); }
				}
			// Preview frames (ref.jpg) are written here, and the 4K crop window is given this
			// folder.
			tmpDirRoot = AppDir + "\\FenriNia\\Convert-V2";

			try
				{
				// Leftover frames in the top level are cleared at start-up, one pattern per try: a
				// file that cannot be deleted ends that pattern's pass but not the next ones. A
				// three-letter pattern such as *.tif also matches longer extensions such as .tiff.
				Array.ForEach(Directory.GetFiles(tmpDirRoot, "*.jpg", SearchOption.TopDirectoryOnly), delegate(string path) { File.Delete(path); });
				}
			catch { }

			try
				{
				Array.ForEach(Directory.GetFiles(tmpDirRoot, "*.mjpg", SearchOption.TopDirectoryOnly), delegate(string path) { File.Delete(path); });
				}
			catch { }

			try
				{
				Array.ForEach(Directory.GetFiles(tmpDirRoot, "*.tif", SearchOption.TopDirectoryOnly), delegate(string path) { File.Delete(path); });
				}
			catch { }

			textBoxWidth.Focus();

			// The saved output folder is shown only if it still exists, but the field keeps the
			// saved value either way.
			rootDir = Properties.Settings.Default.rootDir;
			if (Directory.Exists(rootDir))
				{
				textBoxRootDir.Text = rootDir;
				toolTip1.SetToolTip(textBoxRootDir, rootDir);
				}

			// Logs and presets live beside the executable, not in the per-user folder.
			logFileDir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "logs");
			presetDir = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "presets");

			if (!Directory.Exists(logFileDir))
				{
				try { Directory.CreateDirectory(logFileDir); }
				catch (Exception ex) { MessageBox.Show(ex.ToString()); }
				}
			if (!Directory.Exists(presetDir))
				{
				try { Directory.CreateDirectory(presetDir); }
				catch (Exception ex) { MessageBox.Show(ex.ToString()); }
				}
			try
				{
				// A 14-digit stamp from year down to second names each launch's log; a second
				// launch within the same second replaces it, since the file is opened with
				// FileMode.Create.
				String TES = DateTime.Now.ToString("yyyyMMddHHmmss");
				logFileName = "FenriNia-Convert-V2" + TES + ".log";
				FileStream log = File.Open(logFileDir + "\\" + logFileName, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(log, Encoding.UTF8);
				sw.WriteLine("FenriNia Convert V2 " + System.DateTime.Now + " " + ver + "\n\n");
				sw.WriteLine("");
				sw.Close();
				}
			catch { }

			// The slider's upper end is set per clip when a row is selected.
			scopes.trackBar1.Minimum = 0;
			}

		private void Minimal_MouseDown(object sender, MouseEventArgs e)
			{
			// Releasing the capture and sending a left-button-down on the caption makes Windows
			// start a window drag, so the form can be moved by grabbing any part of it.
			if (e.Button == MouseButtons.Left) { ReleaseCapture(); SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0); }
			}

		private void buttonCodec_Click(object sender, EventArgs e)
			{
			Button btm = (Button)sender;
			//Get the (left, lower) corner of the button in client coordinates.
			//Convert the client coordinates to screen coordinates.
			Point screenPt = btm.PointToScreen(new Point(0, btm.Height));
			//Show the context menu
			contextMenuStripCodec.Show(screenPt);
			}

		void label15_Click(object sender, EventArgs e)
			{
			Application.Exit();
			}

		private void buttonPTS_Click(object sender, EventArgs e)
			{
			Button btm = (Button)sender;
			//Get the (left, lower) corner of the button in client coordinates.
			//Convert the client coordinates to screen coordinates.
			Point screenPt = btm.PointToScreen(new Point(0, btm.Height));
			//Show the context menu
			contextMenuStripPTS.Show(screenPt);
			}

		void buttonPCM_Click(object sender, EventArgs e)
			{
			// The audio menu opens only while the stereo box is enabled, which the codec items
			// control.
			if (!checkBoxStereo.Enabled) return;
			Button btm = (Button)sender;
			//Get the (left, lower) corner of the button in client coordinates.
			//Convert the client coordinates to screen coordinates.
			Point screenPt = btm.PointToScreen(new Point(0, btm.Height));
			//Show the context menu
			contextMenuStripAudio.Show(screenPt);
			}

		/// <summary>
		/// Each codec item puts the codec, its options and its quality into the three button
		/// captions, which doComboBox and getFiles read back, then resets and adjusts which options
		/// are available.
		/// </summary>
		void toolStripMenuItem33_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "H.264";
			buttonOptions.Text = "BluRay";
			buttonQuality.Text = "";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}

			disableButtons();
			enableButtons();

			telecineToolStripMenuItem.Enabled = true;
			
			toolStripMenuItem10.Enabled = false;
			toolStripMenuItem11.Enabled = false;

			toolTip1.SetToolTip(buttonOptions, "");
			}
		void toolStripMenuItem34_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "ProRes HD";
			buttonOptions.Text = "4:4:4";
			buttonQuality.Text = "hq";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}

			disableButtons();

			checkBox4K.Enabled = true;
			checkBoxStereo.Enabled = true;
			checkBoxScale.Enabled = true;
			checkBoxConform.Enabled = true;
			button3.Enabled = true;
			checkBoxH.Enabled = true;
			checkBoxV.Enabled = true;

			toolTip1.SetToolTip(buttonOptions, "");
			pictureBoxReel.Visible = true;
			}

		void toolStripMenuItem35_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "DNxHD";
			buttonOptions.Text = "8 bit";
			buttonQuality.Text = "hq";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}
			disableButtons();

			// DNxHD clears and disables 4K, scaling and both flips; conform is cleared but left
			// enabled.
			checkBoxConform.Checked = false;

			checkBox4K.Checked = false;
			checkBox4K.Enabled = false;
			checkBoxScale.Checked = false;
			checkBoxScale.Enabled = false;
			checkBoxConform.Enabled = true;
			checkBoxStereo.Enabled = true;
			checkBoxH.Enabled = false;
			checkBoxV.Enabled = false;
			
			button3.Enabled = true;

			toolTip1.SetToolTip(buttonOptions, "");
			pictureBoxReel.Visible = true;
			}

		void toolStripMenuItem36_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "MPEG Intra";
			buttonOptions.Text = "4:2:2";
			buttonQuality.Text = "";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}

			disableButtons();
			enableButtons();

			button3.Enabled = false; //conform
			checkBoxStereo.Enabled = true;

			toolTip1.SetToolTip(buttonOptions, "");
			}

		void toolStripMenuItem37_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "MJPEG 220M";
			buttonOptions.Text = "";
			buttonQuality.Text = "";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}

			disableButtons();
			enableButtons();

			checkBoxConform.Enabled = true;
			button3.Enabled = false;
			checkBoxStereo.Enabled = true;

			toolTip1.SetToolTip(buttonOptions, "");
			}

		void toolStripMenuItem38_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "QT RLE RGBA";
			buttonOptions.Text = "";
			buttonQuality.Text = "";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}
			disableButtons();

			checkBox4K.Enabled = true;
			checkBoxStereo.Enabled = true;

			toolTip1.SetToolTip(buttonOptions, "");
			pictureBoxReel.Visible = true;
			}

		void toolStripMenuItem39_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "TIFF 48-bit";
			buttonOptions.Text = "RGB";
			buttonQuality.Text = "";
			if(op == "images")
				{
				// For TIFF output the audio boxes are hidden, matching getFiles, which does not
				// show them for this codec.
				textBoxAudio.Visible = false;
				checkBoxAudio.Visible = false;
				}
            

			disableButtons();

			button3.Enabled = false; //conform
			checkBoxConform.Checked = false;
			checkBoxScale.Checked = false;
			checkBoxScale.Enabled = false;
			checkBoxConform.Enabled = false;
			checkBoxInterlace.Enabled = true;
			toolTip1.SetToolTip(buttonOptions, "");
			}

		void toolStripMenuItem20_Click(object sender, EventArgs e)
			{
			// The boxes are those of ProRes HD; only the codec and its options differ.
			toolStripMenuItem34_Click(sender, e);
			buttonCodec.Text = "ProRes 4K";
			buttonOptions.Text = "4:2:2";
			}

		void k444DownScaleToolStripMenuItem_Click(object sender, EventArgs e)
			{
			buttonCodec.Text = "4K DownScale";
			buttonOptions.Text = "ProRes";
			buttonQuality.Text = "4:4:4";
			if(op == "images")
				{
				textBoxAudio.Visible = true;
				checkBoxAudio.Visible = true;
				}

			disableButtons();

			// Shown after disableButtons, which hides them: they pick the range of the scale.
			radioButton1.Visible = true;
			radioButton2.Visible = true;
			toolTip1.SetToolTip(buttonOptions, "");
			}

		void toolStripMenuItem40_Click(object sender, EventArgs e)
			{
			// The chosen audio format is kept as the stereo box's caption, and picking any item,
			// No Audio included, ticks the box.
			checkBoxStereo.Text = "44.1k 16-bit";
			checkBoxStereo.Checked = true;
			}

		void toolStripMenuItem42_Click(object sender, EventArgs e)
			{
			checkBoxStereo.Text = "44.1k 24-bit";
			checkBoxStereo.Checked = true;
			}

		void toolStripMenuItem43_Click(object sender, EventArgs e)
			{
			checkBoxStereo.Text = "48k 16-bit";
			checkBoxStereo.Checked = true;
			}

		void toolStripMenuItem44_Click(object sender, EventArgs e)
			{
			checkBoxStereo.Text = "48k 24-bit";
			checkBoxStereo.Checked = true;
			}
			
		void noAudioToolStripMenuItem_Click(object sender, EventArgs e)
			{
			checkBoxStereo.Text = "No Audio";
			checkBoxStereo.Checked = true;
			}
			
		private void buttonOptions_MouseUp(object sender, MouseEventArgs e)
			{
			}

        /// <summary>
        /// Only the captions "ProRes" and "DNxHD" reset the options caption; any other codec
        /// caption leaves it as it is.
        /// </summary>
        void doComboBox()
			{
			switch (buttonCodec.Text)
				{
				case "ProRes":
					buttonOptions.Text = "4:2:2";
					break;
				case "DNxHD":
					buttonOptions.Text = "8 bit";
					break;
				}
			}
		void aboutHDAWUToolStripMenuItem_Click(object sender, EventArgs e)
			{
			Application.Exit();
			}

		/// <summary>
		/// Mode 0 picks several video files, 1 picks one frame of an image sequence, and 3 picks
		/// only an audio path and returns. Any other value shows the dialog with its previous
		/// filter and lists with the previous listViewMode.
		/// </summary>
		private void getFiles(int fileOp)
			{
			listView1.Location = new Point(0, 0);
			if (fileOp == 0)
				{
				openFiles.Filter = "Video Files | *.mts;*.mov;*.m2t;*.m2ts;*.mp4;*.avi;*.mxf;| All Files | *.*";
				openFiles.Multiselect = true;
				// Remembered so setListView, called after the dialog closes, knows how to fill the
				// list.
				listViewMode = 0;
				checkBoxAudio.Visible = false;
				textBoxAudio.Visible = false;
				checkBoxAudio.Checked = false;
				op = "video";
				}
			
			if (fileOp == 1)
				{
				openFiles.Filter = "Image sequence | *.tif;*.dpx;| All Files | *.*";
				openFiles.Multiselect = false;
				listViewMode = 1;
				if (buttonCodec.Text != "TIFF 48-bit")
					{
					checkBoxAudio.Visible = true;
					textBoxAudio.Visible = true;
					checkBoxAudio.Enabled = true;
					}
				checkBoxAudio.Checked = false;
				// An image sequence has no rate of its own, so all three frame-rate captions start
				// at 24 fps.
				buttonPTS.Text = "24 fps";
				button1.Text = "24 fps";
				labelFPS1.Text = "24 fps";
				}

			if (fileOp == 3) //for audio
				{
				openFiles.Filter = "wave audio files |*.wav;*.ac3";
				openFiles.Multiselect = false;
				
				// Cancelling the audio picker unticks the audio box and shows labelMOS again.
				if (openFiles.ShowDialog() == DialogResult.OK)
				{
					textBoxAudio.Text = openFiles.FileName;
					checkBoxAudio.Checked = true;
					labelMOS.Visible = false;
				}
				else
				{
					checkBoxAudio.Checked = false;
					labelMOS.Visible = true;
				}

				return;
				}

			// The list is cleared only after OK, so cancelling leaves the loaded clips in place
			// and hides only the audio boxes.
			if (openFiles.ShowDialog() != DialogResult.OK)
				{
				checkBoxAudio.Visible = false;
				textBoxAudio.Visible = false;
				checkBoxAudio.Checked = false;
				return;
				}
			
			filePath = openFiles.FileName;

			listView1.Clear();
			// The new list grows from the panel's height again.
			listView1.Height = panel1.Height;
			setListView(listViewMode);
			}

		private void setListView(int listOp)
			{
			if (listOp == 0)
				{
				dialogProgress.Maximum = openFiles.FileNames.Count<string>();
				dialogProgress.Value = 0;
				panel2.Visible = true;
				panel2.Refresh();

				Cursor.Current = Cursors.WaitCursor;

				addColumns(0);

				int i = 0;
				String TC = "";
				int TCFlag;
				// Files are probed one at a time on the UI thread; each probe overwrites the
				// shared fields that the sub-items below read.
				foreach (string file in openFiles.FileNames)
					{
					origFile = file;
					listViewInfo();
					noTC();
					TimeCode = hours + ":" + minutes + ":" + seconds + ":" + frames;
					// The first clip is compared with an empty string and always gets image 0,
					// since a timecode always contains colons; a later clip gets 1 only when its
					// timecode equals the clip before it, so two clips both at 00:00:00:00 get 0
					// and then 1.
					if (TimeCode != TC)
						{
						TCFlag = 0; //has TC
						}
					else
						{
						TCFlag = 1;
						}

					// The sub-items follow the columns made by addColumns(0): status, resolution
					// and rate, size, duration.
					listView1.Items.Add(file, TCFlag);
					listView1.Items[i].SubItems.Add("waiting");
					listView1.Items[i].SubItems.Add(resolution + " @" + fps + " fps");
					listView1.Items[i].SubItems.Add(fileSize);
					listView1.Items[i].SubItems.Add(duration);
					i++;
					dialogProgress.Value = dialogProgress.Value + 1;
					TC = TimeCode;
					}
				// The list ends up 50 pixels taller per clip than the panel; for 3 clips, the
				// panel height plus 150.
				listView1.Height = listView1.Height + (i * 50);

				Cursor.Current = Cursors.Default;
				// Selecting the first row raises SelectedIndexChanged, which loads the specs and
				// preview for that clip.
				listView1.Items[0].Selected = true;

				label1NumClips.Text = listView1.Items.Count.ToString();
				panel2.Visible = false;
				}
			
			if (listOp == 1)
				{
				// Each image job gets its own timestamped folder under imgTmp.
				jobID = DateTime.Now.ToString("yyyyMMddHHmmss");
				// With C:\ as the boot drive this gives C:\imgTmp followed by a 14-digit stamp.
				imageTemp = bootDrive + "imgTmp\\" + jobID;
				try { Directory.CreateDirectory(imageTemp); }
				catch (Exception ex) { MessageBox.Show(ex.ToString()); }

				addColumns(1);
				String dirPath = Path.GetDirectoryName(filePath);
				ext = Path.GetExtension(filePath);
				Cursor.Current = Cursors.WaitCursor;
				
				// Every file with the chosen frame's extension in its folder is taken, sorted by
				// path with the default string comparer, so frame numbers must be zero-padded to
				// come out in order.
				var files = from f in Directory.GetFiles(dirPath ?? "", "*" + ext)
							orderby f 
							select f;

				// Links are renamed from 10000000 upward (10000000.dpx, 10000001.dpx and so on),
				// which keeps every name eight digits long for up to 90,000,000 frames.
				int number = 10000000;
				int i = 0;
				foreach (var item in files)
					{
					String symbolFile = imageTemp + "\\" + number + ext;
					origFile = item;
					// Each frame is linked into the job folder; where no link can be made (Windows
					// needs a privilege for it), it is copied.
					if (!CreateSymbolicLink(symbolFile, origFile, 0)) File.Copy(origFile, symbolFile);
					listView1.Items.Add(origFile, 1);
					FileInfo file = new FileInfo(origFile);
					// Sizes are whole KiB, rounded down: a 1,500-byte frame shows as 1k.
					long length = file.Length / 1024;
					listView1.Items[i].SubItems.Add(length + "k");
					number++;
					i++;
					}

				listView1.Height = listView1.Height + (i * 50);
				listView1.Items[0].Selected = true;
				Cursor.Current = Cursors.Default;
				panelFR.Visible = true;
				}
			}

		/// <summary>
		/// Every mode first empties the list: 0 builds five video columns, 4 (paste) four, 1 two
		/// image columns and 2 three EDL columns; any other value leaves no columns. A width of -2
		/// sizes a column to its header, and the last column fills the rest of the view.
		/// </summary>
		public void addColumns(int operation)
			{
			listView1.BackgroundImage = null;
			listView1.View = View.Details;
			listView1.Items.Clear();
			listView1.Columns.Clear();

			if (operation == 0 || operation == 4) //paste
				{
				listView1.Columns.Add("Media Clips", 420);
				listView1.Columns.Add("Status", 68);
				listView1.Columns.Add("Resolution / FPS", 140);
				if (operation == 4)
					{
					listView1.Columns.Add("File Size", -2);
					}

				if (operation == 0) //add files
					{
					listView1.Columns.Add("File Size", 56);
					listView1.Columns.Add("Duration", -2);
					}
				}

			if (operation == 1) //images
				{
				listView1.Columns.Add("Image Filename", 600);
				listView1.Columns.Add("File Size", -2);
				}

			if (operation == 2) //edl
				{
				listView1.Columns.Add("Media Clip", 500);
				listView1.Columns.Add("In Mark", 100);
				listView1.Columns.Add("Out Mark", -2);
				}
			}

		/// <summary>
		/// The scope window loses TopMost while the dialog is up and gets it back only if its own
		/// box asks for it.
		/// </summary>
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
			{
			scopes.TopMost = false;
			getFiles(0);
            //restore the topmost flag
			if (scopes.checkBoxTop.Checked) scopes.TopMost = true;
			}

		private void toolStripMenuItem8_Click(object sender, EventArgs e)
			{
			// The 4K crop tool keeps its frames in this window's temp folder.
			new _4K_Crop(tmpDirRoot).Show();
			}

		/// <summary>
		/// Headers are painted by hand as dark cells with a black border and 7-point silver text,
		/// placed 2 pixels in and at a fixed height of 8.
		/// </summary>
		private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
			{
			using (StringFormat sf = new StringFormat())
			using (Brush backBrush = new SolidBrush(Color.FromArgb(28, 28, 28)))
			using (Pen border = new Pen(Color.Black, 1))
			using (Font font = new Font("Segoe UI", 7))
			using (Brush textBrush = new SolidBrush(Color.Silver))
				{
				e.Graphics.FillRectangle(backBrush, e.Bounds);
				e.Graphics.DrawRectangle(border, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
				e.Graphics.DrawString(e.Header.Text, font, textBrush, e.Bounds.X + 2, 8);
				}
			}

		/// <summary>
		/// Windows still draws the rows themselves; this handler only sets each row's colour first,
		/// so row 3 gets 40,40,40 and row 4 gets 60,60,60.
		/// </summary>
		private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
			{
			e.DrawDefault = true;
			Color color1 = Color.FromArgb(40, 40, 40);
			Color color2 = Color.FromArgb(60, 60, 60);
			// Odd rows use the darker gray, even rows the lighter one, both at alpha 125. Setting
			// the colour repaints the row under Mono, so it is set only when it changes.
			Color rowColor = (e.ItemIndex % 2) == 1 ?
				Color.FromArgb(125, color1.R, color1.G, color1.B) :
				Color.FromArgb(125, color2.R, color2.G, color2.B);
			if (e.Item.BackColor != rowColor) e.Item.BackColor = rowColor;
			e.Item.UseItemStyleForSubItems = true;
			}
		/// <summary>
		/// Right-clicks and multiple selections are ignored; a single selection loads that clip's
		/// specs, frame count and preview, then resets the scope window to frame 0.
		/// </summary>
		void listView1_SelectedIndexChanged(object sender, EventArgs e)
			{
			if (MouseButtons == MouseButtons.Right) //ignore if right-clicking
				{
				return;
				}

			if (listView1.SelectedIndices.Count != 1) //only show selected of 1
				{
				return;
				}

			var index = listView1.SelectedIndices[0];
			if (index >= 0)
				{
				origFile = listView1.Items[index].Text;
				}

			String ext = Path.GetExtension(origFile).ToUpper();

			// A missing file is removed from the list, and nothing more is done with its path.
			if (!File.Exists(origFile))
				{
				MessageBox.Show("File not found - removing...");
				listView1.Items[index].Remove();
				return;
				}

			if (ext.ToUpper() == ".TIF")
				{
				origFile = listView1.Items[index].Text;
				}

			// DPX and TIF frames skip updateDuration, so for them labelDuration must already hold
			// a frame count before the slider reads it below.
			if (ext.ToUpper() == ".DPX" || ext.ToUpper() == ".TIF")
				{
				getFileSpecs(3);
				}
			else
				{
				getFileSpecs(0);
				}

            String fileOut = Path.GetFileNameWithoutExtension(origFile);

			if (ext.ToUpper() != ".DPX" && ext.ToUpper() != ".TIF")
				{
				updateDuration();
				}
			
			if (checkBoxDAR.Checked == false)
				{
				updatePictureBox();
				}
			paintPicture();
			scopes.textBoxFrameNum.Text = "0";
			scopes.labelFileName.Text = origFile;
			scopes.frameNum = 0;
			scopes.timerLoad.Enabled = true;
			// For 240 frames the slider runs from 0 to 239.
			scopes.trackBar1.Maximum = int.Parse(labelDuration.Text, CultureInfo.InvariantCulture) - 1;
			scopes.trackBar1.Value = scopes.trackBar1.Minimum;
			}

		/// <summary>
		/// With duration 00:00:10.01 and fps 23.98 the frame count is 10.01 × 23.98 = 240.0398,
		/// which rounds to 240.
		/// </summary>
		private void updateDuration()
			{
			// The frame count is the duration (hh:mm:ss.ff) in seconds times the frame rate,
			// rounded to whole frames.
			string[] t = Regex.Split(duration, ":");
			frmrt = double.Parse(fps, CultureInfo.InvariantCulture);
			numFrames = Math.Round((double.Parse(t[0], CultureInfo.InvariantCulture) * 3600 + double.Parse(t[1], CultureInfo.InvariantCulture) * 60 + double.Parse(t[2], CultureInfo.InvariantCulture)) * frmrt, 0);
			labelDuration.Text = numFrames.ToString(CultureInfo.InvariantCulture);
			}

		/// <summary>
		/// Sizes the preview box to the clip's aspect ratio; a DAR not listed here leaves the
		/// previous size in place.
		/// </summary>
		private void updatePictureBox()
			{
			switch (DARVal)
				{
				case "2:1":
					pictureBox1.Width = 160;
					pictureBox1.Height = 80;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				case "4:3":
					pictureBox1.Width = 120;
					pictureBox1.Height = 90;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				case "16:9":
					pictureBox1.Width = 160;
					pictureBox1.Height = 90;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				case "16:10":
					pictureBox1.Width = 160;
					pictureBox1.Height = 100;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				case "1.85:1":
					pictureBox1.Width = 167;
					pictureBox1.Height = 80;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				case "2.35:1":
					pictureBox1.Width = 165;
					pictureBox1.Height = 70;
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.Invalidate();
					break;
				}
			}

		/// <summary>
		/// Builds one filter chain in the fixed order hflip, vflip, setdar, lut3d; flag counts the
		/// filters already added, so only the first adds " -vf " and the rest add commas. With the
		/// horizontal flip and the LUT checked this gives " -vf hflip,lut3d=file="x.cube"".
		/// </summary>
		private void paintPicture()
			{
			String vf = "";
			LUT = "";

			int flag = 0;
			if (checkBoxH.Checked == true)
				{
				if (flag == 0)
					{
					vf = " -vf ";
					}
				else
					{
					vf = vf + ",";
					}
				flag = flag + 1;
				vf = vf + "hflip";

				}
			if (checkBoxV.Checked == true)
				{
				if (flag == 0)
					{
					vf = " -vf ";
					}
				else
					{
					vf = vf + ",";
					}
				flag = flag + 1;
				vf = vf + "vflip";
				}
			if (checkBoxDAR.Checked == true)
				{
				if (flag == 0)
					{
					vf = " -vf ";
					}
				else
					{
					vf = vf + ",";
					}
				flag = flag + 1;
				vf = vf + "setdar=dar='" + checkBoxDAR.Text + "/1'";
				}
			if (checkBoxLUT.Checked == true)
				{
				if (flag == 0)
					{
					vf = " -vf ";
					}
				else
					{
					vf = vf + ",";
					}
				flag = flag + 1;
				vf = vf + "lut3d=file=\"" + lutName + "\"";
				}
			
			argz = "-threads 8 -i \"" + origFile + "\"" + vf + " -s 160x90 -vframes 1 -f image2 -y \"" + tmpDirRoot + "\\ref.jpg\"";
			// The old frame is removed and the box emptied first, so a failed encode cannot leave
			// the previous clip's picture on screen.
			if (File.Exists(tmpDirRoot + "\\ref.jpg"))
				{
				try
					{
					File.Delete(tmpDirRoot + "\\ref.jpg");
					pictureBox1.Image = null;
					pictureBox1.Invalidate();
					}
				catch { }
				}
			doProcess("ffmpeg.exe", 1, 0, 1, 0);
			// If the encoder wrote nothing, reading it throws and the preview stays empty.
			// A 32-bit copy: Mono draws a 24-bit image black at its own size.
			try { using (Image frame = Image.FromStream(new MemoryStream(File.ReadAllBytes(tmpDirRoot + "\\ref.jpg")))) pictureBox1.Image = new Bitmap(frame); }
			catch { }
			}

		/// <summary>
		/// Runs the given program with argz as its arguments, hidden, and stores all of standard
		/// error in error and all of standard output in probeOutput; probeError receives a copy of
		/// error on both paths. Callers must set argz before calling.
		/// </summary>
		private void doProcess(String exeFile, int wait4Exit, int getPID, int getError, int doSQL)
			{
			try
				{
				Process compiler = new Process();
				compiler.StartInfo.FileName = @exeFile;
				compiler.StartInfo.Arguments = argz;
				compiler.StartInfo.UseShellExecute = false;
				compiler.StartInfo.CreateNoWindow = true;
				compiler.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				compiler.StartInfo.RedirectStandardError = true;
				compiler.StartInfo.RedirectStandardOutput = true;
				compiler.Start();

				error = compiler.StandardError.ReadToEnd();
				probeOutput = compiler.StandardOutput.ReadToEnd();

				if (wait4Exit == 1)
					compiler.WaitForExit();
				// Releases the process handle; the process object is not kept.
				compiler.Close();
				}
			catch (Exception ex)
				{
				// Nothing of an earlier run is left to be read as this one's output.
				error = "";
				probeOutput = "";
				MessageBox.Show(ex.ToString());
				}
			probeError = error;
			}

		void checkBoxLUT_CheckedChanged(object sender, EventArgs e)
		{
			// Checking the box asks for the LUT; without one the box goes off again.
			if (!checkBoxLUT.Checked) return;
			openFiles.Filter = "3D LUT | *.cube";
			openFiles.Multiselect = false;
			if (openFiles.ShowDialog() == DialogResult.OK)
				lutName = openFiles.FileName;
			else
				checkBoxLUT.Checked = false;
		}

		/// <summary>
		/// Cancelling the folder picker leaves rootDir and its text box unchanged.
		/// </summary>
		private void textBoxRootDir_Click(object sender, EventArgs e)
			{
			folderBrowserDialog1.Description = "Select Converted Files Output Directory";
			DialogResult result = folderBrowserDialog1.ShowDialog();
			if (result == DialogResult.OK)
				{
				
				rootDir = folderBrowserDialog1.SelectedPath;
				textBoxRootDir.Text = rootDir;
				toolTip1.SetToolTip(textBoxRootDir, rootDir);
				}
			}

		/// <summary>
		/// Splits the probe's error stream on whitespace and walks the tokens, taking each value
		/// from the token before or after a keyword. Any exception ends the parse, keeping whatever
		/// fields were set so far.
		/// </summary>
		private void listViewInfo()
			{
			try
				{
				labelI.Visible = false;
				labelChannels.Text = "2";
				argz = "-threads 8 -i \"" + origFile + "\"";
				string TC;
				doProcess("ffmbc.exe", 1, 1, 1, 0);
				string[] p = Regex.Split(error, "\\s+");
				interlaced = 0;
				for (int x = 0; x < p.Length; x++)
					{
					p[x] = Regex.Replace(p[x], ",", "");
					// After commas are removed, a token such as 1920x1080p or 1920x1080i counts as
					// the resolution, but 480x270p never does; with scaling off this gives width
					// 1920 and height 1080.
					if (Regex.IsMatch(p[x], "(^|\\s)(\\d+)x(\\d+)[pi](\\s|$)") && !Regex.IsMatch(p[x], "(^|\\s)480x270[p](\\s|$)"))
						{
						resolution = p[x];
						String[] rez = Regex.Split(p[x], "x");
						if (checkBoxScale.Checked == false)
							{
							rezWidth = rez[0];
							rezHeight = Regex.Replace(rez[1], "[pi]", "");
							}
						labelRez1.Text = p[x].Remove(p[x].Length - 1);
						}

					//determine duration
					if (Regex.IsMatch(p[x], "(^|\\s)Duration:(\\s|$)"))
						{
						// Commas are removed from a token only when the loop reaches it, so the
						// following token is cleaned here: "00:00:10.01," becomes "00:00:10.01".
						duration = Regex.Replace(p[x + 1], ",", "");
						labelDur.Text = duration;
						}

					//determine fps
					if (Regex.IsMatch(p[x], "(^|\\s)fps(\\s|$)") && op != "images")
						{
						// The rate is the token before "fps", e.g. 25 from "25 fps"; image jobs
						// keep the rate already shown.
						fps = p[x - 1];
						labelFPS1.Text = fps;
						}

					//determine Interlace
					if (Regex.IsMatch(p[x], "(^|\\s)tff(\\s|$)"))
						{
						interlaced = 1;
						labelI.Visible = true;
						}

					//Get Timecode
					if (Regex.IsMatch(p[x], "(^|\\s)timecode:(\\s|$)"))
						{
						// Colons and semicolons are removed and the digits split by position:
						// 01:02:03;04 becomes 01020304, giving hours 01, minutes 02, seconds 03
						// and frames 04.
						TC = p[x + 1];
						hasTimecode = 1;
						TC = Regex.Replace(TC, ":", "");
						TC = Regex.Replace(TC, ";", "");
						
						hours = TC.Remove(2, 6);
						minutes = TC.Remove(4, 4);
						minutes = minutes.Remove(0, 2);
						seconds = TC.Remove(6, 2);
						seconds = seconds.Remove(0, 4);
						frames = TC.Remove(0, 6);
						updateTC();
						}

					// While no timecode has been seen, every token resets the four parts to 00.
					if (hasTimecode == 0)
						{
						hours = "00";
						minutes = "00";
						seconds = "00";
						frames = "00";
						updateTC();
						}

					//Get DAR
					if (Regex.IsMatch(p[x], "(^|\\s)DAR(\\s|$)"))
						{
						// The ratio is taken from the token after DAR, so "16:9]," becomes 16:9.
						DARVal = Regex.Replace(p[x + 1], "],", "");
						DARVal = Regex.Replace(DARVal, ",", "");
						}

					//Get Channel Info
					if (Regex.IsMatch(p[x], "(^|\\s)channels(\\s|$)") || Regex.IsMatch(p[x], "(^|\\s)Channels(\\s|$)"))
						{
						// The channel count is the token before "channels"; 16 channels sets
						// hyperdeck to 1, any other count to 0.
						if (Regex.IsMatch(p[x - 1], "(^|\\s)16(\\s|$)"))
							{
							hyperdeck = 1;
							}
						else
							{
							hyperdeck = 0;
							}

						labelChannels.Text = p[x - 1];
						}
					}
				}
				catch { }
			}
		}
	}
