/*
 * A Suggestion that frees Windows memory caches when its button is used and reports how much
 * available memory was gained. ActionFunction reads the "Memory\Available MBytes" counter before
 * and after running an external EmptyStandbyList command four times, each with a different list
 * name, through an elevated cmd shell. It then rewrites its own labels and switches Action to
 * MoreInfo.
 */
using System.Diagnostics;

namespace Dorvirel
{ 
    class MemoryCache:Suggestion
    {
        public MemoryCache() 
        {
            Type = OptimizationType.Setting;
            Action = ActionType.Button;
            Name = "Memory Cache";
            Value = "Not Cleared";
            Optimization = "Clear Memory Cache";
            Recommendation = "Clear for better performance";
            Enabled = false;
        }
        public override bool ActionFunction()
        {
            //Display how much memory was freed
            long totalFreeMemory = GetTotalFreeMemory();
            ClearMemoryCaches();
            long totalFreeMemoryAfter = GetTotalFreeMemory();
            // The counter is already in megabytes, so 4000 before and 4350 after gives 350; a gain
            // of 10 or less, or a negative one, gets the plain message.
            long diffmb = totalFreeMemoryAfter - totalFreeMemory;
            if (diffmb > 10)
                Optimization = string.Format("Memory Cache Cleared - {0} MB freed", diffmb);
            else
                Optimization = $"Memory Cache Cleared.";
            Recommendation = "Optimal for responsive gaming";
            Value = "Cleared";
            Changed = 1;
            Enabled = true;
            Action = ActionType.MoreInfo;
            Enabled = true;
            return Enabled;
        }
        /// <summary>
        /// Each call waits for its cmd process to exit, so the four run one after another, and each
        /// runas start may raise its own elevation prompt.
        /// </summary>
        private static void ClearMemoryCaches()
        {
            RunCommand("EmptyStandbyList", "workingsets");
            RunCommand("EmptyStandbyList", "modifiedpagelist");
            RunCommand("EmptyStandbyList", "standbylist");
            RunCommand("EmptyStandbyList", "priority0standbylist");
        }

        private static void RunCommand(string fileName, string arguments)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.Arguments = "/c " + fileName + " " + arguments;
                process.StartInfo.Verb = "runas"; // Run as administrator
                process.StartInfo.CreateNoWindow = true;
                // The runas verb takes effect only through the shell, which is why UseShellExecute
                // is true; if elevation is declined, Start throws and the exception leaves
                // ActionFunction.
                process.StartInfo.UseShellExecute = true;
                process.Start();
                process.WaitForExit();
            }
        }

        public static long GetTotalFreeMemory()
        {

            using (PerformanceCounter availableMemoryCounter = new PerformanceCounter("Memory", "Available MBytes"))
            {
                // RawValue is read straight from the counter, which holds an instant count in MB,
                // not a rate.
                return availableMemoryCounter.RawValue;
            }
        }
    }
}
