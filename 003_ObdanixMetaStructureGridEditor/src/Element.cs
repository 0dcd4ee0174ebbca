/*
 * Wraps model elements and nodes as editable grid rows for WPF data binding. Each property setter
 * with a backing field stores the new value only when it differs, raises PropertyChanged so
 * bindings refresh, and then raises a per-property event so a subscriber can apply the edit to the
 * model. ItemElement sends type, material, LTB model and cable changes through their own events,
 * and sends every other edited text through OnTextCommitted along with the property name.
 * TextBoxCommitBehavior is an attached property that pushes a TextBox's bound text to its source
 * on focus loss or Return, which is when those setters run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaStructure.GridEditor
{
    /// <summary>
    /// The setters never write to element, so any change to the model is left to the event
    /// subscribers. Each event fires after the backing field and PropertyChanged are updated, so a
    /// handler that reads the property back sees the new value.
    /// </summary>
    public class ItemElement : INotifyPropertyChanged
    {
        /// <summary>
        /// IsBeam, IsVisible and the constructor's choice of list all test this with `is Beam`.
        /// </summary>
        public Element element;
        private String _type;
        private String _node1;
        private String _node2;
        private String _materialSection;
        private String _label;
        private String _angle;
        private bool _cable;
        private String _bucklingX;
        private String _bucklingY;
        private String _bucklingZ;
        private String _LTBModel;

        /// <summary>
        /// Holds the same collection instance passed to the constructor, not a copy, so changes to
        /// that collection show in every row holding it.
        /// </summary>
        public ObservableCollection<String> materialSections { get; set; }

        public String Type
        {
            get => _type;
            set
            {
                // String inequality is ordinal, so assigning "Beam" when the type is already
                // "Beam" raises no events and the edit is not applied twice.
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                    OnTypeChanged?.Invoke(this, value);
                }
            }
        }

        public String Node1
        {
            get => _node1;
            set
            {
                if (_node1 != value)
                {
                    _node1 = value;
                    OnPropertyChanged("Node1");
                    // One Action signature carries the sender, the property name and the new text,
                    // so a single handler can serve all free-text columns and tell them apart by
                    // name, here "Node1".
                    OnTextCommitted?.Invoke(this, "Node1", value);
                }
            }
        }
        public String Node2
        {
            get => _node2;
            set
            {
                if (_node2 != value)
                {
                    _node2 = value;
                    OnPropertyChanged("Node2");
                    OnTextCommitted?.Invoke(this, "Node2", value);
                }
            }
        }

        public String MaterialSection
        {
            get => _materialSection;
            set
            {
                if (_materialSection != value)
                {
                    _materialSection = value;
                    OnPropertyChanged("MaterialSection");
                    OnMaterialChanged?.Invoke(this, value);
                }
            }
        }

        public String Label
        {
            get => _label;
            set
            {
                if (_label != value)
                {
                    _label = value;
                    OnPropertyChanged("Label");
                    OnTextCommitted?.Invoke(this, "Label", value);
                }
            }
        }

        public String Angle
        {
            get => _angle;
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    OnPropertyChanged("Angle");
                    OnTextCommitted?.Invoke(this, "Angle", value);
                }
            }
        }

        public bool Cable
        {
            get => _cable;
            set
            {
                if (_cable != value)
                {
                    _cable = value;
                    OnPropertyChanged("Cable");
                    OnCableChanged?.Invoke(this, value);
                }
            }
        }
        /// <summary>
        /// These plain auto-properties raise neither PropertyChanged nor any event, so edits to
        /// them reach neither the bindings nor the subscribers.
        /// </summary>
        public String End1 { get; set; }
        public String End2 { get; set; }
        public String Joint1 { get; set; }
        public String Joint2 { get; set; }
        public String BucklingX
        {
            get => _bucklingX;
            set
            {
                if (_bucklingX != value)
                {
                    _bucklingX = value;
                    OnPropertyChanged("BucklingX");
                    OnTextCommitted?.Invoke(this, "BucklingX", value);
                }
            }
        }

        public String BucklingY
        {
            get => _bucklingY;
            set
            {
                if (_bucklingY != value)
                {
                    _bucklingY = value;
                    OnPropertyChanged("BucklingY");
                    OnTextCommitted?.Invoke(this, "BucklingY", value);
                }
            }
        }

        public String BucklingZ
        {
            get => _bucklingZ;
            set
            {
                if (_bucklingZ != value)
                {
                    _bucklingZ = value;
                    OnPropertyChanged("BucklingZ");
                    OnTextCommitted?.Invoke(this, "BucklingZ", value);
                }
            }
        }

        public String LTBModel
        {
            get => _LTBModel;
            set
            {
                if (_LTBModel != value)
                {
                    _LTBModel = value;
                    OnPropertyChanged("LTBModel");
                    OnLTBModelChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// Computed from element on each read with no notification, so reassigning the public
        /// element field does not refresh bindings on IsBeam or IsVisible.
        /// </summary>
        public bool IsBeam => element is Beam;
        public bool IsNotLast { get; set; }
        public bool IsPlaceholder { get; set; }
        /// <summary>
        /// Uses the same test as IsBeam but returns a Visibility: Collapsed for any non-beam
        /// element and Visible for a beam.
        /// </summary>
        public Visibility IsVisible
        {
            get
            {
                if (!(element is Beam)) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public event EventHandler<string> OnTypeChanged;
        public event EventHandler<string> OnMaterialChanged;
        public event EventHandler<string> OnLTBModelChanged;
        public event Action<object, string, string> OnTextCommitted;
        public event EventHandler<bool> OnCableChanged;

        /// <summary>
        /// Only element, the list and IsNotLast are set, and every other backing field starts null
        /// or false. Any handler attached before the properties are first filled in will also
        /// receive that first fill, because null differs from the first value.
        /// </summary>
        public ItemElement(Element aElement, ObservableCollection<String> aMaterialSectionList, ObservableCollection<String> aMaterialList, bool isNotLast)
        {
            element = aElement;
            // For example, a Beam row gets aMaterialSectionList and any other Element gets
            // aMaterialList, and the choice is fixed at construction.
            materialSections = element is Beam ? aMaterialSectionList : aMaterialList;
            IsNotLast = isNotLast;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Grid row for one Node. Name, X, Y, Z and Mass all report edits through OnTextCommitted with
    /// their property name, and they use the same skip-if-unchanged rule as ItemElement.
    /// </summary>
    public class ItemNode : INotifyPropertyChanged
    {
        public Node node;
        private string _name;
        private string _x;
        private string _y;
        private string _z;
        private string _mass;
        public bool IsNotLast { get; set; }
        public bool IsPlaceholder { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                    OnTextCommitted?.Invoke(this, "Name", value);
                }
            }
        }
        public string X
        {
            get => _x;
            set
            {
                if (_x != value)
                {
                    _x = value;
                    OnPropertyChanged("X");
                    OnTextCommitted?.Invoke(this, "X", value);
                }
            }
        }

        public string Y
        {
            get => _y;
            set
            {
                if (_y != value)
                {
                    _y = value;
                    OnPropertyChanged("Y");
                    OnTextCommitted?.Invoke(this, "Y", value);
                }
            }
        }
        public string Z
        {
            get => _z;
            set
            {
                if (_z != value)
                {
                    _z = value;
                    OnPropertyChanged("Z");
                    OnTextCommitted?.Invoke(this, "Z", value);
                }
            }
        }
        public string Mass
        {
            get => _mass;
            set
            {
                if (_mass != value)
                {
                    _mass = value;
                    OnPropertyChanged("Mass");
                    OnTextCommitted?.Invoke(this, "Mass", value);
                }
            }
        }
        /// <summary>
        /// Plain auto-property with no notification or event.
        /// </summary>
        public String Restraint { get; set; }

        public event Action<object, string, string> OnTextCommitted;

        public ItemNode(Node aNode, bool isNotLast)
        {
            node = aNode;
            IsNotLast = isNotLast;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Convert casts value to bool, so a null or non-bool value throws: true gives Visible and
    /// false gives Collapsed. ConvertBack maps Visible to true and both Hidden and Collapsed to
    /// false.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }
    }

    public static class TextBoxCommitBehavior
    {
        /// <summary>
        /// Defaults to false. OnChanged runs only when the effective value actually changes, so
        /// setting true twice does not attach the handlers twice.
        /// </summary>
        public static readonly DependencyProperty EnableCommitProperty =
            DependencyProperty.RegisterAttached(
                "EnableCommit",
                typeof(bool),
                typeof(TextBoxCommitBehavior),
                new PropertyMetadata(false, OnChanged));

        public static void SetEnableCommit(DependencyObject element, bool value)
        {
            element.SetValue(EnableCommitProperty, value);
        }

        public static bool GetEnableCommit(DependencyObject element)
        {
            return (bool)element.GetValue(EnableCommitProperty);
        }

        /// <summary>
        /// Objects that are not a TextBox are ignored. Setting true subscribes the LostFocus and
        /// KeyDown handlers, and setting false removes them again.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is System.Windows.Controls.TextBox tb))
                return;

            if ((bool)e.NewValue)
            {
                tb.LostFocus += OnLostFocus;
                tb.KeyDown += OnKeyDown;
            }
            else
            {
                tb.LostFocus -= OnLostFocus;
                tb.KeyDown -= OnKeyDown;
            }
        }

        /// <summary>
        /// UpdateSource writes the TextBox text into the bound property, which runs the setters
        /// above and their events. If Text has no binding, be is null and nothing happens.
        /// </summary>
        private static void Commit(System.Windows.Controls.TextBox tb)
        {
            var be = tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            be?.UpdateSource();
        }

        private static void OnLostFocus(object sender, RoutedEventArgs e)
        {
            Commit((System.Windows.Controls.TextBox)sender);
        }

        private static void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return commits. The key event is not marked handled, so the TextBox still
            // processes the key after the commit.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Commit((System.Windows.Controls.TextBox)sender);
            }
        }
    }
}
