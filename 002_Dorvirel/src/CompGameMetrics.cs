/*
 * Carries one set of game and hardware metrics as public fields. These are a few scalar readings
 * (FPS, latency, CPU, memory, GPU and two play times) plus many lists of ToolTip entries, each
 * pairing a Description text with a Pct string. CreateFakeData fills every field it touches in one
 * pass: the lists get fixed sample entries and the numbers come from one Random instance. It
 * reports success as a bool instead of throwing. ToolTip is a plain two-field holder with no
 * checks, so consumers read exactly the strings that were assigned.
 */
using System;
using System.Collections.Generic;

namespace Dorvirel
{
    /// <summary>
    /// Fields are public and start as null or zero. The lists stay null until something assigns
    /// them, so readers must null-check them before enumerating.
    /// </summary>
    public class CompGameMetrics
    {
        /// <summary>
        /// CreateFakeData sets Region and GameName to fixed strings, not random ones.
        /// </summary>
        public string Region;
        public string GameName;
        /// <summary>
        /// FPS, Latency and Signal are ints, while CPU, Memory and GPU are doubles.
        /// </summary>
        public int FPS;
        public int Latency;
        public int Signal;
        /// <summary>
        /// CreateFakeData stores only whole numbers in these doubles, because Random.Next returns
        /// an int.
        /// </summary>
        public double CPU;
        public double Memory;
        public double GPU;
        /// <summary>
        /// Each list keeps its ToolTip entries in the order they were added. Nothing sorts them,
        /// checks for duplicates or totals their Pct values.
        /// </summary>
        public List<ToolTip> OSName;
        public List<ToolTip> OSVersion;
        public List<ToolTip> ProcessorName;
        public List<ToolTip> MaxClockSpeed;
        public List<ToolTip> NumberOfCores;
        public List<ToolTip> NumberOfThreads;
        public List<ToolTip> L2CacheSize;
        public List<ToolTip> L3CacheSize;
        public List<ToolTip> TotalPhysicalMemory;
        public List<ToolTip> MemorySpeed;
        public List<ToolTip> LANSpeed;
        public List<ToolTip> WifiGeneration;
        public List<ToolTip> DiskSize;
        public List<ToolTip> DiskSpace;
        public List<ToolTip> DiskWriteSpeed;
        public List<ToolTip> DiskReadSpeed;
        public List<ToolTip> MonitorName;
        public List<ToolTip> MonitorResolution;
        public List<ToolTip> Game;
        /// <summary>
        /// GameTime and AllGamesTime are plain ints. This class gives them no unit.
        /// </summary>
        public int GameTime;
        public int AllGamesTime;
        public List<ToolTip> GPUName;
        public List<ToolTip> GPUVideoMemory;
        public List<ToolTip> GPUVideoResolution;
        public List<ToolTip> GPURefreshRate;
        public List<ToolTip> AudioName;
        public List<ToolTip> AudioManufacturer;

