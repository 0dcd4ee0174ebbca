/*
 * Control created for each key/value pair of a study's metal data and added to the MetalDatas
 * panel of StudyInfoPage.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Home.Explorer
{
    /// <summary>
    /// Logique d'interaction pour MetalData.xaml
    /// </summary>
    public partial class MetalData : UserControl
    {
        public MetalData(string aKey, string aValue)
        {
            InitializeComponent();
        }
    }
}
