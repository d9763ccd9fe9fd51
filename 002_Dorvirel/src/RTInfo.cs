using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Dorvirel
{
    /// <summary>
    /// Real Time tab readings from performance counters: one section per topic (CPU, Memory, GPU,
    /// Network, Disk), one subsection per sensor, the CPU cores as sub values. A sensor that cannot
    /// be read on this machine is left out. Titles are letters, digits and spaces, and each
    /// subsection title starts with its section title.
    /// </summary>
    class RTInfo
    {
        private class Sensor
        {
            public string Topic;
            public string Title;
            public string Unit;
            public Func<float> Read;
            public List<Tuple<string, Func<float>>> Cores = new List<Tuple<string, Func<float>>>();
        }

        private const float MB = 1024 * 1024;
        private List<Sensor> sensors;
        private List<RealTimePageSection> lastInfo;
        private PerformanceCounter cpuCounter;
        private readonly Dictionary<string, PerformanceCounter> gpuCounters = new Dictionary<string, PerformanceCounter>();

        /// <summary>
        /// The current readings; each maximum is the larger of the current value and the maximum
        /// of the same item in the given list (null on the first call).
        /// </summary>
        public List<RealTimePageSection> GetSensorInfo(List<RealTimePageSection> previous)
        {
            if (sensors == null) CreateSensors();
            List<RealTimePageSection> sections = new List<RealTimePageSection>();
            foreach (Sensor sensor in sensors)
            {
                RealTimePageSection section = sections.Find(x => x.SectionTitle == sensor.Topic);
                if (section == null)
                {
                    section = new RealTimePageSection { SectionTitle = sensor.Topic, Subsections = new List<RealTimePageSubsection>() };
                    sections.Add(section);
                }
                RealTimePageSubsection old = previous?.Find(x => x.SectionTitle == sensor.Topic)?.Subsections?.Find(x => x.SubsectionTitle == sensor.Title);
                float value = Read(sensor.Read);
                RealTimePageSubsection subsection = new RealTimePageSubsection
                {
                    SubsectionTitle = sensor.Title,
                    CurrentValue = Format(value, sensor.Unit),
                    MaxValue = Format(Math.Max(value, Parse(old?.MaxValue)), sensor.Unit),
                    SubValues = new List<CoreInfo>()
                };
                foreach (Tuple<string, Func<float>> core in sensor.Cores)
                {
                    float coreValue = Read(core.Item2);
                    CoreInfo oldCore = old?.SubValues?.Find(x => x.Name == core.Item1);
                    subsection.SubValues.Add(new CoreInfo
                    {
                        Name = core.Item1,
                        CurrentValue = Format(coreValue, sensor.Unit),
                        MaxValue = Format(Math.Max(coreValue, Parse(oldCore?.MaxValue)), sensor.Unit)
                    });
                }
                section.Subsections.Add(subsection);
            }
            return sections;
        }

        /// <summary>
        /// The same readings as a flat list: per subsection a header row (Value "Current Value",
        /// Topic the section title, Name the subsection title), then one row per sub value, or one
        /// row of the subsection's own value; Topic of those rows is the subsection title without
        /// the section title.
        /// </summary>
        public List<SensorData> GetInfo()
        {
            lastInfo = GetSensorInfo(lastInfo);
            List<SensorData> info = new List<SensorData>();
            foreach (RealTimePageSection section in lastInfo)
            {
                foreach (RealTimePageSubsection subsection in section.Subsections)
                {
                    string topic = subsection.SubsectionTitle.Substring(section.SectionTitle.Length).Trim();
                    info.Add(new SensorData { Topic = section.SectionTitle, Name = subsection.SubsectionTitle, Value = "Current Value", Max = "Max Value" });
                    if (subsection.SubValues.Count == 0)
                        info.Add(new SensorData { Topic = topic, Name = subsection.SubsectionTitle, Value = subsection.CurrentValue, Max = subsection.MaxValue });
                    foreach (CoreInfo core in subsection.SubValues)
                        info.Add(new SensorData { Topic = topic, Name = core.Name, Value = core.CurrentValue, Max = core.MaxValue });
                }
            }
            return info;
        }

        /// <summary>The whole machine's CPU use in %.</summary>
        internal float GetTotalCPU()
        {
            if (cpuCounter == null)
                cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
            return cpuCounter.NextValue();
        }

        /// <summary>
        /// GPU use in %: the 3D engines' "Utilization Percentage" summed over the "GPU Engine"
        /// instances (one per process and engine). Throws where that category does not exist.
        /// </summary>
        internal float GetTotalGPU()
        {
            string[] instances = new PerformanceCounterCategory("GPU Engine").GetInstanceNames();
            foreach (string instance in gpuCounters.Keys.Except(instances).ToList())
            {
                gpuCounters[instance].Dispose();
                gpuCounters.Remove(instance);
            }
            float total = 0;
            foreach (string instance in instances.Where(x => x.EndsWith("engtype_3D")))
            {
                if (!gpuCounters.TryGetValue(instance, out PerformanceCounter counter))
                    gpuCounters[instance] = counter = new PerformanceCounter("GPU Engine", "Utilization Percentage", instance, true);
                total += Read(counter.NextValue);
            }
            return Math.Min(total, 100);
        }

        private void CreateSensors()
        {
            sensors = new List<Sensor>();
            Sensor cpu = AddSensor("CPU", "CPU Total", "%", GetTotalCPU);
            for (int i = 0; cpu != null && i < Environment.ProcessorCount; i++)
            {
                Func<float> core = Counter("Processor", "% Processor Time", i.ToString(), 1);
                if (core != null) cpu.Cores.Add(Tuple.Create("Core " + (i + 1), core));
            }
            Func<float> available = Counter("Memory", "Available MBytes", "", 1);
            AddSensor("Memory", "Memory Available", "MB", available);
            double totalMB = SystemData.Query("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem").Select(o => Convert.ToDouble(o["TotalPhysicalMemory"]) / MB).FirstOrDefault();
            if (available != null && totalMB > 0)
                AddSensor("Memory", "Memory Used", "MB", () => (float)totalMB - available());
            AddSensor("GPU", "GPU Load", "%", GetTotalGPU);
            AddSensor("Network", "Network Received", "KB/s", Sum("Network Interface", "Bytes Received/sec", 1024));
            AddSensor("Network", "Network Sent", "KB/s", Sum("Network Interface", "Bytes Sent/sec", 1024));
            AddSensor("Disk", "Disk Read", "MB/s", Counter("PhysicalDisk", "Disk Read Bytes/sec", "_Total", MB));
            AddSensor("Disk", "Disk Write", "MB/s", Counter("PhysicalDisk", "Disk Write Bytes/sec", "_Total", MB));
        }

        private Sensor AddSensor(string topic, string title, string unit, Func<float> read)
        {
            if (read == null) return null;
            try
            {
                read();
            }
            catch (Exception ex)
            {
                Logger.Log("RTInfo " + title + ": " + ex.Message);
                return null;
            }
            Sensor sensor = new Sensor { Topic = topic, Title = title, Unit = unit, Read = read };
            sensors.Add(sensor);
            return sensor;
        }

        private static Func<float> Counter(string category, string counter, string instance, float scale)
        {
            try
            {
                PerformanceCounter pc = new PerformanceCounter(category, counter, instance, true);
                return () => pc.NextValue() / scale;
            }
            catch (Exception ex)
            {
                Logger.Log("RTInfo " + category + " " + counter + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>A counter summed over all instances of its category.</summary>
        private static Func<float> Sum(string category, string counter, float scale)
        {
            try
            {
                List<PerformanceCounter> counters = new PerformanceCounterCategory(category).GetInstanceNames()
                    .Select(instance => new PerformanceCounter(category, counter, instance, true)).ToList();
                return () => counters.Sum(pc => pc.NextValue()) / scale;
            }
            catch (Exception ex)
            {
                Logger.Log("RTInfo " + category + " " + counter + ": " + ex.Message);
                return null;
            }
        }

        private static float Read(Func<float> read)
        {
            try
            {
                return read();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static string Format(float value, string unit)
        {
            return value.ToString("0.0", CultureInfo.InvariantCulture) + " " + unit;
        }

        private static float Parse(string value)
        {
            if (value != null && float.TryParse(value.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed))
                return parsed;
            return 0;
        }
    }
}
