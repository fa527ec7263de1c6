/*
 * Starts the application by running the Minimal window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Convert_V2
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Minimal());
		}
	}
}
