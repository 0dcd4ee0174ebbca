/*
 * A WPF dialog for editing one static load case. The constructor builds a view model over the
 * model, module and case. Picking a category or level asks the view model for a default equation.
 * Changing the category also clears the load-component checkboxes and then enables or checks only
 * those that suit it. The distributed-load combo shows one of three parameter panels, and OK
 * closes with a true dialog result only when the view model's Save succeeds.
 */
namespace Obdanix.MetaPiping.Load
{
	using System.Windows;
	using System.Windows.Controls;
	using Obdanix.MetaPiping.Core;
	using Obdanix.SDK;
	using Obdanix.Treeview;
	public partial class StaticCaseDefinition : Window
	{
        /// <summary>
        /// Opens on the given static case; the view model fills the form from it and Save writes back to it.
        /// </summary>
        public StaticCaseDefinition(IObdanixApplication aApplication, Model aModel, StaticCase aCase, ObdanixModule aModule)
        {
            // InitializeComponent must run first so the named controls exist before the view model
            // is given this window and the case is loaded.
            InitializeComponent();
            m_Application = aApplication;
            currentModule = aModule;
            m_ViewModel = new StaticCaseDefinitionViewModel(this, aModel, aModule);
            m_ViewModel.SetLoadCase(aCase);
        }

