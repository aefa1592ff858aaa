/*
 * Runs as a tray icon and, every two seconds, checks the first process named "Astellia": while its
 * main window is not in the foreground it gets Idle priority and the first core only, otherwise
 * Normal priority and every core. The Exit menu item stops the timer, restores every matching
 * process, then ends the message loop.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Timers;

namespace Zathrottler
{
    static class Program
    {
        static NotifyIcon notifyIcon;
        static System.Timers.Timer aTimer;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetForegroundWindow();

        [STAThread]
        static void Main()
        {
            var exitMenuItem = new ToolStripMenuItem("Exit");
            var contextMenu = new ContextMenuStrip();
            contextMenu.Items.Add(exitMenuItem);

            exitMenuItem.Click += (sender, e) =>
            {
                // Gives a throttled game back Normal priority and all cores before the program ends.
                aTimer.Stop();
                try {
                    foreach (var p in Process.GetProcessesByName("Astellia")) {
                        p.PriorityClass = ProcessPriorityClass.Normal;
                        // Sets one bit per logical core; with 8 cores, (1L << 8) - 1 = 255, bits 0
                        // to 7.
                        p.ProcessorAffinity = (IntPtr)((1L << Environment.ProcessorCount) - 1);
                    }
                } catch (Exception) {
                }
                notifyIcon.Dispose();
                Application.Exit();
            };

            notifyIcon = new NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath),
                Text = "Astellia Zathrottler",
                ContextMenuStrip = contextMenu,
                Visible = true
            };

            // Elapsed fires on a thread-pool thread, not the UI thread.
            aTimer = new System.Timers.Timer(2000);
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;

            try
            {
                // Runs a message loop with no form, so the icon's menu works until
                // Application.Exit.
                Application.Run();
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        private static void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            try {
                // With no matching process, [0] throws; the catch turns that tick into a no-op.
                var p = Process.GetProcessesByName("Astellia")[0];
                if (GetForegroundWindow() == p.MainWindowHandle) {
                    p.PriorityClass = ProcessPriorityClass.Normal;
                    p.ProcessorAffinity = (IntPtr)((1L << Environment.ProcessorCount) - 1);
                } else {
                    p.PriorityClass = ProcessPriorityClass.Idle;
                    // Mask 1 is bit 0 alone, the first logical core.
                    p.ProcessorAffinity = (IntPtr)1;
                }
            } catch (Exception) {
            }
        }
    }
}
