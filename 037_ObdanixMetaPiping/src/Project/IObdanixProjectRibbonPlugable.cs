using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using System.Windows.Controls.Ribbon;

#pragma warning disable

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Contract for plug-ins that add ribbon groups and take part in workflow node building,
    /// connections, and data export and import.
    /// </summary>
    public interface IObdanixProjectRibbonPlugable
    {
        void SetProjectWorkflowPage(ProjectWorkflowPage aPage);
        void AddRibbonControlToGroup(RibbonGroup aRibbonGroup);
        List<RibbonGroup> CreateRibbonGroups();
        void BuildBrick(GraphNodeModel aNode);
        /// <summary>
        /// Decides whether a connection from the source to the target is allowed.
        /// </summary>
        bool CheckConnectionCompatibility(object aSource, object aTarget);
        /// <summary>
        /// The loading argument tells connections rebuilt from saved data apart from new ones the
        /// user makes.
        /// </summary>
        bool OnNewConnection(object aSource, object aTarget, bool loading);
        void TargetDeconnected(object aSource, object aTarget);
        void OnRemoveConnection(object aSource, object aTarget);
        void ExportBrickData(GraphNodeModel aNode, string aTargetDirectory);
        void ImportBrickData(GraphNodeModel aNode, string aSourceDirectory);
    }
}
