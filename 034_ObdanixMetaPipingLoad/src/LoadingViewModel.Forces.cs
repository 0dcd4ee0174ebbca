/*
 * Shows, edits and draws the node loads (force and moment vectors) of the current static case.
 * ShowSelectedForce finds the load that all selected nodes share and puts it in the force editor.
 * It stores that load in m_SharedLoad, its line in _SharedLoadLine and its local flag in
 * _LocalForce. CreateForce later reads m_SharedLoad and _SharedLoadLine, so it relies on
 * ShowSelectedForce having run for the current selection. UpdateLoadingPageForce fills the table
 * and maxForce from the case's NodeLoads dictionary, and DrawForces draws the same dictionary as
 * scene arrows plus the local axes of selected nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Drawing;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Returns the load shared by every node in objects, or null if any two differ beyond
        /// IsEquivalent. A node with no load takes aDefault when given, else the result is null.
        /// Assumes objects has at least one item. line is set only when all nodes hold the same
        /// instance and no other node in cases holds it.
        /// </summary>
        static U FindSharedLoad<T, U>(List<T> objects, Dictionary<T, U> cases, out int line, U aDefault = null)
                                where T : PSObject
                                where U : PSObject, IEquivalent
        {
            U value;
            line = -1;
            bool hasId = true;
            // A node missing from cases leaves value at default, which is null because U is
            // constrained to a class.
            cases.TryGetValue(objects[0], out value);
            if (value is null)
            {
                if (aDefault == null) return null;
                value = aDefault;
            }
            for (int i = 1; i < objects.Count; i++)
            {
                U load;
                cases.TryGetValue(objects[i], out load);
                if (load is null)
                {
                    if (aDefault == null) 
                        return null;
                    else
                        load = aDefault;
                }
                // A load that differs from value under != but is equivalent keeps the result alive
                // and only clears hasId. For example, nodes A and B holding two separate but
                // equivalent loads return the first load with line -1.
                if (load != value)
                {
                    if (!load.IsEquivalent(value))
                        return null;
                    else
                        hasId = false;
                }
            }
            // The count check makes sure no node outside the selection holds the same instance. If
            // A and B are selected and C also holds L1, the count is 3 against 2, so line stays
            // -1.
            if (hasId && value != aDefault && cases.Values.Count(v => v == value) == objects.Count)
                line = value.Line;
            return value;
        }

        void ShowSelectedForce()
        {
            // The format string receives the number of selected items for the page title.
            m_ForcePage.SetTitleDescription(String.Format(
                            Workers.StateIdentifierWorker.HiddenString(984), _SelectionController.selectedList.Count));
            // The common load of the selection feeds the editor and the local flag;
            // _SharedLoadLine gets the line that CreateForce later copies onto a new load.
            m_SharedLoad = FindSharedLoad<Node, NodeLoad>(_SelectionController.selectedList.Cast<Node>().ToList(), model.StaticCases[currentCase].NodeLoads, out _SharedLoadLine);
            // SetForce receives null when the selection has no common load.
            m_ForcePage.SetForce((NodeLoad)m_SharedLoad);
            // _LocalForce is false when there is no common load, so DrawForces then skips the
            // local-axes pass.
            _LocalForce = m_SharedLoad != null && ((NodeLoad)m_SharedLoad).Local;
            // The local option is enabled only when every selected node has a DLCS.
            m_ForcePage.LO.IsEnabled = SelectedNodesHaveDLCS();
        }

        public void UpdateLoadingPageForce()
        {
            string forceUnit;
            string momentUnit;
            List<LoadRow<Node, NodeLoad>>
                    result = new List<LoadRow<Node, NodeLoad>>();

            // The reset lets maxForce reflect only the loads of the current case.
            maxForce = 0;
            // Each unit label sits between the same two fixed strings and is appended to the force
            // and moment column headers.
            forceUnit = Workers.StateIdentifierWorker.HiddenString(488) +
                    model.Units.GetUnitLabel(UNIT.Force) + Workers.StateIdentifierWorker.HiddenString(492);
            momentUnit = Workers.StateIdentifierWorker.HiddenString(488) +
                    model.Units.GetUnitLabel(UNIT.Moment) + Workers.StateIdentifierWorker.HiddenString(492);
            _LoadingPage.ClearDataGrid();
            // Eight columns are built: a first and a last column without unit, three force
            // components and three moment components.
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(988), Workers.StateIdentifierWorker.HiddenString(992), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(996) + forceUnit, Workers.StateIdentifierWorker.HiddenString(1000), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1004) + forceUnit, Workers.StateIdentifierWorker.HiddenString(1008), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1012) + forceUnit, Workers.StateIdentifierWorker.HiddenString(1016), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1020) + momentUnit, Workers.StateIdentifierWorker.HiddenString(1024), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1028) + momentUnit, Workers.StateIdentifierWorker.HiddenString(1032), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1036) + momentUnit, Workers.StateIdentifierWorker.HiddenString(1040), 50);
            _LoadingPage.AddColumn(Workers.StateIdentifierWorker.HiddenString(1044), Workers.StateIdentifierWorker.HiddenString(1048), 50);

            // Nodes become one row when they hold loads equal under ==, so separately stored but
            // equivalent loads appear as separate rows. Find is a linear search over the rows
            // built so far.
            foreach (var c in model.StaticCases[currentCase].NodeLoads)
            {
                NodeLoad force = c.Value;
                LoadRow<Node, NodeLoad> group = result.Find(p => p.m_Value == force);
                if (group is null)
                {
                    group = new LoadRow<Node, NodeLoad>();
                    result.Add(group);
                    group.m_Value = force;
                }
                group.m_Objects.Add(c.Key);
            }

            // Stored values are divided by the unit multiplier for display. For example, with a
            // multiplier of 1000, a stored 5000 shows as 5.
            double forceScale = 1.0 / model.Units.GetUnitMultiplier(UNIT.Force);
            double momentScale = 1.0 / model.Units.GetUnitMultiplier(UNIT.Moment);
            foreach (var res in result)
            {
                // The row name is the first node's name, joined to the last node's name when the
                // row has more than one node. Nodes follow the dictionary's enumeration order.
                res.Name = res.m_Objects[0].Name;
                if (res.m_Objects.Count > 1)
                    res.Name = res.Name + Workers.StateIdentifierWorker.HiddenString(1052) +
                            res.m_Objects.Last().Name;
                // Text is set only for loads flagged Local and is empty otherwise.
                res.Text = res.m_Value.Local ? Workers.StateIdentifierWorker.HiddenString(1056) : "";
                res.F1 = res.m_Value.Force.X * forceScale;
                res.F2 = res.m_Value.Force.Y * forceScale;
                res.F3 = res.m_Value.Force.Z * forceScale;
                res.F4 = res.m_Value.Moment.X * momentScale;
                res.F5 = res.m_Value.Moment.Y * momentScale;
                res.F6 = res.m_Value.Moment.Z * momentScale;
                _LoadingPage.dataGrid.Items.Add(res);
                // maxForce ends as the largest force or moment magnitude in display units,
                // and stays 0 when the case has no loads.
                maxForce = Math.Max(maxForce,
                        res.m_Value.Force.Length * forceScale);
                maxForce = Math.Max(maxForce,
                        res.m_Value.Moment.Length * momentScale);
            }
        }

        public void CreateForce(NodeLoad aForce)
        {
            // An edit equivalent to the current shared load adds no command, so nothing changes.
            if (m_SharedLoad != null && aForce.IsEquivalent(m_SharedLoad))
                return;
            // The new load takes the shared line, which is -1 when the selection had none or held
            // no single exclusive instance.
            aForce.Line = _SharedLoadLine;
            // The command gets a fresh list of the selected nodes and the current case's
            // dictionary, so the change goes through commandController.
            commandController.AddCommand(new GenericLoadCommand<Node, NodeLoad>(
                    model,
                    _SelectionController.selectedList.Cast<Node>().ToList(),
                    model.StaticCases[currentCase].NodeLoads,
                    aForce));
        }

        public void RemoveForce()
        {
            // This builds the same command as CreateForce but with null as the load, and skips the
            // equivalence check and the line copy.
            commandController.AddCommand(new GenericLoadCommand<Node, NodeLoad>(
                    model,
                    _SelectionController.selectedList.Cast<Node>().ToList(),
                    model.StaticCases[currentCase].NodeLoads,
                    null));
        }

        public void ChangeLocalForce()
        {
            // Only the display flag flips; the stored loads are unchanged, and the redraw shows or
            // hides the local axes.
            _LocalForce = !_LocalForce;
            _DrawController.InvalidateScene(false);
        }

        void DrawForces()
        {
            Vector3D X = new Vector3D(), Y = new Vector3D(), Z = new Vector3D();
            // m_ForceScale sets the arrow length in scene units for each display unit of force
            // or moment.
            double forceScale = m_ForceScale / model.Units.GetUnitMultiplier(UNIT.Force);
            double momentScale = m_ForceScale / model.Units.GetUnitMultiplier(UNIT.Moment);

            foreach (var c in model.StaticCases[currentCase].NodeLoads)
            {
                var node = c.Key;
                var f = c.Value.Force;
                var m = c.Value.Moment;
                if (c.Value.Local)
                {
                    // Local components are turned into a global vector by weighting the node's
                    // local axes. For example, f=(2,0,0) with X=(0,1,0) gives (0,2,0).
                    model.GetLocalAxesAtNode(node, out X, out Y, out Z);
                    f = f.X * X + f.Y * Y + f.Z * Z;
                    m = m.X * X + m.Y * Y + m.Z * Z;
                }

                // The arrow runs from the node offset by the scaled global vector back to the node
                // itself. The moment double arrow below follows the same pattern.
                _DrawController.DrawArrowOverlay(
                        node.Coor.X + f.X * forceScale, node.Coor.Y + f.Y * forceScale,
                        node.Coor.Z + f.Z * forceScale, node.Coor.X, node.Coor.Y,
                        node.Coor.Z,
                        Color.Chocolate, 3.0f, 0.25);
                _DrawController.DrawDoubleArrowOverlay(
                        node.Coor.X + m.X * momentScale,
                        node.Coor.Y + m.Y * momentScale,
                        node.Coor.Z + m.Z * momentScale,
                        node.Coor.X, node.Coor.Y, node.Coor.Z, Color.Chocolate,
                        3.0f, 0.25);

                // A label is drawn only for a non-zero vector. It shows the stored vector's length
                // in display units, rounded to 3 decimals, so 12345.6789 with a multiplier of 1000
                // shows 12.346.
                if (f.LengthSquared > 0)
                    _DrawController.DrawTextOverlay(node.Coor.X + f.X * forceScale,
                            node.Coor.Y + f.Y * forceScale, node.Coor.Z + f.Z * forceScale,
                            Math.Round(c.Value.Force.Length / model.Units.GetUnitMultiplier(UNIT.Force),
                                    3) +
                            model.Units.GetUnitLabel(UNIT.Force),
                            10, Color.Chocolate, 10, 10);

                if (m.LengthSquared > 0)
                    _DrawController.DrawTextOverlay(
                            node.Coor.X + m.X * momentScale,
                            node.Coor.Y + m.Y * momentScale,
                            node.Coor.Z + m.Z * momentScale,
                            Math.Round(c.Value.Moment.Length / model.Units.GetUnitMultiplier(UNIT.Moment), 3) +
                            model.Units.GetUnitLabel(UNIT.Moment),
                            10, Color.Chocolate, 10, 10);
            }

            // Local axes are drawn only when the selection shares a load and the local display
            // flag is on.
            if (m_SharedLoad is null || !_LocalForce)
                return;

            Vector3D xAxis = new Vector3D(), yAxis = new Vector3D(), zAxis = new Vector3D();
            foreach (var node in _SelectionController.selectedList.Cast<Node>().ToList())
            {
                // Selected nodes without a DLCS get no axes.
                if (model.DLCSs.Find(dlcs => dlcs.NodeAt == node) is null) continue;
                model.GetLocalAxesAtNode(node, out xAxis, out yAxis, out zAxis);
                _DrawController.DrawAxisFromPoint(node.Coor.X, node.Coor.Y, node.Coor.Z,
                        xAxis.X, xAxis.Y, xAxis.Z,
                        yAxis.X, yAxis.Y, yAxis.Z,
                        zAxis.X, zAxis.Y, zAxis.Z);
            }
        }

        /// <summary>
        /// The method returns true for an empty selection, since the loop never runs.
        /// </summary>
        bool SelectedNodesHaveDLCS()
        {
            foreach (var node in _SelectionController.selectedList.Cast<Node>().ToList())
            {
                if (model.DLCSs.Find(dlcs => dlcs.NodeAt == node) is null)
                    return false;
            }

            return true;
        }
    }
}
