/*
 * Resolves the material family for a description by looking it up in the window's material
 * library, falling back to a preset family when nothing matches.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.Treeview;
using Obdanix.SDK.Modelling;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK.Helpers;
using System.Runtime.CompilerServices;
using Obdanix.Controls;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SpecDatabaseWindow.xaml
    /// </summary>
    public partial class SpecDatabaseWindow : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private MaterialFamily GetMaterialFamily(string description)
        {
            // Stays at the enum default only when InvokeMapper() returns false and the library
            // finds no material.
            MaterialFamily meterialFamily = default(MaterialFamily);
            if (InvokeMapper())
            {
                meterialFamily = MaterialFamily.CarbonSteel;
            }
            // A material found here replaces the fallback, whatever InvokeMapper() returned.
            MaterialModel material = m_MaterialLibrary.GetMaterialByDescription(description);
            if (material != null)
            {
                meterialFamily = material.GetFamily();
            }
            return meterialFamily;
        }
    }
}
