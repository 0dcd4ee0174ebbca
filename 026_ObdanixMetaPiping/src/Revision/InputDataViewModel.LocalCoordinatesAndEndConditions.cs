/*
 * Fills the shared review data grid with rows for lumped masses, local coordinate systems and pipe
 * end conditions. Each public fill method first checks a gate and PrepareGrid, records which
 * review type is shown, adds columns, adds one row object per item and then switches selection to
 * nodes. End conditions take two passes over the model's nodes. The first collects distinct
 * combinations of joint type, mismatch, fillet length and TMax. The second finds each node's
 * position in that list, so its grid brush, its legend line and its drawn node share one color.
 * Lengths and masses are converted from MKS to display units and rounded to m_Counter decimal
 * places.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        /// <summary>
        /// Adds grid rows for one mass according to massModel, after the gate passes. AtEnd puts
        /// the whole mass on node2, AtStart on node1, and HalfAtBoth gives half to each node. A
        /// massModel value that matches no case adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddLumpedMassRows(MassModel massModel, double mass, Node node1, Node node2, string description)
        {
            if (!ProccesorPolicyListener.GetTest(60))
                return;

            switch (massModel)
            {
                case MassModel.AtEnd:
                    dataGrid.Items.Add(new NodeLumpedMass
                    {
                        node = node2,
                        Name = node2.Name,
                        Mass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Mass, mass), m_Counter),
                        Description = description
                    });
                    return;
                case MassModel.AtStart:
                    dataGrid.Items.Add(new NodeLumpedMass
                    {
                        node = node1,
                        Name = node1.Name,
                        Mass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Mass, mass), m_Counter),
                        Description = description
                    });
                    return;
                // Each half is halved before conversion and rounded on its own, so the two rows
                // need not add up to the rounded whole. For example, if conversion leaves the
                // value unchanged and m_Counter is 0, a mass of 3 gives halves of 1.5, and each
                // rounds to 2 (round half to even).
                case MassModel.HalfAtBoth:
                    dataGrid.Items.Add(new NodeLumpedMass
                    {
                        node = node1,
                        Name = node1.Name,
                        Mass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Mass, mass / 2.0), m_Counter),
                        Description = description
                    });
                    dataGrid.Items.Add(new NodeLumpedMass
                    {
                        node = node2,
                        Name = node2.Name,
                        Mass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Mass, mass / 2.0), m_Counter),
                        Description = description
                    });
                    return;
            }
        }

        /// <summary>
        /// Rebuilds the grid as one row per local coordinate system in m_Model.DLCSs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillLocalCoordinates()
        {
            if (!ProccesorPolicyListener.GetTest(64))
                return;
            if (!PrepareGrid(dataGrid))
                return;

            // Clears any legend left by an end-condition fill, because this view has no legend.
            drawController.customLegend = null;
            m_ReviewDataType = ReviewDataType.LocalCoordinates;
            // Seven columns, each 50 wide. Only this first column uses two different HiddenString
            // entries for its two arguments.
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(372), ProccesorPolicyListener.HiddenString(376), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(420), ProccesorPolicyListener.HiddenString(420), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(424), ProccesorPolicyListener.HiddenString(424), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(428), ProccesorPolicyListener.HiddenString(428), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(432), ProccesorPolicyListener.HiddenString(432), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(436), ProccesorPolicyListener.HiddenString(436), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(440), ProccesorPolicyListener.HiddenString(440), 50);

            // Each row keeps the DLCS's node and copies the X and Z axis vectors component by
            // component. The Y axis is not stored.
            foreach (DLCS dlcs in m_Model.DLCSs)
            {
                dataGrid.Items.Add(new NodeLocalCoordinates
                {
                    node = dlcs.NodeAt,
                    Name = dlcs.NodeAt.Name,
                    Xx = dlcs.X.X,
                    Xy = dlcs.X.Y,
                    Xz = dlcs.X.Z,
                    Zx = dlcs.Z.X,
                    Zy = dlcs.Z.Y,
                    Zz = dlcs.Z.Z
                });
            }

            // The rows are keyed by node, and selection is set to node mode after the rows are
            // filled.
            m_SelectionController.SetSelectionType(SelectionType.Node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillEndConditions()
        {
            if (!ProccesorPolicyListener.GetTest(68))
                return;
            if (!PrepareGrid(dataGrid))
                return;

            // A new legend is created on every fill; GroupEndConditions adds its lines to it, so it must
            // exist before that call.
            drawController.customLegend = new CustomLegend();
            // The legend font size is fixed at 30.
            drawController.customLegend.fontSize = 30;
            m_ReviewDataType = ReviewDataType.EndConditions;
            // The untitled first column comes first, and the rows built later each carry a Brush.
            AddColoredColumn("", ProccesorPolicyListener.HiddenString(444), 30);
            AddColumn(ProccesorPolicyListener.HiddenString(372), ProccesorPolicyListener.HiddenString(376), 40);
            AddColumn(ProccesorPolicyListener.HiddenString(448), ProccesorPolicyListener.HiddenString(452), 200);
            // The three length columns include the current length unit label in their headers.
            // GroupEndConditions converts their values into that same unit.
            AddColumn(ProccesorPolicyListener.HiddenString(456) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(460), 60);
            AddColumn(ProccesorPolicyListener.HiddenString(464) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(468), 45);
            AddColumn(ProccesorPolicyListener.HiddenString(472) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(476), 45);
            GroupEndConditions(1);
            m_SelectionController.SetSelectionType(SelectionType.Node);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GroupEndConditions(int idx)
        {
            if (!ProccesorPolicyListener.GetTest(72))
                return;

            // Clears earlier node coloring so that only the nodes added below stay colored.
            drawController.UncolorList();
            List<EndConditionProperty> list = new List<EndConditionProperty>();

            // First pass. Bend nodes, valve special nodes and nodes with JointType 0 are skipped.
            // This filter must match the second pass so that every colored node has its
            // combination in the list.
            foreach (Node node in m_Model.Nodes)
            {
                if (ModelHelper.IsNodeABendNode3(m_Model, node) != null)
                    continue;
                if (ModelHelper.IsNodeaValveSpecialNode(m_Model, node) != null)
                    continue;
                if (node.JointType == 0)
                    continue;

                string jointType = ConnectionHelper.GetConnectionTypeString(m_Application, node.JointType);
                // Values are rounded before they are compared, so nodes that differ only beyond
                // m_Counter decimal places share one legend entry.
                double mismatch = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.Mismatch), m_Counter);
                double filletLength = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.FilletLength), m_Counter);
                double tMax = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.TMax), m_Counter);

                // Duplicates are left out, so the list keeps each combination once, in the order
                // it first appears in m_Model.Nodes.
                if (!EndConditionProperty.Exists(list, jointType, mismatch, filletLength, tMax))
                {
                    list.Add(new EndConditionProperty
                    {
                        JointType = jointType,
                        Mismatch = mismatch,
                        Fillet = filletLength,
                        TMax = tMax
                    });
                }
            }

            // Builds one legend label per combination: the joint type string, plus a suffix for
            // each of mismatch, fillet and TMax that is not zero.
            for (int index = 0; index < list.Count; index++)
            {
                string jointType = list[index].JointType;
                if (list[index].Mismatch != 0.0)
                {
                    jointType += ProccesorPolicyListener.HiddenString(480) + list[index].Mismatch;
                }
                if (list[index].Fillet != 0.0)
                {
                    jointType += ProccesorPolicyListener.HiddenString(484) + list[index].Fillet;
                }
                if (list[index].TMax != 0.0)
                {
                    jointType += ProccesorPolicyListener.HiddenString(488) + list[index].TMax;
                }
                // The color comes from index divided by count, which is always in the range [0,
                // 1). For example, four combinations get 0, 0.25, 0.5 and 0.75. If no node passes
                // the filter, the list is empty and no legend lines are added.
                drawController.customLegend.legendLines.Add(jointType, WPFUtils.GetMapColor((double)index / (double)list.Count));
            }

            // Second pass. It recomputes exactly the same converted and rounded values, so IndexOf
            // matches the entry added in the first pass.
            foreach (Node node in m_Model.Nodes)
            {
                if (ModelHelper.IsNodeABendNode3(m_Model, node) != null)
                    continue;
                if (ModelHelper.IsNodeaValveSpecialNode(m_Model, node) != null)
                    continue;
                if (node.JointType == 0)
                    continue;

                string jointType = ConnectionHelper.GetConnectionTypeString(m_Application, node.JointType);
                double mismatch = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.Mismatch), m_Counter);
                double filletLength = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.FilletLength), m_Counter);
                double tMax = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.TMax), m_Counter);
                int index = EndConditionProperty.IndexOf(list, jointType, mismatch, filletLength, tMax);

                // The grid brush uses _GetMapColor, while the legend and the drawing use
                // GetMapColor, all with the same index-over-count fraction.
                dataGrid.Items.Add(new NodeEndConditions
                {
                    Brush = new SolidColorBrush(WPFUtils._GetMapColor((double)index / (double)list.Count)),
                    node = node,
                    Name = node.Name,
                    JointType = jointType,
                    Mismatch = mismatch,
                    FilletLength = filletLength,
                    TMax = tMax
                });
                // Each node is colored in the drawing with its combination's color, using a marker
                // of size m_NodeSymbolSize.
                drawController.AddNodeToColorList(node, WPFUtils.GetMapColor((double)index / (double)list.Count), m_NodeSymbolSize);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetElementTypeName(Element element)
        {
            // Returns the short name of the runtime type, without its namespace. For a derived
            // element this is the derived class's name, not Element.
            return element.GetType().Name;
        }
    }
}
