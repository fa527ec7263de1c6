/*
 * Declares the state of a Windows Forms window. This includes fields for its controls, context
 * menus, dialogs and background components, the string and numeric fields its handlers share, and
 * five static callback delegates. It also holds the Dispose override and several Win32 imports
 * with their constants. Nothing here runs except disposal. Every field keeps its default (null for
 * references, 0 for numbers, false for bools) until other code assigns it. Dispose releases the
 * components container before the base Form cleanup runs, and the native imports cover
 * mouse-capture release, window messaging and symbolic-link creation.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;

namespace Convert_V2
{
    public partial class Minimal : Form
    {
        #region controls
        /// <summary>
        /// Holds non-control components for the form. Dispose touches it only when it is non-null,
        /// so a form with no such components still disposes without error.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelI;
        private System.Windows.Forms.Button buttonPCM;
        private System.Windows.Forms.Label labelMOS;
        /// <summary>
        /// This button is public, unlike most controls here, so code outside the form can read and
        /// change it directly. The same holds for every other public field in this class, and any
        /// of those changes bypass the form's own handlers.
        /// </summary>
        public System.Windows.Forms.Button buttonCodec;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Button buttonPTS;
        public System.Windows.Forms.Label labelDur;
        private System.Windows.Forms.Label labelConvertStatus;
        private System.Windows.Forms.Label label25;
        public System.Windows.Forms.Label labelRez1;
        public System.Windows.Forms.Button buttonQuality;
        private System.Windows.Forms.Button buttonOptions;
        private System.Windows.Forms.CheckBox checkBox4K;
        private System.Windows.Forms.CheckBox checkBoxScale;
        private System.Windows.Forms.CheckBox checkBoxStereo;
        private System.Windows.Forms.CheckBox checkBoxConform;
        private System.Windows.Forms.CheckBox checkBoxAudio;
        private System.Windows.Forms.TextBox textBoxAudio;
        private System.Windows.Forms.Label labelChannels;
        private System.Windows.Forms.CheckBox checkBoxBurn;
        private System.Windows.Forms.Label label29;
        public System.Windows.Forms.CheckBox checkBoxSubDir;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.TextBox textBoxPrefix;
        public System.Windows.Forms.TextBox textBoxRootDir;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label24;
        public System.Windows.Forms.Label labelFPS1;
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Declared internal, so any code in the same assembly can reach this menu strip, but code
        /// in other assemblies cannot.
        /// </summary>
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem importImageSequenceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewClipInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearSelectionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeSelectedFromListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem overwriteExistingFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutHDAWUToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripAudio;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem40;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem42;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem43;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem44;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripCodec;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem33;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem34;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem35;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem36;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem37;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem38;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem39;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPTS;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem32;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem28;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem29;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem30;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem31;
        private System.Windows.Forms.ToolStripMenuItem speedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem speedToolStripMenuItem1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label1NumClips;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label labelTCChar;
        private System.Windows.Forms.PictureBox TCFrame;
        private System.Windows.Forms.Panel panelVScroll;
        /// <summary>
        /// A BackgroundWorker runs its DoWork handler on a thread-pool thread, so that handler must
        /// not touch the controls above directly. ProgressChanged and RunWorkerCompleted are raised
        /// on the synchronization context that was current when RunWorkerAsync was called, which is
        /// the UI thread when it is started from a handler.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bwConvert;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread. Its handler can update labels
        /// directly, but the window stops responding for as long as the handler runs.
        /// </summary>
        private System.Windows.Forms.Timer timerSeconds;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSnapshot;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem45;
        private System.Windows.Forms.ToolStripMenuItem oP1aMXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem h265444ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showScopesToolStripMenuItem;
        private System.Windows.Forms.CheckBox checkBoxInterlace;
        private System.Windows.Forms.Panel panelFR;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripFrameRate;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem wrapToMOVToolStripMenuItem;
        private System.Windows.Forms.Label labelLog;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        public System.Windows.Forms.Label labelDuration;
        public System.Windows.Forms.TextBox textBoxHour;
        public System.Windows.Forms.TextBox textBoxMin;
        public System.Windows.Forms.TextBox textBoxFrames;
        public System.Windows.Forms.TextBox textBoxSec;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBoxLUT;
        private System.Windows.Forms.CheckBox checkBoxV;
        private System.Windows.Forms.CheckBox checkBoxH;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripInterlaced;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem11;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label labelCPU;
        /// <summary>
        /// PerformanceCounter implements IDisposable. Rate-based counters need two samples, so
        /// their first NextValue call returns 0.
        /// </summary>
        private System.Diagnostics.PerformanceCounter performanceCounter1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelTime;
        private System.Windows.Forms.ToolStripMenuItem telecineToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDir;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem12;
        public System.Windows.Forms.ListView listView1;
        public System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ProgressBar dialogProgress;
        private System.Windows.Forms.Label dialogMessage;
        private System.Windows.Forms.ToolStripMenuItem k444DownScaleToolStripMenuItem;
        private System.Windows.Forms.Button buttonDAR;
        private System.Windows.Forms.CheckBox checkBoxDAR;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDAR;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem13;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem14;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem15;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem16;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem19;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem18;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem framerateWithAudioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem12;
        private System.Windows.Forms.ToolStripMenuItem fpsToolStripMenuItem13;
        private System.Windows.Forms.CheckBox checkBoxTC;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem17;
        private System.Windows.Forms.Panel panelPreset;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button buttonSavePre;
        private System.Windows.Forms.Button buttonLoadPre;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem noAudioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem20;
        private System.Windows.Forms.PictureBox pictureBoxReel;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem21;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem22;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem23;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem24;
        private System.Windows.Forms.CheckBox checkBoxScreen;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem25;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem26;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button buttonNTSC;
        private System.Windows.Forms.Button buttonPAL;
        private System.Windows.Forms.Button button6;
        #endregion

        #region variables
        /// <summary>
        /// None of these fields has an initializer. Strings start as null, ints and doubles as 0,
        /// so code that reads one before assigning it sees those defaults, and calling a method on
        /// a null string throws NullReferenceException.
        /// </summary>
        int cancel;
        string probeError;
        string passwd;
        string probeOutput;
        string renderDir;
        int NTSC;
        public int bt709Flag;
        string proc;
        string newName;
        string DARVal;
        string fpsVal;
        string rezHeight;
        string rezWidth;

        string filePath;
        string origFile;
        string argz;
        public string op;
        string ext;
        string resolution;
        public string fps;
        string fileSize;
        string duration;
        /// <summary>
        /// This public array is null until something assigns it. Callers must check for null before
        /// reading Length or indexing into it.
        /// </summary>
        public string[] Paths;
        string exeFile;
        string bootDrive;
        string imageTemp;
        string AppDir;
        string tmpDirRoot;
        string rootDir;
        public string essence;
        string error;
        /// <summary>
        /// This public double starts at 0. Dividing by it before it is set gives Infinity or NaN
        /// instead of throwing, because the arithmetic is floating point, so a bad result can pass
        /// on silently.
        /// </summary>
        public double frmrt;
        double numFrames;
        string FRAMES;
        public string LUT;
        string CURVE;
        string lutName;
        string timecode2;
        string hours;
        string minutes;
        string seconds;
        string frames;
        private Control activeControl;
        private Point previousLocation;
        string curveFile;
        string TimeCode;
        string renderTimecode;
        string sessionReelname;
        string argzHead;
        int customCurve;
        int interlaced;
        int hyperdeck;
        int hasTimecode;
        string bitrate;
        string movie;
        string pix_fmt;
        string currFileName;
        int fileListBoxcount;
        int index;
        int listViewMode;
        string filler;
        public string uniqueID;
        string logFileDir;
        string logFileName;
        string jobDir;
        string jobID;
        public string ver;
        private string presetDir;
        private string presetName;

        /// <summary>
        /// These delegates are static, so one assignment serves every instance of the class and the
        /// last assignment replaces the earlier one. Each is null until assigned, so invoking one
        /// directly throws NullReferenceException; the ?.Invoke form skips the call instead.
        /// </summary>
        private static Action<string> ReportStatus;
        private static Action<string> ReportError;
        private static Action<string> ReportLog;
        /// <summary>
        /// It takes a path string and returns a string. Like the delegates beside it, it is shared
        /// by all instances and is null until assigned.
        /// </summary>
        private static Func<string, string> TransformPath;
        private static Action<string> ReportProgress;

        /// <summary>
        /// 0x20000 is the Win32 window-class style that adds a drop shadow. It only has an effect
        /// when it is OR'd into the class style before the window handle is created, for example
        /// through CreateParams.ClassStyle.
        /// </summary>
        const int CS_DROPSHADOW = 0x20000;
        private const int cGrip = 16;
        private const int cCaption = 25;
        #endregion

        /// <summary>
        /// Follows the standard Form disposal pattern. The container is released first, then the
        /// base class. Calling Dispose more than once reaches components.Dispose again, and
        /// Container tolerates a second call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is false when the finalizer calls this. Managed objects must not be
            // touched on that path, so the container is disposed only on the true path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // This call runs last and on both paths, so the Form base class always releases its
            // own resources, including the window handle, whether Dispose was called directly or
            // by the finalizer.
            base.Dispose(disposing);
        }

        #region DLLImport

        /// <summary>
        /// Win32 call that creates lpSymlinkFileName pointing at lpTargetFileName. A dwFlags of 0
        /// links a file and 1 links a directory, and it returns false when it fails. Windows
        /// normally requires elevation or Developer Mode to create symbolic links.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

        /// <summary>
        /// Sends a message to the window synchronously and returns only after the window procedure
        /// has handled it. wParam and lParam are declared as int, which is enough for small values
        /// such as the constants below.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Releases mouse capture from whichever window of the calling thread holds it, and returns
        /// false if that fails. A window that grabbed the mouse on button-down keeps receiving
        /// mouse input until capture is released.
        /// </summary>
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// 0xA1 is the Win32 message for a left-button press in a window's non-client area. Sent
        /// after ReleaseCapture with the hit-test value below as wParam, it makes Windows start
        /// moving the window as if its title bar had been pressed.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// 2 is the Win32 hit-test code for the caption (title bar) area. As the wParam of the
        /// message above, it tells Windows where the press landed.
        /// </summary>
        public const int HT_CAPTION = 0x2;

        #endregion
    }
}
