// Stands in for Telerik's WPF diagram control (RadDiagram and its items): a plain canvas that really holds
// shapes, container shapes and connections between named connectors, with position, zoom, selection,
// dragging and drag-to-connect. The drawing is plain: boxes, connector dots and straight or curved links.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Diagrams.Core
{
    public enum ConnectionType
    {
        Bezier = 1
    }

    public interface IDiagramItem
    {
        string Name { get; set; }
        Point Position { get; set; }
    }

    public interface IShape : IDiagramItem
    {
        IContainerShape ParentContainer { get; set; }
    }

    public interface IContainerShape : IShape
    {
    }

    public interface IConnection : IDiagramItem
    {
        IShape Source { get; set; }
        IShape Target { get; set; }
        string SourceConnectorPosition { get; set; }
        string TargetConnectorPosition { get; set; }
        ConnectionType ConnectionType { get; set; }
        double BezierTension { get; set; }
    }
}

namespace Telerik.Windows
{
    public class RadRoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RadRoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }
}

namespace Telerik.Windows.Controls.Diagrams
{
    /// <summary>Base of every diagram item: a content control placed on the diagram at Position.</summary>
    public class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point), typeof(RadDiagramItem),
            new PropertyMetadata(new Point(), (d, e) => ((RadDiagramItem)d).OnPositionChanged((Point)e.OldValue, (Point)e.NewValue)));

        private bool _isSelected;

        public Point Position
        {
            get => (Point)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public RadDiagram Diagram { get; internal set; }

        public bool IsSelected
        {
            get => _isSelected;
            internal set
            {
                _isSelected = value;
                UpdateVisualStates();
                InvalidateVisual();
            }
        }

        protected virtual void OnPositionChanged(Point oldPosition, Point newPosition)
        {
            Canvas.SetLeft(this, newPosition.X);
            Canvas.SetTop(this, newPosition.Y);
            Diagram?.RefreshConnections();
            // A container's box encloses its children, so it is drawn again when one of them moves.
            ((this as IShape)?.ParentContainer as UIElement)?.InvalidateVisual();
        }

        /// <summary>Moves the item to its visual state; subclasses add their own states after this.</summary>
        protected virtual void UpdateVisualStates()
        {
            VisualStateManager.GoToState(this, IsSelected ? "Selected" : "Unselected", false);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == BackgroundProperty || e.Property == BorderBrushProperty)
                InvalidateVisual();
            if (e.Property == VisibilityProperty)
                ((this as IShape)?.ParentContainer as UIElement)?.InvalidateVisual();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Diagram?.RefreshConnections();
            ((this as IShape)?.ParentContainer as UIElement)?.InvalidateVisual();
        }
    }

    /// <summary>A named connection point of a shape; Offset is relative to the shape's size (0..1).</summary>
    public class RadDiagramConnector : Control
    {
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(Offset), typeof(Point), typeof(RadDiagramConnector), new PropertyMetadata(new Point()));

        public Point Offset
        {
            get => (Point)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public class ManipulationRoutedEventArgs : RoutedEventArgs
    {
        public ManipulationRoutedEventArgs(IConnection connection, IShape shape, RadDiagramConnector connector)
        {
            Connection = connection;
            Shape = shape;
            Connector = connector;
        }

        public IConnection Connection { get; }
        public IShape Shape { get; }
        public RadDiagramConnector Connector { get; }
    }

    public class DragRoutedEventArgs : RoutedEventArgs
    {
        public DragRoutedEventArgs(IEnumerable<IDiagramItem> items)
        {
            Items = items;
        }

        public IEnumerable<IDiagramItem> Items { get; }
    }

    public class PositionChangedRoutedEventArgs : RoutedEventArgs
    {
        public PositionChangedRoutedEventArgs(Point oldPosition, Point newPosition)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
        }

        public Point OldPosition { get; }
        public Point NewPosition { get; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>A shape with named connectors.</summary>
    public class RadDiagramShape : RadDiagramItem, IShape
    {
        private const double ConnectorRadius = 4;

        public RadDiagramShape()
        {
            Width = 150;
            Height = 30;
            Connectors = new ObservableCollection<RadDiagramConnector>();
            Connectors.CollectionChanged += (s, e) => InvalidateVisual();
        }

        public ObservableCollection<RadDiagramConnector> Connectors { get; }

        public IContainerShape ParentContainer { get; set; }

        /// <summary>Where the named connector sits, in diagram coordinates; the shape's centre when no connector has that name.</summary>
        public Point GetConnectorPoint(string connectorName)
        {
            var connector = Connectors.FirstOrDefault(c => c.Name == connectorName);
            var offset = connector?.Offset ?? new Point(0.5, 0.5);
            return new Point(Position.X + offset.X * ActualWidth, Position.Y + offset.Y * ActualHeight);
        }

        /// <summary>The visible connector within reach of a point given in the shape's own coordinates, or null.</summary>
        public RadDiagramConnector ConnectorAt(Point local, double reach)
        {
            return Connectors
                .Where(c => c.Visibility == Visibility.Visible)
                .Select(c => new { c, d = (new Point(c.Offset.X * ActualWidth, c.Offset.Y * ActualHeight) - local).Length })
                .Where(x => x.d <= reach)
                .OrderBy(x => x.d)
                .Select(x => x.c)
                .FirstOrDefault();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var pen = new Pen(IsSelected ? Brushes.DodgerBlue : (BorderBrush ?? Brushes.Gray), IsSelected ? 2 : 1);
            dc.DrawRectangle(Background ?? Brushes.Transparent, pen, new Rect(RenderSize));
            foreach (var connector in Connectors.Where(c => c.Visibility == Visibility.Visible))
                dc.DrawEllipse(Brushes.White, new Pen(Brushes.DimGray, 1),
                    new Point(connector.Offset.X * ActualWidth, connector.Offset.Y * ActualHeight), ConnectorRadius, ConnectorRadius);
        }
    }

    /// <summary>A shape that holds other shapes in Items; they move with it.</summary>
    public class RadDiagramContainerShape : RadDiagramShape, IContainerShape
    {
        private const double HeaderHeight = 22;

        public RadDiagramContainerShape()
        {
            Items = new ObservableCollection<object>();
            Items.CollectionChanged += OnItemsChanged;
            // The header (Content) is drawn as text above the children, not by a template.
            Template = new ControlTemplate(typeof(RadDiagramContainerShape));
        }

        public ObservableCollection<object> Items { get; }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            InvalidateVisual();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<IShape>())
                {
                    item.ParentContainer = null;
                    Diagram?.Detach(item as RadDiagramItem);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<IShape>())
                {
                    item.ParentContainer = this;
                    if (Diagram != null && item is RadDiagramItem diagramItem)
                        Diagram.Attach(diagramItem);
                }
            }
            InvalidateVisual();
        }

        protected override void OnPositionChanged(Point oldPosition, Point newPosition)
        {
            var delta = newPosition - oldPosition;
            if (delta.X != 0 || delta.Y != 0)
            {
                foreach (var item in Items.OfType<IDiagramItem>())
                    item.Position += delta;
            }
            base.OnPositionChanged(oldPosition, newPosition);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The box encloses every visible child, with a header band above them that shows Content.
            var bounds = new Rect(RenderSize);
            foreach (var child in Items.OfType<RadDiagramItem>().Where(c => c.Visibility == Visibility.Visible))
                bounds.Union(new Rect(child.Position - (Vector)Position, child.RenderSize));
            bounds.Inflate(4, 4);
            bounds = new Rect(bounds.X, bounds.Y - HeaderHeight, bounds.Width, bounds.Height + HeaderHeight);
            var pen = new Pen(IsSelected ? Brushes.DodgerBlue : (BorderBrush ?? Brushes.Gray), IsSelected ? 2 : 1);
            dc.DrawRoundedRectangle(Background ?? Brushes.Transparent, pen, bounds, 4, 4);
            var header = new FormattedText(Content?.ToString() ?? "", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeights.Bold, FontStretch), FontSize, Foreground ?? Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip) { MaxTextWidth = Math.Max(1, bounds.Width - 8), MaxLineCount = 1, Trimming = TextTrimming.CharacterEllipsis };
            dc.DrawText(header, new Point(bounds.X + 4, bounds.Y + (HeaderHeight - header.Height) / 2));
        }
    }

    /// <summary>A link between two shapes, each end at a named connector.</summary>
    public class RadDiagramConnection : RadDiagramItem, IConnection
    {
        private Brush _stroke = Brushes.Black;

        public IShape Source { get; set; }
        public IShape Target { get; set; }
        public string SourceConnectorPosition { get; set; }
        public string TargetConnectorPosition { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public double BezierTension { get; set; } = 1;

        public Brush Stroke
        {
            get => _stroke;
            set
            {
                _stroke = value;
                InvalidateVisual();
            }
        }

        private static Point EndPoint(IShape shape, string connectorName)
        {
            if (shape is RadDiagramShape diagramShape)
                return diagramShape.GetConnectorPoint(connectorName);
            return shape?.Position ?? new Point();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (Source == null || Target == null)
                return;
            var start = EndPoint(Source, SourceConnectorPosition);
            var end = EndPoint(Target, TargetConnectorPosition);
            var geometry = new StreamGeometry();
            using (var g = geometry.Open())
            {
                g.BeginFigure(start, false, false);
                if (ConnectionType == ConnectionType.Bezier)
                {
                    var pull = Math.Max(30, Math.Abs(end.X - start.X) / 2) * Math.Max(BezierTension, 0.1) / 2;
                    g.BezierTo(new Point(start.X + pull, start.Y), new Point(end.X - pull, end.Y), end, true, false);
                }
                else
                {
                    g.LineTo(end, true, false);
                }
            }
            // A wide transparent stroke under the visible one makes the link easy to click.
            dc.DrawGeometry(null, new Pen(Brushes.Transparent, 8), geometry);
            dc.DrawGeometry(null, new Pen(Stroke ?? Brushes.Black, IsSelected ? 3 : 2), geometry);
        }
    }

    /// <summary>The diagram: holds shapes and connections on a zoomable, pannable surface.</summary>
    public class RadDiagram : Control
    {
        private const double ConnectorReach = 8;

        private readonly Canvas _surface = new Canvas();
        private readonly ScaleTransform _scale = new ScaleTransform(1, 1);
        private readonly TranslateTransform _translate = new TranslateTransform();
        private readonly List<IShape> _shapes = new List<IShape>();
        private readonly List<IConnection> _connections = new List<IConnection>();
        private object _selectedItem;
        private double _zoom = 1;
        private Point _position;

        // Mouse gesture state
        private RadDiagramItem _dragged;
        private Point _dragStart;
        private bool _moved;
        private RadDiagramShape _linkSource;
        private RadDiagramConnector _linkConnector;
        private System.Windows.Shapes.Line _linkPreview;
        private bool _panning;
        private Point _panStart;
        private Point _panOrigin;

        public RadDiagram()
        {
            Focusable = true;
            ClipToBounds = true;
            _surface.RenderTransform = new TransformGroup { Children = { _scale, _translate } };
            AddVisualChild(_surface);
        }

        public static readonly RoutedEvent PanEvent = EventManager.RegisterRoutedEvent(
            nameof(Pan), RoutingStrategy.Bubble, typeof(EventHandler<PositionChangedRoutedEventArgs>), typeof(RadDiagram));

        public static readonly RoutedEvent DragEvent = EventManager.RegisterRoutedEvent(
            nameof(Drag), RoutingStrategy.Bubble, typeof(EventHandler<DragRoutedEventArgs>), typeof(RadDiagram));

        public static readonly RoutedEvent ZoomChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ZoomChanged), RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedPropertyChangedEventArgs<double>>), typeof(RadDiagram));

        public static readonly RoutedEvent ConnectionManipulationCompletedEvent = EventManager.RegisterRoutedEvent(
            nameof(ConnectionManipulationCompleted), RoutingStrategy.Bubble, typeof(EventHandler<ManipulationRoutedEventArgs>), typeof(RadDiagram));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadDiagram));

        public event EventHandler<PositionChangedRoutedEventArgs> Pan
        {
            add => AddHandler(PanEvent, value);
            remove => RemoveHandler(PanEvent, value);
        }

        public event EventHandler<DragRoutedEventArgs> Drag
        {
            add => AddHandler(DragEvent, value);
            remove => RemoveHandler(DragEvent, value);
        }

        public event EventHandler<RadRoutedPropertyChangedEventArgs<double>> ZoomChanged
        {
            add => AddHandler(ZoomChangedEvent, value);
            remove => RemoveHandler(ZoomChangedEvent, value);
        }

        /// <summary>Raised when a link drawn from a connector is dropped on another; a handler that sets Handled discards the link.</summary>
        public event EventHandler<ManipulationRoutedEventArgs> ConnectionManipulationCompleted
        {
            add => AddHandler(ConnectionManipulationCompletedEvent, value);
            remove => RemoveHandler(ConnectionManipulationCompletedEvent, value);
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public IEnumerable<IShape> Shapes => _shapes.AsReadOnly();

        public IEnumerable<IConnection> Connections => _connections.AsReadOnly();

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (ReferenceEquals(value, _selectedItem))
                    return;
                var removed = _selectedItem == null ? new object[0] : new[] { _selectedItem };
                var added = value == null ? new object[0] : new[] { value };
                if (_selectedItem is RadDiagramItem oldItem)
                    oldItem.IsSelected = false;
                _selectedItem = value;
                if (value is RadDiagramItem newItem)
                    newItem.IsSelected = true;
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
            }
        }

        /// <summary>Scale of the surface; setting a new value raises ZoomChanged.</summary>
        public double Zoom
        {
            get => _zoom;
            set
            {
                if (value <= 0 || value == _zoom)
                    return;
                var old = _zoom;
                _zoom = value;
                _scale.ScaleX = _scale.ScaleY = value;
                RaiseEvent(new RadRoutedPropertyChangedEventArgs<double>(old, value) { RoutedEvent = ZoomChangedEvent });
            }
        }

        /// <summary>Offset of the surface in the view; setting a new value raises Pan.</summary>
        public Point Position
        {
            get => _position;
            set
            {
                if (value == _position)
                    return;
                var old = _position;
                _position = value;
                _translate.X = value.X;
                _translate.Y = value.Y;
                RaiseEvent(new PositionChangedRoutedEventArgs(old, value) { RoutedEvent = PanEvent });
            }
        }

        public IShape AddShape(IShape shape)
        {
            if (shape == null)
                throw new ArgumentNullException(nameof(shape));
            Attach((RadDiagramItem)shape);
            return shape;
        }

        public IConnection AddConnection(IShape source, IShape target, string sourceConnectorName, string targetConnectorName)
        {
            var connection = new RadDiagramConnection
            {
                Source = source,
                Target = target,
                SourceConnectorPosition = sourceConnectorName,
                TargetConnectorPosition = targetConnectorName
            };
            Attach(connection);
            return connection;
        }

        public void RemoveConnection(IConnection connection, bool isUndoable)
        {
            Detach(connection as RadDiagramItem);
        }

        /// <summary>Removes every shape and connection.</summary>
        public void Clear()
        {
            SelectedItem = null;
            foreach (var item in _surface.Children.OfType<RadDiagramItem>())
                item.Diagram = null;
            _surface.Children.Clear();
            _shapes.Clear();
            _connections.Clear();
        }

        /// <summary>Brings the view back to zoom 1 at the origin.</summary>
        public void ResetViewport(bool useAnimation)
        {
            Zoom = 1;
            Position = new Point(0, 0);
        }

        internal void Attach(RadDiagramItem item)
        {
            if (item == null || item.Diagram == this)
                return;
            item.Diagram = this;
            Canvas.SetLeft(item, item.Position.X);
            Canvas.SetTop(item, item.Position.Y);
            if (item is RadDiagramConnection connection)
            {
                _connections.Add(connection);
                // Links lie under the shapes.
                _surface.Children.Insert(0, connection);
                return;
            }
            _surface.Children.Add(item);
            if (item is IShape shape)
                _shapes.Add(shape);
            if (item is RadDiagramContainerShape container)
            {
                foreach (var child in container.Items.OfType<RadDiagramItem>())
                    Attach(child);
            }
        }

        internal void Detach(RadDiagramItem item)
        {
            if (item == null || item.Diagram != this)
                return;
            if (ReferenceEquals(item, _selectedItem))
                SelectedItem = null;
            item.Diagram = null;
            _surface.Children.Remove(item);
            if (item is IConnection connection)
                _connections.Remove(connection);
            if (item is IShape shape)
                _shapes.Remove(shape);
        }

        internal void RefreshConnections()
        {
            foreach (var connection in _connections.OfType<RadDiagramConnection>())
                connection.InvalidateVisual();
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _surface;

        protected override Size MeasureOverride(Size constraint)
        {
            _surface.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width,
                double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _surface.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background ?? Brushes.White, null, new Rect(RenderSize));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == BackgroundProperty)
                InvalidateVisual();
        }

        private RadDiagramItem ItemAt(DependencyObject source)
        {
            while (source != null && source != this)
            {
                if (source is RadDiagramItem item && item.Diagram == this)
                    return item;
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return null;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            var item = ItemAt(e.OriginalSource as DependencyObject);
            SelectedItem = item;
            _moved = false;
            if (item is RadDiagramShape shape)
            {
                var connector = shape.ConnectorAt(e.GetPosition(shape), ConnectorReach);
                if (connector != null)
                {
                    _linkSource = shape;
                    _linkConnector = connector;
                    var start = shape.GetConnectorPoint(connector.Name);
                    _linkPreview = new System.Windows.Shapes.Line { X1 = start.X, Y1 = start.Y, X2 = start.X, Y2 = start.Y, Stroke = Brushes.Gray, StrokeThickness = 1 };
                    _surface.Children.Add(_linkPreview);
                }
                else
                {
                    // A shape held by a container moves with its container.
                    _dragged = shape.ParentContainer as RadDiagramItem ?? shape;
                    _dragStart = e.GetPosition(_surface);
                }
            }
            else if (item == null)
            {
                _panning = true;
                _panStart = e.GetPosition(this);
                _panOrigin = Position;
            }
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_linkPreview != null)
            {
                var p = e.GetPosition(_surface);
                _linkPreview.X2 = p.X;
                _linkPreview.Y2 = p.Y;
            }
            else if (_dragged != null)
            {
                var p = e.GetPosition(_surface);
                var delta = p - _dragStart;
                if (delta.Length > 0)
                {
                    // What moves is what is selected, so Drag's listeners get the moved item.
                    if (!_moved)
                        SelectedItem = _dragged;
                    _dragged.Position += delta;
                    _dragStart = p;
                    _moved = true;
                }
            }
            else if (_panning)
            {
                // The view follows the mouse; Position (and Pan) is set once, on release.
                var delta = e.GetPosition(this) - _panStart;
                _translate.X = _panOrigin.X + delta.X;
                _translate.Y = _panOrigin.Y + delta.Y;
                _moved = delta.Length > 0;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
            if (_linkPreview != null)
            {
                _surface.Children.Remove(_linkPreview);
                _linkPreview = null;
                CompleteLink(e.GetPosition(_surface));
            }
            else if (_dragged != null)
            {
                if (_moved)
                    RaiseEvent(new DragRoutedEventArgs(new IDiagramItem[] { _dragged }) { RoutedEvent = DragEvent });
            }
            else if (_panning && _moved)
            {
                Position = new Point(_translate.X, _translate.Y);
            }
            _dragged = null;
            _panning = false;
            _linkSource = null;
            _linkConnector = null;
        }

        private void CompleteLink(Point at)
        {
            // The target is the topmost shape with a visible connector within reach of the drop point.
            foreach (var shape in _surface.Children.OfType<RadDiagramShape>().Reverse())
            {
                if (shape.Visibility != Visibility.Visible)
                    continue;
                var connector = shape.ConnectorAt(at - (Vector)shape.Position, ConnectorReach);
                if (connector == null)
                    continue;
                var connection = AddConnection(_linkSource, shape, _linkConnector.Name, connector.Name);
                var args = new ManipulationRoutedEventArgs(connection, shape, connector) { RoutedEvent = ConnectionManipulationCompletedEvent };
                RaiseEvent(args);
                if (args.Handled)
                    RemoveConnection(connection, false);
                return;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom = Math.Max(0.1, Math.Min(10, Zoom * Math.Pow(1.1, e.Delta / 120.0)));
            e.Handled = true;
        }
    }
}
