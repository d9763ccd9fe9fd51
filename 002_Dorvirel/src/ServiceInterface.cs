using System;
using System.IO;
using System.IO.Pipes;
using Newtonsoft.Json;

namespace Dorvirel
{
    /// <summary>
    /// One request line on the service pipe. The service writes a reply line (the response as a
    /// JSON string) only when WaitForResponse is set.
    /// </summary>
    internal class ServiceRequest
    {
        public string Command { get; set; }
        public string Data { get; set; }
        public bool WaitForResponse { get; set; }
    }

    /// <summary>
    /// The app's client of the data service (PCLabsMain), over the local named pipe "norlevio".
    /// Calls are serialised, so timers may call it from any thread.
    /// </summary>
    public static class ServiceInterface
    {
        public const string PipeName = "norlevio";
        private const int ConnectTimeoutMs = 2000;
        private static readonly object lockObj = new object();
        private static NamedPipeClientStream pipe;
        private static StreamReader reader;
        private static StreamWriter writer;

        public static bool ConnectToService()
        {
            lock (lockObj)
            {
                Disconnect();
                try
                {
                    pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
                    pipe.Connect(ConnectTimeoutMs);
                    reader = new StreamReader(pipe);
                    writer = new StreamWriter(pipe) { AutoFlush = true };
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Log("ServiceInterface.ConnectToService: " + ex.Message);
                    Disconnect();
                    return false;
                }
            }
        }

        public static bool GetDataFromService(string command, out string response)
        {
            return SendCommandToService(command, "", out response, true);
        }

        /// <summary>
        /// False when the service cannot be reached or answers "failure" (the command failed); the
        /// response is then "failure". With waitForResponse false no reply is read and response is "".
        /// </summary>
        public static bool SendCommandToService(string command, string data, out string response, bool waitForResponse)
        {
            response = "failure";
            string request = JsonConvert.SerializeObject(new ServiceRequest { Command = command, Data = data, WaitForResponse = waitForResponse });
            lock (lockObj)
            {
                // The second attempt reconnects when the pipe has gone.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    try
                    {
                        if ((pipe == null || !pipe.IsConnected) && !ConnectToService())
                            return false;
                        writer.WriteLine(request);
                        if (!waitForResponse)
                        {
                            response = "";
                            return true;
                        }
                        string line = reader.ReadLine();
                        if (line != null)
                        {
                            response = JsonConvert.DeserializeObject<string>(line);
                            return response != "failure";
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("ServiceInterface." + command + ": " + ex.Message);
                    }
                    Disconnect();
                }
            }
            return false;
        }

        private static void Disconnect()
        {
            pipe?.Dispose();
            pipe = null;
            reader = null;
            writer = null;
        }
    }
}
