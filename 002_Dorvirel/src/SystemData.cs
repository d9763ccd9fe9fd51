using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace Dorvirel
{
    /// <summary>
    /// This machine's specs from WMI: the property list of "systemdata" and the key metrics of
    /// "systemmetrics". A query that fails gives no rows.
    /// </summary>
    static class SystemData
    {
        private const double GB = 1024.0 * 1024 * 1024;

        /// <summary>The WMI classes of "systemdata", in the order listed.</summary>
        private static readonly string[] SystemDataClasses =
        {
            "Win32_Processor", "Win32_VideoController", "Win32_PhysicalMemory", "Win32_OperatingSystem",
            "Win32_DiskDrive", "Win32_SoundDevice", "Win32_DesktopMonitor"
        };

        /// <summary>
        /// Every non-null property of the classes above; the entries of one class are adjacent.
        /// </summary>
        public static List<PropAttributes> GetSystemData()
        {
            List<PropAttributes> list = new List<PropAttributes>();
            foreach (string className in SystemDataClasses)
                foreach (ManagementBaseObject obj in Query("SELECT * FROM " + className))
                    foreach (PropertyData property in obj.Properties)
                        if (property.Value != null)
                            list.Add(new PropAttributes { ClassName = className, Name = property.Name, Value = ToText(property.Value) });
            return list;
        }

        /// <summary>
        /// The key metrics, without the GUID (the service adds its machine id).
        /// </summary>
        public static KeySystemMetrics ReadKeySystemMetrics()
        {
            KeySystemMetrics m = new KeySystemMetrics { GPUInfoList = GPU_Details.GetGPUInfo(), AudioInfoList = new List<AudioInfo>() };
            foreach (ManagementBaseObject o in Query("SELECT * FROM Win32_Processor").Take(1))
            {
                m.ProcessorName = o["Name"]?.ToString().Trim();
                m.MaxClockSpeed = WithUnit(o["MaxClockSpeed"], "MHz");
                m.NumberOfCores = o["NumberOfCores"]?.ToString();
                m.NumberOfThreads = o["NumberOfLogicalProcessors"]?.ToString();
                m.L2CacheSize = WithUnit(o["L2CacheSize"], "KB");
                m.L3CacheSize = WithUnit(o["L3CacheSize"], "KB");
            }
            foreach (ManagementBaseObject o in Query("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem").Take(1))
                m.TotalPhysicalMemory = ToGB(o["TotalPhysicalMemory"]);
            foreach (ManagementBaseObject o in Query("SELECT Speed FROM Win32_PhysicalMemory").Take(1))
                m.MemorySpeed = WithUnit(o["Speed"], "MHz");
            foreach (ManagementBaseObject o in Query("SELECT Caption, Version FROM Win32_OperatingSystem").Take(1))
            {
                m.OSName = o["Caption"]?.ToString();
                m.OSVersion = o["Version"]?.ToString();
            }
            foreach (ManagementBaseObject o in Query("SELECT Name, Manufacturer FROM Win32_SoundDevice"))
                m.AudioInfoList.Add(new AudioInfo { Name = o["Name"]?.ToString(), Manufacturer = o["Manufacturer"]?.ToString() });

            string systemDrive = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            foreach (ManagementBaseObject o in Query("SELECT DeviceID, Size, FreeSpace FROM Win32_LogicalDisk").Where(o => systemDrive.Equals(o["DeviceID"]?.ToString(), StringComparison.OrdinalIgnoreCase)))
            {
                m.DiskSize = ToGB(o["Size"]);
                m.DiskSpace = ToGB(o["FreeSpace"]);
            }
            foreach (ManagementBaseObject o in Query("SELECT Name, DiskReadBytesPersec, DiskWriteBytesPersec FROM Win32_PerfFormattedData_PerfDisk_PhysicalDisk").Where(o => "_Total".Equals(o["Name"])))
            {
                m.DiskReadSpeed = (Convert.ToDouble(o["DiskReadBytesPersec"]) / (1024 * 1024)).ToString("0.0") + " MB/s";
                m.DiskWriteSpeed = (Convert.ToDouble(o["DiskWriteBytesPersec"]) / (1024 * 1024)).ToString("0.0") + " MB/s";
            }

            List<string> monitorNames = Query("SELECT UserFriendlyName FROM WmiMonitorID", @"root\wmi")
                .Select(o => new string(((o["UserFriendlyName"] as ushort[]) ?? new ushort[0]).TakeWhile(c => c != 0).Select(c => (char)c).ToArray()))
                .ToList();
            try
            {
                Screen[] screens = Screen.AllScreens.OrderBy(s => !s.Primary).ToArray();
                m.Monitor1Name = monitorNames.ElementAtOrDefault(0);
                m.PrimaryMonitorResolution = screens[0].Bounds.Width + " x " + screens[0].Bounds.Height;
                m.PrimaryMonitorRefreshRate = ProcessUtils.GetCurrentMonitorRefreshRate(screens[0].DeviceName) + " Hz";
                if (screens.Length > 1)
                {
                    m.Monitor2Name = monitorNames.ElementAtOrDefault(1);
                    m.SecondaryMonitorResolution = screens[1].Bounds.Width + " x " + screens[1].Bounds.Height;
                    m.SecondaryMonitorRefreshRate = ProcessUtils.GetCurrentMonitorRefreshRate(screens[1].DeviceName) + " Hz";
                }
            }
            catch (Exception ex)
            {
                Logger.Log("SystemData monitors: " + ex.Message);
            }
            return m;
        }

        /// <summary>The objects a WMI query returns; none (logged) when it fails.</summary>
        internal static List<ManagementBaseObject> Query(string query, string scope = @"root\CIMV2")
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                    return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
            catch (Exception ex)
            {
                Logger.Log("SystemData " + query + ": " + ex.Message);
                return new List<ManagementBaseObject>();
            }
        }

        internal static string WithUnit(object value, string unit)
        {
            return value == null ? null : value + " " + unit;
        }

        private static string ToGB(object bytes)
        {
            return bytes == null ? null : Math.Round(Convert.ToDouble(bytes) / GB) + " GB";
        }

        private static string ToText(object value)
        {
            return value is Array array ? string.Join(", ", array.Cast<object>()) : value.ToString();
        }
    }

    /// <summary>
    /// The video controllers from WMI, as KeySystemMetrics.GPUInfoList.
    /// </summary>
    static class GPU_Details
    {
        public static List<GPUInfo> GetGPUInfo()
        {
            return SystemData.Query("SELECT Name, AdapterRAM, CurrentRefreshRate, CurrentHorizontalResolution, CurrentVerticalResolution FROM Win32_VideoController")
                .Select(o => new GPUInfo
                {
                    GPUName = o["Name"]?.ToString(),
                    GPUVideoMemory = o["AdapterRAM"] == null ? null : Convert.ToInt64(o["AdapterRAM"]) / (1024 * 1024) + " MB",
                    GPURefreshRate = SystemData.WithUnit(o["CurrentRefreshRate"], "Hz"),
                    GPUVideoResolution = o["CurrentHorizontalResolution"] + " x " + o["CurrentVerticalResolution"]
                }).ToList();
        }
    }
}
