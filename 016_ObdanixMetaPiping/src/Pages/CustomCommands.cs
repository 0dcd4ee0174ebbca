/*
 * Declares shared WPF routed commands for the pages, some with default key gestures. A page
 * connects each command to its handlers through CommandBindings, so these static instances are
 * what XAML and code-behind refer to, and they run no logic themselves.
 */
using System.Windows.Input;

namespace Obdanix.MetaPiping.Pages
{

    public static class CustomCommands
    {
        /// <summary>
        /// Comment and Uncomment carry no key gesture, so they fire only from elements bound to
        /// them or from gestures added elsewhere.
        /// </summary>
        public static readonly RoutedUICommand Comment = new RoutedUICommand("Comment", "Comment", typeof(CustomCommands));

        public static readonly RoutedUICommand Uncomment = new RoutedUICommand("Uncomment", "Uncomment", typeof(CustomCommands));

        /// <summary>
        /// Shift+F4 here and plain F4 for NewCard share a key, so only the Shift modifier tells the
        /// two commands apart.
        /// </summary>
        public static readonly RoutedUICommand EditCard = new RoutedUICommand("EditCard", "Edit Card", typeof(CustomCommands), 
            new InputGestureCollection(){new KeyGesture(System.Windows.Input.Key.F4, ModifierKeys.Shift) });

        public static readonly RoutedUICommand NewCard = new RoutedUICommand("NewCard", "New Card", typeof(CustomCommands),
            new InputGestureCollection() { new KeyGesture(System.Windows.Input.Key.F4) });

        public static readonly RoutedUICommand Refresh = new RoutedUICommand("Refresh", "Refresh", typeof(CustomCommands),
            new InputGestureCollection() { new KeyGesture(System.Windows.Input.Key.F6) });

        public static readonly RoutedUICommand SmartCoordinates = new RoutedUICommand("SmartCoordinates", "Smart Coordinates", typeof(CustomCommands),
            new InputGestureCollection() { new KeyGesture(System.Windows.Input.Key.F5) });

        public static readonly RoutedUICommand SelectInView = new RoutedUICommand("SelectInView", "Select in View", typeof(CustomCommands),
            new InputGestureCollection() { new KeyGesture(System.Windows.Input.Key.F9) });
        
        /// <summary>
        /// Font size and print commands have no default keys either.
        /// </summary>
        public static readonly RoutedUICommand IncreaseFontSize = new RoutedUICommand("IncreaseFontSize", "Increase Font Size", typeof(CustomCommands));

        public static readonly RoutedUICommand DecreaseFontSize = new RoutedUICommand("DecreaseFontSize", "Decrease Font Size", typeof(CustomCommands));

        public static readonly RoutedUICommand Print = new RoutedUICommand("Print", "Print", typeof(CustomCommands));
    }


}
