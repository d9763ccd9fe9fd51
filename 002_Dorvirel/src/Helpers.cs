using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;

namespace Dorvirel
{
    public enum ActionType
    {
        Button,
        MoreInfo,
        Link
    }

    /// <summary>
    /// Reply of "getupgradeurl": build date of the upgrade, installer file name and its URL.
    /// </summary>
    class UpgradeInfo
    {
        public string Version { get; set; }
        public string Filename { get; set; }
        public string UpgradeURL { get; set; }
    }

    /// <summary>
    /// Beta feedback sent to the service as "sendcomment".
    /// </summary>
    class BetaComment
    {
        public string Comment { get; set; }
        public string Type { get; set; }
        public int Rating { get; set; }
        public string Email { get; set; }
        public string Version { get; set; }
        public string LogFile { get; set; }
    }

    internal static class ReadList
    {
        /// <summary>
        /// Reads a JSON array of strings; false when the file is missing or unreadable.
        /// </summary>
        public static bool GetList(string fileName, out List<string> list)
        {
            list = null;
            try
            {
                if (File.Exists(fileName))
                    list = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(fileName));
            }
            catch (Exception e)
            {
                Logger.Log("ReadList.GetList " + fileName + " Error: " + e.Message);
            }
            return list != null;
        }
    }

    /// <summary>
    /// Persists the policy name in privacy.txt. No file means None: the terms are not accepted.
    /// </summary>
    internal static class PrivacySetting
    {
        public static PrivacyPolicy GetPolicy()
        {
            string curr = System.IO.Directory.GetCurrentDirectory();

            if (File.Exists(curr + "\\privacy.txt") &&
                Enum.TryParse(File.ReadAllText(curr + "\\privacy.txt"), out PrivacyPolicy policy))
                return policy;

            return PrivacyPolicy.None;
        }

        public static void SetPolicy(PrivacyPolicy policy)
        {
            string curr = System.IO.Directory.GetCurrentDirectory();
            File.WriteAllText(curr + "\\privacy.txt", policy.ToString());
        }
    }

    internal static class FileMover
    {
        /// <summary>
        /// Downloads url to destinationPath; false (and logged) on any failure.
        /// </summary>
        public static bool DownloadFile(string url, string destinationPath)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    File.WriteAllBytes(destinationPath, client.GetByteArrayAsync(url).GetAwaiter().GetResult());
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Log("FileMover.DownloadFile " + url + " Error: " + e.Message);
                return false;
            }
        }
    }
}
