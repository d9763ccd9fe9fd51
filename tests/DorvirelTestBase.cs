using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dorvirel;

namespace Norlevio.Tests
{
    /// <summary>
    /// Runs a Dorvirel test in a fresh temporary current directory, where the app keeps its settings and data;
    /// on request with the data service and the stand-in cloud server on a free loopback port. The test
    /// command sets MONO_IOMAP=all, so the app's paths written as current directory + "\\name" name files in it.
    /// </summary>
    public abstract class DorvirelTest : IDisposable
    {
        static readonly string CloudExe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../stubs/CloudServer/bin/Debug/net48/CloudServer.exe"));
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "norlevio-" + Guid.NewGuid().ToString("N"))).FullName;
        protected readonly string Dir;
        protected string CloudData;
        Process cloud;
        PCLabsMain service;
        protected PCLabsMain Service => service;

        protected DorvirelTest()
        {
            Dir = Directory.CreateDirectory(Path.Combine(root, "cwd")).FullName;
            Environment.CurrentDirectory = Dir;
        }

        /// <summary>A setting file where the app reads it: current directory + "\\" + name.</summary>
        protected void WriteSetting(string name, string text) => File.WriteAllText(Dir + "\\" + name, text);

        /// <summary>Starts the stand-in cloud with an empty data folder and points cloudserver.txt at it.</summary>
        protected void StartCloud()
        {
            CloudData = Directory.CreateDirectory(Path.Combine(root, "cloud")).FullName;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            cloud = Process.Start(new ProcessStartInfo("mono", $"\"{CloudExe}\" {port} \"{CloudData}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            cloud.OutputDataReceived += (s, e) => { };
            cloud.BeginOutputReadLine();
            for (int i = 0; ; i++)
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (i < 200 && !cloud.HasExited) { Thread.Sleep(100); }
            File.WriteAllText(Path.Combine(Dir, "cloudserver.txt"), "http://127.0.0.1:" + port);
        }

        /// <summary>What the cloud stored of a request, oldest first, for every machine.</summary>
        protected string[] CloudReceived(string request) =>
            Directory.GetDirectories(CloudData).Select(d => Path.Combine(d, request)).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d).OrderBy(f => f)).Select(File.ReadAllText).ToArray();

        /// <summary>Starts the data service as the app does and connects to it.</summary>
        protected void StartService()
        {
            service = new PCLabsMain();
            service.OnStart();
            for (int i = 0; !ServiceInterface.ConnectToService(); i++)
                if (i == 10) throw new TimeoutException("the service pipe did not open");
        }

        protected void StopService()
        {
            service?.OnStop();
            service = null;
        }

        public virtual void Dispose()
        {
            StopService();
            Environment.CurrentDirectory = oldDir;
            if (cloud != null)
            {
                try { cloud.Kill(); } catch (InvalidOperationException) { }
                cloud.WaitForExit(10000);
                cloud.Dispose();
            }
            Directory.Delete(root, true);
        }
    }
}
