using System;
using System.Collections.Generic;

namespace Dorvirel
{
    /// <summary>
    /// One process session as recorded by the service ("appdata"). The performance members hold
    /// running totals; each has a sample count that turns it into an average.
    /// </summary>
    public class AppInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public bool IsRunning { get; set; }
        public int FPS { get; set; }
        public int FPSSamples { get; set; }
        public int Latency { get; set; }
        public int LatencySamples { get; set; }
        public int Signal { get; set; }
        public int SignalSamples { get; set; }
        public double totalCPU { get; set; }
        public double totalGPU { get; set; }
        /// <summary>Total of the free system memory samples, in MB.</summary>
        public double totalMemory { get; set; }
        /// <summary>Divisor of totalCPU, totalGPU, totalMemory, CPU, Memory and BytesReceived.</summary>
        public int Samples { get; set; }
        public int totalProcesses { get; set; }
        public int totalServices { get; set; }
        public int totalAppsInstalled { get; set; }
        public long totalTempFileSize { get; set; }
        public int OnBatteryCount { get; set; }
        public int OnBatterySamples { get; set; }

        public int GetFPS()
        {
            return FPSSamples > 0 ? FPS / FPSSamples : 0;
        }

        public int GetLatency()
        {
            return LatencySamples > 0 ? Latency / LatencySamples : 0;
        }

        public int GetSignal()
        {
            return SignalSamples > 0 ? Signal / SignalSamples : 0;
        }

        public double GetAvgCPU()
        {
            return Samples > 0 ? totalCPU / Samples : 0;
        }

        public double GetAvgGPU()
        {
            return Samples > 0 ? totalGPU / Samples : 0;
        }

        /// <summary>
        /// Percentage of the system memory in use during the session: total RAM less the average
        /// free memory.
        /// </summary>
        public double GetMemoryUsed(double totalMemoryMB)
        {
            if (Samples == 0 || totalMemoryMB <= 0)
                return 0;
            return (totalMemoryMB - totalMemory / Samples) * 100 / totalMemoryMB;
        }
    }

    public class AppInfoExtended : AppInfo
    {
        public int ProcessID { get; set; }
        public int SessionID { get; set; }
        public DateTime Starttime { get; set; }
        public DateTime Endtime { get; set; }
        /// <summary>Seconds.</summary>
        public int Duration { get; set; }
        public int FPSCurrent { get; set; }
        /// <summary>Total of the process CPU % samples.</summary>
        public double CPU { get; set; }
        public double CPUCurrent { get; set; }
        /// <summary>Total of the process memory samples, in MB.</summary>
        public double Memory { get; set; }
        public double MemoryCurrent { get; set; }
        public long BytesSent { get; set; }
        public long BytesReceived { get; set; }
        public long BytesSentCurrent { get; set; }
        public long BytesReceivedCurrent { get; set; }
        public int AudioActiveCount { get; set; }
        public bool bIsGame { get; set; }
        public bool bAudioApp { get; set; }
        public bool bGameSupportApp { get; set; }

        public AppInfoExtended()
        {
        }

        public AppInfoExtended(AppInfoExtended other)
        {
            foreach (var p in typeof(AppInfoExtended).GetProperties())
                p.SetValue(this, p.GetValue(other));
        }

        public bool IsGame()
        {
            return bIsGame;
        }

        /// <summary>
        /// Adds a session's totals and sample counts to this consolidated entry.
        /// </summary>
        public void AddData(AppInfoExtended other)
        {
            Duration += other.Duration;
            Samples += other.Samples;
            FPS += other.FPS;
            FPSSamples += other.FPSSamples;
            Latency += other.Latency;
            LatencySamples += other.LatencySamples;
            Signal += other.Signal;
            SignalSamples += other.SignalSamples;
            CPU += other.CPU;
            totalCPU += other.totalCPU;
            totalGPU += other.totalGPU;
            Memory += other.Memory;
            totalMemory += other.totalMemory;
            BytesSent += other.BytesSent;
            BytesReceived += other.BytesReceived;
            AudioActiveCount += other.AudioActiveCount;
            OnBatteryCount += other.OnBatteryCount;
            OnBatterySamples += other.OnBatterySamples;
            // Readings of the machine, not sums: the sessions come in start order, so other is the later one.
            totalProcesses = other.totalProcesses;
            totalServices = other.totalServices;
            totalAppsInstalled = other.totalAppsInstalled;
            totalTempFileSize = other.totalTempFileSize;
        }
    }

    /// <summary>
    /// Per-game summary for the Gameplay table; the series hold one value per session, newest
    /// first.
    /// </summary>
    class AppSummary
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public int DurationToday { get; set; }
        public int Duration30Day { get; set; }
        public int Sessions { get; set; }
        public List<int> FPS { get; set; } = new List<int>();
        public List<int> Latency { get; set; } = new List<int>();
        public List<int> CPU { get; set; } = new List<int>();
        public List<int> GPU { get; set; } = new List<int>();
        public List<int> Signal { get; set; } = new List<int>();
        public List<int> Memory { get; set; } = new List<int>();
    }
}
