/*
 * WPF page code-behind that holds no state and only builds its XAML-defined controls through
 * InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using SysCollection = System.Collections.Generic;

namespace Obdanix.MetaStructure.Core
{
    /// <summary>
    /// Interaction logic for SpecificationRibbonPage.xaml
    /// </summary>
    public partial class SpecificationRibbonPage : Page
    {
        public SpecificationRibbonPage()
        {
            InitializeComponent();
        }
    }
}
