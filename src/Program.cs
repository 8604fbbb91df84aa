/*
 * Turns the command-line arguments into settings on a ShutdownManager and then runs it. Any parse
 * error, including missing arguments, prints the usage line and exits with code 1.
 */
using System;

namespace AutoShutdown
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            ShutdownManager manager = new ShutdownManager();
            try
            {
                // The operation name is matched without regard to case, so "restart" works too.
                manager.ShutdownOpType = (OperationType)Enum.Parse(typeof(OperationType), args[0], true);
                // Only a lowercase "idle" selects idle mode. Any other second argument is parsed
                // as a date and time, for example "Restart 22:30".
                if (args[1] == "idle")
                {
                    manager.IsOnIdle = true;
                    manager.IdleDurationInMinute = int.Parse(args[2]);
                }
                else
                {
                    manager.TaskTime = DateTime.Parse(args[1]);
                }
                // Only the last argument is checked, so "Sleep idle 5 alert" and "Sleep 22:30
                // alert" both enable the alert.
                manager.ShowAlert = args[args.Length - 1] == "alert";
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: AutoShutdown.exe Shutdown|Poweroff|Restart|Logoff|Hibernate|Sleep <time>|idle <minutes> [alert]");
                Environment.Exit(1);
            }
            manager.Shutdown();
        }
    }
}
