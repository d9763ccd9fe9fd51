// Stand-in for the maker's cloud server (not obtainable), the other end of Dorvirel's CloudServer.SendGenericRequest.
// Usage: mono CloudServer.exe <port> [dataFolder]. POST /{request} with JSON {GUID, Data} -> reply text ("failure" on error).
// Data is kept per GUID in <dataFolder>/<GUID>/<request>/; installers are served from <dataFolder>/upgrades/<branch>/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    static class Program
    {
        static string root;
        static readonly Regex SafeName = new Regex(@"^[\w-][\w.-]*$");
        static readonly HashSet<string> Stored = new HashSet<string>
            { "NVIDIAConfig", "performancesetting", "sendcomment", "pubgmetrics", "lolmetrics", "systemmetrics", "systemdata", "session" };
        // CompGameMetrics ToolTip list = JSON path in the stored KeySystemMetrics (same name when no '=').
        static readonly string[] ToolTipLists = ("OSName OSVersion ProcessorName MaxClockSpeed NumberOfCores NumberOfThreads L2CacheSize " +
            "L3CacheSize TotalPhysicalMemory MemorySpeed LANSpeed WifiGeneration DiskSize DiskSpace DiskWriteSpeed DiskReadSpeed " +
            "MonitorName=Monitor1Name MonitorResolution=PrimaryMonitorResolution GPUName=GPUInfoList[*].GPUName " +
            "GPUVideoMemory=GPUInfoList[*].GPUVideoMemory GPUVideoResolution=GPUInfoList[*].GPUVideoResolution " +
            "GPURefreshRate=GPUInfoList[*].GPURefreshRate AudioName=AudioInfoList[*].Name AudioManufacturer=AudioInfoList[*].Manufacturer").Split(' ');

        static void Main(string[] args)
        {
            root = args.Length > 1 ? Path.GetFullPath(args[1]) : AppDomain.CurrentDomain.BaseDirectory;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("Cloud stand-in on 127.0.0.1:" + args[0] + ", data in " + root);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] body = null;
                string reply = "failure";
                try
                {
                    string[] segs = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
                    if (!segs.All(SafeName.IsMatch))
                        ctx.Response.StatusCode = 404;
                    else if (ctx.Request.HttpMethod == "GET")
                    {
                        string file = Path.Combine(root, Path.Combine(segs));
                        if (segs.Length == 3 && segs[0] == "upgrades" && File.Exists(file))
                            body = File.ReadAllBytes(file);
                        else
                            ctx.Response.StatusCode = 404;
                    }
                    else
                    {
                        JObject request = JObject.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        reply = Handle(segs[0], (string)request["GUID"], (string)request["Data"], ctx.Request.Url);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    ctx.Response.StatusCode = 500;
                }
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + ctx.Response.StatusCode);
                body = body ?? Encoding.UTF8.GetBytes(reply);
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        static string Handle(string request, string guid, string data, Uri url)
        {
            if (guid == null || !SafeName.IsMatch(guid))
                return "failure";
            switch (request)
            {
                case "cloudsystemdata": return Items(guid, "systemdata").Select(i => i.Text).LastOrDefault() ?? "failure";
                case "comppubgmetrics": return Averages("pubgmetrics");
                case "complolmetrics": return Averages("lolmetrics");
                case "cloudcompdata": return CompData();
                case "getupgradeurl": return UpgradeInfo(data, url);
                case "fileupload":
                    JObject upload = JObject.Parse(data);
                    Store(guid, request, "_" + Path.GetFileName((string)upload["FileName"]), Convert.FromBase64String((string)upload["Content"]));
                    return "success";
            }
            if (!Stored.Contains(request))
                return "failure";
            Store(guid, request, ".txt", Encoding.UTF8.GetBytes(data ?? ""));
            return "success";
        }

        static void Store(string guid, string request, string suffix, byte[] content)
        {
            string dir = Path.Combine(root, guid, request);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, DateTime.UtcNow.Ticks.ToString("D19") + suffix), content);
        }

        /// <summary>Stored texts of a request, oldest first, of one GUID or (guid null) all of them.</summary>
        static IEnumerable<(string Guid, string Text)> Items(string guid, string request)
        {
            return Directory.GetDirectories(root).Select(Path.GetFileName).Where(g => guid == null || g == guid)
                .SelectMany(g => Directory.Exists(Path.Combine(root, g, request))
                    ? Directory.GetFiles(Path.Combine(root, g, request)).OrderBy(f => f).Select(f => (g, File.ReadAllText(f)))
                    : Enumerable.Empty<(string, string)>());
        }

        /// <summary>One object with the average of each numeric property over every stored match.</summary>
        static string Averages(string request)
        {
            List<JObject> matches = Items(null, request).Select(i => JToken.Parse(i.Text))
                .SelectMany(t => t is JArray list ? list.Children<JObject>() : new[] { (JObject)t }.AsEnumerable()).ToList();
            if (matches.Count == 0)
                return "failure";
            JObject avg = new JObject();
            foreach (IGrouping<string, JProperty> g in matches.SelectMany(m => m.Properties())
                .Where(p => p.Value.Type == JTokenType.Integer || p.Value.Type == JTokenType.Float).GroupBy(p => p.Name))
            {
                double a = g.Average(p => (double)p.Value);
                avg[g.Key] = g.All(p => p.Value.Type == JTokenType.Integer) ? new JValue((long)a) : new JValue(a);
            }
            return new JArray(avg).ToString(Formatting.None);
        }

        /// <summary>CompGameMetrics per game name and for "All Games", from the stored game sessions.</summary>
        static string CompData()
        {
            var sessions = Items(null, "session").Select(i => (i.Guid, S: JObject.Parse(i.Text)))
                .Where(s => (bool?)s.S["IsGame"] == true && (string)s.S["FriendlyName"] != null && (string)s.S["FriendlyName"] != "None").ToList();
            if (sessions.Count == 0)
                return "failure";
            JArray result = new JArray();
            foreach (var game in sessions.GroupBy(s => (string)s.S["Name"]).Concat(sessions.GroupBy(s => "All Games")))
            {
                List<string> guids = game.Select(s => s.Guid).Distinct().ToList();
                List<JObject> machines = guids.Select(g => Items(g, "systemmetrics").Select(i => JObject.Parse(i.Text)).LastOrDefault())
                    .Where(m => m != null).ToList();
                Func<string, double> avg = name => game.Select(s => (double)s.S[name]).Where(v => v > 0).DefaultIfEmpty(0).Average();
                JObject comp = new JObject
                {
                    ["Region"] = "N. America", ["GameName"] = game.Key,
                    ["FPS"] = (int)avg("AvgFPS"), ["Latency"] = (int)avg("AvgLatency"), ["Signal"] = (int)avg("AvgSignal"),
                    ["CPU"] = avg("AvgCPU"), ["GPU"] = avg("AvgGPU"), ["Memory"] = avg("AvgMemory"),
                    ["GameTime"] = game.Sum(s => (int)s.S["Duration"]) / guids.Count,
                    ["AllGamesTime"] = sessions.Where(s => guids.Contains(s.Guid)).Sum(s => (int)s.S["Duration"]) / guids.Count,
                    ["Game"] = Shares(guids.Select(g => game.Where(s => s.Guid == g).Select(s => (string)s.S["Name"])), guids.Count)
                };
                foreach (string[] list in ToolTipLists.Select(l => (l + "=" + l).Split('=')))
                    comp[list[0]] = Shares(machines.Select(m => m.SelectTokens(list[1]).Select(t => (string)t)), machines.Count);
                result.Add(comp);
            }
            return result.ToString(Formatting.None);
        }

        /// <summary>Top 5 values with the share of machines that have each, as "NN.N%".</summary>
        static JArray Shares(IEnumerable<IEnumerable<string>> valuesPerMachine, int machines)
        {
            return new JArray(valuesPerMachine.SelectMany(v => v.Where(x => !string.IsNullOrEmpty(x)).Distinct()).GroupBy(v => v)
                .OrderByDescending(g => g.Count()).Take(5)
                .Select(g => new JObject { ["Description"] = g.Key, ["Pct"] = (100.0 * g.Count() / machines).ToString("0.0", CultureInfo.InvariantCulture) + "%" }));
        }

        /// <summary>UpgradeInfo of the newest upgrades/&lt;branch&gt;/&lt;name&gt;_yyyyMMddHHmm.msi, served by this program.</summary>
        static string UpgradeInfo(string branch, Uri url)
        {
            if (branch == null || !SafeName.IsMatch(branch) || !Directory.Exists(Path.Combine(root, "upgrades", branch)))
                return "failure";
            var newest = Directory.GetFiles(Path.Combine(root, "upgrades", branch)).Select(Path.GetFileName)
                .Select(f => (File: f, Stamp: Regex.Match(f, @"_(\d{12})\.msi$").Groups[1].Value))
                .Where(f => f.Stamp != "" && SafeName.IsMatch(f.File)).OrderBy(f => f.Stamp).LastOrDefault();
            if (newest.File == null)
                return "failure";
            return JsonConvert.SerializeObject(new
            {
                Version = DateTime.ParseExact(newest.Stamp, "yyyyMMddHHmm", CultureInfo.InvariantCulture).ToString("s"),
                Filename = newest.File,
                UpgradeURL = url.GetLeftPart(UriPartial.Authority) + "/upgrades/" + branch + "/" + newest.File
            });
        }
    }
}
