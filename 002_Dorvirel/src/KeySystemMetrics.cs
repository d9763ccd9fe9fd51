using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorvirel
{
    /// <summary>
    /// Key specs of this machine as sent by the service ("systemmetrics").
    /// </summary>
    public class KeySystemMetrics
    {
        public string GUID { get; set; }
        public string ProcessorName { get; set; }
        public string MaxClockSpeed { get; set; }
        public string NumberOfCores { get; set; }
        public string NumberOfThreads { get; set; }
        public string L2CacheSize { get; set; }
        public string L3CacheSize { get; set; }
        public List<GPUInfo> GPUInfoList { get; set; }
        /// <summary>Size and unit, e.g. "16 GB".</summary>
        public string TotalPhysicalMemory { get; set; }
        public string MemorySpeed { get; set; }
        public string OSName { get; set; }
        public string OSVersion { get; set; }
        public string Monitor1Name { get; set; }
        public string PrimaryMonitorResolution { get; set; }
        public string PrimaryMonitorRefreshRate { get; set; }
        public string Monitor2Name { get; set; }
        public string SecondaryMonitorResolution { get; set; }
        public string SecondaryMonitorRefreshRate { get; set; }
        public List<AudioInfo> AudioInfoList { get; set; }
        public string DiskSize { get; set; }
        public string DiskSpace { get; set; }
        public string DiskReadSpeed { get; set; }
        public string DiskWriteSpeed { get; set; }

        /// <summary>
        /// TotalPhysicalMemory in MB ("16 GB", "16384 MB", or a plain byte count); 0 when it
        /// cannot be read.
        /// </summary>
        public double ConvertMemoryToMB()
        {
            string[] parts = (TotalPhysicalMemory ?? "").Trim().Split(' ');
            if (!double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double size))
                return 0;
            string unit = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
            switch (unit)
            {
                case "TB": return size * 1024 * 1024;
                case "GB": return size * 1024;
                case "MB": return size;
                case "KB": return size / 1024;
                default: return size / (1024 * 1024);
            }
        }
    }

    public class GPUInfo
    {
        public string GPUName { get; set; }
        public string GPUVideoMemory { get; set; }
        public string GPURefreshRate { get; set; }
        public string GPUVideoResolution { get; set; }
    }

    public class AudioInfo
    {
        public string Name { get; set; }
        public string Manufacturer { get; set; }
    }

    /// <summary>
    /// One WMI property of the system data ("systemdata"/"cloudsystemdata").
    /// </summary>
    public class PropAttributes
    {
        public string ClassName { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One display mode as returned by DevMondia.dll.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MonitorResolution
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string description;
        public int width;
        public int height;
        public int refreshRate;
    }
}
