// Stand-in for OxyPlot.Wpf's PlotView (OxyPlot.Wpf is not served): a plain control that holds the plot model; it renders nothing.
using System.Windows.Controls;

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public PlotModel Model { get; set; }
    }
}
