using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Obdanix.Registry
{
    /// <summary>
    /// The ribbon's buttons by key, so that a key given from outside (a script, another process)
    /// presses the button.
    /// </summary>
    public class ControlRegistry
    {
        private readonly Dictionary<string, ButtonBase> controls = new Dictionary<string, ButtonBase>();

        /// <summary>
        /// Forgets every control.
        /// </summary>
        public void Clear()
        {
            controls.Clear();
        }

        /// <summary>
        /// Remembers a control under its key; a key given twice keeps the first control.
        /// </summary>
        public void RegisterControl(string aKey, ButtonBase aControl)
        {
            if (!string.IsNullOrEmpty(aKey) && !controls.ContainsKey(aKey))
                controls.Add(aKey, aControl);
        }

        /// <summary>
        /// Presses the control of that key: its command runs, or its Click is raised.
        /// </summary>
        /// <returns>false when no enabled control has that key.</returns>
        public bool InvokeControl(string aKey)
        {
            if (aKey == null || !controls.TryGetValue(aKey, out ButtonBase control) || !control.IsEnabled)
                return false;
            ICommand command = control.Command;
            if (command != null)
            {
                if (!command.CanExecute(control.CommandParameter))
                    return false;
                command.Execute(control.CommandParameter);
            }
            else
            {
                control.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, control));
            }
            return true;
        }
    }
}
