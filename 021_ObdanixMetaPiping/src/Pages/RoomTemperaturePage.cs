/*
 * Shows and edits the room temperature of the selected Elements. An element whose RoomTemperature
 * is null follows the model's DefaultRoomTemperature. SelectionChanged fills the checkbox and text
 * box: it shows a shared value only when every selected element agrees on both the default flag
 * and the effective temperature, and otherwise shows a placeholder text. ModifyButton_Click turns
 * the entry back into MKS units and stores null when the default applies. It then issues one
 * command for all selected elements and refreshes and clears the selection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    public partial class RoomTemperaturePage : Page
    {

        public RoomTemperaturePage(CommandController aCommandController, IPropertyPageController aPropertyPageController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
        }
        private IObdanixApplication m_Application;

        private IPropertyPageController m_PropertyPageController;

        private CommandController m_CommandController;

        private SelectionController m_SelectionController;

        private List<Element> m_SelectedElements = new List<Element>();

        /// <summary>
        /// Placeholder shown when the selected elements differ. It is filled by TranslateAll and
        /// compared against the text box in ModifyButton_Click.
        /// </summary>
        private string m_MultipleValuesText;

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void TranslateAll()
        {
            m_MultipleValuesText = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(0));
        }

        public void SelectionChanged()
        {
            if (m_SelectionController == null)
            {
                return;
            }

            // The tooltip shows the model's temperature unit label.
            TemperatureTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Temperature);
            m_SelectedElements.Clear();
            foreach (object item in m_SelectionController.selectedList)
            {
                Element element = item as Element;
                if (element != null)
                {
                    m_SelectedElements.Add(element);
                }
            }

            // When no Element is selected, the controls keep their previous contents.
            if (m_SelectedElements.Count <= 0)
            {
                return;
            }

            Element firstElement = m_SelectedElements[0];
            // The comparison uses both the default flag and the effective value. For example, with
            // a default of 20, an element with null and one with an explicit 20 have equal
            // temperatures but different flags, so isSame becomes false.
            bool isDefault = !firstElement.RoomTemperature.HasValue;
            double temperature = firstElement.RoomTemperature.HasValue ? firstElement.RoomTemperature.Value : m_SelectionController.model.DefaultRoomTemperature;
            bool isSame = true;
            foreach (Element element in m_SelectedElements)
            {
                double? roomTemperature = element.RoomTemperature;
                bool elementIsDefault = !roomTemperature.HasValue;
                double elementTemperature = roomTemperature.HasValue ? roomTemperature.Value : m_SelectionController.model.DefaultRoomTemperature;
                if (isDefault != elementIsDefault || temperature != elementTemperature)
                {
                    isSame = false;
                    break;
                }
            }

            if (isSame)
            {
                DefaultCheckbox.IsChecked = isDefault;
                // The value is stored in MKS and converted to the model's display units for the
                // text box.
                TemperatureTextbox.Text = m_SelectionController.model.Units.ConvertTemperatureFromMKSToString(temperature, 20);
            }
            else
            {
                DefaultCheckbox.IsChecked = false;
                TemperatureTextbox.Text = m_MultipleValuesText;
            }

            // Called directly with null arguments, which the handler does not use, so the
            // visibility and default text match the checkbox that was just set.
            DefaultCheckbox_Click(null, null);
        }

        private void DefaultCheckbox_Click(object sender, RoutedEventArgs e)
        {
            bool isDefault = DefaultCheckbox.IsChecked.Value;
            TemperatureTextblock.Visibility = isDefault ? Visibility.Hidden : Visibility.Visible;
            TemperatureTextbox.Visibility = isDefault ? Visibility.Hidden : Visibility.Visible;
            // When default is off, the current text is kept so the user can edit it.
            if (!isDefault)
            {
                return;
            }

            // When default is on, the hidden text box is reset to the model default.
            TemperatureTextbox.Text = m_SelectionController.model.Units.ConvertTemperatureFromMKSToString(m_SelectionController.model.DefaultRoomTemperature, 20);
        }

        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder is not a number, so a mixed selection must get a real value before
            // it can be applied; a translated message is shown instead.
            if (TemperatureTextbox.Text == m_MultipleValuesText)
            {
                System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(168)));
                return;
            }

            double defaultTemperature = m_SelectionController.model.DefaultRoomTemperature;
            double? temperature = m_SelectionController.model.Units.ConvertTemperatureToMKS(TemperatureTextbox.Text);
            // A checked box, or a value equal to the default, is stored as null so the element
            // follows the model default. For example, with a default of 20, typing 20 stores null
            // rather than 20.
            if (DefaultCheckbox.IsChecked.Value || temperature == defaultTemperature)
            {
                temperature = null;
            }

            // One command sets the same value on every selected element.
            SetRoomTemperatureCommand command = new SetRoomTemperatureCommand(m_SelectionController.model, temperature, m_SelectedElements);
            m_CommandController.AddCommand(command);
            // The room temperature properties are refreshed after the command, and then the
            // selection is cleared and plugins are notified, as on the section page.
            m_PropertyPageController.FillProperties(PropertyType.RoomTemperature);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }
    }
}
