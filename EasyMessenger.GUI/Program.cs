/*
 * Starts the program by running MainForm with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace EasyMessenger.GUI
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
