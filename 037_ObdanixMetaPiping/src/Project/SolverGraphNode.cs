/*
 * Drives a solver node on the diagram: a GraphNode control carrying two frames, one with a solver
 * combo-box page and one with a result-file page. The constructor copies the saved GraphNodeModel
 * into the control and hooks the combo box. BuildNode then adds the frames, and OnInitializeObject
 * fills in whichever piece it is handed. Picking a solver writes the index into NodeDatas[0],
 * saves, and refreshes the result list from the ProjectViewModel's current study. Moving the node
 * writes the position back with the same 36 offset the constructor removes.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Pages;
using Obdanix.States;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using System.Windows;
using Telerik.Windows.Controls.Diagrams;
using System.Windows.Media;
using System.Windows.Controls;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Ties the control, its two frames and their pages to the owner's callbacks and to the node's
    /// saved model.
    /// </summary>
    public class SolverGraphNode : BaseGraphNode
    {
        #region Declaration
        private IObdanixApplication m_Application;
        private ProjectViewModel m_ProjectViewModel;
        /// <summary>
        /// Called with the node's name and a frame label to produce the Name of each frame.
        /// </summary>
        private Func<string, string, string> m_GetFrameName;
        private Action<bool> m_SetConnected;
        /// <summary>
        /// Invoked after every change this class makes to m_NodeModel.
        /// </summary>
        private Action m_SaveGraph;
        private GraphNodeModel m_NodeModel;

        /// <summary>
        /// Its SpecialTag points back to this object, so code that holds only the control can reach
        /// the wrapper.
        /// </summary>
        public Obdanix.Graph.Controls.GraphNode solverNode;
        private GraphNodeFrame m_SolverFrame;
        private GraphNodeFrame m_ResultFrame;

        Graph_Solver_Page m_SolverPage;
        Graph_Result_Page m_ResultPage;
        #endregion

        /// <summary>
        /// aModel must be non-null because NodeName and NodeY are read at once. The pages are
        /// created here, but the frames are created only in BuildNode, so frame initialization
        /// needs BuildNode to have run first.
        /// </summary>
        public SolverGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel)
        {
            m_Application = aApplication;
            m_ProjectViewModel = aViewModel;
            m_GetFrameName = aGetShapeName;
            m_SetConnected = aStatusChanged;
            m_SaveGraph = aModelChanged;
            m_NodeModel = aModel;
            solverNode = new Obdanix.Graph.Controls.GraphNode();
            solverNode.Name = m_NodeModel.NodeName;
            solverNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            solverNode.Position = new Point(m_NodeModel.NodeX, m_NodeModel.NodeY - 36);
            m_SolverPage = new Graph_Solver_Page(aApplication, aViewModel);
            m_ResultPage = new Graph_Result_Page();
            m_ResultPage.SetProjectViewModel(aViewModel);
            // Because this handler is hooked up, SelectedIndex changes made by code also save the
            // model. For example, Connected(false) sets the index to -1, the handler stores "-1",
            // and that value is later parsed back as "no selection".
            m_SolverPage.ComboBox.SelectionChanged += SolverComboBox_SelectionChanged;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            // The frames are built only when PushWrapper(200) returns true. Otherwise both frame
            // fields stay null and OnInitializeObject never matches a non-null source against
            // them.
            if (DescriptorSerializer.PushWrapper(200))
            {
                m_SolverFrame = new GraphNodeFrame(RepositoryInitializer.HiddenString(160), solverNode);
                m_SolverFrame.Tag = RepositoryInitializer.HiddenString(160);
                m_SolverFrame.Name = m_GetFrameName(solverNode.Name, RepositoryInitializer.HiddenString(160));
                // The solver page gets a 290 by 65 area and the result page a 290 by 200 area.
                m_SolverFrame.SetPage(m_SolverPage, 290, 65);
                solverNode.AddShape(m_SolverFrame);

                m_ResultFrame = new GraphNodeFrame(RepositoryInitializer.HiddenString(872), solverNode);
                // The result frame's Tag uses a different HiddenString index from its label and
                // name, whereas the solver frame uses one index for all three.
                m_ResultFrame.Tag = RepositoryInitializer.HiddenString(156);
                m_ResultFrame.Name = m_GetFrameName(solverNode.Name, RepositoryInitializer.HiddenString(872));
                m_ResultFrame.SetPage(m_ResultPage, 290, 200);
                solverNode.AddShape(m_ResultFrame);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SolverComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stores the index as text, so an empty selection is saved as "-1". NodeDatas must
            // already have at least one element.
            m_NodeModel.NodeDatas[0] = m_SolverPage.ComboBox.SelectedIndex.ToString();
            m_SaveGraph();
            // The refresh runs after the save, so the result list is rebuilt from the study state
            // as it stands after the save.
            UpdateResults();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            if (DescriptorSerializer.PushWrapper(204))
            {
                // Matches the incoming object by reference against the control and the two frames,
                // and ignores any other source.
                if (source == solverNode)
                {
                    solverNode.SetHeader(RepositoryInitializer.HiddenString(36));
                }
                else if (source == m_SolverFrame)
                {
                    m_SolverFrame.SetBackgroundColors(Color.FromRgb(100, 100, 100), Color.FromRgb(200, 200, 200));
                    // The combo box is filled before the saved index is applied, so the index has
                    // items to refer to.
                    m_SolverPage.InitializeCombobox();
                    // int.Parse throws FormatException on non-numeric slot text. A changed index
                    // raises SelectionChanged, which writes the same value back, saves and
                    // refreshes the results.
                    m_SolverPage.ComboBox.SelectedIndex = int.Parse(m_NodeModel.NodeDatas[0]);
                }
                else if (source == m_ResultFrame)
                {
                    m_ResultPage.Desc.Text = RepositoryInitializer.HiddenString(876);
                    m_ResultFrame.SetLeftConnectorVisibility(false);
                    m_ResultFrame.SetRightConnectorVisibility(true);
                    // The result list is first filled when the result frame is initialized.
                    UpdateResults();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            // Disconnecting clears the selection as well as disabling the combo box, which through
            // the handler saves "-1".
            if (value)
            {
                m_SolverPage.ComboBox.IsEnabled = true;
            }
            else
            {
                m_SolverPage.ComboBox.SelectedIndex = -1;
                m_SolverPage.ComboBox.IsEnabled = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetNewPosition()
        {
            m_NodeModel.NodeX = solverNode.Position.X;
            // Adds back the 36 removed in the constructor: a control at Y=100 stores 136, and the
            // next load places it at 100 again.
            m_NodeModel.NodeY = solverNode.Position.Y + 36;
            m_SaveGraph();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateResults()
        {
            // With no view model the result page is left as it is.
            if (m_ProjectViewModel != null)
            {
                string aSolverName = m_ProjectViewModel.GetCurrentStudySolverName();
                // The filters come from the current study's solver name as the view model reports
                // it, not from the combo box's selected index.
                List<string> aFilter = m_ProjectViewModel.GetSolverResultFilters(aSolverName);
                string aDirectoryName = m_ProjectViewModel.GetCurrentStudyDirectory();
                m_ResultPage.ShowResultFiles(aDirectoryName, aFilter);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TryToSelectSolver(string aSolverName)
        {
            // Forwarded to the page; any selection change it makes goes through
            // SolverComboBox_SelectionChanged and so saves the model.
            m_SolverPage.TryToSelectSolver(aSolverName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EnableSolverComboBox(bool aValue)
        {
            m_SolverPage.ComboBox.IsEnabled = aValue;
        }
    }
}
