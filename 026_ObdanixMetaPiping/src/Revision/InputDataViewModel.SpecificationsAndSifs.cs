/*
 * Fills the review data grid and the drawing's colour overlays for three review modes:
 * specifications, user stress intensification factors, and stressed-off piping. Each fill method
 * first checks ProccesorPolicyListener.GetTest and PrepareGrid, then sets m_ReviewDataType, adds
 * its columns and rows to dataGrid, and replaces or clears drawController.customLegend. The
 * specification mode colours elements and nodes by a position along a colour map, where position 0
 * marks out-of-spec and each listed specification takes its list index plus one. The other two
 * modes end by switching m_SelectionController to a matching selection type.
 */
using Obdanix.Helper;
using Obdanix.Home.Script;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        public void FillSpecifications()
        {
            if (ProccesorPolicyListener.GetTest(96))
            {
                return;
            }
            // If PrepareGrid returns false, the method stops before any legend, review type or
            // column is changed.
            if (!PrepareGrid(dataGrid))
            {
                return;
            }
            // A fresh legend replaces any left by a previous mode, so legend lines from other
            // modes do not carry over.
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;
            m_ReviewDataType = ReviewDataType.Specifications;
            WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(184), ProccesorPolicyListener.HiddenString(972), 150);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(416), ProccesorPolicyListener.HiddenString(976), 250);
            // The colour position is legend divided by count. With three specifications, count is
            // 4, so the out-of-spec row sits at 0.0 and the listed specifications at 0.25, 0.5 and
            // 0.75; the map value never reaches 1.
            int legend = 0;
            int count = m_Model.Specifications.Count + 1;
            dataGrid.Items.Add(new SpecificationBased
            {
                SpecificationName = m_SpecController.GetOutOfSpecName(),
                Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor((double)legend / (double)count))
            });
            drawController.customLegend.legendLines.Add(m_SpecController.GetOutOfSpecName(), WPFUtils.GetMapColor((double)legend / (double)count));
            ++legend;
            foreach (string specification in m_Model.Specifications)
            {
                SpecificationLibraryModel specificationLibraryModel = m_SpecController.LoadSpecificationLibraryByName(specification);
                // When a specification's library fails to load, legend still advances, so each
                // colour stays at list index plus one, which the element and node loops below rely
                // on; such a specification gets no row and no legend line.
                if (specificationLibraryModel == null)
                {
                    ++legend;
                    continue;
                }
                // Only specifications that are in use get a grid row, but every loaded one still
                // gets a legend line below.
                if (m_SpecController.IsSpecificationNameUsed(specification))
                {
                    dataGrid.Items.Add(new SpecificationBased
                    {
                        SpecificationName = specification,
                        SpecificationDescription = specificationLibraryModel.Description,
                        Brush = new System.Windows.Media.SolidColorBrush(WPFUtils._GetMapColor((double)legend / (double)count))
                    });
                }
                // A name already in the legend is skipped, so a repeated specification keeps the
                // colour of its first position.
                if (!drawController.customLegend.legendLines.ContainsKey(specification))
                {
                    drawController.customLegend.legendLines.Add(specification, WPFUtils.GetMapColor((double)legend / (double)count));
                }
                ++legend;
            }
            // The libraries are initialised after the legend is built and before any element, tee
            // or end condition is asked for its specification.
            m_SpecController.InitializeSpecificationLibraries();
            foreach (Element item in m_Model.Elements)
            {
                string specification = m_SpecController.GetSpecificationOfElement(item);
                // IndexOf returns -1 for a specification missing from the model's list, and adding
                // one gives 0, the out-of-spec colour.
                legend = m_Model.Specifications.IndexOf(specification) + 1;
                drawController.AddElementToColorList(item, WPFUtils.GetMapColor((double)legend / (double)count));
            }
            // Maps each node to one colour position. The first value seen is kept, but a later 0
            // overrides it, so out-of-spec wins, and once a node holds 0 it stays there. Tees are
            // entered before pipe end conditions.
            Dictionary<Node, int> dictionary = new Dictionary<Node, int>();
            foreach (Node node in m_Model.Tees.Keys)
            {
                if (!m_Model.Tees.TryGetValue(node, out Tee tee))
                {
                    continue;
                }
                // A tee is skipped when the diameter and thickness of either run match no pipe
                // group. Both runs must be Piping, or the casts throw.
                m_SpecController.InitializeSelectionSpecificationOfElement(tee.Run1);
                PipeGroupModel section = m_SpecController.GetPipeGroupByDimensions(((Piping)tee.Run1).Section.Diameter, ((Piping)tee.Run1).Section.Thickness, true);
                if (section == null)
                {
                    continue;
                }
                _ = section.DN;
                m_SpecController.InitializeSelectionSpecificationOfElement(tee.Run2);
                section = m_SpecController.GetPipeGroupByDimensions(((Piping)tee.Run2).Section.Diameter, ((Piping)tee.Run2).Section.Thickness, true);
                if (section == null)
                {
                    continue;
                }
                _ = section.DN;
                string specification = m_SpecController.GetSpecificationOfTee(tee);
                legend = m_Model.Specifications.IndexOf(specification) + 1;
                if (!dictionary.ContainsKey(node))
                {
                    dictionary.Add(node, legend);
                }
                else if (dictionary[node] != 0 && legend == 0)
                {
                    dictionary[node] = legend;
                }
            }
            foreach (Element item in m_Model.Elements)
            {
                Piping piping = item as Piping;
                if (piping == null)
                {
                    continue;
                }
                // Both ends of every pipe are checked, so a node shared by several pipes is tested
                // once per pipe end and settles by the rule above.
                string specification = m_SpecController.GetSpecificationOfEndCondition(piping, piping.Node1, m_Model);
                legend = m_Model.Specifications.IndexOf(specification) + 1;
                if (!dictionary.ContainsKey(piping.Node1))
                {
                    dictionary.Add(piping.Node1, legend);
                }
                else if (dictionary[piping.Node1] != 0 && legend == 0)
                {
                    dictionary[piping.Node1] = legend;
                }
                specification = m_SpecController.GetSpecificationOfEndCondition(piping, piping.Node2, m_Model);
                legend = m_Model.Specifications.IndexOf(specification) + 1;
                if (!dictionary.ContainsKey(piping.Node2))
                {
                    dictionary.Add(piping.Node2, legend);
                }
                else if (dictionary[piping.Node2] != 0 && legend == 0)
                {
                    dictionary[piping.Node2] = legend;
                }
            }
            foreach (KeyValuePair<Node, int> item2 in dictionary)
            {
                // Each node is drawn once, with its final position divided by the same count used
                // for the elements.
                drawController.AddNodeToColorList(item2.Key, WPFUtils.GetMapColor((double)item2.Value / (double)count), m_NodeSymbolSize);
            }
        }

        public void FillSifs()
        {
            // Unlike the other two fill methods, this one continues only when the test returns
            // true.
            if (!ProccesorPolicyListener.GetTest(100))
            {
                return;
            }
            if (!PrepareGrid(dataGrid))
            {
                return;
            }
            // Clearing the legend removes any left by the specification or stress mode, because
            // this mode adds no legend lines.
            drawController.customLegend = null;
            m_ReviewDataType = ReviewDataType.Sif;
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(980), ProccesorPolicyListener.HiddenString(984), 40);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(988), ProccesorPolicyListener.HiddenString(992), 40);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(996), ProccesorPolicyListener.HiddenString(1000), 40);
            // After the three fixed columns, one column is added for each SIF name in the model's
            // calculation code, which must be a PipingCode or the cast throws. The name is passed
            // for both column arguments.
            foreach (string s in ((PipingCode)m_Model.CalculationCode).SIFList)
            {
                WPFUtils.AddDatagridColumn(dataGrid, s, s, 40);
            }
            foreach (UserSIF userSIF in m_Model.UserSIFs)
            {
                // A missing node shows as empty text. The row holds a new dictionary built from
                // userSIF.SIFs, so adding or removing entries in the row's dictionary does not
                // change the user SIF's own dictionary.
                dataGrid.Items.Add(new SifBased
                {
                    Sif = userSIF,
                    NodeAt = ((userSIF.NodeAt != null) ? userSIF.NodeAt.Name : ""),
                    NodeAf = ((userSIF.NodeAf != null) ? userSIF.NodeAf.Name : ""),
                    IsBody = (userSIF.IsBodySIF ? ProccesorPolicyListener.HiddenString(1004) : ""),
                    SIFs = new Dictionary<string, double>(userSIF.SIFs)
                });
            }
            // This line is reached only when both checks pass, so an aborted fill leaves the
            // previous selection type in place.
            m_SelectionController.SetSelectionType(SelectionType.Sif);
        }

        public void FillStressOnOff()
        {
            if (ProccesorPolicyListener.GetTest(104))
            {
                return;
            }
            if (!PrepareGrid(dataGrid))
            {
                return;
            }
            // As in the specification mode, a new legend replaces the previous one before the two
            // fixed legend lines are added.
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;
            m_ReviewDataType = ReviewDataType.StressOnOff;
            WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(492), ProccesorPolicyListener.HiddenString(496), 100);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(500), ProccesorPolicyListener.HiddenString(504), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(508), ProccesorPolicyListener.HiddenString(512), 50);
            WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(1008), ProccesorPolicyListener.HiddenString(1012), 100);
            // The two legend lines use the same green and red that are given to the rows and
            // elements below.
            drawController.customLegend.legendLines.Add(ProccesorPolicyListener.HiddenString(1016), System.Drawing.Color.FromArgb(255, 0, 255, 0));
            drawController.customLegend.legendLines.Add(ProccesorPolicyListener.HiddenString(1008), System.Drawing.Color.FromArgb(255, 255, 0, 0));
            foreach (Element item2 in m_Model.Elements)
            {
                // Only Piping elements get a row and a colour; other elements are left out of both
                // the grid and the drawing.
                Piping piping = item2 as Piping;
                if (piping == null)
                {
                    continue;
                }
                // Each colour is built twice because the draw controller takes a System.Drawing
                // colour while the grid brush needs a WPF colour. Red marks StressOff piping and
                // green marks the rest.
                System.Drawing.Color color;
                System.Windows.Media.Color color3;
                if (piping.StressOff)
                {
                    color = System.Drawing.Color.FromArgb(255, 255, 0, 0);
                    color3 = System.Windows.Media.Color.FromArgb(byte.MaxValue, 255, 0, 0);
                }
                else
                {
                    color = System.Drawing.Color.FromArgb(255, 0, 255, 0);
                    color3 = System.Windows.Media.Color.FromArgb(byte.MaxValue, 0, 255, 0);
                }
                // Both end nodes must be set, because their names are read directly for the row.
                dataGrid.Items.Add(new StressOnOffBased
                {
                    element = item2,
                    Brush = new System.Windows.Media.SolidColorBrush(color3),
                    Type = GetElementTypeName(item2),
                    Node1 = item2.Node1.Name,
                    Node2 = item2.Node2.Name,
                    Off = (piping.StressOff ? ProccesorPolicyListener.HiddenString(1004) : "")
                });
                drawController.AddElementToColorList(item2, color);
            }
            // As in FillSifs, the selection type changes only after every row and element colour
            // has been added.
            m_SelectionController.SetSelectionType(SelectionType.StressOff);
        }
    }
}
