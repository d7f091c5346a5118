/*
 * Shows a splash window, then exits. The form is borderless, topmost, centred on the screen and
 * kept out of the taskbar, with one label filling it. A Windows Forms timer closes the form after
 * 2000 ms, and that close ends Application.Run and so the process.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EasyMessenger.Splasher
{
	/// <summary>
	/// 启动画面: a borderless window in the middle of the screen that closes itself after two seconds.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.StartPosition = FormStartPosition.CenterScreen;
			form.ShowInTaskbar = false;
			form.TopMost = true;
			form.ClientSize = new Size(360, 120);
			form.BackColor = Color.SteelBlue;
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.ForeColor = Color.White;
			label.Font = new Font("SimSun", 18F);
			label.Text = "Easy Messenger 2010新年版";
			form.Controls.Add(label);
			Timer timer = new Timer();
			timer.Interval = 2000;
			// The timer ticks on the UI thread, so closing the form from the tick needs no Invoke.
			timer.Tick += delegate { form.Close(); };
			timer.Start();
			Application.Run(form);
		}
	}
}
