using System.Collections.Generic;

namespace Dorvirel
{
    /// <summary>
    /// Overview page: rows of views, each a gauge, a table row and a graph.
    /// </summary>
    class OverviewPageData
    {
        public List<List<View>> Views { get; set; }
    }

    class View
    {
        public GaugeData GaugeData { get; set; }
        public Table Table { get; set; }
        public double[] Graph { get; set; }
    }

    class GaugeData
    {
        public string Label { get; set; }
        public string Unit { get; set; }
        public string ValLabel { get; set; }
        public string MyAvgLabel { get; set; }
        public string CompAvgLabel { get; set; }
        public int LowVal { get; set; }
        public int HighVal { get; set; }
        public int Val { get; set; }
        public int MyAvg { get; set; }
        public int CompAvg { get; set; }
    }

    class Table
    {
        public int LastSession { get; set; }
        public int MyAvg { get; set; }
        public int CompAvg { get; set; }
    }

    /// <summary>
    /// Real Time page: a section per sensor topic, a subsection per sensor, and per-core values.
    /// </summary>
    class RealTimePageSection
    {
        public string SectionTitle { get; set; }
        public List<RealTimePageSubsection> Subsections { get; set; }
    }

    class RealTimePageSubsection
    {
        public string SubsectionTitle { get; set; }
        public string CurrentValue { get; set; }
        public string MaxValue { get; set; }
        public List<CoreInfo> SubValues { get; set; }
    }

    class CoreInfo
    {
        public string Name { get; set; }
        public string CurrentValue { get; set; }
        public string MaxValue { get; set; }
    }

    /// <summary>
    /// One sensor reading: Topic groups the sensors, Value is the current value and Max the
    /// highest seen.
    /// </summary>
    class SensorData
    {
        public string Topic { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Max { get; set; }
    }
}
