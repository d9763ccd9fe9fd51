using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvirel
{
    /// <summary>
    /// The service's cloud side: commands only the cloud can answer, and the data its comparisons
    /// are made of.
    /// </summary>
    public partial class PCLabsMain
    {
        private static readonly HashSet<string> CloudCommands = new HashSet<string>
        {
            "cloudcompdata", "cloudsystemdata", "getupgradeurl", "sendcomment", "pubgmetrics",
            "comppubgmetrics", "performancesetting", "lolmetrics", "complolmetrics"
        };

        // Requests that feed the cloud's community data: sent only while the user shares benchmark data.
        private const string CloudMetricsRequest = "systemmetrics";
        private const string CloudSystemDataRequest = "systemdata";
        private const string CloudSessionRequest = "session";

        private string HandleCloudCommand(string command, string data)
        {
            (string result, string response) = CloudServer.SendGenericRequest(GetKeySystemMetrics().GUID, command, data, true);
            return result == "failure" ? "failure" : response;
        }

        private void SendStartupDataToCloud(KeySystemMetrics metrics, List<PropAttributes> systemData)
        {
            SendBenchmarkData(metrics.GUID, CloudMetricsRequest, JsonConvert.SerializeObject(metrics));
            SendBenchmarkData(metrics.GUID, CloudSystemDataRequest, JsonConvert.SerializeObject(systemData));
        }

        /// <summary>
        /// Sends the session with the averages and game flag the app shows for it.
        /// </summary>
        private void SendSessionToCloud(AppInfoExtended session)
        {
            KeySystemMetrics metrics = GetKeySystemMetrics();
            JObject json = JObject.FromObject(session);
            json["IsGame"] = session.IsGame();
            json["AvgFPS"] = session.GetFPS();
            json["AvgLatency"] = session.GetLatency();
            json["AvgSignal"] = session.GetSignal();
            json["AvgCPU"] = session.GetAvgCPU();
            json["AvgGPU"] = session.GetAvgGPU();
            json["AvgMemory"] = session.GetMemoryUsed(metrics.ConvertMemoryToMB());
            SendBenchmarkData(metrics.GUID, CloudSessionRequest, json.ToString(Formatting.None));
        }

        /// <summary>
        /// Sends benchmark data only while Settings' "Share benchmark data" is on (privacy.txt holds
        /// Open), read at each send.
        /// </summary>
        private static void SendBenchmarkData(string guid, string request, string data)
        {
            if (PrivacySetting.GetPolicy() == PrivacyPolicy.Open)
                CloudServer.SendGenericRequest(guid, request, data, false);
        }
    }
}
