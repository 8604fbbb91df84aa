/*
 * Runs a polling loop once per second until the cancel flag is set. It triggers the chosen power
 * operation either after the user has been inactive long enough or once the scheduled time has
 * passed. In scheduled mode it can also open a modal alert form during the final five minutes,
 * passing this manager to it. ShutdownNow maps the operation type either to a shutdown
 * command-line call made by ProcessShutdown or to an application suspend or hibernate request.
 */
using Win32_API;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace AutoShutdown
{
    public class ShutdownManager
    {
        [DllImport("User32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public uint cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwTime;
            public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));

        }

        /// <summary>
        /// Set before the dialog opens, so later ticks skip the alert branch.
        /// </summary>
        public bool isAlertShown=false;

        public DateTime TaskTime { get; set; }  
              
        public OperationType ShutdownOpType { get; set; }
           
        public int IdleDurationInMinute {get;set;}
       
        public bool IsOnIdle{get;set;}
        
        public bool ShowAlert { get; set; }      
        
        public bool IsCancled { get; set; }
        
        public uint InactivityInSec { get; set; }              
      
        public void Shutdown()
        {            
            while (!IsCancled)
            {
                if (IsOnIdle)
                {
                    LASTINPUTINFO lastInPut = new LASTINPUTINFO();

                    // cbSize must hold the struct's size before the call. The call's success only
                    // decides whether the idle check runs, while the inactivity value itself comes
                    // from Win32.GetIdleTime.
                    lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
                    if (GetLastInputInfo(ref lastInPut))
                    {                        
                        // Integer division by 1000 drops any remainder.
                        InactivityInSec = Win32.GetIdleTime() / 1000;                        
                        // The threshold is minutes times 60. With 15 minutes, 905 seconds of
                        // inactivity passes the 900-second mark and the action runs.
                        if (InactivityInSec >= IdleDurationInMinute * 60)
                        {
                            ShutdownNow();
                            // Setting the flag ends the loop after the current sleep, so the
                            // action is attempted only once.
                            IsCancled = true;
                        }
                    }
                    
                }
                else
                {
                    if (DateTime.Now > TaskTime)
                    { 
                        ShutdownNow(); 
                        IsCancled = true;
                    }
                    else if (ShowAlert && !isAlertShown)
                    {
                        var TimeDiff = TaskTime - DateTime.Now;

                        // For example, a task at 22:00 checked at 21:56 gives 240 seconds, which
                        // is inside the 300-second window.
                        if (TimeDiff.TotalSeconds <= 300)
                        {
                            isAlertShown = true;
                            frmAlert frm = new frmAlert(this);
                            // ShowDialog blocks this thread, so no further checks run until the
                            // form closes.
                            frm.ShowDialog();
                        }
                    }
                }

                // The one-second sleep sets the polling resolution for both the idle and the
                // scheduled modes.
                Thread.Sleep(1000);
            }
        }

        public void ShutdownNow()
        {
            if (ShutdownOpType == OperationType.Shutdown)
            {               
                // Shutdown and Poweroff send the same arguments: -s shuts down, -f forces open
                // applications closed, and -t 0 removes the delay.
                ProcessShutdown("-s -f -t 0");
                return;
            }
            if (ShutdownOpType == OperationType.Hibernate)
            {
                // Force is true, and the third argument, false, keeps wake events enabled.
                Application.SetSuspendState(PowerState.Hibernate, true, false);
                return;
            }
            if (ShutdownOpType==OperationType.Logoff)
            {
                ProcessShutdown("-l -f");
                return;
            }
            if (ShutdownOpType == OperationType.Poweroff)
            {
                ProcessShutdown("-s -f -t 0");
                return;
            }
            if (ShutdownOpType == OperationType.Restart)
            {
                ProcessShutdown("-r -f -t 0");
                return;
            }
            if (ShutdownOpType == OperationType.Sleep)
            {
                Application.SetSuspendState(PowerState.Suspend, true, false);
                return;
            }           
        }
        /// <summary>
        /// Performing the Shut down with supplying args accordingly
        /// 
        /// </summary>
        /// <param name="args"> shut down parameter required for Shutdown.exe</param>   
        public void ProcessShutdown(string args)
        {
            try
            {
                using (Process sdProcess = new Process())
                {

                    sdProcess.StartInfo.FileName = "shutdown";
                    sdProcess.StartInfo.Arguments = args;
                    sdProcess.StartInfo.RedirectStandardOutput = true;
                    // UseShellExecute must be false for output redirection, and it lets
                    // CreateNoWindow take effect.
                    sdProcess.StartInfo.UseShellExecute = false;
                    sdProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    sdProcess.StartInfo.CreateNoWindow = true;
                    sdProcess.Start();
                    // Waiting makes the call synchronous. Any exception is caught and discarded,
                    // so callers see no failure.
                    sdProcess.WaitForExit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
