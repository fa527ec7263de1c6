using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Convert_V2.Tests
{
	/// <summary>Reaches the forms' private members and answers their dialogs, as a user would.</summary>
	static class Forms
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		static FieldInfo Field(Type type, string name) =>
			type.GetField(name, All) ?? Field(type.BaseType, name);

		public static T Get<T>(object form, string name) => (T)Field(form.GetType(), name).GetValue(form);

		public static void Set(object form, string name, object value) => Field(form.GetType(), name).SetValue(form, value);

		public static object Call(object form, string name, params object[] args) =>
			form.GetType().GetMethod(name, All).Invoke(form, args);

		/// <summary>Raises a handler that takes (sender, EventArgs).</summary>
		public static void Click(object form, string handler) => Call(form, handler, form, EventArgs.Empty);

		/// <summary>The texts of the message boxes answered so far.</summary>
		public static readonly List<string> Messages = new List<string>();

		/// <summary>Answers the next modal dialogs, one step each, while the form's own code waits on them.</summary>
		public static void Answer(params Action<Form>[] steps)
		{
			var queue = new Queue<Action<Form>>(steps);
			var timer = new Timer { Interval = 150 };
			timer.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f.GetType().Name == "DialogForm" || f.GetType().Name == "MessageBoxForm"));
				if (dialog == null) return;
				var step = queue.Dequeue();
				if (queue.Count == 0) timer.Stop();
				step(dialog);
			};
			timer.Start();
		}

		/// <summary>A file dialog step: types the files into the name box and presses Open or Save.</summary>
		public static Action<Form> Files(params string[] paths) => form =>
		{
			var owner = Get<CommonDialog>(form, "owner");
			Get<ComboBox>(owner, "fileNameComboBox").Text = paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(p => "\"" + p + "\""));
			Get<Button>(owner, "openSaveButton").PerformClick();
		};

		/// <summary>A message box step: notes its text and presses the button of that result.</summary>
		public static Action<Form> Reply(DialogResult result) => form =>
		{
			Messages.Add(Get<string>(form, "msgbox_text"));
			// through the box's own message loop, once this step has returned
			var button = Get<Button[]>(form, "buttons").First(b => b != null && b.Text.Replace("&", "") == result.ToString());
			form.BeginInvoke((MethodInvoker)button.PerformClick);
		};

		/// <summary>A cancel step for a file dialog.</summary>
		public static readonly Action<Form> Cancel = form => Get<Button>(Get<CommonDialog>(form, "owner"), "cancelButton").PerformClick();

		/// <summary>How many colours the screen shows over the visible part of a control, once its window
		/// has painted: one while it stays black.</summary>
		public static int ColoursOnScreen(Control control)
		{
			for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(30); }
			var area = control.Parent.RectangleToScreen(Rectangle.Intersect(control.Bounds, control.Parent.ClientRectangle));
			area.Inflate(-20, -20); // clear of the parent's scroll bars and of the edges
			using (var shot = new Bitmap(area.Width, area.Height))
			{
				using (var g = Graphics.FromImage(shot)) g.CopyFromScreen(area.Location, Point.Empty, area.Size);
				var colours = new HashSet<int>();
				for (int x = 0; x < shot.Width; x += 4)
					for (int y = 0; y < shot.Height; y += 4) colours.Add(shot.GetPixel(x, y).ToArgb());
				return colours.Count;
			}
		}

		/// <summary>Opens the main window as a start does.</summary>
		public static Minimal Main()
		{
			var form = new Minimal();
			form.Show();
			return form;
		}
	}

	/// <summary>Small media made with ffmpeg's lavfi sources, in a folder of their own.</summary>
	static class Media
	{
		public static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cv2-media")).FullName;

		public static string Make(string name, string args)
		{
			string path = Path.Combine(Dir, name);
			if (!File.Exists(path)) Run("ffmpeg", "-hide_banner -loglevel error " + args + " -y \"" + path + "\"");
			return path;
		}

		/// <summary>A 320x240 25 fps clip with a tone and the timecode 10:00:05:12.</summary>
		public static string Timecoded => Make("tc.mov", "-f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine -t 2 -timecode 10:00:05:12 -c:v mpeg4 -c:a pcm_s16le");

		/// <summary>A 720x576 25 fps top-field-first MPEG-2 clip without timecode.</summary>
		public static string Interlaced => Make("tff.mpg", "-f lavfi -i testsrc=size=720x576:rate=25 -t 2 -vf setfield=tff -flags +ildct+ilme -top 1 -c:v mpeg2video");

		public static string Run(string tool, string args)
		{
			var p = Process.Start(new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			return output;
		}

		/// <summary>Ends the players this test process started that run the tool; gives their command lines.</summary>
		public static string EndPlayers(string tool)
		{
			string found = "";
			foreach (string line in Run("ps", "-o pid=,args= --ppid " + Process.GetCurrentProcess().Id).Split('\n').Where(l => l.Contains(tool + " ")))
			{
				Process.GetProcessById(int.Parse(line.Trim().Split(' ')[0])).Kill();
				found += line + "\n";
			}
			return found;
		}

		/// <summary>What ffprobe reads of a file's first video stream: codec, width, height.</summary>
		public static string Probe(string path, string entries = "codec_name,width,height") =>
			Run("ffprobe", "-v error -select_streams v:0 -show_entries stream=" + entries + " -of csv=p=0 \"" + path + "\"").Split('\n')[0].Trim().TrimEnd(',');
	}
}
