/*
 * Exposes the gauge's range (low and high), current value, two text labels and two averages as
 * dependency properties so hosts can set or bind them, and the control's own XAML reads them
 * through the DataContext set in the constructor. Defaults are low 0, high 100, value 100, empty
 * labels and averages of 0.0, so a gauge placed with no settings shows its value equal to its high
 * end.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorvirel
{
	/// <summary>
	/// Interaction logic for GaugeUserControl.xaml
	/// </summary>
	public partial class GaugeUserControl : UserControl
	{
		public int GaugeLowValue
		{
			get { return (int)GetValue(GaugeLowValueProperty); }
			set { SetValue(GaugeLowValueProperty, value); }
		}

		public int GaugeHighValue
		{
			get { return (int)GetValue(GaugeHighValueProperty); }
			set { SetValue(GaugeHighValueProperty, value); }
		}

		/// <summary>
		/// Registered as int, so a bound double source is converted by WPF binding; the getter
		/// casts straight to int and needs the stored value to be an int.
		/// </summary>
		public int GaugeValue
		{
			get { return (int)GetValue(GaugeValueProperty); }
			set { SetValue(GaugeValueProperty, value);  }
		}
		
		public string GaugeLabel
		{
			get { return (string)GetValue(GaugeLabelProperty); }
			set { SetValue(GaugeLabelProperty, value); }
		}

		public string GaugeUnitLabel
		{
			get { return (string)GetValue(GaugeUnitLabelProperty); }
			set { SetValue(GaugeUnitLabelProperty, value); }
		}

		/// <summary>
		/// Unlike the int range and value, the two averages are doubles, so a value such as 42.5
		/// keeps its fraction.
		/// </summary>
		public double MyAverage
		{ 
			get { return (double)GetValue(MyAverageProperty); } 
			set { SetValue(MyAverageProperty, value); }
		}

		public double CompAverage
		{
			get { return (double) GetValue(CompAverageProperty); } 
			set { SetValue(CompAverageProperty, value); }
		}

		public GaugeUserControl()
		{
			// InitializeComponent must run first, since LayoutRoot is only assigned once the XAML
			// has loaded.
			InitializeComponent();
			// Bindings in the control's own XAML resolve against these properties; the control's own
			// DataContext stays inherited, so a host's bindings resolve against its view model.
			LayoutRoot.DataContext = this;
		}

		/// <summary>
		/// Each property is registered under its wrapper name, so the XAML bindings find it.
		/// </summary>
		public static readonly DependencyProperty GaugeLowValueProperty =
			DependencyProperty.Register("GaugeLowValue", typeof(int), typeof(GaugeUserControl), new PropertyMetadata(0));

		/// <summary>
		/// Default 100 matches the GaugeValue default, so before anything is set the value sits at
		/// the top of a 0 to 100 range.
		/// </summary>
		public static readonly DependencyProperty GaugeHighValueProperty =
			DependencyProperty.Register("GaugeHighValue", typeof(int), typeof(GaugeUserControl), new PropertyMetadata(100));

		public static readonly DependencyProperty GaugeValueProperty =
			DependencyProperty.Register("GaugeValue", typeof(int), typeof(GaugeUserControl), new PropertyMetadata(100));

		public static readonly DependencyProperty GaugeLabelProperty =
			DependencyProperty.Register("GaugeLabel", typeof(string), typeof(GaugeUserControl), new PropertyMetadata("")); 

		public static readonly DependencyProperty GaugeUnitLabelProperty =
			DependencyProperty.Register("GaugeUnitLabel", typeof(string), typeof(GaugeUserControl), new PropertyMetadata(""));

		public static readonly DependencyProperty MyAverageProperty =
			DependencyProperty.Register("MyAverage", typeof(double), typeof(GaugeUserControl), new PropertyMetadata(0.0));

		public static readonly DependencyProperty CompAverageProperty =
			DependencyProperty.Register("CompAverage", typeof(double), typeof(GaugeUserControl), new PropertyMetadata(0.0));
	}
}
