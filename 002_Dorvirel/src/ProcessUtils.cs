using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dorvirel
{
    /// <summary>
    /// Windows readings for the suggestions and the service: WiFi, power, display modes, TCP
    /// connections, the foreground window and game display names.
    /// </summary>
    static class ProcessUtils
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_DISPLAYFREQUENCY = 0x400000;
        private const int CDS_UPDATEREGISTRY = 0x01;
        private const int AF_INET = 2;
        private const int TCP_TABLE_OWNER_PID_CONNECTIONS = 4;
        private const int MIB_TCP_STATE_ESTAB = 5;
        private const int TcpRowSize = 24;

        /// <summary>Display names of the game processes the app knows by name.</summary>
        private static readonly Dictionary<string, string> FriendlyNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "dota2", "Dota 2" },
            { "leagueoflegends", "League of Legends" },
            { "league of legends", "League of Legends" },
            { "lol", "League of Legends" },
            { "tslgame", "PUBG: Battlegrounds" },
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, ref DEVMODE devMode, IntPtr hwnd, int flags, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("iphlpapi.dll")]
        private static extern int GetExtendedTcpTable(IntPtr table, ref int size, bool order, int af, int tableClass, int reserved);

        /// <summary>
        /// Reads the connected WiFi interface from "netsh wlan show interfaces"; false when there
        /// is none (or no netsh).
        /// </summary>
        public static bool GetWiFiInterfaceStats(out WiFiInterfaceStats stats)
        {
            stats = null;
            string output;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("netsh", "wlan show interfaces");
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch (Exception)
            {
                return false;
            }

            WiFiInterfaceStats found = new WiFiInterfaceStats();
            bool hasSignal = false;
            foreach (string line in output.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (key == "Band") found.Band = value;
                else if (key == "Channel") found.Channel = value;
                else if (key == "Signal" && int.TryParse(value.TrimEnd('%'), out int signal))
                {
                    found.SignalStrength = signal;
                    hasSignal = true;
                }
                else if (key.StartsWith("Receive rate")) found.ReceiveRate = ParseRate(value);
                else if (key.StartsWith("Transmit rate")) found.TransmitRate = ParseRate(value);
            }
            if (!hasSignal) return false;
            // Older Windows does not print the band: channels up to 14 are 2.4 GHz.
            if (found.Band == null && int.TryParse(found.Channel, out int channel))
                found.Band = channel <= 14 ? "2.4 GHz" : "5 GHz";
            stats = found;
            return true;
        }

        private static int ParseRate(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double rate) ? (int)rate : 0;
        }

        public static bool IsPluggedIn()
        {
            return SystemInformation.PowerStatus.PowerLineStatus != PowerLineStatus.Offline;
        }

        /// <summary>
        /// The highest refresh rate the primary display offers at its current resolution; 0 when
        /// it cannot be read.
        /// </summary>
        public static int GetHighestMonitorRefreshRate()
        {
            int highest = 0;
            try
            {
                DEVMODE current = NewDevMode();
                if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref current)) return 0;
                DEVMODE mode = NewDevMode();
                for (int i = 0; EnumDisplaySettings(null, i, ref mode); i++)
                {
                    if (mode.dmPelsWidth == current.dmPelsWidth && mode.dmPelsHeight == current.dmPelsHeight)
                        highest = Math.Max(highest, mode.dmDisplayFrequency);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("GetHighestMonitorRefreshRate: " + ex.Message);
            }
            return highest;
        }

        /// <summary>
        /// The refresh rate of a display (the primary one when deviceName is null); 0 when it cannot
        /// be read.
        /// </summary>
        public static int GetCurrentMonitorRefreshRate(string deviceName = null)
        {
            try
            {
                DEVMODE current = NewDevMode();
                if (EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref current))
                    return current.dmDisplayFrequency;
            }
            catch (Exception ex)
            {
                Logger.Log("GetCurrentMonitorRefreshRate: " + ex.Message);
            }
            return 0;
        }

        public static void SetMonitorRefreshRate(int hz)
        {
            try
            {
                DEVMODE mode = NewDevMode();
                if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref mode)) return;
                mode.dmDisplayFrequency = hz;
                mode.dmFields = DM_DISPLAYFREQUENCY;
                int result = ChangeDisplaySettingsEx(null, ref mode, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero);
                if (result != 0)
                    Logger.Log("SetMonitorRefreshRate " + hz + " Hz failed: " + result);
            }
            catch (Exception ex)
            {
                Logger.Log("SetMonitorRefreshRate: " + ex.Message);
            }
        }

        private static DEVMODE NewDevMode()
        {
            DEVMODE mode = new DEVMODE();
            mode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            return mode;
        }

        /// <summary>
        /// The display name of a game process the app knows; null for any other.
        /// </summary>
        public static string TranslateFriendlyName(string processName)
        {
            if (processName != null && FriendlyNames.TryGetValue(processName, out string name))
                return name;
            return null;
        }

        /// <summary>
        /// The remote address of one established IPv4 TCP connection (not loopback) per process ID.
        /// </summary>
        internal static Dictionary<int, IPAddress> GetTcpRemoteAddresses()
        {
            Dictionary<int, IPAddress> remotes = new Dictionary<int, IPAddress>();
            int size = 0;
            GetExtendedTcpTable(IntPtr.Zero, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_CONNECTIONS, 0);
            IntPtr table = Marshal.AllocHGlobal(size);
            try
            {
                if (GetExtendedTcpTable(table, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_CONNECTIONS, 0) != 0)
                    return remotes;
                int count = Marshal.ReadInt32(table);
                for (int i = 0; i < count; i++)
                {
                    // MIB_TCPROW_OWNER_PID: state, local address, local port, remote address, remote port, pid.
                    IntPtr row = table + 4 + i * TcpRowSize;
                    IPAddress remote = new IPAddress((uint)Marshal.ReadInt32(row, 12));
                    int pid = Marshal.ReadInt32(row, 20);
                    if (Marshal.ReadInt32(row) == MIB_TCP_STATE_ESTAB && !IPAddress.IsLoopback(remote) && !remotes.ContainsKey(pid))
                        remotes[pid] = remote;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(table);
            }
            return remotes;
        }

        /// <summary>
        /// True when the window is the foreground window and covers its whole screen.
        /// </summary>
        internal static bool IsFullScreenForeground(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero || GetForegroundWindow() != hwnd || !GetWindowRect(hwnd, out RECT rect))
                return false;
            Rectangle screen = Screen.FromHandle(hwnd).Bounds;
            return rect.Left <= screen.Left && rect.Top <= screen.Top && rect.Right >= screen.Right && rect.Bottom >= screen.Bottom;
        }
    }
}
