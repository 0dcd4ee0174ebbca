using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.MetaPiping.Pages;
using Obdanix.Helper;
using Obdanix.Treeview;
using System.Windows.Media.Animation;

namespace Obdanix.MetaPiping.Pages
{
  /// <summary>
  /// Interaction logic for FastenerPropertiesPage.xaml
  /// </summary>
  public partial class FastenerPropertiesPage : Page
  {
  }
}
