/*
 * Shows a stress on/off checkbox for the selected piping, or a translated message when the
 * selection is empty or not all piping. Dependencies arrive in two steps: the constructor takes
 * the command and property-page controllers, and the application and selection controller are set
 * later through setters. SelectionChanged syncs the checkbox from the selection. CompareStatus
 * pushes a definite checkbox value back to the selection as a command, refreshes the stress
 * properties, then clears the selection and notifies plugins.
 */
using System.Windows;
using System.Windows.Controls;

using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour StressPage.xaml
    /// </summary>
    public partial class StressPage : Page
    {

        /// <summary>
        /// The message page is created once here and reused by the methods below, which only change
        /// its text.
        /// </summary>
        public StressPage(CommandController aCommandController, IPropertyPageController aPropertyPageController)
        {
            InitializeComponent();
            m_commandController = aCommandController;
            m_propertyPageController = aPropertyPageController;
            m_messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_messagePage);
        }
        private IObdanixApplication m_application;
        private CommandController m_commandController;
        private SelectionController m_selectionController;
        private IPropertyPageController m_propertyPageController;
        private MessagePage m_messagePage;

        public void SetApplication(IObdanixApplication application)
        {
            m_application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_selectionController = aSelectionController;
        }

        /// <summary>
        /// m_application is read without a null check, so SetApplication must be called first.
        /// </summary>
        public void TranslateAll()
        {
            m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(252));
        }

        /// <summary>
        /// 1) This procedure defines the state of the stress checkBox, the state can be unchecked, checked or undefined.
        /// This depends on the stressOff of the selected piping.
        /// 2) This procedure defines the visibility of the stressPanel. So if only piping is selected, we allow
        /// the visibility of the stressPanel. 
        /// </summary>
        public void SelectionChanged()
        {
            if (m_selectionController == null)
                return;

            // Starts from the undefined state so an early return from the loop below leaves the
            // checkbox undefined.
            StressCheckbox.IsChecked = null;

            if ((m_selectionController.selectedList.Count > 0) && (m_selectionController.SelectedAreAllPiping()))
            {
                MessageFrame.Height = 0;
                StressPanel.Visibility = Visibility.Visible;

                // The first item is the reference; for StressOff values true, true, false the loop
                // returns at the third item and the box stays null.
                bool stressStatus = ((Obdanix.MetaPiping.Core.Piping)m_selectionController.selectedList[0]).StressOff;

                foreach (var piping in m_selectionController.selectedList)
                {
                    if (((Obdanix.MetaPiping.Core.Piping)piping).StressOff != stressStatus)
                    {
                        return;
                    }
                }

                StressCheckbox.IsChecked = stressStatus;
            }
            else
            {
                // This null check lets SelectionChanged run before SetApplication has been called.
                if (m_application != null)
                    m_messagePage.Message.Text = m_application.GetTranslated(ParamsDatabaseConfig.HiddenString(252));
                MessageFrame.Height = 40;
                StressPanel.Visibility = Visibility.Hidden;
            }
        }

        private void CompareStatus(object sender, RoutedEventArgs e)
        {
            bool? isChecked = StressCheckbox.IsChecked;
            // An undefined checkbox applies nothing; only true or false reaches the command.
            if (isChecked != null)
            {
                ModifyStressOnOffCommand modifyStressOnOffCommand = new ModifyStressOnOffCommand(m_selectionController.model, m_selectionController.selectedList, (bool)isChecked);
                m_commandController.AddCommand(modifyStressOnOffCommand);
                
                m_propertyPageController.FillProperties(PropertyType.Stress);

                // The selection is cleared after the command is queued, and plugins are then told
                // that the selection changed.
                m_selectionController.UnselectList();
                m_selectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }
    }
}
