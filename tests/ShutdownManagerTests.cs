/*
 * Runs ShutdownManager end to end under xUnit. Stub executables placed first on PATH take the
 * place of the system commands. The tests expect those stubs to write their command line to the
 * file named by SHUTDOWN_LOG. xUnit makes a new instance for each test, so each test gets its own
 * log file and a manager preset to Restart. Hibernate and Sleep expect an empty log, meaning no
 * stubbed command is run for them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AutoShutdown;
using Xunit;

public class ShutdownManagerTests
{
    readonly string log = Path.GetTempFileName();
    readonly ShutdownManager manager = new ShutdownManager { ShutdownOpType = OperationType.Restart };

    public ShutdownManagerTests()
    {
        // Resolves a stubs folder four levels above the test output directory.
        string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        // The colon is the Unix PATH separator.
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("SHUTDOWN_LOG", log);
    }

    /// <summary>
    /// Trim drops the stub's trailing newline; a file nothing wrote to reads as "".
    /// </summary>
    string Log() => File.ReadAllText(log).Trim();

    void CancelAfterThreeSeconds()
    {
        new Thread(() => { Thread.Sleep(3000); manager.IsCancled = true; }).Start();
        Stopwatch watch = Stopwatch.StartNew();
        manager.Shutdown();
        // The window of 2 to 6 seconds requires Shutdown to return soon after the flag flips. The
        // empty log proves that no command ran.
        Assert.InRange(watch.Elapsed.TotalSeconds, 2, 6);
        Assert.Equal("", Log());
    }

    [Theory]
    [InlineData(OperationType.Restart, "shutdown -r -f -t 0")]
    [InlineData(OperationType.Shutdown, "shutdown -s -f -t 0")]
    [InlineData(OperationType.Poweroff, "shutdown -s -f -t 0")]
    [InlineData(OperationType.Logoff, "shutdown -l -f")]
    [InlineData(OperationType.Hibernate, "")]
    [InlineData(OperationType.Sleep, "")]
    public void TimedActionRunsItsOperation(OperationType type, string command)
    {
        manager.ShutdownOpType = type;
        // A TaskTime one second in the past makes the schedule due at once.
        manager.TaskTime = DateTime.Now.AddSeconds(-1);
        manager.Shutdown();
        Assert.Equal(command, Log());
    }

    [Fact]
    public void CancelStopsWaitingSchedule()
    {
        manager.TaskTime = DateTime.Now.AddHours(1);
        CancelAfterThreeSeconds();
    }

    [Fact]
    public void IdleActionRunsOnceIdleLongEnough()
    {
        manager.IsOnIdle = true;
        manager.Shutdown();
        Assert.Equal("shutdown -r -f -t 0", Log());
    }

    [Fact]
    public void InputResetsIdle()
    {
        // Fresh mouse input resets the idle time, so one idle minute cannot pass before the cancel
        // at three seconds.
        Process.Start("xdotool", "mousemove 10 10").WaitForExit();
        manager.IsOnIdle = true;
        manager.IdleDurationInMinute = 1;
        CancelAfterThreeSeconds();
    }

    [Theory]
    [InlineData(false, "shutdown -r -f -t 0")]
    [InlineData(true, "")]
    public void AlertClosesItselfOrCancels(bool pressCancel, string command)
    {
        manager.ShowAlert = true;
        // Three seconds ahead lets the alert appear, count down and close itself when Cancel is
        // not pressed.
        manager.TaskTime = DateTime.Now.AddSeconds(3);
        bool shown = false;
        new Thread(() =>
        {
            while (!shown)
            {
                // The poller checks every 100 ms. Invoke is needed because the form belongs to the
                // thread blocked inside Shutdown.
                Form alert = Application.OpenForms.OfType<frmAlert>().FirstOrDefault(f => f.Visible);
                shown = alert != null;
                if (shown && pressCancel)
                    alert.Invoke((Action)(() => alert.Controls.OfType<Button>().Single().PerformClick()));
                Thread.Sleep(100);
            }
        }) { IsBackground = true }.Start();
        manager.Shutdown();
        Assert.True(shown);
        Assert.Equal(command, Log());
    }
}
