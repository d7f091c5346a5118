using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace EasyMessenger.Tests
{
    /// <summary>Drives the real windows on the test's thread, as a user would, under Xvfb.</summary>
    static class Ui
    {
        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        public static void Type(Control root, string name, string text)
        {
            Find<Control>(root, name).Text = text;
        }

        public static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        /// <summary>Runs the window's messages until done, for up to 20 s.</summary>
        public static bool Pump(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > 20000) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs act; a message box or a file dialog that it opens is answered OK. Returns whether
        /// one opened.
        /// </summary>
        public static bool AnswersDialog(Action act)
        {
            bool shown = false;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    if (form.GetType().FullName.StartsWith("System.Windows.Forms."))
                    {
                        shown = true;
                        form.DialogResult = DialogResult.OK;
                        return;
                    }
            };
            timer.Start();
            act();
            timer.Stop();
            return shown;
        }

        public static ToolStripItem Tool(Form form, string name)
        {
            return Find<ToolStrip>(form, "toolStrip").Items[name];
        }
    }
}
