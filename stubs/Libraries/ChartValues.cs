// Stand-in for LiveCharts' ChartValues<T> (LiveCharts is not served): a plain collection of chart points.
using System.Collections.ObjectModel;

namespace LiveCharts
{
    public class ChartValues<T> : Collection<T>
    {
    }
}
