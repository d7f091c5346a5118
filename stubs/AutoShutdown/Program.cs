// Stand-in for Tools/AutoShutdown.exe, the separate timed-shutdown tool that the Tools tab starts.
// It is not part of this source: this window only says so, and shuts nothing down.
using System;
using System.Drawing;
using System.Windows.Forms;

static class Program
{
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		Form form = new Form();
		form.Text = "自动关机小工具";
		form.ClientSize = new Size(320, 80);
		form.StartPosition = FormStartPosition.CenterScreen;
		Label label = new Label();
		label.Dock = DockStyle.Fill;
		label.TextAlign = ContentAlignment.MiddleCenter;
		label.Text = "定时关机工具的替身: 它不会关机或重启计算机。";
		form.Controls.Add(label);
		Application.Run(form);
	}
}
