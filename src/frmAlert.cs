/*
 * Builds the countdown window entirely in code. A one-second WinForms timer rereads the shared
 * manager's TaskTime and ShutdownOpType on every tick.
 */
using System;
using System.Windows.Forms;

namespace AutoShutdown
{
    /// <summary>Counts down to the manager's TaskTime and closes itself then; Cancel ends the schedule.</summary>
    public class frmAlert : Form
    {
        public frmAlert(ShutdownManager manager)
        {
            Label lblTimeLeft = new Label { Dock = DockStyle.Fill };
            Button btnCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
            // The flag is set before closing, so the flag is the only thing that tells a cancel
            // apart from a timeout close.
            btnCancel.Click += (s, e) => { manager.IsCancled = true; Close(); };
            Timer timer = new Timer { Interval = 1000, Enabled = true };
            EventHandler tick = (s, e) =>
            {
                // The format shows minutes within the hour, so 1 h 2 min 5 s left displays as
                // 2:05.
                TimeSpan left = manager.TaskTime - DateTime.Now;
                if (left <= TimeSpan.Zero)
                    Close();
                else
                    lblTimeLeft.Text = manager.ShutdownOpType + " in " + left.ToString(@"m\:ss");
            };
            timer.Tick += tick;
            // Calling the handler once fills the label at once instead of after the first
            // one-second tick.
            tick(null, null);
            // Disposing the timer on close stops further ticks against a closed form.
            FormClosed += (s, e) => timer.Dispose();
            Text = "AutoShutdown";
            ClientSize = new System.Drawing.Size(240, 80);
            Controls.Add(lblTimeLeft);
            Controls.Add(btnCancel);
        }
    }
}
