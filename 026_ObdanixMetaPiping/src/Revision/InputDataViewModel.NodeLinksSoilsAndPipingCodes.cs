/*
 * Fills the review data grid and the drawing's color assignments for three views: node links,
 * soils and piping codes. Each method stops early unless its GetTest check and PrepareGrid both
 * pass, then records the view in m_ReviewDataType and adds a color swatch column and text columns.
 * It then adds one row per item, and colors the matching nodes or pipes in the drawing with the
 * same fraction of the color map, so grid rows and drawing agree. The soils and piping codes views
 * also build a fresh custom legend keyed by label, while the node links view clears it.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Obdanix.MetaPiping.Revision.Listeners;

namespace Obdanix.MetaPiping.Revision
{

    public partial class InputDataViewModel {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillNodeLinks() { 
            // Both checks return before any grid or drawing state changes, so a failed check
            // leaves the previous view intact.
            if (!Listeners.ProccesorPolicyListener.GetTest(108)) return;
            if (!PrepareGrid(dataGrid)) return;

            // The node links view has no custom legend, so clearing it drops one left behind by
            // the soils or piping codes views.
            drawController.customLegend = null;
            m_ReviewDataType = ReviewDataType.NodeLinks;
            // Columns
            Helper.WPFUtils.AddDatagridColoredColumn(dataGrid, "", Listeners.ProccesorPolicyListener.HiddenString(444), 50);
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1020), Listeners.ProccesorPolicyListener.HiddenString(504), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1024), Listeners.ProccesorPolicyListener.HiddenString(512), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1028), Listeners.ProccesorPolicyListener.HiddenString(1032), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1036), Listeners.ProccesorPolicyListener.HiddenString(1040), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1044), Listeners.ProccesorPolicyListener.HiddenString(1048), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1052), Listeners.ProccesorPolicyListener.HiddenString(1056), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1060), Listeners.ProccesorPolicyListener.HiddenString(1064), 50, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1068), Listeners.ProccesorPolicyListener.HiddenString(860), 50, FontWeights.Regular, "");

            // Data
            var index = 0;
            // Links can hold other types; the as-cast and null filter keep only NodeLink items.
            // index counts only kept links but divides by the full Links.Count, so 4 links with 2
            // NodeLinks give fractions 0 and 0.25.
            foreach (var nodeLink in
                m_Model.Links.Select(nodeLink => nodeLink as NodeLink)
                    .Where(nodeLinkTemp => nodeLinkTemp != null))
            {
                var nodeBased = new NodeLinkBased
                {
                    Brush = new SolidColorBrush(Helper.WPFUtils._GetMapColor(index / (double)m_Model.Links.Count)),
                    //this point is external not in the link
                    ExternalPoint = nodeLink.ExternalNode.Coor
                };
                // The row keeps its own list of connected nodes, which the coloring loop below
                // walks.
                foreach (var node in nodeLink.NodeList)
                {
                    nodeBased.ConnectedNodes.Add(node);
                }
                nodeBased.StaticFriction = nodeLink.StaticFriction;
                nodeBased.DynamicFriction = nodeLink.DynamicFriction;
                // The study name is looked up from the link's StudyID, not stored on the link.
                nodeBased.StudyName = ModelHelper.getLinkedStudyNameByStudyID(nodeLink.StudyID);
                nodeBased.NodeName = nodeLink.ExternalNode.Name;
                dataGrid.Items.Add(nodeBased);

                foreach (var connectedNode in nodeBased.ConnectedNodes)
                {
                    // Each connected node gets the same fraction as the row's brush, drawn at
                    // m_NodeSymbolSize.
                    drawController.AddNodeToColorList(connectedNode, (WPFUtils.GetMapColor((double)(index) / m_Model.Links.Count)), m_NodeSymbolSize);
                }
                ++index;
            }
            // Switches selection to nodes, since this view colors nodes rather than pipe elements.
            m_SelectionController.SetSelectionType(SelectionType.NODE);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillSoils() { 
            if (!Listeners.ProccesorPolicyListener.GetTest(112)) return;
            if (!PrepareGrid(dataGrid)) return;

            // A new legend on every call keeps entries from an earlier view or fill out of this
            // one.
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;
            m_ReviewDataType = ReviewDataType.Soils;
            // Columns
            Helper.WPFUtils.AddDatagridColoredColumn(dataGrid, "", Listeners.ProccesorPolicyListener.HiddenString(444), 50); 
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(588), Listeners.ProccesorPolicyListener.HiddenString(588), 150, FontWeights.Regular, ""); 

            // Data
            int index = 0;
            // One slot more than the soil count, because slot 0 is the row for pipes with no soil.
            // With 3 soils, colorCount is 4: the no-soil row gets 0 and the soils get 0.25, 0.5
            // and 0.75.
            int colorCount = m_Model.Soils.Count + 1;
            dataGrid.Items.Add(new SoilBased()
            {
                Label = m_Application.GetTranslated(Listeners.ProccesorPolicyListener.HiddenString(368)),
                Brush = new SolidColorBrush(Helper.WPFUtils._GetMapColor(index / (double)colorCount))
            });
            // The no-soil entry uses the translated label and fraction 0, the same as its grid
            // row.
            drawController.customLegend.legendLines.Add(m_Application.GetTranslated(Listeners.ProccesorPolicyListener.HiddenString(368)), Helper.WPFUtils.GetMapColor(index / (double)colorCount));
            index++;
            foreach (var soil in m_Model.Soils)
            {
                // A null label becomes an empty string so it can serve as a legend key.
                string label = soil.Label == null ? "" : soil.Label;
                dataGrid.Items.Add(new SoilBased()
                {
                    Label = label,
                    Brush = new SolidColorBrush(Helper.WPFUtils._GetMapColor((double)(index) / colorCount))
                });
                // Soils with the same label each get their own grid row, but the legend keeps only
                // the first one's color.
                if (!drawController.customLegend.legendLines.ContainsKey(label)) {
                    drawController.customLegend.legendLines.Add(label, Helper.WPFUtils.GetMapColor((double)index / colorCount));
                }
                index++;
            }
            foreach (var element in m_Model.Elements)
            {
                // Only Piping elements carry a soil; any other element is left uncolored by this
                // view.
                var soil = (element as Piping);
                if (soil == null) continue;
                // index is reused here as the soil's position plus one, matching its grid row; a
                // null soil gives 0, and an IndexOf of -1 also lands on 0.
                index = soil.Soil != null ? m_Model.Soils.IndexOf(soil.Soil) + 1 : 0;
                drawController.AddElementToColorList(element, (WPFUtils.GetMapColor(index / (double)colorCount)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillPipingCodes()
        {
            if (!Listeners.ProccesorPolicyListener.GetTest(116)) return;
            if (!PrepareGrid(dataGrid)) return;

            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;
            m_ReviewDataType = ReviewDataType.PipingCodes;
            // Columns
            Helper.WPFUtils.AddDatagridColoredColumn(dataGrid, "", Listeners.ProccesorPolicyListener.HiddenString(444), 50);
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1072), Listeners.ProccesorPolicyListener.HiddenString(1072), 150, FontWeights.Regular, "");
            Helper.WPFUtils.AddDatagridColumn(dataGrid, Listeners.ProccesorPolicyListener.HiddenString(1076), Listeners.ProccesorPolicyListener.HiddenString(1076), 150, FontWeights.Regular, "");

            // Data
            string calculationCodeName = "";
            string calculationCodeEditionName = "";
            // If no definition matches, the name and edition stay empty and the first row shows
            // blanks.
            CodeEditionsDef currentCalculationCode = PipingCode.Defs.Find(IsCalculationCodeEdition);
            if (currentCalculationCode != null)
            {
                calculationCodeName = currentCalculationCode.Name;
                // An edition key missing from Editions leaves the edition name empty but keeps the
                // code name.
                if (currentCalculationCode.Editions.TryGetValue(m_Model.CalculationCode.Edition, out string editionName))
                {
                    calculationCodeEditionName = editionName;
                }
            }
            // The model's calculation code is always the first row and takes color fraction 0.
            dataGrid.Items.Add(new PipingCodeElement() { Brush = new SolidColorBrush(WPFUtils._GetMapColor(0)), Code = calculationCodeName, Edition = calculationCodeEditionName });
            // The legend key is the code name, the separator from HiddenString(1080) and the edition.
            drawController.customLegend.legendLines.Add(calculationCodeName + Listeners.ProccesorPolicyListener.HiddenString(1080) + calculationCodeEditionName, WPFUtils.GetMapColor(0));

            for (int index = 0; index < m_Model.PipingCodes.Count; index++)
            {
                var pipingCode = m_Model.PipingCodes[index];
                // Reset so that a code missing from Defs shows blanks instead of the previous
                // row's values.
                calculationCodeName = calculationCodeEditionName = "";
                currentCalculationCode = PipingCode.Defs.Find(x => x.Name == pipingCode.Name);
                if (currentCalculationCode != null)
                {
                    calculationCodeName = currentCalculationCode.Name;
                    if (currentCalculationCode.Editions.TryGetValue(pipingCode.Edition, out string codeEdition))
                    {
                        calculationCodeEditionName = codeEdition;
                    }
                }
                // Fractions run from 1/Count up to 1, leaving 0 to the calculation code row. With
                // 2 piping codes, rows get 0, 0.5 and 1.0.
                dataGrid.Items.Add(new PipingCodeElement() { Brush = new SolidColorBrush(WPFUtils._GetMapColor((index + 1) / (double)m_Model.PipingCodes.Count)), Code = calculationCodeName, Edition = calculationCodeEditionName });

                // The key is built the same way as above, so a piping code equal to the
                // calculation code, or repeated, keeps the first color in the legend.
                if (!drawController.customLegend.legendLines.ContainsKey(calculationCodeName + Listeners.ProccesorPolicyListener.HiddenString(1080) + calculationCodeEditionName))
                {
                    drawController.customLegend.legendLines.Add(calculationCodeName + Listeners.ProccesorPolicyListener.HiddenString(1080) + calculationCodeEditionName, WPFUtils.GetMapColor((index + 1) / (double)m_Model.PipingCodes.Count));
                }
            }

            foreach (var element in m_Model.Elements)
            {
                Piping pipe = (element as Piping);
                if (pipe == null) continue;

                int index1 = 0;
                // A pipe with no piping code takes 0, the calculation code's color. Otherwise it
                // takes its list position plus one, which matches its grid row.
                if (pipe.PipingCode != null) index1 = (m_Model.PipingCodes.IndexOf(pipe.PipingCode)) + 1;
                // With an empty PipingCodes list, the division is skipped and every pipe is sent
                // to color 0.
                if (m_Model.PipingCodes.Count > 0) drawController.AddElementToColorList(element, WPFUtils.GetMapColor(index1 / (double)m_Model.PipingCodes.Count));
                else drawController.AddElementToColorList(element, WPFUtils.GetMapColor(0));
            }
        }
    }
}
