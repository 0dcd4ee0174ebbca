/*
 * Shows and edits the design temperature and pressure of the pipings in the current selection.
 * SelectionChanged gathers the selected Piping objects into m_SelectedPipings and fills the
 * checkbox and text boxes. It then calls DefaultCheckbox_Click so that field visibility matches
 * the checkbox. ModifyButton_Click reuses that same list to build a SetDesignConditionCommand, so
 * SelectionChanged must have run before the button is pressed. The selection controller must be
 * set before either handler runs, because only SelectionChanged checks it for null.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Page displaying and modifying the design conditions (temperature and pressure) of the selected pipings.
    /// </summary>
    public partial class DesignConditionPage : Page
    {
        IObdanixApplication m_Application;
        CommandController m_CommandController;
        SelectionController m_SelectionController;
        IPropertyPageController m_PropertyPageController;
        /// <summary>
        /// Placeholder shown when the selected pipings disagree; it stays null until TranslateAll
        /// has run.
        /// </summary>
        string m_UnknownText;
        /// <summary>
        /// Filled by SelectionChanged and passed as this same list instance to the command; it is
        /// cleared only at the next SelectionChanged.
        /// </summary>
        List<Piping> m_SelectedPipings = new();
        /// <summary>
        /// Creates the page and its controls.
        /// </summary>
        public DesignConditionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the controllers that ModifyButton_Click uses; the application and the selection
        /// controller are set through their own setters.
        /// </summary>
        public DesignConditionPage(CommandController aCommandController, IPropertyPageController aPropertyPageController) : this()
        {
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
        }
        /// <summary>
        /// Sets the application used for translations.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.m_Application = application;
        }
        /// <summary>
        /// Sets the selection controller giving access to the model and the selected elements.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.m_SelectionController = aSelectionController;
        }
        /// <summary>
        /// Updates the translated text shown when the selected pipings have different design conditions.
        /// </summary>
        public void TranslateAll()
        {
            m_UnknownText = m_Application.GetTranslated("Unknown");
        }
        /// <summary>
        /// Refreshes the page from the current selection. The values are shown only when all selected pipings share 
        /// the same design condition.
        /// </summary>
        public void SelectionChanged()
        {
            // The tooltips give the unit labels because the text boxes hold values in the model's
            // display units, not MKS.
            if (m_SelectionController != null)
            {
                TemperatureTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Temperature);
                PressureTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Pressure);
            }
            else
            {
                return;
            }

            m_SelectedPipings.Clear();

            // Items that are not Piping are skipped, so a mixed selection edits only its pipings.
            foreach (object aItem in this.m_SelectionController.selectedList)
            {
                Piping aPiping = aItem as Piping;
                if (aPiping != null)
                {
                    this.m_SelectedPipings.Add(aPiping);
                }
                else
                {
                    continue;
                }
            }

            // With no pipings selected, the controls keep whatever they showed before.
            if (this.m_SelectedPipings.Count < 1)
            {
                return;
            }

            Piping firstPiping = this.m_SelectedPipings[0];

            // A null DesignCondition means the piping follows the model default, so the first
            // piping's values fall back to the default condition.
            bool aDefault = firstPiping.DesignCondition == null;

            double aTemperature; if (firstPiping.DesignCondition == null)
            {
                aTemperature = m_SelectionController.model.DefaultDesignCondition.Temperature;
            }
            else
            {
                aTemperature = firstPiping.DesignCondition.Temperature;
            }

            double aPressure; if (firstPiping.DesignCondition == null)
            {
                aPressure = m_SelectionController.model.DefaultDesignCondition.Pressure;
            }
            else
            {
                aPressure = firstPiping.DesignCondition.Pressure;
            }

            bool aSame = true;
            // For example, two default pipings (both null) count as the same, while one default
            // and one explicit piping differ at the first test. Explicit conditions are compared
            // with the != operator, not field by field.
            foreach (Piping aPiping in this.m_SelectedPipings)
            {
                if (aDefault != (aPiping.DesignCondition == null))
                {
                    aSame = false;
                    break;
                }
                else if (firstPiping.DesignCondition != aPiping.DesignCondition)
                {
                    aSame = false;
                    break;
                }
            }

            if (aSame)
            {
                this.DefaultCheckbox.IsChecked = aDefault;
            }
            else
            {
                // A mixed selection unchecks the box so the fields stay visible and show the
                // placeholder.
                this.DefaultCheckbox.IsChecked = false;
            }

            if (aSame)
            {
                this.TemperatureTextbox.Text = m_SelectionController.model.Units.ConvertTemperatureFromMKSToString(aTemperature, 20);
                this.PressureTextbox.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Pressure, aPressure, 20, false);
            }
            else
            {
                this.TemperatureTextbox.Text = m_UnknownText;
                this.PressureTextbox.Text = m_UnknownText;
            }

            // Called with null arguments, which the handler never reads, to apply visibility and
            // the default values.
            DefaultCheckbox_Click(null, null);
        }
        /// <summary>
        /// Hides the temperature and pressure fields when the default conditions are used, and then shows the default 
        /// values of the model in them.
        /// </summary>
        private void DefaultCheckbox_Click(object sender, RoutedEventArgs e)
        {
            bool? defaultCheck = DefaultCheckbox.IsChecked;
            // The cast needs IsChecked to be true or false; SelectionChanged assigns only those
            // values.
            bool defaultBool = (bool)defaultCheck;

            TemperatureTextblock.Visibility = defaultBool ? Visibility.Hidden : Visibility.Visible;
            TemperatureTextbox.Visibility = defaultBool ? Visibility.Hidden : Visibility.Visible;
            PressureTextblock.Visibility = defaultBool ? Visibility.Hidden : Visibility.Visible;
            PressureTextbox.Visibility = defaultBool ? Visibility.Hidden : Visibility.Visible;

            // Hidden fields are still filled with the model defaults, which replaces any
            // placeholder so ModifyButton_Click's check and parsing succeed.
            if (defaultBool)
            {
                TemperatureTextbox.Text = m_SelectionController.model.Units.ConvertTemperatureFromMKSToString(
                    m_SelectionController.model.DefaultDesignCondition.Temperature, 20);
                PressureTextbox.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Pressure,
                    m_SelectionController.model.DefaultDesignCondition.Pressure, 20, false);
            }
        }
        /// <summary>
        /// Converts the entered temperature and pressure to MKS units and applies them, or the default conditions, to the 
        /// selected pipings through a command.
        /// </summary>
        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            // Blocks applying while the mixed-selection placeholder is still in either field.
            if (TemperatureTextbox.Text == m_UnknownText ||
            PressureTextbox.Text == m_UnknownText)
            {
                MessageBox.Show(m_Application.GetTranslated("Operation error"));
                return;
            }

            // The text is parsed even when the default box is checked; the result is then
            // discarded.
            OperatingCondition? aCondition = new OperatingCondition();
            aCondition.Temperature = m_SelectionController.model.Units.ConvertTemperatureToMKS(TemperatureTextbox.Text);
            aCondition.Pressure = m_SelectionController.model.Units.ConvertToMKS(UNIT.Pressure, PressureTextbox.Text);

            // A null condition makes the pipings follow the model default again, matching the null
            // test in SelectionChanged.
            if (DefaultCheckbox.IsChecked == true)
            {
                aCondition = null;
            }

            SetDesignConditionCommand aCommand = new(m_SelectionController.model, aCondition, m_SelectedPipings);

            // The change is sent through the command controller rather than being written to the
            // pipings here.
            m_CommandController.AddCommand(aCommand);

            // After the command, the design-condition properties are refilled. The selection is
            // then cleared and plugins are notified of the new selection.
            m_PropertyPageController.FillProperties(PropertyType.DesignConditions);

            m_SelectionController.UnselectList();

            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }
    }
}
