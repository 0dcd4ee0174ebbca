/*
 * WPF page code-behind that builds its XAML controls on construction and keeps an application
 * reference passed in afterwards through SetApplication.
 */
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;
using SysCollectionList = System.Collections;

namespace Obdanix.MetaStructure.Core
{
    /// <summary>
    /// Interaction logic for StructureSettingPage.xaml
    /// </summary>
    public partial class StructureSettingPage : Page
    {
        /// <summary>
        /// Stays null until SetApplication is called, because the constructor does not set it.
        /// </summary>
        IObdanixApplication _Application;

        public StructureSettingPage()
        {
            InitializeComponent();
        }
        #region Public Element

        /// <summary>
        /// Replaces any earlier reference without checking for null.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            _Application = aApplication;
        }

        public void TranslateAll()
        {
           
        }
        #endregion

        #region Private Methods
        #endregion
    }
}
