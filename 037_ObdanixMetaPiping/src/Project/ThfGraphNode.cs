/*
 * Manages a single-frame diagram node whose file page shows the file name kept in NodeDatas[0].
 * BuildNode adds the frame to the control, and OnInitializeObject fills the header or the page
 * depending on which object it receives. ThfFileChanged stores a new file name in the model and in
 * the ProjectViewModel, saves, and then reports the node as not connected through the owner's
 * callback. Connected switches the page's button, and the position is saved with the same 36
 * offset SolverGraphNode uses.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Helper;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.States;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace Obdanix.MetaPiping.Project
{
    public class ThfGraphNode : BaseGraphNode
    {
        #region Declaration
        IObdanixApplication m_Application;
        private ProjectViewModel m_ProjectViewModel;
        private Func<string, string, string> m_GetFrameName;
        private Action<bool> m_SetConnected;
        private Action m_SaveGraph;
        private GraphNodeModel m_NodeModel;

        /// <summary>
        /// The control this wrapper manages; BuildNode attaches the frame to it.
        /// </summary>
        public Obdanix.Graph.Controls.GraphNode thfNode;
        private Obdanix.Graph.Controls.GraphNodeFrame m_ThfFrame;
        Obdanix.MetaPiping.Pages.Graph_File_Page m_FilePage;
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BuildNode()
        {
            // Unlike SolverGraphNode.BuildNode, this has no PushWrapper check, so the frame is
            // always built. thfNode, m_FilePage and m_GetFrameName must already be set.
            m_ThfFrame = new Obdanix.Graph.Controls.GraphNodeFrame(RepositoryInitializer.HiddenString(880), thfNode);
            m_ThfFrame.Tag = RepositoryInitializer.HiddenString(880);
            m_ThfFrame.Name = m_GetFrameName(thfNode.Name, RepositoryInitializer.HiddenString(880));
            m_ThfFrame.SetPage(m_FilePage, 290, 75);
            thfNode.AddShape(m_ThfFrame);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnInitializeObject(object source)
        {
            // The setup below runs only when PushWrapper(212) returns false, the opposite
            // condition from the checks in SolverGraphNode.
            if (!DescriptorSerializer.PushWrapper(212))
            {
                if (source == thfNode)
                {
                    thfNode.SetHeader(RepositoryInitializer.HiddenString(884));
                }
                else if (source == m_ThfFrame)
                {
                    // Throws ArgumentOutOfRangeException if NodeDatas is empty.
                    m_FilePage.File.Text = m_NodeModel.NodeDatas[0];
                    m_FilePage.Title.Text = RepositoryInitializer.HiddenString(736);
                    m_FilePage.Filter.Text = RepositoryInitializer.HiddenString(888);
                    // The filter text is set here and locked against editing.
                    m_FilePage.Filter.IsEnabled = false;
                    m_ThfFrame.SetBackgroundColors(Color.FromRgb(100, 100, 100), Color.FromRgb(150, 150, 150));
                    // Only the left connector is hidden; the right one keeps the frame's default
                    // visibility.
                    m_ThfFrame.SetLeftConnectorVisibility(false);
                    m_FilePage.Button.IsEnabled = true;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Connected(bool value)
        {
            // The page's button is enabled only while the node is not connected.
            if (value)
            {
                m_FilePage.Button.IsEnabled = false;
            }
            else
            {
                m_FilePage.Button.IsEnabled = true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetNewPosition()
        {
            m_NodeModel.NodeX = thfNode.Position.X;
            // Same +36 offset as SolverGraphNode: a control at Y=100 is stored as 136.
            m_NodeModel.NodeY = thfNode.Position.Y + 36;
            m_SaveGraph();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ThfFileChanged(string filename)
        {
            // The model is updated before the view model and before the save, so the saved graph
            // already holds the new name.
            m_NodeModel.NodeDatas[0] = filename;
            m_ProjectViewModel.SetCurrentStudyOriginalThf(filename);
            m_SaveGraph();
            // Every file change reports the node as not connected, whatever file was chosen.
            m_SetConnected(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetThfFilename()
        {
            // Reads the page's text box rather than the model, so it returns the name as
            // displayed, which OnInitializeObject filled from NodeDatas[0].
            return m_FilePage.File.Text;
        }
    }
}
