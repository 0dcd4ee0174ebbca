/*
 * Converts between bound values and what WPF controls show: booleans to Visibility, a boolean to
 * its negation, an enum to a radio-button check state, and zero numbers to blank text. Each class
 * is a stateless IValueConverter or IMultiValueConverter, so one instance can serve many bindings
 * in any order. In the Convert methods, null or an unexpected type takes the false, collapsed or
 * blank branch.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obdanix.Helper
{
    public class VisibilityConverter : IValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool value, null included, counts as false and gives Collapsed, so the
            // element also takes no layout space.
            return value is bool visible && visible ? Visibility.Visible : Visibility.Collapsed;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both read back as false.
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }

    public class InverseVisibilityConverter : IValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True collapses the element, while false, null or a non-bool shows it.
            return value is bool visible && visible ? Visibility.Collapsed : Visibility.Visible;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible reads back as false; Hidden and Collapsed both give true.
            return !(value is Visibility visibility && visibility == Visibility.Visible);
        }
    }

    public class MultiVisibilityConverter : IMultiValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible when every bound value is true.
            foreach (object value in values)
            {
                // A single false, null or non-bool value collapses the element; an empty values
                // array skips the loop and gives Visible.
                if (!(value is bool visible && visible))
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One Binding.DoNothing per target type, so no source is written back from the
            // visibility.
            return Array.ConvertAll(targetTypes, type => Binding.DoNothing);
        }
    }

    /// <summary>
    /// Convertisseur permettant d'inverser les valeurs d'un radiobouton.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a non-bool value gives true, the same as false.
            return !(value is bool flag && flag);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }

    /// <summary>
    /// Convertisseur permettant de convertir une énumération en bool pour utilisation avec des RadioButtons.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Compares string forms, so an enum value Auto with the parameter "Auto" checks the
            // button; a missing value or parameter unchecks it.
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a checked button writes back, parsing the parameter as a member of targetType,
            // and Enum.Parse throws if it names none. Unchecking returns DoNothing and leaves the
            // source unchanged.
            return value is bool check && check && parameter != null ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
        }
    }

    public class BlankZeroIntConverter : IValueConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int zero becomes an empty string; null stays null, and other values use
            // ToString.
            return value is int number && number == 0 ? string.Empty : value?.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text that fails Integer parsing in the binding culture reads back as 0. Examples are
            // "", "1.5" or a non-string value, so clearing the field stores zero.
            return int.TryParse(value as string, NumberStyles.Integer, culture, out int number) ? number : 0;
        }
    }

    /// <summary>
    /// A double converter for display: zero shows as an empty cell, and an empty or unreadable
    /// entry reads back as zero.
    /// </summary>
    public class BlankZeroDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed int 0 is not a double here and shows as "0"; negative zero equals 0 and
            // shows blank.
            return value is double number && number == 0 ? string.Empty : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Float style accepts a sign, an exponent and the culture's decimal separator but no
            // group separator. Under an English culture, "1,000" fails and stores 0.0.
            return double.TryParse(value as string, NumberStyles.Float, culture, out double number) ? number : 0.0;
        }
    }
}
