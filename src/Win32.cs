/*
 * Measures how long the user has been idle by comparing the system's last-input tick with the
 * current tick count.
 */
using System;
using System.Runtime.InteropServices;

namespace Win32_API
{
    public static class Win32
    {
        [DllImport("User32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        /// <summary>Milliseconds since the last user input.</summary>
        public static uint GetIdleTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            // GetLastInputInfo requires cbSize to hold the struct size before the call.
            lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
            GetLastInputInfo(ref lastInPut);
            // Both values are millisecond tick counts. Unsigned subtraction keeps the difference
            // right across a wrap of the 32-bit counter.
            return (uint)Environment.TickCount - lastInPut.dwTime;
        }
    }
}
