/*
 * Fills the loading page with support reactions for one external case, draws them as overlay
 * arrows in the 3D view, and shows the dynamic force shared by the selected restraints.
 * UpdateLoadingPageExternalCase reads the reactions from the linked mechanical solution. It builds
 * one grid row per matching node link, converts the values to display units and tracks the largest
 * magnitude. DrawExternalLoads reads those same grid rows back, so it draws whatever the last
 * update left in the grid. All three methods index by currentCase, but ShowSelectedDynForce uses
 * it on THFEvents rather than ExternalCases.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obdanix.SDK.Forms;
using Obdanix.Engine3D;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Obdanix.SDK.WPF;
using System.Drawing;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Rebuilds the reaction grid for the external case at currentCase and records the largest
        /// force or moment magnitude, in display units, in _MaxExternalLoad. Does nothing when
        /// currentCase is -1.
        /// </summary>
        public void UpdateLoadingPageExternalCase()
        {
            string unitLabel;
            string unitLabel2;
            List<LoadRow<Node, NodeLoad>> resultsReaction;

            ExternalCase externalCase;
            IMechanicalSolution mechanicalSolution;
            Model analysisModel;
            double[] array;

            if (currentCase != -1)
            {
                _MaxExternalLoad = 0;
                unitLabel = string.Concat("[", this.model.Units.GetUnitLabel(UNIT.Force), "]");
                unitLabel2 = string.Concat("[", this.model.Units.GetUnitLabel(UNIT.Moment), "]");

                // The grid and its columns are rebuilt on every call, before the solution is
                // looked up.
                _LoadingPage.ClearDataGrid();
                _LoadingPage.AddColumn("ID", "ID", 50, "");
                _LoadingPage.AddColumn(string.Concat("Fx", unitLabel), "Fx", 50, "{0:n2}");
                _LoadingPage.AddColumn(string.Concat("Fy", unitLabel), "Fy", 50, "{0:n2}");
                _LoadingPage.AddColumn(string.Concat("Fz", unitLabel), "Fz", 50, "{0:n2}");
                _LoadingPage.AddColumn(string.Concat("Mx", unitLabel2), "Mx", 50, "{0:n2}");
                _LoadingPage.AddColumn(string.Concat("My", unitLabel2), "My", 50, "{0:n2}");
                _LoadingPage.AddColumn(string.Concat("Mz", unitLabel2), "Mz", 50, "{0:n2}");

                resultsReaction = new List<LoadRow<Node, NodeLoad>>();

                externalCase = this.model.ExternalCases[currentCase];
                mechanicalSolution = ModelHelper.getLinkedSolutionByStudyID(externalCase.StudyID);
                // With no linked solution the method returns with headers but no rows, and
                // _MaxExternalLoad stays 0.
                if (mechanicalSolution != null)
                {
                    analysisModel = mechanicalSolution.GetAnalysisModel();
                    // The array holds six values per restrained node, three force then three
                    // moment components, in RestrainedNodes order.
                    array = new double[analysisModel.RestrainedNodes.Count * 6];
                    mechanicalSolution.GetReactions(externalCase.CaseID, -1, ref array);
                    ((IDisposable)mechanicalSolution).Dispose();
                }
                else
                    return;

                foreach (Link link in this.model.Links)
                {
                    if (link is NodeLink)
                    {
                        NodeLink nodeLink = link as NodeLink;
                        if (nodeLink.StudyID == externalCase.StudyID)
                        {
                            // The node's position in RestrainedNodes picks its six-value slot; for
                            // example, index 2 reads array[12] to array[17]. Links whose external
                            // node is not restrained return -1 and get no row.
                            int index = analysisModel.RestrainedNodes.IndexOf(nodeLink.ExternalNode);
                            if (index > -1)
                            {
                                LoadRow<Node, NodeLoad> row = new LoadRow<Node, NodeLoad>();
                                // The external node comes first, because the row name and the
                                // drawing code both read m_Objects[0].
                                row.m_Objects.Add(nodeLink.ExternalNode);
                                foreach (Node node in nodeLink.NodeList)
                                {
                                    row.m_Objects.Add(node);
                                }
                                row.m_Value = new NodeLoad();
                                // Every component is negated, so the row holds the opposite of the
                                // reaction reported by the solution.
                                row.m_Value.Force = new Vector3D(-array[index * 6], -array[index * 6 + 1], -array[index * 6 + 2]);
                                row.m_Value.Moment = new Vector3D(-array[index * 6 + 3], -array[index * 6 + 4], -array[index * 6 + 5]);
                                resultsReaction.Add(row);
                            }
                        }
                    }
                }
                // Values are multiplied by the reciprocal of the unit multiplier; with a
                // multiplier of 1000, an internal 5000 shows as 5.
                double num1 = 1.0 / this.model.Units.GetUnitMultiplier(UNIT.Force);
                double num2 = 1.0 / this.model.Units.GetUnitMultiplier(UNIT.Moment);

                foreach (LoadRow<Node, NodeLoad> i in resultsReaction)
                {
                    i.Name = i.m_Objects[0].Name;
                    i.F1 = (i.m_Value.Force.X * num1);
                    i.F2 = (i.m_Value.Force.Y * num1);
                    i.F3 = (i.m_Value.Force.Z * num1);
                    i.F4 = (i.m_Value.Moment.X * num2);
                    i.F5 = (i.m_Value.Moment.Y * num2);
                    i.F6 = (i.m_Value.Moment.Z * num2);

                    _LoadingPage.dataGrid.Items.Add(i);

                    // Force and moment magnitudes are compared on one running maximum, each in its
                    // own display unit.
                    _MaxExternalLoad = Math.Max(_MaxExternalLoad, i.m_Value.Force.Length * num1);

                    _MaxExternalLoad = Math.Max(_MaxExternalLoad, i.m_Value.Moment.Length * num2);
                }
            }
        }

        /// <summary>
        /// Draws a force arrow and a moment double arrow per grid row, each ending at its node,
        /// with the tail offset by the row's values scaled by m_ForceScale.
        /// </summary>
        private void DrawExternalLoads()
        {
            // An index outside the external case list draws nothing, which also covers -1.
            if (currentCase < 0) { }

            else if (currentCase > (this.model.ExternalCases.Count - 1)) { }
            else
            {
                // Rows come from the grid, not from the model, so these are the display-unit
                // values F1 to F6.
                foreach (object item in this._LoadingPage.dataGrid.Items)
                {
                    // Items that are not LoadRow<Node, NodeLoad> fail the as cast and are skipped.
                    LoadRow<Node, NodeLoad> i = item as LoadRow<Node, NodeLoad>;
                    if (i != null)
                    {
                        Node node = i.m_Objects[0];

                        // The tail is the node plus the force components times m_ForceScale, so a
                        // larger m_ForceScale gives a longer arrow pointing into the node.
                        this._DrawController.DrawArrowOverlay(node.Coor.X + i.F1 * this.m_ForceScale, node.Coor.Y + i.F2 * this.m_ForceScale, node.Coor.Z + i.F3 * this.m_ForceScale, node.Coor.X, node.Coor.Y, node.Coor.Z, System.Drawing.Color.Chocolate, 3f, 0.25);
                        // Moment components use the same m_ForceScale as forces, so their drawn
                        // length also depends on the moment unit.
                        this._DrawController.DrawDoubleArrowOverlay(node.Coor.X + i.F4 * this.m_ForceScale, node.Coor.Y + i.F5 * this.m_ForceScale, node.Coor.Z + i.F6 * this.m_ForceScale, node.Coor.X, node.Coor.Y, node.Coor.Z, System.Drawing.Color.Chocolate, 3f, 0.25);

                        Vector3D force = new Vector3D(i.F1, i.F2, i.F3);
                        Vector3D moment = new Vector3D(i.F4, i.F5, i.F6);

                        if (force.LengthSquared > 0)
                        {
                            // The label shows the magnitude as is, rounded to three decimals.
                            this._DrawController.DrawTextOverlay(node.Coor.X + i.F1 * this.m_ForceScale, node.Coor.Y + i.F2 * this.m_ForceScale, node.Coor.Z + i.F3 * this.m_ForceScale, Math.Round(force.Length, 3).ToString() + this.model.Units.GetUnitLabel(UNIT.Force), 10f, System.Drawing.Color.Chocolate, 10f, 10f);
                        }

                        // A zero moment gets no label, as does a zero force above; the arrows are
                        // still drawn.
                        if (moment.LengthSquared > 0)
                        {
                            this._DrawController.DrawTextOverlay(node.Coor.X + i.F4 * this.m_ForceScale, node.Coor.Y + i.F5 * this.m_ForceScale, node.Coor.Z + i.F6 * this.m_ForceScale, Math.Round(moment.Length, 3).ToString() + this.model.Units.GetUnitLabel(UNIT.Moment), 10f, System.Drawing.Color.Chocolate, 10f, 10f);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the number of selected restraints in the page title. It looks up the load the
        /// selected nodes share within the current THF event, storing it in m_SharedLoad and its
        /// line in _SharedLoadLine, and passes it to the page. Cast&lt;Node&gt; throws if the
        /// selection holds anything other than Node objects.
        /// </summary>
        private void ShowSelectedDynForce()
        {
            _DynForcePage.SetTitleDescription(string.Format("Restraints:{0}", _SelectionController.selectedList.Count));
            m_SharedLoad = FindSharedLoad<Node, DynamicNodeLoad>(_SelectionController.selectedList.Cast<Node>().ToList(), model.THFEvents[currentCase].NodeLoads, out _SharedLoadLine, null);
            _DynForcePage.SetForce((DynamicNodeLoad)m_SharedLoad);
        }
    }
}