		private IObdanixApplication m_Application;
		private StaticCaseDefinitionViewModel m_ViewModel;
		/// <summary>
		/// Used as the initial Bourdon checkbox state when category 1 or 9 is chosen.
		/// </summary>
		private bool m_DefaultBourdon = false;
		public ObdanixModule currentModule;
		private void cbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int categoryIndex = cbCategory.SelectedIndex;
			// A result of -1 means no equation applies, and the current equation selection is then
			// left as it is.
			int equation = m_ViewModel.GetEquation(categoryIndex, cbLevel.SelectedIndex);
			if (equation != -1)
				cbEquations.SelectedIndex = equation;
			// Every option below is first unchecked and enabled only for category 13, which leaves
			// all of them free for manual choice. The switch then enables or checks the options
			// that suit the other categories. The operating-conditions box is only unchecked; its
			// enabled state is never changed here.
			chkOccurences.IsChecked = false;
			chkOccurences.IsEnabled = categoryIndex == 13;
			chkRefCase.IsChecked = false;
			chkRefCase.IsEnabled = true;
			chkWeight.IsChecked = false;
			chkWeight.IsEnabled = categoryIndex == 13;
			cbWeight.IsEnabled = categoryIndex == 13;
			chkThermal.IsChecked = false;
			chkThermal.IsEnabled = categoryIndex == 13;
			chkBourdon.IsChecked = false;
			chkBourdon.IsEnabled = categoryIndex == 13;
			chkSecondary.IsChecked = false;
			chkSecondary.IsEnabled = categoryIndex == 13;
			chkDynamic.IsChecked = false;
			chkDynamic.IsEnabled = categoryIndex == 13;
			chkSpringHangers.IsChecked = false;
			chkSpringHangers.IsEnabled = categoryIndex == 13;
			chkOperatingConditions.IsChecked = false;
			chkDensities.IsChecked = false;
			chkDensities.IsEnabled = categoryIndex == 13;
			chkAccelerations.IsChecked = false;
			chkAccelerations.IsEnabled = categoryIndex == 13;
			chkDistributedLoads.IsChecked = false;
			chkDistributedLoads.IsEnabled = categoryIndex == 13;
			// Index 2 is the general distributed load, which stays the default unless categories 4
			// to 6 pick another.
			cbDistributedLoads.SelectedIndex = 2;
			cbDistributedLoads.IsEnabled = categoryIndex == 13;
			chkStratifications.IsChecked = false;
			chkStratifications.IsEnabled = categoryIndex == 13;
			chkColdSprings.IsChecked = false;
			chkColdSprings.IsEnabled = categoryIndex == 13;
			chkNodeLoads.IsChecked = false;
			chkNodeLoads.IsEnabled = categoryIndex == 13;
			chkSupportMovements.IsChecked = false;
			chkSupportMovements.IsEnabled = categoryIndex == 13;
			chkIsNonLinear.IsEnabled = true;
			chkColdModulus.IsEnabled = true;
			switch (categoryIndex)
			{
				// Categories 0 to 3 select the weight item with the same index; for example,
				// category 2 selects weight item 2 and also disables densities. Bourdon is only
				// available for category 1.
				case 0:
				case 1:
				case 2:
				case 3:
				{
					chkWeight.IsChecked = true;
					cbWeight.SelectedIndex = categoryIndex;
					chkBourdon.IsEnabled = categoryIndex == 1;
					chkBourdon.IsChecked = new bool?((categoryIndex == 1) && this.m_DefaultBourdon);
					chkDensities.IsEnabled = categoryIndex != 2;
					chkDistributedLoads.IsEnabled = true;
					cbDistributedLoads.IsEnabled = false;
					cbDistributedLoads.SelectedIndex = 2;
					chkNodeLoads.IsEnabled = true;
					break;
				}
				case 4:
				case 5:
				case 6:
				{
					chkDistributedLoads.IsEnabled = true;
					chkDistributedLoads.IsChecked = true;
					cbDistributedLoads.IsEnabled = false;
					// Categories 4, 5 and 6 map to distributed-load indices 0, 1 and 2. For
					// example, category 5 selects index 1, and cbDistributedLoads_SelectionChanged
					// then shows the snow panel.
					cbDistributedLoads.SelectedIndex = categoryIndex - 4;
					chkNodeLoads.IsEnabled = true;
					break;
				}
				case 7:
				{
					chkDynamic.IsChecked = true;
					chkAccelerations.IsEnabled = true;
					chkAccelerations.IsChecked = true;
					break;
				}
				case 8:
				{
					chkDynamic.IsChecked = true;
					chkSecondary.IsChecked = true;
					chkSupportMovements.IsEnabled = true;
					chkSupportMovements.IsChecked = true;
					break;
				}
				case 9:
				{
					chkOccurences.IsEnabled = true;
					chkThermal.IsChecked = true;
					chkBourdon.IsEnabled = true;
					chkBourdon.IsChecked = this.m_DefaultBourdon;
					chkSecondary.IsChecked = true;
					chkStratifications.IsEnabled = true;
					chkSupportMovements.IsEnabled = true;
					break;
				}
				case 10:
				{
					chkSecondary.IsChecked = true;
					chkSpringHangers.IsChecked = new bool?(true);
					chkSupportMovements.IsEnabled = true;
					chkSupportMovements.IsChecked = true;
					break;
				}
				case 11:
				{
					chkSecondary.IsChecked = true;
					chkSpringHangers.IsChecked = new bool?(true);
					chkColdSprings.IsEnabled = true;
					chkColdSprings.IsChecked = true;
					break;
				}
				case 12:
				{
					// Category 12 turns off the reference case, cold modulus and nonlinear
					// options.
					chkRefCase.IsChecked = false;
					chkRefCase.IsEnabled = false;
					chkColdModulus.IsEnabled = false;
					chkIsNonLinear.IsEnabled = false;
					chkIsNonLinear.IsChecked = false;
					break;
				}
			}
		}
		private void cbDistributedLoads_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int val = cbDistributedLoads.SelectedIndex;
			// Only the panel matching the index is shown; an index of -1 or above 2 collapses all
			// three.
			pnlWind.Visibility = val == 0 ? Visibility.Visible : Visibility.Collapsed;
			pnlSnow.Visibility = val == 1 ? Visibility.Visible : Visibility.Collapsed;
			pnlGeneralDistributedLoad.Visibility = val == 2 ? Visibility.Visible : Visibility.Collapsed;
		}
		private void cbLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The equation only follows the level when no module is set. With a module, changing
			// the level leaves the equation untouched.
			if (currentModule == default(ObdanixModule))
			{
				if (m_ViewModel.GetEquation(cbCategory.SelectedIndex, cbLevel.SelectedIndex) == -1)
					return;
				cbEquations.SelectedIndex = m_ViewModel.GetEquation(cbCategory.SelectedIndex, cbLevel.SelectedIndex);
			}
		}
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// If Save fails, the dialog stays open and no dialog result is set.
			if (!m_ViewModel.Save())
				return;
			DialogResult = true;
			Close();
		}
	}
}
