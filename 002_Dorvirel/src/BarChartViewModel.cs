/*
 * Builds an OxyPlot PlotModel for a horizontal bar chart, with labels on a left category axis and
 * bar lengths on a hidden bottom value axis. Either constructor calls InitializeModel, which
 * creates the model, series and axes in one step.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Collections.Generic;

namespace Dorvirel
{
    public class BarChartViewModel
    {
        public PlotModel MyModel { get; private set; }

        public BarChartViewModel()
        {
            InitializeModel();
        }

        public BarChartViewModel(List<string> customLabels, List<double> customDataPoints)
        {
            InitializeModel(customLabels, customDataPoints);
        }

        /// <summary>
        /// Assigns a new MyModel on each call, discarding any earlier series and axes. Bars are
        /// paired with labels by position, so customLabels[0] names the bar for
        /// customDataPoints[0]. With null data points the series is empty. The single default color
        /// makes all bars the same color.
        /// </summary>
        public void InitializeModel(List<string> customLabels = null, List<double> customDataPoints = null)
        {
            MyModel = new PlotModel
            {
                PlotAreaBackground = OxyColors.Transparent,
                DefaultColors = new List<OxyColor> { OxyColor.Parse("#FF00B0FB") },
                TextColor = OxyColors.White,
                PlotAreaBorderColor = OxyColors.Transparent,
            };

            // Use default data points if custom ones are not provided
            List<double> dataPoints = customDataPoints ?? GetDefaultDataPoints();

            var barSeries = new BarSeries
            {
                ItemsSource = dataPoints.ConvertAll(value => new BarItem { Value = value }),
            };

            MyModel.Series.Add(barSeries);

            // Category axis for labels on the left
            MyModel.Axes.Add(new CategoryAxis
            {
                Position = AxisPosition.Left,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsZoomEnabled = false,
                ItemsSource = customLabels
            });

            // Hidden value axis at the bottom
            MyModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Bottom,
                IsAxisVisible = false,
                IsZoomEnabled = false,
            });
        }

        /// <summary>
        /// Returns an empty list, so a chart built without data has no bars.
        /// </summary>
        private List<double> GetDefaultDataPoints()
        {
            return new List<double>
            {
            };
        }
    }
}
