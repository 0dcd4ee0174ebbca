// Stands in for Telerik's WPF chart (RadCartesianChart with scatter series, linear and logarithmic axes and
// custom annotations): a control that holds its series, points, axes and annotations, and draws them plainly
// (axes with their range and title, one polyline or dot set per series, annotation text at its point).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Charting
{
    public class ScatterDataPoint
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class CartesianAxis
    {
        private object _title;
        private bool _showLabels = true;

        internal RadCartesianChart Owner { get; set; }

        public object Title
        {
            get => _title;
            set
            {
                _title = value;
                Owner?.InvalidateVisual();
            }
        }

        public bool ShowLabels
        {
            get => _showLabels;
            set
            {
                _showLabels = value;
                Owner?.InvalidateVisual();
            }
        }

        /// <summary>Maps a data value onto the axis scale (identity or log10); NaN when the value can't be shown.</summary>
        internal abstract double Scale(double value);

        internal abstract double Unscale(double value);
    }

    public class LinearAxis : CartesianAxis
    {
        internal override double Scale(double value) => value;

        internal override double Unscale(double value) => value;
    }

    public class LogarithmicAxis : CartesianAxis
    {
        internal override double Scale(double value) => value > 0 ? Math.Log10(value) : double.NaN;

        internal override double Unscale(double value) => Math.Pow(10, value);
    }

    public abstract class CartesianSeries
    {
        protected CartesianSeries()
        {
            DataPoints.CollectionChanged += (s, e) => Owner?.InvalidateVisual();
        }

        internal RadCartesianChart Owner { get; set; }

        public ObservableCollection<ScatterDataPoint> DataPoints { get; } = new ObservableCollection<ScatterDataPoint>();
    }

    public class ScatterLineSeries : CartesianSeries
    {
        public Brush Stroke { get; set; }
    }

    public class ScatterPointSeries : CartesianSeries
    {
        public DataTemplate PointTemplate { get; set; }
    }

    public class CartesianCustomAnnotation
    {
        public object HorizontalValue { get; set; }
        public object VerticalValue { get; set; }
        public object Content { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 12;
    }
}

namespace Telerik.Windows.Controls
{
    public class RadCartesianChart : Control
    {
        private const double Left = 60, Bottom = 40, Top = 10, Right = 15;
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.Goldenrod, Brushes.Purple };

        private CartesianAxis _horizontalAxis = new LinearAxis();
        private CartesianAxis _verticalAxis = new LinearAxis();
        private double _horizontalZoomRangeStart;

        public RadCartesianChart()
        {
            _horizontalAxis.Owner = _verticalAxis.Owner = this;
            Series.CollectionChanged += OnSeriesChanged;
            Annotations.CollectionChanged += (s, e) => InvalidateVisual();
        }

        public ObservableCollection<CartesianSeries> Series { get; } = new ObservableCollection<CartesianSeries>();

        public ObservableCollection<CartesianCustomAnnotation> Annotations { get; } = new ObservableCollection<CartesianCustomAnnotation>();

        public CartesianAxis HorizontalAxis
        {
            get => _horizontalAxis;
            set
            {
                _horizontalAxis = value;
                if (value != null)
                    value.Owner = this;
                InvalidateVisual();
            }
        }

        public CartesianAxis VerticalAxis
        {
            get => _verticalAxis;
            set
            {
                _verticalAxis = value;
                if (value != null)
                    value.Owner = this;
                InvalidateVisual();
            }
        }

        /// <summary>Fraction (0..1) of the horizontal range at which the view starts.</summary>
        public double HorizontalZoomRangeStart
        {
            get => _horizontalZoomRangeStart;
            set
            {
                _horizontalZoomRangeStart = value;
                InvalidateVisual();
            }
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (CartesianSeries series in e.NewItems)
                    series.Owner = this;
            InvalidateVisual();
        }

        private static bool Range(IEnumerable<double> values, out double min, out double max)
        {
            var list = values.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
            min = list.Count > 0 ? list.Min() : 0;
            max = list.Count > 0 ? list.Max() : 1;
            if (max == min)
            {
                min -= 0.5;
                max += 0.5;
            }
            return list.Count > 0;
        }

        private FormattedText Text(string text, double size, Brush brush)
        {
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), size, brush ?? Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        protected override void OnRender(DrawingContext dc)
        {
            var size = RenderSize;
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(size));
            var plot = new Rect(Left, Top, Math.Max(1, size.Width - Left - Right), Math.Max(1, size.Height - Top - Bottom));
            var hAxis = HorizontalAxis ?? new LinearAxis();
            var vAxis = VerticalAxis ?? new LinearAxis();
            var points = Series.SelectMany(s => s.DataPoints).ToList();
            Range(points.Select(p => hAxis.Scale(p.XValue)), out var xMin, out var xMax);
            Range(points.Select(p => vAxis.Scale(p.YValue)), out var yMin, out var yMax);
            xMin += (xMax - xMin) * Math.Max(0, Math.Min(1, HorizontalZoomRangeStart));

            Point Map(double x, double y) => new Point(
                plot.Left + (hAxis.Scale(x) - xMin) / (xMax - xMin) * plot.Width,
                plot.Bottom - (vAxis.Scale(y) - yMin) / (yMax - yMin) * plot.Height);

            var axisPen = new Pen(Foreground ?? Brushes.Black, 1);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.TopLeft);
            dc.DrawText(Text(hAxis.Unscale(xMin).ToString("G4"), 10, Foreground), new Point(plot.Left, plot.Bottom + 2));
            var xMaxText = Text(hAxis.Unscale(xMax).ToString("G4"), 10, Foreground);
            dc.DrawText(xMaxText, new Point(plot.Right - xMaxText.Width, plot.Bottom + 2));
            if (vAxis.ShowLabels)
            {
                var yMinText = Text(vAxis.Unscale(yMin).ToString("G4"), 10, Foreground);
                var yMaxText = Text(vAxis.Unscale(yMax).ToString("G4"), 10, Foreground);
                dc.DrawText(yMinText, new Point(plot.Left - yMinText.Width - 3, plot.Bottom - yMinText.Height));
                dc.DrawText(yMaxText, new Point(plot.Left - yMaxText.Width - 3, plot.Top));
            }
            var hTitle = Text(hAxis.Title?.ToString(), 12, Foreground);
            dc.DrawText(hTitle, new Point(plot.Left + (plot.Width - hTitle.Width) / 2, plot.Bottom + 18));
            var vTitle = Text(vAxis.Title?.ToString(), 12, Foreground);
            dc.PushTransform(new RotateTransform(-90, 0, 0));
            dc.DrawText(vTitle, new Point(-(plot.Top + (plot.Height + vTitle.Width) / 2), 2));
            dc.Pop();

            dc.PushClip(new RectangleGeometry(plot));
            var index = 0;
            foreach (var series in Series)
            {
                var brush = (series as ScatterLineSeries)?.Stroke ?? Palette[index++ % Palette.Length];
                var mapped = series.DataPoints
                    .Select(p => Map(p.XValue, p.YValue))
                    .Where(p => !double.IsNaN(p.X) && !double.IsNaN(p.Y))
                    .ToList();
                if (series is ScatterPointSeries)
                {
                    foreach (var p in mapped)
                        dc.DrawEllipse(Brushes.Navy, null, p, 6, 6);
                }
                else if (mapped.Count > 1)
                {
                    var geometry = new StreamGeometry();
                    using (var g = geometry.Open())
                    {
                        g.BeginFigure(mapped[0], false, false);
                        g.PolyLineTo(mapped.Skip(1).ToList(), true, false);
                    }
                    dc.DrawGeometry(null, new Pen(brush, 2), geometry);
                }
            }
            dc.Pop();

            foreach (var annotation in Annotations)
            {
                var at = Map(Convert.ToDouble(annotation.HorizontalValue, CultureInfo.InvariantCulture),
                    Convert.ToDouble(annotation.VerticalValue, CultureInfo.InvariantCulture));
                if (!double.IsNaN(at.X) && !double.IsNaN(at.Y))
                    dc.DrawText(Text(annotation.Content?.ToString(), annotation.FontSize, annotation.Foreground), at);
            }
        }
    }
}
