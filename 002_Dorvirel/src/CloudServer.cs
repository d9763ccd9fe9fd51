using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Dorvirel
{
    /// <summary>
    /// Talks to the cloud: POST {address}/{request} with the JSON body {GUID, Data}; the reply body
    /// is the answer. The address is the one line of cloudserver.txt in the current directory.
    /// </summary>
    public static class CloudServer
    {
        private static readonly HttpClient client = new HttpClient();

        private static string GetAddress()
        {
            string setting = Path.Combine(Directory.GetCurrentDirectory(), "cloudserver.txt");
            if (File.Exists(setting))
                return File.ReadAllText(setting).Trim().TrimEnd('/');
            return "";
        }

        /// <summary>
        /// Returns ("success", reply) or ("failure", "failure"). Without waitForResponse the reply
        /// body is not read and comes back empty.
        /// </summary>
        public static (string result, string response) SendGenericRequest(string guid, string request, string data, bool waitForResponse)
        {
            string address = GetAddress();
            if (address == "")
            {
                Logger.Log("SendGenericRequest " + request + ": no cloud server set in cloudserver.txt");
                return ("failure", "failure");
            }

            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, address + "/" + request);
                message.Content = new StringContent(JsonConvert.SerializeObject(new { GUID = guid, Data = data }), Encoding.UTF8, "application/json");
                HttpCompletionOption option = waitForResponse ? HttpCompletionOption.ResponseContentRead : HttpCompletionOption.ResponseHeadersRead;
                using (HttpResponseMessage reply = client.SendAsync(message, option).Result)
                {
                    if (!reply.IsSuccessStatusCode)
                    {
                        Logger.Log("SendGenericRequest " + request + ": cloud answered " + (int)reply.StatusCode);
                        return ("failure", "failure");
                    }
                    return ("success", waitForResponse ? reply.Content.ReadAsStringAsync().Result : "");
                }
            }
            catch (Exception e)
            {
                Logger.Log("SendGenericRequest " + request + ": " + (e.InnerException ?? e).Message);
                return ("failure", "failure");
            }
        }
    }
}
