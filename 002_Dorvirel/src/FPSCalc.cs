using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Diagnostics.Tracing;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Session;

namespace Dorvirel
{
    /// <summary>
    /// Frames per second of each process, counted from the DXGI and D3D9 present events of an ETW
    /// session; the same session counts each process's TCP bytes from the kernel TCP/IP events.
    /// Needs Windows and administrator rights; the service starts and stops it.
    /// </summary>
    class FPSCalc
    {
        public const string SessionName = "NorleVioFPS";
        private static readonly Guid DxgiProvider = new Guid("CA11C036-0102-4A2D-A6AD-F03CFED5D3C9");
        private static readonly Guid D3D9Provider = new Guid("783ACA0A-790E-4D7F-8451-AA850511C6B9");
        private const int DxgiPresentStart = 42;
        private const int D3D9PresentStart = 1;

        private readonly object lockObj = new object();
        private readonly Dictionary<int, int> presents = new Dictionary<int, int>();
        private readonly Dictionary<int, DateTime> lastRead = new Dictionary<int, DateTime>();
        private readonly Dictionary<int, long> bytesSent = new Dictionary<int, long>();
        private readonly Dictionary<int, long> bytesReceived = new Dictionary<int, long>();
        private TraceEventSession session;
        private DateTime startTime;

        public void Start()
        {
            if (session != null) return;
            startTime = DateTime.Now;
            session = new TraceEventSession(SessionName) { StopOnDispose = true };
            // The kernel provider has to be enabled before the others.
            session.EnableKernelProvider(KernelTraceEventParser.Keywords.NetworkTCPIP);
            session.EnableProvider(DxgiProvider);
            session.EnableProvider(D3D9Provider);
            session.Source.Kernel.TcpIpSend += data => Add(bytesSent, data.ProcessID, data.size);
            session.Source.Kernel.TcpIpSendIPV6 += data => Add(bytesSent, data.ProcessID, data.size);
            session.Source.Kernel.TcpIpRecv += data => Add(bytesReceived, data.ProcessID, data.size);
            session.Source.Kernel.TcpIpRecvIPV6 += data => Add(bytesReceived, data.ProcessID, data.size);
            session.Source.AllEvents += OnEvent;
            TraceEventSession started = session;
            new Thread(() =>
            {
                try
                {
                    started.Source.Process();
                }
                catch (Exception ex)
                {
                    Logger.Log("FPSCalc: " + ex.Message);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            session?.Dispose();
            session = null;
        }

        private void OnEvent(TraceEvent data)
        {
            if (((int)data.ID == DxgiPresentStart && data.ProviderGuid == DxgiProvider) ||
                ((int)data.ID == D3D9PresentStart && data.ProviderGuid == D3D9Provider))
            {
                lock (lockObj)
                {
                    presents.TryGetValue(data.ProcessID, out int count);
                    presents[data.ProcessID] = count + 1;
                }
            }
        }

        private void Add(Dictionary<int, long> totals, int pid, long bytes)
        {
            lock (lockObj)
            {
                totals.TryGetValue(pid, out long total);
                totals[pid] = total + bytes;
            }
        }

        /// <summary>
        /// The process's frames per second since the previous call for it (or since Start).
        /// </summary>
        public int GetFPS(int pid)
        {
            lock (lockObj)
            {
                DateTime now = DateTime.Now;
                if (!presents.TryGetValue(pid, out int count)) count = 0;
                if (!lastRead.TryGetValue(pid, out DateTime since)) since = startTime;
                presents[pid] = 0;
                lastRead[pid] = now;
                double seconds = (now - since).TotalSeconds;
                return seconds > 0 ? (int)Math.Round(count / seconds) : 0;
            }
        }

        /// <summary>
        /// The TCP bytes the process sent and received since the previous call for it.
        /// </summary>
        public void GetNetworkBytes(int pid, out long sent, out long received)
        {
            lock (lockObj)
            {
                bytesSent.TryGetValue(pid, out sent);
                bytesReceived.TryGetValue(pid, out received);
                bytesSent.Remove(pid);
                bytesReceived.Remove(pid);
            }
        }
    }
}
