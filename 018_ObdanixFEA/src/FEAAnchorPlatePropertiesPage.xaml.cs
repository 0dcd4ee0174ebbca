using System;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for FEAAnchorPlatePropertiesPage.xaml
    /// </summary>
    public partial class FEAAnchorPlatePropertiesPage : Page
    {
        /// <summary>
        /// Action that is triggered when the Ok button is clicked
        /// </summary>
        private Action m_OnOkClickedAction;

        /// <summary>
        /// CTOR
        /// </summary>
        public FEAAnchorPlatePropertiesPage()
        {
            InitializeComponent();
        }

        /// <summary>The plate's values; Ok hands them to the window.</summary>
        public FEAAnchorPlatePropertiesPage(Action aOnOkClickedAction) : this()
        {
            m_OnOkClickedAction = aOnOkClickedAction;
        }

        /// <summary>
        /// Ok button event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing while no action is set, because the null-conditional call skips a null
            // delegate.
            m_OnOkClickedAction?.Invoke();
        }
    }
}
