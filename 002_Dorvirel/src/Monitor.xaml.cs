/*
 * Fills MonlistView during construction with monitor modes from three native calls. Rows are
 * labelled "Active:", "Current:" or left unprefixed, depending on the call. Each call returns a
 * pointer to a contiguous block of MonitorResolution structs and passes the count back through an
 * out parameter. The loop copies each struct with Marshal.PtrToStructure and then steps the
 * pointer by the struct's marshalled size. A zero pointer logs a failure and moves on to the next
 * call. Any exception skips the remaining calls and is logged, and rows already added stay in the
 * list.
 */
using System;
using System.Windows.Controls;

namespace Dorvirel
{
    public partial class Monitor
    {
        public Monitor()
        {
            InitializeComponent();
            try
            {
                // The count is an out parameter, so the callee must assign it and never reads the
                // 2000. The loop runs for whatever count the call returns.
                int size = 2000;
                Logger.Log("Monitor: Getting monitor resolutions.");
                IntPtr resolutionPtr = MonitorFunctions.GetCurrentMonitorSettings(out size);
                if (resolutionPtr != IntPtr.Zero)
                {
                    MonitorResolution[] resolutions = new MonitorResolution[size];
                    for (int i = 0; i < size; i++)
                    {

                        resolutions[i] = (MonitorResolution)System.Runtime.InteropServices.Marshal.PtrToStructure(resolutionPtr, typeof(MonitorResolution));
                        // This step must equal the native element size. If MonitorResolution's
                        // managed layout differs, every entry after the first is read from the
                        // wrong offset.
                        resolutionPtr += System.Runtime.InteropServices.Marshal.SizeOf(typeof(MonitorResolution));
                        // Rows are anonymous objects, so the list view's columns must bind to the
                        // property names Name, Width, Height and RefreshRate.
                        MonlistView.Items.Add(new { Name = "Active:" + resolutions[i].description, Width = resolutions[i].width, Height = resolutions[i].height, RefreshRate = resolutions[i].refreshRate });
                    }
                }
                else
                {
                    Logger.Log("Failed to retrieve monitor resolutions.");
                }

                size = 2000;
                resolutionPtr = MonitorFunctions.GetCurrentMonitorRez(out size);
                if (resolutionPtr != IntPtr.Zero)
                {
                    MonitorResolution[] resolutions = new MonitorResolution[size];
                    for (int i = 0; i < size; i++)
                    {

                        resolutions[i] = (MonitorResolution)System.Runtime.InteropServices.Marshal.PtrToStructure(resolutionPtr, typeof(MonitorResolution));
                        resolutionPtr += System.Runtime.InteropServices.Marshal.SizeOf(typeof(MonitorResolution));
                        MonlistView.Items.Add(new { Name = "Current:" + resolutions[i].description, Width = resolutions[i].width, Height = resolutions[i].height, RefreshRate = resolutions[i].refreshRate });
                    }
                }
                else
                {
                    Logger.Log("Failed to retrieve monitor resolutions.");
                }

                size = 2000;
                resolutionPtr = MonitorFunctions.GetMonitorRez(out size);
                if (resolutionPtr != IntPtr.Zero)
                {
                    MonitorResolution[] resolutions = new MonitorResolution[size];
                    for (int i = 0; i < size; i++)
                    {

                        resolutions[i] = (MonitorResolution)System.Runtime.InteropServices.Marshal.PtrToStructure(resolutionPtr, typeof(MonitorResolution));
                        resolutionPtr += System.Runtime.InteropServices.Marshal.SizeOf(typeof(MonitorResolution));
                        MonlistView.Items.Add(new { Name = resolutions[i].description, Width = resolutions[i].width, Height = resolutions[i].height, RefreshRate = resolutions[i].refreshRate });
                    }
                }
                else
                {
                    Logger.Log("Failed to retrieve monitor resolutions.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Monitor: " + ex.Message);
            }
        }

        private void MonlistView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
