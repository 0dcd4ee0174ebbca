/*
 * Turns a clicked grid row into either a selection or a colour map in the drawing.
 * GridRowSelection branches on the runtime type of the row object. Node, element and restraint
 * rows add the underlying object to the selection controller. Stress-intensification rows select a
 * node or element and highlight the elements around it. Section, material, link, piping code, room
 * temperature, design condition and soil rows paint matching elements fuchsia and every other
 * element by its group's rank, scaled into a colour-map fraction. When the flag argument is true,
 * the view is centred on the selection or the coloured list and the scene is invalidated at the
 * end.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Revision.Listeners;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        #region Listeners

        /// <summary>
        /// Only the first type test that matches runs, because the branches are chained with
        /// else-if, so their order decides which branch handles a row that fits more than one type.
        /// Passing false for the flag updates the selection and colour lists without centring or
        /// invalidating, leaving the redraw to the caller.
        /// </summary>
        public void GridRowSelection(object rowObject, bool aCenterViewToSelectedAndInvalidate = true)
        {
            // While m_Flag is set, row selection is ignored entirely, so no selection,
            // colouring or redraw happens.
            if (m_Flag)
            {
                return;
            }
            // A null row clears the colour list and the selection, then notifies plugins that the
            // selection changed; unlike the type branches, this path calls the plugin notification
            // itself.
            if (rowObject == null)
            {
                drawController.UncolorList();
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            }
            else if (rowObject is NodeEndConditions cOnditions)
            {
                // The selection is not cleared in this method before the node is added, and the
                // same holds for the NodeBased, ElementBased and RestraintBased branches.
                this.m_SelectionController.AddNodeToSelection(cOnditions.node);
                if (aCenterViewToSelectedAndInvalidate)
                {
                    // Row branches centre on the selection list; the colour-map branches further
                    // down centre on the coloured list instead and pass true as the third
                    // argument.
                    this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                }
            }
            else if (rowObject is NodeBased node3)
            {
                this.m_SelectionController.AddNodeToSelection(node3.node);
                if (aCenterViewToSelectedAndInvalidate)
                {
                    drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                }
            }
            else if (rowObject is ElementBased elementBased)
            {
                this.m_SelectionController.AddElementToSelection(elementBased.element);
                if (aCenterViewToSelectedAndInvalidate)
                {
                    this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                }
            }
            else if (rowObject is RestraintBased think)
            {
                m_SelectionController.AddRestraintToSelection(think.restraint);
                if (aCenterViewToSelectedAndInvalidate)
                {
                    this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                }
            }
            else if (rowObject is SifBased sifBased)
            {
                // A SIF row starts from an empty colour list and an empty selection before
                // highlighting anything.
                drawController.UncolorList();
                this.m_SelectionController.UnselectList();
                if (sifBased.Sif.IsBodySIF)
                {
                    // The body element is the first model element, in model order, that is
                    // attached to the SIF's NodeAt; if none is attached, nothing is selected or
                    // coloured.
                    Obdanix.MetaPiping.Core.Element bodyElement = m_Model.Elements.FirstOrDefault(x => sifBased.Sif.NodeAt.Elements.Contains(x));
                    if (bodyElement != null)
                    {
                        drawController.AddElementToColorList(bodyElement, System.Drawing.Color.Fuchsia);
                        m_SelectionController.AddElementToSelection(bodyElement);
                        if (aCenterViewToSelectedAndInvalidate)
                        {
                            this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                        }
                    }
                }
                else if (sifBased.Sif.NodeAf != null)
                {
                    m_SelectionController.AddNodeToSelection(sifBased.Sif.NodeAt);
                    // The linked element is one attached to both NodeAt and NodeAf, i.e. the
                    // element joining the two nodes, and it is tinted light yellow.
                    Obdanix.MetaPiping.Core.Element linkedElement = m_Model.Elements.FirstOrDefault(x => sifBased.Sif.NodeAt.Elements.Contains(x) && sifBased.Sif.NodeAf.Elements.Contains(x));
                    if (linkedElement != null)
                    {
                        drawController.AddElementToColorList(linkedElement, System.Drawing.Color.LightYellow);
                    }
                    m_SelectionController.AddNodeToSelection(sifBased.Sif.NodeAt);
                    if (aCenterViewToSelectedAndInvalidate)
                    {
                        this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                    }
                }
                else
                {
                    // With no second node, NodeAt is selected and every pipe, bend or reducer
                    // touching it is tinted light yellow; other element kinds at that node stay
                    // uncoloured.
                    m_SelectionController.AddNodeToSelection(sifBased.Sif.NodeAt);
                    foreach (Obdanix.MetaPiping.Core.Element element in sifBased.Sif.NodeAt.Elements)
                    {
                        if (element is Obdanix.MetaPiping.Core.Pipe || element is Obdanix.MetaPiping.Core.Bend || element is Obdanix.MetaPiping.Core.Reducer)
                        {
                            drawController.AddElementToColorList(element, System.Drawing.Color.LightYellow);
                        }
                    }
                    m_SelectionController.AddNodeToSelection(sifBased.Sif.NodeAt);
                    if (aCenterViewToSelectedAndInvalidate)
                    {
                        this.drawController.CenterViewToSelected(this.m_SelectionController.selectedList, true, false);
                    }
                }
            }
            else if (rowObject is BaseSectionBased baseSection)
            {
                m_SelectionController.UnselectList();
                // Builds the ranking used for colour-map positions: in the MetaPiping module only
                // pipe sections are ranked, in MetaStructure every section is, and in any other
                // module the list stays empty.
                List<Obdanix.MetaPiping.Core.Section> OrderedSections = new List<Obdanix.MetaPiping.Core.Section>();
                foreach (Obdanix.MetaPiping.Core.Section section in m_Model.Sections)
                {
                    if (m_CurrentModule == Obdanix.SDK.ObdanixModule.MetaPiping && section is Obdanix.MetaPiping.Core.PipeSection)
                    {
                        OrderedSections.Add(section);
                    }
                    else if (m_CurrentModule == Obdanix.SDK.ObdanixModule.MetaStructure)
                    {
                        OrderedSections.Add(section);
                    }
                }
                // Ranking by name makes an element's colour depend on its section's alphabetical
                // position; with 4 ranked sections, the one at index 2 gets GetMapColor(2/4 =
                // 0.5), so fractions run from 0 to (count-1)/count.
                OrderedSections = OrderedSections.OrderBy(x => x.Name).ToList();
                int count = OrderedSections.Count;
                foreach (Obdanix.MetaPiping.Core.Element element in m_Model.Elements)
                {
                    Obdanix.MetaPiping.Core.Piping pipe = element as Obdanix.MetaPiping.Core.Piping;
                    if (pipe != null)
                    {
                        Obdanix.MetaPiping.Core.Reducer reducer = pipe as Obdanix.MetaPiping.Core.Reducer;
                        // A reducer is classified by Section2, every other piping element by its
                        // Section.
                        Obdanix.MetaPiping.Core.PipeSection pipeSection = reducer != null ? reducer.Section2 : pipe.Section;
                        // The selected section is matched by name rather than by reference, so
                        // every element whose section carries that name turns fuchsia.
                        if (((Obdanix.MetaPiping.Core.Section)pipeSection).Name == baseSection.Name)
                        {
                            drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                        }
                        else
                        {
                            // Elements whose section is not in the ranked list get index -1 and
                            // are left out of the colour list.
                            int index = OrderedSections.IndexOf(pipeSection);
                            if (index > -1)
                            {
                                drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)count));
                            }
                        }
                    }
                    else
                    {
                        // Beams follow the same rule as piping: fuchsia on a name match, otherwise
                        // their section's rank in the ordered list.
                        Obdanix.MetaPiping.Core.Beam beam = element as Obdanix.MetaPiping.Core.Beam;
                        if (beam != null)
                        {
                            if (((Obdanix.MetaPiping.Core.Section)beam.Section).Name == baseSection.Name)
                            {
                                drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                            }
                            else
                            {
                                int index = OrderedSections.IndexOf(beam.Section);
                                if (index > -1)
                                {
                                    drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)count));
                                }
                            }
                        }
                    }
                }
                if (aCenterViewToSelectedAndInvalidate)
                {
                    // Centres on every coloured element, not just the fuchsia ones.
                    drawController.CenterViewToSelected(this.drawController.coloredList, true, true);
                }
            }
            else if (rowObject is MaterialBased material)
            {
                m_SelectionController.UnselectList();
                List<Obdanix.MetaPiping.Core.Material> materials = m_Model.Materials;
                // The sorted copy fixes each material's rank by name, independent of the model's
                // own list order.
                materials = materials.OrderBy(x => x.Name).ToList();
                int count = materials.Count;
                foreach (Obdanix.MetaPiping.Core.Element element in m_Model.Elements)
                {
                    if (element.Material.Name == material.Name)
                    {
                        drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                        continue;
                    }
                    // Non-matching elements take their material's alphabetical rank; with 5
                    // materials, the one at index 3 maps to GetMapColor(3/5 = 0.6).
                    int index = materials.IndexOf(element.Material);
                    drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)count));
                }
                if (aCenterViewToSelectedAndInvalidate)
                {
                    this.drawController.CenterViewToSelected(this.drawController.coloredList, true, true);
                }
            }
            else if (rowObject is NodeLinkBased linkBased)
            {
                this.drawController.UncolorList();
                // linkIndex advances only for NodeLink entries, while the divisor below is the
                // count of all links in the model.
                int linkIndex = 0;
                foreach (Obdanix.MetaPiping.Core.Link link in this.m_Model.Links)
                {
                    Obdanix.MetaPiping.Core.NodeLink nodeLink = link as Obdanix.MetaPiping.Core.NodeLink;
                    if (nodeLink != null)
                    {
                        foreach (Obdanix.MetaPiping.Core.Node node in nodeLink.NodeList)
                        {
                            // The comparison uses the row's external point against this link's
                            // external node coordinate, so every node of the matching link turns
                            // fuchsia and the nodes of other links get their link's map colour.
                            if (linkBased.ExternalPoint == nodeLink.ExternalNode.Coor)
                            {
                                // Nodes are coloured with m_NodeSymbolSize; this branch does no
                                // centring, and only the final invalidate runs.
                                this.drawController.AddNodeToColorList(node, System.Drawing.Color.Fuchsia, this.m_NodeSymbolSize);
                                continue;
                            }
                            this.drawController.AddNodeToColorList(node, Obdanix.Helper.WPFUtils.GetMapColor((double)linkIndex / (double)this.m_Model.Links.Count), this.m_NodeSymbolSize);
                        }
                        linkIndex++;
                    }
                }
            }
            else if (rowObject is PipingCodeElement prop)
            {
                this.drawController.UncolorList();
                string defaultCode = "";
                string defaultEdition = "";
                // The default code name and edition label stand in for piping elements that have
                // no PipingCode of their own, so those elements can match a row describing the
                // model's calculation code.
                Obdanix.MetaPiping.Core.CodeEditionsDef def2 = Obdanix.MetaPiping.Core.PipingCode.Defs.Find(HasCalculationCode);
                if (def2 != null)
                {
                    defaultCode = def2.Name;
                    string label2;
                    if (def2.Editions.TryGetValue(((Obdanix.MetaPiping.Core.BaseCode)m_Model.CalculationCode).Edition, out label2))
                    {
                        defaultEdition = label2;
                    }
                }
                foreach (Obdanix.MetaPiping.Core.Element element in this.m_Model.Elements)
                {
                    Obdanix.MetaPiping.Core.Piping piping = element as Obdanix.MetaPiping.Core.Piping;
                    if (piping == null)
                    {
                        continue;
                    }
                    // Both labels stay empty when the element's code has no entry in the
                    // definitions, or when its edition is not in that entry's Editions map.
                    string label = "";
                    string key2 = "";
                    if (piping.PipingCode != null)
                    {
                        Obdanix.MetaPiping.Core.CodeEditionsDef codeDef = Obdanix.MetaPiping.Core.PipingCode.Defs.Find((Obdanix.MetaPiping.Core.CodeEditionsDef x) => x.Code == piping.PipingCode.Code);
                        if (codeDef != null)
                        {
                            label = codeDef.Name;
                            string edition;
                            if (codeDef.Editions.TryGetValue(((Obdanix.MetaPiping.Core.BaseCode)piping.PipingCode).Edition, out edition))
                            {
                                key2 = edition;
                            }
                        }
                    }
                    else
                    {
                        label = defaultCode;
                        key2 = defaultEdition;
                    }
                    // Index 0 is kept for elements using the default code and 1..n for the model's
                    // piping codes; with 3 codes, an element on the second one gets index 2 and
                    // GetMapColor(2/3).
                    int index = piping.PipingCode == null ? 0 : this.m_Model.PipingCodes.IndexOf(piping.PipingCode) + 1;
                    // A match needs both the code name and the edition label to equal the row's
                    // values; non-piping elements were skipped above and stay uncoloured.
                    if (label == prop.Code && key2 == prop.Edition)
                    {
                        this.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                        continue;
                    }
                    this.drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)this.m_Model.PipingCodes.Count));
                }
                if (aCenterViewToSelectedAndInvalidate)
                {
                    drawController.CenterViewToSelected(this.drawController.coloredList, true, true);
                }
            }
            else if (rowObject is RoomTemperatureElement temperatureElement)
            {
                drawController.UncolorList();
                // Collects distinct room temperatures in display units, with the model default at
                // index 0, so each element's colour rank is its temperature's first-seen position.
                List<double> doubles = new List<double>();
                doubles.Add(m_Model.Units.ConvertTemperatureFromMKS(m_Model.DefaultRoomTemperature));
                double current_temperature_mks = 0;
                foreach (Obdanix.MetaPiping.Core.Element element in this.m_Model.Elements)
                {
                    if (element.RoomTemperature.HasValue)
                    {
                        current_temperature_mks = m_Model.Units.ConvertTemperatureFromMKS(element.RoomTemperature.Value);
                        // Deduplication uses exact double equality after conversion, so values
                        // that differ only slightly count as separate entries.
                        if (doubles.IndexOf(current_temperature_mks) == -1)
                        {
                            doubles.Add(current_temperature_mks);
                        }
                    }
                }
                // The row's RoomTemperature is looked up in the same display-unit list; if it is
                // not found, the index is -1 and no element matches it.
                int selected_temperature = doubles.IndexOf(temperatureElement.RoomTemperature);
                foreach (Obdanix.MetaPiping.Core.Element element in m_Model.Elements)
                {
                    // Elements without their own room temperature keep index 0 and so share the
                    // default's rank; for example, a default of 20 plus elements at 35 and 50
                    // gives [20, 35, 50], and the 50 element maps to 2/3.
                    int current_temperature = 0;
                    if (element.RoomTemperature.HasValue)
                    {
                        current_temperature = doubles.IndexOf(m_Model.Units.ConvertTemperatureFromMKS(element.RoomTemperature.Value));
                    }
                    if (current_temperature == selected_temperature)
                    {
                        drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                        continue;
                    }
                    int index = current_temperature;
                    drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)doubles.Count));
                }
                if (aCenterViewToSelectedAndInvalidate)
                {
                    this.drawController.CenterViewToSelected(this.drawController.coloredList, true, true);
                }
            }
            else if (rowObject is DesignConditionElement conditionElement)
            {
                // Builds the selected label from the row's temperature and pressure, while the
                // default label is built from the model's default design condition using the same
                // 20-argument conversions.
                string label = string.Format(ProccesorPolicyListener.HiddenString(360), conditionElement.Temperature, conditionElement.Pressure);
                this.drawController.UncolorList();
                string default_label = this.m_Model.Units.ConvertTemperatureFromMKSToString(this.m_Model.DefaultDesignCondition.Temperature, 20) + ProccesorPolicyListener.HiddenString(364) + this.m_Model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Pressure, this.m_Model.DefaultDesignCondition.Pressure, 20, false);
                foreach (Obdanix.MetaPiping.Core.Element element in this.m_Model.Elements)
                {
                    // Only piping elements take part; any other element is left out of the colour
                    // list.
                    if (element is Obdanix.MetaPiping.Core.Piping pipe)
                    {
                        string pipe_label;
                        if (pipe.DesignCondition == null)
                        {
                            pipe_label = default_label;
                        }
                        else
                        {
                            pipe_label = this.m_Model.Units.ConvertTemperatureFromMKSToString(pipe.DesignCondition.Temperature, 20) + ProccesorPolicyListener.HiddenString(364) + this.m_Model.Units.ConvertFromMKSToString(Obdanix.MetaPiping.Core.UNIT.Pressure, pipe.DesignCondition.Pressure, 20, false);
                        }
                        // Index 0 is reserved for piping without its own design condition, and
                        // 1..n for the model's design conditions, divided by their count.
                        int design_index = pipe.DesignCondition == null ? 0 : this.m_Model.DesignConditions.IndexOf(pipe.DesignCondition) + 1;
                        // Matching compares the formatted strings, so two conditions that format
                        // to the same text both highlight.
                        if (pipe_label == label)
                        {
                            this.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                            continue;
                        }
                        this.drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)design_index / (double)this.m_Model.DesignConditions.Count));
                    }
                }
                if (aCenterViewToSelectedAndInvalidate) { drawController.CenterViewToSelected(this.drawController.coloredList, true, true); }
            }
            else if (rowObject is SoilBased soil)
            {
                this.drawController.UncolorList();
                // Piping without a soil is labelled with the translated string, and that label is
                // compared with the row's label like any soil label.
                string label = m_Application.GetTranslated(ProccesorPolicyListener.HiddenString(368));
                // The divisor is the soil count plus one, so ranks 0 (no soil) through Count stay
                // below 1; with 2 soils, the second soil's index 2 maps to 2/3.
                int label_index = this.m_Model.Soils.Count + 1;
                foreach (Obdanix.MetaPiping.Core.Element element in this.m_Model.Elements)
                {
                    Obdanix.MetaPiping.Core.Piping piping = element as Obdanix.MetaPiping.Core.Piping;
                    if (piping != null)
                    {
                        int index = piping.Soil == null ? 0 : this.m_Model.Soils.IndexOf(piping.Soil) + 1;
                        string soil_label = piping.Soil == null ? label : piping.Soil.Label;
                        if (soil_label == soil.Label)
                        {
                            this.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                            continue;
                        }
                        this.drawController.AddElementToColorList(element, Obdanix.Helper.WPFUtils.GetMapColor((double)index / (double)label_index));
                    }
                }
                if (aCenterViewToSelectedAndInvalidate) { this.drawController.CenterViewToSelected(this.drawController.coloredList, true, true); }
            }
            // Runs after every branch, including the null row and rows of no listed type, so each
            // call with the flag set ends with a scene invalidation.
            if (aCenterViewToSelectedAndInvalidate)
            {
                drawController.InvalidateScene(false);
            }
        }
        #endregion
    }
}