        /// <summary>
        /// Returns true only when every assignment in the try block completes. If anything throws,
        /// the message is logged with a "CreateFakeData:" prefix and false is returned. Fields
        /// assigned before the failure keep their new values, and the ones after it stay as they
        /// were.
        /// </summary>
        public bool CreateFakeData()
        {
            // Starts false so that any path through the catch block reports failure.
            bool ret = false;

            try
            {
                // One Random feeds every numeric field, so all the values come from a single
                // sequence.
                Random rnd = new Random();
                Region = "N. America";
                GameName = "dota2";
                // The upper bound of Next is exclusive, so FPS lands in 30..199. Each Next(10,
                // 100) call gives 10..99: it can return 99 but never 100.
                FPS = rnd.Next(30, 200);
                Latency = rnd.Next(10, 100);
                // The int from Next is widened to double, so CPU reads like 57.0 and never like
                // 57.3.
                CPU = rnd.Next(10, 100);
                Memory = rnd.Next(10, 100);
                GPU = rnd.Next(10, 100);

                // Each list is replaced by a new instance rather than cleared. Calling the method
                // twice therefore does not duplicate entries, and any reference still held to an
                // old list keeps the old contents.
                OSName = new List<ToolTip>();
                // Pct is stored as display text such as "80%". Nothing parses it, so it can hold
                // any string.
                OSName.Add(new ToolTip { Description = "Windows Home", Pct = "80%" });
                OSName.Add(new ToolTip { Description = "Windows Pro", Pct = "20%" });

                OSVersion = new List<ToolTip>();
                OSVersion.Add(new ToolTip { Description = "10.2.5.7", Pct = "80%" });
                OSVersion.Add(new ToolTip { Description = "10.3.6.1", Pct = "20%" });

                ProcessorName = new List<ToolTip>();
                ProcessorName.Add(new ToolTip { Description = "Intel 12th Gen I7", Pct = "17.1%" });
                ProcessorName.Add(new ToolTip { Description = "Intel  11th Gen I5", Pct = "14.3%" });
                ProcessorName.Add(new ToolTip { Description = "Intel 11th Gen I7", Pct = "10.4%" });
                ProcessorName.Add(new ToolTip { Description = "AMD Ryzen 7 5700G", Pct = "6.3%" });
                ProcessorName.Add(new ToolTip { Description = "Intel 10th Gen I5", Pct = "5.2%" });

                MaxClockSpeed = new List<ToolTip>();
                MaxClockSpeed.Add(new ToolTip { Description = "3.5 GHz", Pct = "14.3%"});
                MaxClockSpeed.Add(new ToolTip { Description = "2.5 GHz", Pct = "10.2%"});
                MaxClockSpeed.Add(new ToolTip { Description = "4.9 GHz", Pct = "9.3%"});
                MaxClockSpeed.Add(new ToolTip { Description = "2.0 GHz", Pct = "8.7%"});
                MaxClockSpeed.Add(new ToolTip { Description = "2.8 GHz", Pct = "7.3%"});

                NumberOfCores = new List<ToolTip>();
                NumberOfCores.Add(new ToolTip { Description = "4", Pct = "20.0%" });
                NumberOfCores.Add(new ToolTip { Description = "12", Pct = "17.3%" });
                NumberOfCores.Add(new ToolTip { Description = "8", Pct = "15.0%" });
                NumberOfCores.Add(new ToolTip { Description = "2", Pct = "10.3%" });
                NumberOfCores.Add(new ToolTip { Description = "16", Pct = "8.0%" });

                NumberOfThreads = new List<ToolTip>();
                NumberOfThreads.Add(new ToolTip { Description = "8", Pct = "20.0%" });
                NumberOfThreads.Add(new ToolTip { Description = "24", Pct = "17.3%" });
                NumberOfThreads.Add(new ToolTip { Description = "16", Pct = "15.0%" });
                NumberOfThreads.Add(new ToolTip { Description = "4", Pct = "100" });
                NumberOfThreads.Add(new ToolTip { Description = "31", Pct = "100" });

                L2CacheSize = new List<ToolTip>();
                L2CacheSize.Add(new ToolTip { Description = "2", Pct = "100" });
                L3CacheSize = new List<ToolTip>();
                L3CacheSize.Add(new ToolTip { Description = "4", Pct = "100" });

                TotalPhysicalMemory = new List<ToolTip>();
                TotalPhysicalMemory.Add(new ToolTip { Description = "8 GB", Pct = "21.3 %" });
                TotalPhysicalMemory.Add(new ToolTip { Description = "16 GB", Pct = "18.4%" });
                TotalPhysicalMemory.Add(new ToolTip { Description = "4 GB", Pct = "17.7%" });
                TotalPhysicalMemory.Add(new ToolTip { Description = "1 GB", Pct = "15.4%" });
                TotalPhysicalMemory.Add(new ToolTip { Description = "2 GB", Pct = "14.3%" });

                MemorySpeed = new List<ToolTip>();
                MemorySpeed.Add(new ToolTip { Description = "2400", Pct = "32.4%" });
                MemorySpeed.Add(new ToolTip { Description = "1200", Pct = "21.8%" });
                MemorySpeed.Add(new ToolTip { Description = "4800", Pct = "4.3%" });

                LANSpeed = new List<ToolTip>();
                LANSpeed.Add(new ToolTip { Description = "1 gb/s", Pct = "73.2 %" });
                LANSpeed.Add(new ToolTip { Description = "100 mb/s", Pct = "20.8%" });
                LANSpeed.Add(new ToolTip { Description = "2.5 gb/s", Pct = "6%" });

                WifiGeneration = new List<ToolTip>();
                WifiGeneration.Add(new ToolTip { Description = "WIFI 5", Pct = "20.3%" });
                WifiGeneration.Add(new ToolTip { Description = "WIFI 6", Pct = "10.7%" });
                WifiGeneration.Add(new ToolTip { Description = "WIFI 3", Pct = "8.3%" });
                WifiGeneration.Add(new ToolTip { Description = "WIFI 4", Pct = "7.1%" });
                WifiGeneration.Add(new ToolTip { Description = "WIFI 6E", Pct = "5.8%" });

                DiskSize = new List<ToolTip>();
                DiskSize.Add(new ToolTip { Description = "1TB", Pct = "100" });

                DiskSpace = new List<ToolTip>();
                DiskSpace.Add(new ToolTip { Description = "3 MB", Pct = "100" });

                DiskWriteSpeed = new List<ToolTip>();
                DiskWriteSpeed.Add(new ToolTip { Description = "100", Pct = "100" });

                DiskReadSpeed = new List<ToolTip>();
                DiskReadSpeed.Add(new ToolTip { Description = "100", Pct = "100" });

                MonitorName = new List<ToolTip>();
                MonitorName.Add(new ToolTip { Description = "Dell", Pct = "30.2%" });
                MonitorName.Add(new ToolTip { Description = "Visio", Pct = "21.8%" });
                MonitorName.Add(new ToolTip { Description = "Samsung", Pct = "17.3%" });
                MonitorName.Add(new ToolTip { Description = "Acer", Pct = "9.1%" });
                MonitorName.Add(new ToolTip { Description = "Panasonic", Pct = "8.2%" });

                MonitorResolution = new List<ToolTip>();
                MonitorResolution.Add(new ToolTip { Description = "1920x1080", Pct = "100" });

                Game = new List<ToolTip>();
                Game.Add(new ToolTip { Description = "Dota2", Pct = "18.3%" });
                Game.Add(new ToolTip { Description = "League of Legends", Pct = "14.2%" });
                Game.Add(new ToolTip { Description = "Rocket League", Pct = "12.2%" });
                Game.Add(new ToolTip { Description = "Counter Strike", Pct = "10.3%" });
                Game.Add(new ToolTip { Description = "Call of Duty", Pct = "8.4%" });

                // GameTime and AllGamesTime are drawn independently of each other. AllGamesTime
                // can therefore come out smaller than GameTime, for example 25 against 80.
                GameTime = rnd.Next(10, 100);

                AllGamesTime = rnd.Next(10, 100);

                GPUName = new List<ToolTip>();
                GPUName.Add(new ToolTip { Description = "Nvidia RTX 4070Ti", Pct = "12.3%" });
                GPUName.Add(new ToolTip { Description = "Nvidia RTX 1080TI", Pct = "10.5%" });
                GPUName.Add(new ToolTip { Description = "Nvidia RTX 4060TI", Pct = "9.3%" });
                GPUName.Add(new ToolTip { Description = "ATI Radeon 9600 XT", Pct = "7.2%" });
                GPUName.Add(new ToolTip { Description = "ATI Radeon HD 6770m", Pct = "6.8%" });

                GPUVideoMemory = new List<ToolTip>();
                GPUVideoMemory.Add(new ToolTip { Description = "1 GB", Pct = "18.3%" });
                GPUVideoMemory.Add(new ToolTip { Description = "2 GB", Pct = "15.2%" });
                GPUVideoMemory.Add(new ToolTip { Description = "512 MB", Pct = "14.3%" });
                GPUVideoMemory.Add(new ToolTip { Description = "4 GB", Pct = "10.2%" });
                GPUVideoMemory.Add(new ToolTip { Description = "8 GB", Pct = "9.3%" });

                GPUVideoResolution = new List<ToolTip>();
                GPUVideoResolution.Add(new ToolTip { Description = "1920x1080", Pct = "100" });

                GPURefreshRate = new List<ToolTip>();
                GPURefreshRate.Add(new ToolTip { Description = "60", Pct = "50.3%" });
                GPURefreshRate.Add(new ToolTip { Description = "30", Pct = "24.7%" });
                GPURefreshRate.Add(new ToolTip { Description = "120", Pct = "13.0%" });
                GPURefreshRate.Add(new ToolTip { Description = "90", Pct = "12.0%" });

                AudioName = new List<ToolTip>();
                AudioName.Add(new ToolTip { Description = "Arctis Nova 7", Pct = "12.3%" });
                AudioName.Add(new ToolTip { Description = "Dell Wireless Headset", Pct = "7.2%" });
                AudioName.Add(new ToolTip { Description = "Dell Pro Wired Headset", Pct = "6.8%" });
                AudioName.Add(new ToolTip { Description = "Realtek RT723 Speakers", Pct = "5.3%" });

                AudioManufacturer = new List<ToolTip>();
                AudioManufacturer.Add(new ToolTip { Description = "Dell", Pct = "17.3%" });
                AudioManufacturer.Add(new ToolTip { Description = "Logitech", Pct = "14.3%" });
                AudioManufacturer.Add(new ToolTip { Description = "Realtek", Pct = "10.2%" });
                AudioManufacturer.Add(new ToolTip { Description = "SteelSeries", Pct = "9.8%" });

                // This is the only place ret becomes true, and it is reached only if no statement
                // above threw.
                ret = true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace. Logger.Log is not
                // wrapped here, so if writing the log fails, that exception escapes this method.
                Logger.Log("CreateFakeData: " + ex.Message);
            }

            return ret;
        }
    }

    /// <summary>
    /// Holds one list entry: Description is the label and Pct the text shown with it. Both stay
    /// null until set, though every initializer in CreateFakeData sets both.
    /// </summary>
    public class ToolTip
    {
        public string Description;
        public string Pct;
    }
}
