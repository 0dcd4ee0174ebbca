/*
 * Rebuilds the window's tree views and controls with m_HandlersEnabled cleared, setting it back to
 * true afterwards so the refresh work runs with that flag off.
 */
using System.Windows;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    ///     Interaction logic for SpecDatabaseWindow.xaml
    /// </summary>
    public partial class SpecDatabaseWindow : Window
    {
        #region  ExtenalAccess

        #region Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshAllTrees(int i = 0)
        {
            // The index i, defaulting to 0, goes to the specification, piping, material and soil
            // refreshes, while the beam and section refreshes take none.
            m_HandlersEnabled = false;
            RefreshSpecificationTreeView(i);

            ListMapper();
            RefreshPipingTreeView(i);

            RefreshBeamSpecificationsTreeView();
            InvokeMapper();

            // Material, section and soil trees are refreshed only when this ListMapper call
            // returns false.
            if (!ListMapper())
            {
                ListMapper();
                RefreshMaterialTreeView(i);

                RefreshSectionTreeView();

                RefreshSoilTreeView(i);
            }

            m_HandlersEnabled = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshSpecificationControls()
        {
            m_HandlersEnabled = false;
            InvokeMapper();
            // Controls are refreshed only when ListMapper returns false, and the flag is restored
            // either way.
            if (!ListMapper())
            {
                SpecificationTreeView.RefreshControls(true);
            }
            m_HandlersEnabled = true;
        }

        #endregion

        #endregion
    }
}
