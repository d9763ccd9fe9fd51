/*
 * Declares cdecl entry points into a native library found by a path relative to the working
 * directory, so the DLL must sit in the directory the process runs from.
 */
using System;
using System.Drawing.Drawing2D;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Dorvirel
{
    #region MonitorStuff
    public static class MonitorFunctions
    {
#region DLLRequests

        // Monitor Functions
        [DllImport(@".\DevMondia.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetMonitorRez(out int numResolutions);

        /// <summary>
        /// Like its neighbours, returns a native pointer and passes a count back through the out
        /// parameter; the layout behind the pointer is not given here.
        /// </summary>
        [DllImport(@".\DevMondia.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCurrentMonitorRez(out int numResolutions);

        [DllImport(@".\DevMondia.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCurrentMonitorSettings(out int numResolutions);

        /// <summary>
        /// Takes a pointer of the kind the three Get functions return and reports no result.
        /// </summary>
        [DllImport(@".\DevMondia.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeMonitorRez(IntPtr resolutions);
#endregion
    }
    #endregion
}
