using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives the real X pointer and keyboard, as a user does, while this thread pumps the form's
    /// events (a drag started under Mono blocks until the button is released on the display).
    /// </summary>
    static class Xdotool
    {
        public static Form Show(params Control[] controls)
        {
            Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), Size = new Size(600, 400) };
            form.Controls.AddRange(controls);
            form.Show();
            Pump(() => false, 300);
            return form;
        }

        public static Point Center(Control control, Rectangle bounds)
        {
            Rectangle r = control.RectangleToScreen(bounds);
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        public static string Drag(Point from, Point to, int button)
        {
            return string.Format("mousemove {0} {1} sleep 0.2 mousedown {4} sleep 0.2 mousemove {5} {1} sleep 0.2 mousemove {2} {3} sleep 0.2 mousemove {6} {3} sleep 0.2 mouseup {4}",
                from.X, from.Y, to.X, to.Y, button, from.X + 8, to.X + 1);
        }

        /// <summary>
        /// Runs xdotool with args, then waits until done() or about five seconds have passed.
        /// </summary>
        public static void Run(string args, Func<bool> done)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                Pump(() => p.HasExited, 10000);
            }
            Pump(done, 5000);
        }

        /// <summary>
        /// Runs the message loop, whose key handling PreviewKeyDown needs, until done() or the time
        /// is up.
        /// </summary>
        public static void Pump(Func<bool> done, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            using (ApplicationContext loop = new ApplicationContext())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                timer.Tick += delegate
                {
                    if (done() || watch.ElapsedMilliseconds >= milliseconds) loop.ExitThread();
                };
                timer.Start();
                Application.Run(loop);
            }
        }
    }
}
