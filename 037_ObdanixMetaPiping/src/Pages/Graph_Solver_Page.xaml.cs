/*
 * Fills a WPF combo box with Meta-Piping solver names and writes the chosen name back to the
 * project view model. Names come from the view model when one is set; otherwise they come from the
 * application's plugin registry, filtered by m_ModuleFilter. SetProjectViewModel swaps the model
 * and rebuilds the list. PushCandidate is attached to selection changes only when a model exists,
 * so selections are stored only then. TryToSelectSolver and GetSolverName set and read the
 * selection by its displayed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for Graph_Solver_Page.xaml
    /// </summary>
    public partial class Graph_Solver_Page : Page
    {
        private IObdanixApplication m_ObdanixApplication;
        /// <summary>
        /// Decides which registry solvers are listed, and is read only when no view model is set.
        /// </summary>
        private ObdanixModuleFilter m_ModuleFilter;
        private ProjectViewModel m_ProjectViewModel;

        public Graph_Solver_Page(IObdanixApplication aApplication, ProjectViewModel aProjectViewModel)
        {
            InitializeComponent();
            m_ObdanixApplication = aApplication;
            m_ProjectViewModel = aProjectViewModel;
        }

        #region Public Methods
        public void SetProjectViewModel(ProjectViewModel aProjectViewModel)
        {
            m_ProjectViewModel = aProjectViewModel;
            InitializeCombobox();
        }

        /// <summary>
        /// Rebuilds the items, sets the enabled state and messages, and picks an initial selection.
        /// </summary>
        public void InitializeCombobox()
        {
            List<string> solverNames;

            if (m_ProjectViewModel != null)
            {
                solverNames = m_ProjectViewModel.GetSolvers();
            }
            else
            {
                solverNames = new List<string>();

                if (m_ObdanixApplication is IObdanixPluginRegistry registry)
                {
                    var solvers = registry.EnumPluginSupportingInterface<IObdanixSolver>();

                    foreach (IObdanixSolver pluginMetaPipingSolver in solvers)
                    {
                        switch (m_ModuleFilter)
                        {
                            case ObdanixModuleFilter.AllModules:
                                solverNames.Add(pluginMetaPipingSolver.GetSolverName());
                                break;

                            case ObdanixModuleFilter.MekometerModule:
                                if (pluginMetaPipingSolver.IsCompatible(ObdanixModule.MekometerModule))
                                    solverNames.Add(pluginMetaPipingSolver.GetSolverName());
                                break;

                            case ObdanixModuleFilter.SpecialCasesModule:
                                if (pluginMetaPipingSolver.IsCompatible(ObdanixModule.SpecialCasesModule))
                                    solverNames.Add(pluginMetaPipingSolver.GetSolverName());
                                break;
                        }
                    }
                }

                // The placeholder is added only for registry lists with at least two solvers, so
                // three solvers give four items with the placeholder at index 0.
                if (solverNames.Count > 1)
                    solverNames.Insert(0, "< NO SOLVER SELECTED >");
            }

            // A list with zero or one entry disables the box, including a view-model list with a
            // single solver.
            if (solverNames.Count <= 1)
            {
                Desc.Text = "Please, verify your installation, there are no Meta-Piping solvers available";
                ComboBox.IsEnabled = false;
            }

            // Without a model no handler is attached, so nothing the box shows reaches a study.
            if (m_ProjectViewModel == null)
            {
                Title.Text = "Please, open a study case before selecting a Meta-Piping solver";
                ComboBox.IsEnabled = false;
            }
            else
            {
                ComboBox.SelectionChanged += PushCandidate;
            }

            // If an item is selected, clearing may raise SelectionChanged with index -1, which
            // PushCandidate handles.
            ComboBox.Items.Clear();

            foreach (var item in solverNames)
            {
                ComboBox.Items.Add(new ComboBoxItem { Content = item });
            }

            string currentSolverName;
            if (m_ProjectViewModel != null)
                currentSolverName = m_ProjectViewModel.GetCurrentStudySolverName();
            else
                currentSolverName = "";

            // A name that is not in the list gives -1, so the first item is selected. Setting the
            // index can raise SelectionChanged and push that first item to the study.
            var rank = solverNames.IndexOf(currentSolverName);

            if (ComboBox.Items.Count > 0)
                ComboBox.SelectedIndex = rank != -1 ? rank : 0;
        }

        /// <summary>
        /// For index -1 the study solver is cleared to an empty name, but only with a model and an
        /// enabled box. The placeholder is stored as its literal text, and any other item stores
        /// its displayed name.
        /// </summary>
        private void PushCandidate(object sender, SelectionChangedEventArgs e)
        {
            switch (ComboBox.SelectedIndex)
            {
                case -1:
                {
                    if (m_ProjectViewModel == null)
                        return;

                    if (!ComboBox.IsEnabled)
                        return;

                    m_ProjectViewModel.SetCurrentStudyPipingSolver("");
                    break;
                }
                default:
                {
                    var aSolverName = (string)((ComboBoxItem)ComboBox.SelectedItem).Content;
                    if (aSolverName == "< NO SOLVER SELECTED >")
                    {
                        if (m_ProjectViewModel != null)
                            m_ProjectViewModel.SetCurrentStudyPipingSolver("< NO SOLVER SELECTED >");
                        return;
                    }

                    if (m_ProjectViewModel != null)
                        m_ProjectViewModel.SetCurrentStudyPipingSolver(aSolverName);
                    break;
                }
            }
        }

        /// <summary>
        /// Matching uses the exact displayed text; if no item matches, the selection is left
        /// unchanged.
        /// </summary>
        public void TryToSelectSolver(string aSolverName)
        {
            foreach (ComboBoxItem item in ComboBox.Items)
            {
                if ((string)item.Content != aSolverName)
                    continue;

                ComboBox.SelectedItem = item;
                return;
            }
        }

        public string GetSolverName()
        {
            // Returns null when nothing is selected; if the placeholder is selected, its text is
            // returned unchanged.
            return (string)(ComboBox.SelectedItem as ComboBoxItem)?.Content;
        }
        #endregion
    }
}
