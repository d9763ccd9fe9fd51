using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dorvirel
{
	/// <summary>
	/// Draws two radial tick marks on a circular gauge. The base Shape draws nothing, and all
	/// drawing happens in OnRender.
	/// </summary>
	public class GaugeMarkersOverlay : Shape
	{
		public static readonly DependencyProperty MinValueProperty =
		   DependencyProperty.Register("MinValue", typeof(double), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(0.0, UpdateMarkers));

		public double MinValue
		{
			get
			{
				return (double)GetValue(MinValueProperty);
			}
			set
			{
				SetValue(MinValueProperty, value);
			}
		}

		public static readonly DependencyProperty MaxValueProperty =
		   DependencyProperty.Register("MaxValue", typeof(double), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(90.0, UpdateMarkers));

		public double MaxValue
		{
			get
			{
				return (double)GetValue(MaxValueProperty);
			}
			set
			{
				SetValue(MaxValueProperty, value);
			}
		}

		public static readonly DependencyProperty Marker1ValueProperty =
		   DependencyProperty.Register("Marker1Value", typeof(double), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(0.0, UpdateMarkers));

		public double Marker1Value
		{
			get
			{
				return (double)GetValue(Marker1ValueProperty);
			}
			set
			{
				SetValue(Marker1ValueProperty, value);
			}
		}

		public static readonly DependencyProperty Marker2ValueProperty =
		   DependencyProperty.Register("Marker2Value", typeof(double), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(0.0, UpdateMarkers));

		public double Marker2Value
		{
			get
			{
				return (double)GetValue(Marker2ValueProperty);
			}
			set
			{
				SetValue(Marker2ValueProperty, value);
			}
		}

		public static readonly DependencyProperty DirectionProperty =
		   DependencyProperty.Register("Direction", typeof(SweepDirection), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(SweepDirection.Clockwise, UpdateMarkers));

		public SweepDirection Direction
		{
			get
			{
				return (SweepDirection)GetValue(DirectionProperty);
			}
			set
			{
				SetValue(DirectionProperty, value);
			}
		}

		public static readonly DependencyProperty OriginRotationDegreesProperty =
		  DependencyProperty.Register("OriginRotationDegrees", typeof(double), typeof(GaugeMarkersOverlay), new UIPropertyMetadata(90.0, UpdateMarkers));

		public double OriginRotationDegrees
		{
			get
			{
				return (double)GetValue(OriginRotationDegreesProperty);
			}
			set
			{
				SetValue(OriginRotationDegreesProperty, value);
			}
		}

		#region Protected methods

		/// <summary>
		/// Shared change callback for the value properties. It forces OnRender to run again with
		/// the new values.
		/// </summary>
		protected static void UpdateMarkers(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GaugeMarkersOverlay marker = d as GaugeMarkersOverlay;
			marker.InvalidateVisual();
		}

		#endregion

		#region Shape Methods

		/// <summary>
		/// Empty geometry keeps Shape from drawing a path of its own.
		/// </summary>
		protected override Geometry DefiningGeometry
		{
			get
			{
				return Geometry.Empty;
			}
		}
		#endregion

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			var centre_x = RenderSize.Width / 2.0;
			var centre_y = RenderSize.Height / 2.0;
			var point1 = GetPointOnArc(Marker1Value, MinValue, MaxValue, Direction);
			var point2 = GetPointOnArc(Marker2Value, MinValue, MaxValue, Direction);

			// Each tick starts 13 units beyond its arc point, away from the centre. It then runs
			// 35 units back toward the centre, so it is 48 long and ends 35 inside the arc.
			var p1d1 = ExtendLine(centre_x, centre_y, point1.X, point1.Y, 13);
			var p2d1 = ExtendLine(centre_x, centre_y, point2.X, point2.Y, 13);
			var p1d2 = ExtendLine(p1d1.X, p1d1.Y, point1.X, point1.Y, 35);
			var p2d2 = ExtendLine(p2d1.X, p2d1.Y, point2.X, point2.Y, 35);

			Pen pen2 = new Pen
			{
				Thickness = 15,
				Brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B4E5A2"))
			};

			Pen pen3 = new Pen
			{
				Thickness = 15,
				Brush = Brushes.DarkGray
			};


			// Marker 2 is drawn last, so it covers marker 1 when both values are equal.
			drawingContext.DrawLine(pen2, p1d2, p1d1);
			drawingContext.DrawLine(pen3, p2d2, p2d1);
		}

		/// <summary>
		/// Extends a line by a given length.
		/// </summary>
		/// <param name="startX">Start X-coordinate.</param>
		/// <param name="startY">Start Y-coordinate.</param>
		/// <param name="endX">End X-coordinate.</param>
		/// <param name="endY">End Y-coordinate.</param>
		/// <param name="length">Length to extend the line.</param>
		/// <returns>The new endpoint of the extended line.</returns>
		private Point ExtendLine(double startX, double startY, double endX, double endY, double length)
		{
			// Calculate the angle of the original line
			double angle = Math.Atan2(endY - startY, endX - startX);

			// Calculate the new endpoint based on the extended length
			double newEndX = endX + length * Math.Cos(angle);
			// If start equals end, Math.Atan2(0,0) is 0 and the point moves along +x.
			double newEndY = endY + length * Math.Sin(angle);

			// Return the new endpoint as a Point object
			return new Point(newEndX, newEndY);
		}

		/// <summary>
		/// Maps a value to a point on an ellipse inset by StrokeThickness and centred on the render
		/// centre. The angle is measured from MinValue. With MaxValue 90, MinValue 0 and rotation
		/// 90, a value of 45 lands near 270 degrees.
		/// </summary>
		private Point GetPointOnArc(double value, double minValue, double maxValue, SweepDirection sweep)
		{
			// given an arc at origin radius rotate value degrees and get the
			// point on the arc that is at radius degrees

			// 359.999 is the max arc for the graph
			double sweepAngle = 359.999 * ((value - minValue) / (maxValue - minValue));
			// get the rotate amount
			double angle = sweepAngle + OriginRotationDegrees;
			// convert to radians
			double radAngle = angle * (Math.PI / 180);

			// Subtracting StrokeThickness keeps the points inside the control's bounds.
			var radius_x = (RenderSize.Width - StrokeThickness) / 2.0;
			var radius_y = (RenderSize.Height - StrokeThickness) / 2.0;

			var x = RenderSize.Width / 2.0 + (radius_x * Math.Cos(radAngle));
			var y = radius_y * Math.Sin(radAngle);

			// WPF's y axis points down, so adding the sine runs clockwise on screen.
			// Counterclockwise mirrors it about the centre. At value 0 with rotation 90, clockwise
			// gives the bottom centre and counterclockwise gives the top.
			if (sweep == SweepDirection.Counterclockwise)
			{
				y = RenderSize.Height / 2.0 - y;
			}
			else
			{
				y = RenderSize.Height / 2.0 + y;
			}

			return new Point(x, y);
		}

	}
}
