using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System;
using System.Management;
using NAudio.CoreAudioApi;
using Microsoft.Win32.TaskScheduler;
using Microsoft.Win32;
using System.Net.Http;
using Newtonsoft.Json;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;

namespace Dorvirel
{
    public partial class MainWindow : Window
    {
        static List<Suggestion> suggestions = new List<Suggestion>();
        /// <summary>
        /// Header of one group of real-time values.
        /// </summary>
        public struct RealTimeSection
        {
            public RealTimeSection(string sectionHeader)
            {
                SectionHeader = sectionHeader;
            }
            public string SectionHeader { get; }
        }
        /// <summary>
        /// One real-time value, held as display text next to its maximum.
        /// </summary>
        public struct RealTimeSectionValue
        {
            public RealTimeSectionValue(string title, string currentValue, string maxValue)
            {
                Title = title;
                CurrentValue = currentValue;
                MaxValue = maxValue;
            }
            public string Title { get; }
            public string CurrentValue { get; }
            public string MaxValue { get; }
        }
        /// <summary>
        /// Column and row titles and values for a table, kept as parallel arrays, so matching
        /// indexes describe the same cell.
        /// </summary>
        private class PGPTitles
        {
            public string[] coltitles { get; set; }
            public string[] cols { get; set; }
            public string[] rowtitles { get; set; }
            public string[] rows { get; set; }
            public PGPTitles(string[] coltitles, string[] cols, string[] rowtitles, string[] rows)
            { this.cols = cols; this.coltitles = coltitles; this.rows = rows; this.rowtitles = rowtitles;  }
        }
        public delegate bool EnumWindowProc(IntPtr hwnd, IntPtr lParam);
        static bool bIgnoreTimer = false;
        static KeySystemMetrics objKeySystemMetrics = null;
        static List<CompGameMetrics> currentcompstatsList = null;
        static int seed = 0;



    }
}
