/*
 * Runs the batch side of the Minimal form: it handles the file list, the settings buttons and the
 * conversion run. Menu items and toggle buttons write their choice into control texts and fields
 * (buttonPTS, checkBoxDAR, checkBoxInterlace, NTSC, op), and the argument builder reads those
 * later. The convert button checks the output folder and reel name, resets index and renderDir,
 * then starts bwConvert. That worker walks listView1 from index, builds arguments through getArgz
 * and runs one external converter at a time, waiting for each. cancelJob ends a run by killing
 * converter processes and pushing index past the list, so the worker's loop stops.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace Convert_V2
{
	public partial class Minimal : System.Windows.Forms.Form
	{
		/// <summary>
		/// Plays the first selected row's file in mpv, muted and looping, on screen 2 when
		/// checkBoxScreen is ticked and on the default screen otherwise.
		/// </summary>
		void listView1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//start playback with mpv
			origFile = listView1.SelectedItems[0].Text;
			
			// The aspect value is checkBoxDAR's label text, which the DAR menu items set; "16:9"
			// gives "--video-aspect=16:9 " followed by the quoted path.
			string ar = checkBoxDAR.Text + " ";
			string s = "default";
			if (checkBoxScreen.Checked) s = "2";
			
			// The path is wrapped in quotes so a path with spaces stays one argument; the trailing
			// space in ar separates it from the aspect value.
			argz = "-vo=opengl-hq:lscale-down=mitchell:lparam1=0.3:lparam2=0.3:scaler-resizes-only:fancy-downscaling:dither-depth=auto:fbo-format=rgba16 --mute=yes --loop=inf --screen=" + s + " --video-aspect=" + ar + @"""" + origFile + @"""";
			
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			proc.StartInfo.FileName = "mpv.exe";
			proc.StartInfo.Arguments = argz;
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			proc.Start();
			// Close releases only the Process object; mpv keeps running and this handler does not
			// wait for it.
			proc.Close();			
		}
		
		/// <summary>
		/// A double-click on the scroll panel puts the list back at the top.
		/// </summary>
		void panelVScroll_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point myPoint = new Point();
			myPoint.X = 0;
			myPoint.Y = 0;
			this.listView1.Location = myPoint;
		}
		
		/// <summary>
		/// Starts a drag: the pressed panel becomes activeControl, and previousLocation is the
		/// anchor that panelVScroll_MouseMove measures from.
		/// </summary>
		void panelVScroll_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//set active control
			activeControl = sender as System.Windows.Forms.Control;
			
			//set location at mousedown
			previousLocation = e.Location;
			
			this.Cursor = Cursors.Hand;
		}
		
		void panelVScroll_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//no control is active at the moment......
			activeControl = null;
			
			this.Cursor = Cursors.Default;
		}
		
		void panelVScroll_MouseEnter(object sender, EventArgs e)
		{
			panelVScroll.Cursor = Cursors.SizeNS;
		}
		
		void Minimal_MouseUp(object sender, MouseEventArgs e)
		{
			
		}

		void Minimal_MouseLeave(object sender, EventArgs e)
		{
			panelVScroll.Cursor = Cursors.Default;
		}
		
		void panelVScroll_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a drag that began on this same panel moves the list; MouseUp clears
			// activeControl and ends it.
			if ((activeControl != null) && (activeControl == sender))
			{
		    	Point p = e.Location;                
		    	// Offset adds the distance moved since MouseDown to the current Y: pressed at 10
		    	// and now at 40 gives 40 + 30 = 70.
		    	p.Offset(0, e.Location.Y - previousLocation.Y);
				if (p.Y > -1) 
				{
					Point myPoint = new Point();
					myPoint.X =0;
					// Integer maths: with 54 items, 70 * 54 / 27 = 140, so the list moves up to Y
					// = -140; more items scroll further for each pixel dragged.
					myPoint.Y = (-(p.Y * listView1.Items.Count /27));
					this.listView1.Location = myPoint;
				} 
				// A Y below -1 snaps the list back to the top; a Y of exactly -1 matches neither
				// branch and leaves the list where it is.
				if (p.Y < -1) 
				{
					Point myPoint = new Point();
					myPoint.X =0;
					myPoint.Y = 0;
					this.listView1.Location = myPoint;
				} 
			}
		}
		
		void importImageSequenceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// scopes stops being topmost while getFiles(1) runs and is raised again only if its
			// checkBoxTop is ticked; op = "images" makes doConvert and the worker treat the list
			// as one sequence.
			scopes.TopMost = false;
			op = "images";
			getFiles(1);
			if (scopes.checkBoxTop.Checked) scopes.TopMost = true;
		}
		
		// convert type
		void buttonQuality_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{		
			// Cycles the quality label for each codec. Every branch returns, so one click moves
			// one step, and the branch order decides the path. DNxHD goes hq → std → proxy → hq.
			// ProRes HD goes hq → std → lt → proxy → hq. ProRes 4K goes hq → std → lt → hq.
			if (buttonQuality.Text == "hq") 
			{
				buttonQuality.Text = "std";
				if (buttonCodec.Text == "DNxHD") buttonOptions.Text = "8 bit";
				if (buttonCodec.Text == "ProRes HD") buttonOptions.Text = "4:2:2";
				if (buttonOptions.Text == "1/2" || buttonOptions.Text == "full") doComboBox();
				return;
			}
			if (buttonQuality.Text == "std") 
			{
				if (buttonCodec.Text == "DNxHD") 
				{
					buttonOptions.Text = "8 bit";
					buttonQuality.Text = "proxy";			
				}
				if (buttonCodec.Text == "ProRes HD" || buttonCodec.Text == "ProRes 4K") buttonQuality.Text = "lt";
				return;
			}
			if (buttonQuality.Text == "lt" && buttonCodec.Text == "ProRes HD")
			{	
				buttonQuality.Text = "proxy";
				// An image sequence at proxy gets the "full" option; other input gets "1/2" with
				// scaling turned off.
				if (op == "images") buttonOptions.Text = "full";
				else 
				{
					buttonOptions.Text = "1/2";
					// Unticking scale also unticks checkBox4K through
					// checkBoxScale_CheckedChanged.
					checkBoxScale.Checked = false;
				}
				return;
			}
			if (buttonQuality.Text == "lt" && buttonCodec.Text == "ProRes 4K")
			{
				buttonQuality.Text = "hq";	
				checkBoxScale.Checked = false;
				return;
			}
			if (buttonQuality.Text == "proxy" && buttonCodec.Text != "4K DownScale")
			{
				buttonQuality.Text = "hq";
				if (buttonCodec.Text == "ProRes HD")  buttonOptions.Text = "4:4:4";
				if (buttonOptions.Text == "1/2" || buttonOptions.Text == "full") doComboBox();
				return;
			}
			// With 4K DownScale and DNxHD options, this branch toggles quality between 4:2:2 and
			// proxy and shows the radio buttons only for 4:2:2. proxy reaches this branch because
			// the proxy branch above excludes 4K DownScale.
			if (buttonOptions.Text == "DNxHD" && buttonCodec.Text == "4K DownScale")
			{
				if (buttonQuality.Text == "4:2:2")
				{
					buttonQuality.Text = "proxy";
					radioButton1.Visible = false;
					radioButton2.Visible = false;
					return;
				}
				buttonQuality.Text = "4:2:2";
				radioButton1.Visible = true;
				radioButton2.Visible = true;
				return;
			}
		}
		
		// preroll textbox
		void textBoxAudio_Click(object sender, System.EventArgs e)
		{
			// Clicking the audio box opens getFiles(3) instead of letting the user type.
			getFiles(3);
		}
		
		void textBoxPrefix_MouseClick(object sender, MouseEventArgs e)
		{
			// Only the placeholder is cleared on click; any other text is kept.
			if (textBoxPrefix.Text == "<reelname>") textBoxPrefix.Text = "";
		}
		
		void textBoxPrefix_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Keys KeyCode = e.KeyCode;
			// Enter and Space never reach the text, so a reel name typed from the keyboard, which
			// can become a folder name, holds no spaces.
			if(KeyCode == Keys.Enter || KeyCode == Keys.Space)
			{
				e.SuppressKeyPress = true;
			}
		}
		
		void textBoxPrefix_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Keys KeyCode = e.KeyCode;
			if (KeyCode == Keys.Enter)
			{
				// Enter on key-up runs the same checks as clicking the convert button.
				buttonConvert.PerformClick();
			}
		}
		
		// if 4k DNxHD selected, put in 4k resolution parameters
		private void checkBox4K_CheckedChanged(object sender, System.EventArgs e)
		{
			// Ticking 4K sets 3840x2160 and turns scaling on; the scale handler then does nothing,
			// since it acts only on unticking. Unticking 4K leaves width and height as they are.
			if (checkBox4K.Checked)
			{
				textBoxWidth.Text = "3840";
				textBoxHeight.Text = "2160";
				checkBoxScale.Checked = true;
			}
		}
		
		private void checkBoxScale_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps 4K ticked only while scaling is ticked.
			if (!checkBoxScale.Checked) checkBox4K.Checked = false;
		}		
		
		void toolStripMenuItem21_Click(object sender, System.EventArgs e)
		{
			buttonPTS.Text = "24 fps";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
		}
		
		void toolStripMenuItem27_Click(object sender, System.EventArgs e)
		{
			buttonPTS.Text = "25 fps";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
		}

		void toolStripMenuItem28_Click(object sender, System.EventArgs e) // 3/4 speed
		{
			buttonPTS.Text = "3/4 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			// A speed change opens panel4 to pick the output rate, and the NTSC, PAL and source
			// buttons close it. labelMOS appears when conform is ticked.
			panel4.Visible = true;
		}
		
		void toolStripMenuItem29_Click(object sender, System.EventArgs e) // 4/5 speed
		{
			buttonPTS.Text = "4/5 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem30_Click(object sender, System.EventArgs e) // 1/2 speed
		{
			buttonPTS.Text = "1/2 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem31_Click(object sender, System.EventArgs e) // 1/3 speed
		{
			buttonPTS.Text = "1/3 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void speedToolStripMenuItem_Click(object sender, System.EventArgs e) // 1/4 speed
		{
			buttonPTS.Text = "1/4 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem32_Click(object sender, System.EventArgs e) // 2x sped up
		{
			buttonPTS.Text = "2x spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void speedToolStripMenuItem1_Click(object sender, System.EventArgs e) // 1/5 speed
		{
			buttonPTS.Text = "1/5 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem22_Click(object sender, System.EventArgs e) // 20x sped up
		{
			buttonPTS.Text = "20x spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem23_Click(object sender, System.EventArgs e) // 10x sped up
		{
			buttonPTS.Text = "10x spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void toolStripMenuItem24_Click(object sender, System.EventArgs e) // 2/3 speed
		{
			buttonPTS.Text = "2/3 spd";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
			panel4.Visible = true;
		}
		
		void fpsToolStripMenuItem2_Click(object sender, System.EventArgs e)
		{
			buttonPTS.Text = "30 fps";
			if (checkBoxConform.Checked) labelMOS.Visible = true;
		}
		
		void fpsToolStripMenuItem8_Click(object sender, System.EventArgs e) // conform with audio
		{
			// The audio-conform choices set only the label text and open neither panel4 nor
			// labelMOS.
			buttonPTS.Text = "24-25 fps";
		}
		
		void fpsToolStripMenuItem9_Click(object sender, System.EventArgs e) // conform with audio
		{
			buttonPTS.Text = "25-24 fps";
		}
		
		void fpsToolStripMenuItem10_Click(object sender, System.EventArgs e) // conform with audio
		{
			buttonPTS.Text = "25-30 fps";
		}
		
		void fpsToolStripMenuItem11_Click(object sender, System.EventArgs e) // conform with audio
		{
			buttonPTS.Text = "24-30 fps";
		}
		
		void fpsToolStripMenuItem12_Click(object sender, System.EventArgs e) // conform with audio
		{
			buttonPTS.Text = "30-25 fps";
		}
		
		void fpsToolStripMenuItem13_Click(object sender, System.EventArgs e) // conform with audio
		{
			buttonPTS.Text = "30-24 fps";
		}
		
		// output rate of a speed change, read by getArgz: 1 NTSC (23.98), 0 PAL (25), 2 the source rate
		void buttonNTSC_Click(object sender, System.EventArgs e)
		{
			NTSC = 1;
			// NTSC keeps its value until another of the three buttons is pressed.
			panel4.Visible = false;
		}
		
		void buttonPAL_Click(object sender, System.EventArgs e)
		{
			NTSC = 0;
			panel4.Visible = false;
		}
		
		void button6_Click(object sender, System.EventArgs e)
		{
			NTSC = 2;
			panel4.Visible = false;
		}
		
		void buttonDAR_Click(object sender, System.EventArgs e)
		{
			// sender is cast to Button, so this handler is meant only for buttons; the menu opens
			// at the button's lower-left corner, converted to screen coordinates.
			Button btm = (Button)sender;
			//Show the context menu under the button
			Point screenPt = btm.PointToScreen(new Point(0, btm.Height));
			contextMenuStripDAR.Show(screenPt);
		}
		
		void toolStripMenuItem18_Click(object sender, System.EventArgs e)
		{
			// Each DAR item writes its ratio as the label text, which is the value used later, and
			// ticks the box.
			checkBoxDAR.Text = "2:1";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem13_Click(object sender, System.EventArgs e)
		{
			checkBoxDAR.Text = "4:3";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem14_Click(object sender, System.EventArgs e)
		{
			checkBoxDAR.Text = "16:9";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem15_Click(object sender, System.EventArgs e)
		{
			checkBoxDAR.Text = "16:10";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem16_Click(object sender, System.EventArgs e)
		{
			checkBoxDAR.Text = "1.85:1";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem19_Click(object sender, System.EventArgs e)
		{
			checkBoxDAR.Text = "2.35:1";
			checkBoxDAR.Checked = true;
		}
		
		void toolStripMenuItem9_Click(object sender, System.EventArgs e)
		{
			// The interlace items follow the same pattern: the label text carries the chosen mode.
			checkBoxInterlace.Text = "de-interlace";
			checkBoxInterlace.Checked = true;
		}
		
		void toolStripMenuItem10_Click(object sender, System.EventArgs e)
		{
			checkBoxInterlace.Text = "interlace -tff";
			checkBoxInterlace.Checked = true;
		}
		
		void toolStripMenuItem11_Click(object sender, System.EventArgs e)
		{
			checkBoxInterlace.Text = "interlace -bff";
			checkBoxInterlace.Checked = true;
		}
		
		void telecineToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			checkBoxInterlace.Text = "telecine";
			checkBoxInterlace.Checked = true;
		}
		
		void checkBoxStereo_CheckedChanged(object sender, System.EventArgs e)
		{
			// Stereo cannot stay on while conform is ticked. Setting Checked to false re-enters
			// this handler, which takes this branch again with no further change and stops,
			// leaving buttonPCM's colour as it was.
			if (checkBoxConform.Checked)
			{
				checkBoxStereo.Checked = false;
				return;
			}
			if (checkBoxStereo.Checked)
			{
				// Green marks stereo as on; dark grey marks it off.
				buttonPCM.BackColor = Color.DarkSeaGreen;
				return;
			}
			buttonPCM.BackColor = Color.FromArgb(64, 64, 64);
		}
		
		void label1_Click(object sender, EventArgs e)
		{
		}
		
		void checkBoxCurve_CheckedChanged(object sender, EventArgs e)
		{
			
		}
		
		// off we go...
		void buttonConvert_Click(object sender, EventArgs e)
		{
			// An empty list does nothing.
			if (listView1.Items.Count == 0) return;
			// With an empty reel name, a subdirectory cannot be made, and writing into origFile's
			// own folder is refused: origFile "D:\src\a.mov" with root "D:\src" stops here.
			if (textBoxPrefix.Text == "")
			{
				if (checkBoxSubDir.Checked)
				{
					MessageBox.Show("please enter a reelname to continue...");
					buttonConvert.Text = "batch process";
					return;
				}
				if (Path.GetDirectoryName(origFile) == textBoxRootDir.Text)
				{	
					MessageBox.Show("please select different output directory or click 'create subdir'...");
					buttonConvert.Text = "batch process";
					return;
				}	
			} 
			
			// The same button starts and cancels; the text "cancel" marks a running batch.
			if (buttonConvert.Text != "cancel") {
				startConvert();
				return;
			} else {
				cancelJob();
			}
		}

		void startConvert() {
			
			if (this.buttonConvert.Text == "cancel")
			{
				cancelJob();
				buttonConvert.Text = "batch process";
				return;
			}
			// The label flips to "cancel" before the run; each early exit in doConvert sets it
			// back to "batch process".
			this.buttonConvert.Text = "cancel";
			
			if (this.listView1.Items.Count > 0) {
				doConvert();
			}
		}
		
		void doConvert() {
			if (listView1.Items.Count == 0) return;
			
			// target dir exists?
			if (Directory.Exists(textBoxRootDir.Text) == false) 
			{
				MessageBox.Show("Please select a valid output directory!");
				buttonConvert.Text = "batch process";
				return;
			}

			// recheck for rename to prevent nested subdirs
			if (this.textBoxPrefix.Text == "<reelname>" && this.checkBoxSubDir.Checked == true)
			{
				MessageBox.Show("Please set reel name to continue");
				buttonConvert.Text = "batch process";
				return;
			}

			// startTime and fileListBoxcount are recorded for this run, and index 0 restarts from
			// the first row.
			labelConvertStatus.Visible = true;
			startTime = System.DateTime.Now;
			fileListBoxcount = this.listView1.Items.Count;
			index = 0;
			setRenderDir();
			// An output folder that could not be made stops the batch before it starts.
			if (!Directory.Exists(renderDir))
			{
				labelConvertStatus.Visible = false;
				buttonConvert.Text = "batch process";
				return;
			}

			// For an image sequence, the first row is selected, and its extension and base name go
			// into the ext and newName fields, not the worker's locals.
			if (op == "images") 
			{
				listView1.Items[0].Selected = true;
				ext = Path.GetExtension(listView1.Items[0].Text);
				newName = Path.GetFileNameWithoutExtension(listView1.Items[0].Text);
			}
			// If the worker is still busy, it is left running and no second one is started.
			if (!bwConvert.IsBusy) bwConvert.RunWorkerAsync();
		}
		
		void setRenderDir() {
			//check for create subdir
			if (this.checkBoxSubDir.Checked == true)
			{
				// Root "D:\out" with prefix "reel1" gives "D:\out\reel1".
				this.renderDir = this.textBoxRootDir.Text + "\\" + this.textBoxPrefix.Text;
				if (Directory.Exists(this.renderDir) == false) 
				{
					try
					{
						// If creation fails, the message is shown and doConvert does not start
						// the batch.
						Directory.CreateDirectory(this.renderDir);
					}
					catch (Exception)
					{ MessageBox.Show("reelname characters not supported - please change to continue"); 
		  			}
				}
			}
			else
			{
				this.renderDir = this.textBoxRootDir.Text;
			}		
		}
		
		//kill running conversions and move index past the list after aborting convert
		public void cancelJob() {
			DialogResult result = MessageBox.Show("Force kill all running ffmbc conversions?", "Kill All Running Conversions?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			// Choosing No leaves every process and the worker running.
			if (result == DialogResult.No) { return; }
			Process[] AllProcesses = Process.GetProcesses();
			
			foreach (Process proc in AllProcesses) {
				// Kills every process whose name contains ffmbc or ffmpeg, including ones not
				// started by this tool.
				// A process that ended meanwhile has no name to read any more, and one of another
				// user's may refuse to be killed: both are passed over.
				try { if (proc.ProcessName.Contains("ffmbc") || proc.ProcessName.Contains("ffmpeg")) { proc.Kill(); } }
				catch (InvalidOperationException) { }
				catch (Win32Exception) { }
			}

			// CancelAsync only sets a flag. The loop stops because index now exceeds the count:
			// once the current process is killed, WaitForExit returns, and index++ keeps index
			// past the end.
			bwConvert.CancelAsync();
			index = listView1.Items.Count + 1;
			buttonConvert.Text = "batch process";
		}
		
		void label15_MouseEnter(object sender, EventArgs e)
		{
			// label15 turns orange on hover, white on leave and dark red while pressed.
			label15.ForeColor = Color.Orange;
			
		}
		
		void label15_MouseLeave(object sender, EventArgs e)
		{
			
			label15.ForeColor = Color.FromArgb(255,255,255);
			
		}
		
		void label15_MouseDown(object sender, MouseEventArgs e)
		{
			label15.ForeColor = Color.FromArgb(178,34,34);
		}

		void bwConvert_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Turns off the cross-thread check so this worker thread can read the controls directly.
			// What changes them runs on the window's thread through Invoke: under Mono, drawing
			// from two threads at once corrupts libgdiplus's memory.
			Control.CheckForIllegalCrossThreadCalls = false;
			// index is shared with doConvert and cancelJob; each pass handles the row at index.
			while (index < this.listView1.Items.Count) {
				origFile = this.listView1.Items[index].Text;

				// Selecting the row starts the preview handler.
				Invoke((MethodInvoker)delegate {
				listView1.Focus();
				listView1.SelectedIndices.Clear();
				try
				{
					listView1.Items[index].Selected = true;
				}
				catch
				{ }
				if (op != "images") { try { listView1.Items[index].SubItems[1].Text = "Processing"; } catch { } 
				}
				});

				// check filename
				string s = Path.GetFileName(origFile);
				// This local ext hides the ext field that doConvert sets.
				string ext = Path.GetExtension(origFile).ToUpper();
				string s2 = (Path.GetFileNameWithoutExtension(origFile));

				// "clip.mp4" has extension ".MP4", so Substring(0, 8 - 4) gives "clip", and
				// outFile becomes renderDir + "\clip".
				string s3 = s.Substring(0, s.Length-ext.Length); 
				string outFile = renderDir + "\\" + s3;

				// target file already exists - continue?
				if (File.Exists(outFile + ".mov") || File.Exists(outFile + ".mxf") || File.Exists(outFile + ".AVI"))
				{
					if (overwriteExistingFilesToolStripMenuItem.Checked == false)
					{
						if ((DialogResult)Invoke(new Func<DialogResult>(() => MessageBox.Show("File exists in target directory - overwrite?", "Confirm Overwrite", MessageBoxButtons.YesNo, MessageBoxIcon.Question))) == DialogResult.No)
						{
							// Answering No returns from DoWork, which ends the whole batch, not
							// just this file; the 720p proxy check below does the same.
							return;
						}
					}
				}

				if (textBoxWidth.Text == "1280" && buttonCodec.Text == "DNxHD" && buttonQuality.Text == "proxy")
				{
					Invoke((MethodInvoker)delegate { MessageBox.Show("DNxHD 720P proxy not supported..."); });
					return;
				}
				
				// build conversion process
				getArgz(0);
						
				// OP Atom MXF starts no process here, yet its row is still marked "Done...".
				if (buttonCodec.Text != "OP Atom MXF") { //batch is ignored with op atom
					Process proc = new Process();
					// The proc field is the program path; the local proc is the Process that runs
					// it.
					proc.StartInfo.FileName = this.proc;
					proc.StartInfo.Arguments = (this.argz);
					proc.StartInfo.UseShellExecute = false;
					proc.StartInfo.CreateNoWindow = true;
					proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					proc.StartInfo.RedirectStandardError = true;
					proc.StartInfo.RedirectStandardOutput = true;
					// The progress handlers set labelLog: on the window's thread.
					proc.SynchronizingObject = this;
					// One handler a stream: stderr's lines go to ErrorHandler, stdout's to ErrorHandler2.
					proc.ErrorDataReceived += new DataReceivedEventHandler(this.ErrorHandler);
					proc.OutputDataReceived += new DataReceivedEventHandler(this.ErrorHandler2);
					proc.Start();
					// Reading begins only after Start. WaitForExit blocks the worker until the
					// converter exits and, with asynchronous reads, until the stream handlers
					// finish.
					proc.BeginErrorReadLine();
					proc.BeginOutputReadLine();
					proc.WaitForExit();
					proc.Close();
				}
				try
				{
					// The try stops a row that no longer exists from ending the worker.
					Invoke((MethodInvoker)delegate { listView1.Items[index].SubItems[1].Text = "Done..."; });
				}
				catch {}
				
				// An image sequence is converted in one pass from the first file, so index is set
				// to the count and the loop ends after index++.
				if (this.op == "images") this.index = listView1.Items.Count;			
				index++;
			}
		}

	}
}
