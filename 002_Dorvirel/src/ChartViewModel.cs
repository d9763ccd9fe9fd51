/*
 * Holds three chart series, for latency, CPU utilization and GPU utilization, as LiveCharts
 * ChartValues. Bound charts can read these series. Each setter raises PropertyChanged with its
 * property's name, so assigning a new collection makes bindings switch to it. Only assigning
 * through the setters goes through these notifications. Changing the contents of an existing
 * collection does not.
 */
using LiveCharts;
using System.Runtime.CompilerServices;

namespace Dorvirel

{
    public class ChartViewModel : System.ComponentModel.INotifyPropertyChanged

    {



        private ChartValues<double> latencyDataPoints;



        private ChartValues<double> cpuUtilizationDataPoints;



        private ChartValues<double> gpuUtilizationDataPoints;



        public ChartViewModel()

        {

            // Each series starts with ten literal values, so all three charts begin with the same
            // number of points.
            latencyDataPoints = new ChartValues<double> { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

            cpuUtilizationDataPoints = new ChartValues<double> { 20, 30, 40, 50, 60, 70, 80, 90, 95, 100 };

            gpuUtilizationDataPoints = new ChartValues<double> { 30, 40, 50, 60, 70, 80, 90, 95, 100, 100 };

        }



        public ChartValues<double> LatencyDataPoints

        {

            get { return latencyDataPoints; }

            set

            {

                latencyDataPoints = value;

                // The name is passed as a string, so renaming the property without changing this
                // string stops bindings from refreshing.
                OnPropertyChanged("LatencyDataPoints");

            }

        }



        public ChartValues<double> CpuUtilizationDataPoints

        {

            get { return cpuUtilizationDataPoints; }

            set

            {

                cpuUtilizationDataPoints = value;

                OnPropertyChanged("CpuUtilizationDataPoints");

            }

        }



        public ChartValues<double> GpuUtilizationDataPoints

        {

            get { return gpuUtilizationDataPoints; }

            set

            {

                gpuUtilizationDataPoints = value;

                OnPropertyChanged("GpuUtilizationDataPoints");

            }

        }



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



        /// <summary>
        /// CallerMemberName fills the name only when the method is called from inside a member with
        /// no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)

        {

            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        }

    }

}
