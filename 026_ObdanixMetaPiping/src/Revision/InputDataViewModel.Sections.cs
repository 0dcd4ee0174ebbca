/*
 * Fills the review grid with one row per model section and colors the drawing to match. It
 * rebuilds the columns for the current module and collects the sections that module shows: pipe
 * sections only for the core module, every section for the CAD module. It sorts them by name and
 * adds a row for each pipe or beam section, with values converted from MKS to display units. Each
 * row's swatch, its legend line and the color of every element using that section are sampled from
 * one color map at the same fraction, so the grid, legend and drawing agree; finally the selection
 * mode is set to match the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        /// <summary>
        /// Writes shared view state: dataGrid, drawController.customLegend, the draw controller's
        /// element color list, m_ReviewDataType and the selection type. The NoInlining attribute
        /// keeps the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillSections()
        {
            // When this check fails the whole fill is skipped and the grid, legend and element
            // colors keep whatever an earlier fill left.
            if (!ProccesorPolicyListener.GetTest(80))
            {
                return;
            }
            // Columns are only added after PrepareGrid succeeds; on false nothing below runs, so
            // the previous legend and m_ReviewDataType stay in place.
            if (!PrepareGrid(dataGrid))
            {
                return;
            }

            // A new legend on every fill drops entries from any earlier view, so stale section
            // names cannot linger; its font size is set before any lines are added.
            drawController.customLegend = new CustomLegend();
            drawController.customLegend.fontSize = 30;
            // Records that the grid now holds section rows.
            m_ReviewDataType = ReviewDataType.Sections;

            // Core module columns: a 50-wide colored swatch column, a 40-wide column, then 60-wide
            // value columns. Headers carrying a unit are built as prefix, unit label and suffix at
            // call time, so they show the model's current unit; a later unit change only appears
            // after this method runs again.
            if (m_CurrentModule == ObdanixModule.metaPipingCore)
            {
                WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(376), ProccesorPolicyListener.HiddenString(376), 40, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(548) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(552), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(556) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(560), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(604) + m_Model.Units.GetUnitLabel(UNIT.LinearMass) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(608), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(612) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(616), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(568), ProccesorPolicyListener.HiddenString(568), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(576), ProccesorPolicyListener.HiddenString(576), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(620) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(624), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(628) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(632), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(636) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(640), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(644) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(648), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(652), ProccesorPolicyListener.HiddenString(652), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(656), ProccesorPolicyListener.HiddenString(656), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(660) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(664), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(668) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(672), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(676) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(680), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(684) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(688), 60, FontWeights.Regular, "");
                // The last core column is wider, at 80, than the value columns before it.
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(416), ProccesorPolicyListener.HiddenString(416), 80, FontWeights.Regular, "");
            }
            else if (m_CurrentModule == ObdanixModule.metaPipingCad)
            {
                // The CAD module gets its own column set: swatch, two text columns, then section
                // dimensions in length, inertia and area units.
                WPFUtils.AddDatagridColoredColumn(dataGrid, "", ProccesorPolicyListener.HiddenString(444), 50);
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(376), ProccesorPolicyListener.HiddenString(376), 40, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(416), ProccesorPolicyListener.HiddenString(416), 80, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(692) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(696), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(700) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(704), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(708) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(712), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(716) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(720), 60, FontWeights.Regular, "");
                // These three headers use the inertia unit and the next three the area unit,
                // matching the conversions applied to Ix, Iy, It and A, Ax, Ay in the beam rows.
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(724) + m_Model.Units.GetUnitLabel(UNIT.Inertia) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(728), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(732) + m_Model.Units.GetUnitLabel(UNIT.Inertia) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(736), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(740) + m_Model.Units.GetUnitLabel(UNIT.Inertia) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(352), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(744) + m_Model.Units.GetUnitLabel(UNIT.Area) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(748), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(752) + m_Model.Units.GetUnitLabel(UNIT.Area) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(756), 60, FontWeights.Regular, "");
                WPFUtils.AddDatagridColumn(dataGrid, ProccesorPolicyListener.HiddenString(760) + m_Model.Units.GetUnitLabel(UNIT.Area) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(764), 60, FontWeights.Regular, "");
            }

            // Starts at -1 and is incremented just before each row is added, so the first row gets
            // index 0 and fraction 0.
            int colorIndex = -1;
            List<Section> tempSectionList = new List<Section>();
            foreach (Section section in m_Model.Sections)
            {
                // Core keeps only PipeSection instances; CAD keeps every section, including kinds
                // that later get no row.
                if ((m_CurrentModule == ObdanixModule.metaPipingCore && section is PipeSection) || m_CurrentModule == ObdanixModule.metaPipingCad)
                {
                    tempSectionList.Add(section);
                }
            }
            // The sorted list is also the lookup table for element colors below, through IndexOf.
            // OrderBy is a stable sort, so sections with equal names keep their model order.
            tempSectionList = tempSectionList.OrderBy(p => p.Name).ToList();
            // max is the divisor for every color fraction. Example: with 4 sections the fractions
            // are 0, 0.25, 0.5 and 0.75, so the top end of the map (1.0) is never used. The row
            // loop only runs when max is at least 1.
            int max = tempSectionList.Count;

            foreach (Section s in tempSectionList)
            {
                if (s is PipeSection)
                {
                    // colorIndex advances only when a row is actually added, so rows are spread
                    // evenly over the map.
                    colorIndex++;
                    PipeSection pipeSection = (PipeSection)s;
                    // Values are stored in MKS, converted to the display units, then rounded to
                    // m_Counter decimal places.
                    dataGrid.Items.Add(new SectionBased
                    {
                        Brush = new SolidColorBrush(WPFUtils._GetMapColor(colorIndex / (double)max)),
                        Name = s.Name,
                        Diameter = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.Diameter), m_Counter),
                        Thickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.Thickness), m_Counter),
                        LinearMass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.LinearMass, s.LinearMass), m_Counter),
                        InsideDiameter = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.InsideDiameter), m_Counter),
                        OperatingDensity = pipeSection.OperatingDensity == -1 ? "" : pipeSection.OperatingDensity.ToString(),
                        TestDensity = pipeSection.TestDensity == -1 ? "" : pipeSection.TestDensity.ToString(),
                        InsulationThickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.InsulationThickness), m_Counter),
                        Corrosion = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.Corrosion), m_Counter),
                        Erosion = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.Erosion), m_Counter),
                        MillTolerance = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.MillTolerance), m_Counter),
                        QualityFactor = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Dimensionless, pipeSection.QualityFactor), m_Counter),
                        OvalizationRatio = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Dimensionless, pipeSection.OvalizationRatio), m_Counter),
                        LinerThickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.LinerThickness), m_Counter),
                        TopCoatThickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.TopCoatThickness), m_Counter),
                        SpecialThickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.SpecialThickness), m_Counter),
                        BendThickness = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, pipeSection.BendThickness), m_Counter),
                        Description = s.Description
                    });
                    // The legend is keyed by section name: when two sections share a name, the
                    // first one's color is kept and later ones are skipped.
                    if (!drawController.customLegend.legendLines.ContainsKey(s.Name))
                    {
                        drawController.customLegend.legendLines.Add(s.Name, WPFUtils.GetMapColor(colorIndex / (double)max));
                    }
                    // Skips the beam handling below, which only applies to non-pipe sections.
                    continue;
                }

                BeamSection beamSection = s as BeamSection;
                // Beam rows exist only in CAD. In CAD this also drops sections that are neither
                // pipe nor beam; they get no row and do not advance colorIndex.
                if (beamSection == null || m_CurrentModule != ObdanixModule.metaPipingCad)
                {
                    continue;
                }

                // Same increment-then-use order as for pipe rows, so pipes and beams share one run
                // of fractions.
                colorIndex++;
                dataGrid.Items.Add(new BeamSectionBased
                {
                    Brush = new SolidColorBrush(WPFUtils._GetMapColor(colorIndex / (double)max)),
                    Name = s.Name,
                    Description = s.Description,
                    H = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, beamSection.H), m_Counter),
                    B = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, beamSection.B), m_Counter),
                    Tw = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, beamSection.Tw), m_Counter),
                    Tf = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, beamSection.Tf), m_Counter),
                    Ix = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Inertia, s.Ix), m_Counter),
                    Iy = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Inertia, s.Iy), m_Counter),
                    It = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Inertia, s.It), m_Counter),
                    A = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Area, s.A), m_Counter),
                    Ax = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Area, s.Ax), m_Counter),
                    Ay = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Area, s.Ay), m_Counter),
                });
                // Same first-name-wins rule as the pipe legend lines.
                if (!drawController.customLegend.legendLines.ContainsKey(s.Name))
                {
                    drawController.customLegend.legendLines.Add(s.Name, WPFUtils.GetMapColor(colorIndex / (double)max));
                }
            }

            // Every element in the model gets a color, whether or not its section is listed.
            foreach (Element element in m_Model.Elements)
            {
                // -1 stands for no listed section and leads to the gray fallback below.
                int idx = -1;
                Piping piping = element as Piping;
                if (piping != null)
                {
                    Reducer reducer = piping as Reducer;
                    if (reducer != null)
                    {
                        // A reducer is colored by its Section2, not by its first section.
                        idx = tempSectionList.IndexOf(reducer.Section2);
                    }
                    else
                    {
                        // Other piping elements use their single Section; a section left out of
                        // the list (a non-pipe in core) yields -1.
                        idx = tempSectionList.IndexOf(piping.Section);
                    }
                }
                else
                {
                    Beam beam = element as Beam;
                    // Beams are colored only in CAD; in core they keep -1 and turn gray.
                    if (beam != null && m_CurrentModule == ObdanixModule.metaPipingCad)
                    {
                        idx = tempSectionList.IndexOf(beam.Section);
                    }
                }

                // IndexOf returns -1 whenever the section is not found, and always when the list
                // is empty, so the division by max only runs with max at least 1.
                if (idx > -1)
                {
                    // The fraction is the section's position in the sorted list; with 4 sections,
                    // an element on the third one gets 2 / 4 = 0.5.
                    drawController.AddElementToColorList(element, WPFUtils.GetMapColor(idx / (double)max));
                }
                else
                {
                    // Elements with no listed section are drawn opaque light gray (200, 200, 200).
                    drawController.AddElementToColorList(element, System.Drawing.Color.FromArgb(255, 200, 200, 200));
                }
            }

            // Core switches selection to piping and CAD to any element; any other module leaves
            // the selection type as it was.
            if (m_CurrentModule == ObdanixModule.metaPipingCore)
            {
                m_SelectionController.SetSelectionType(SelectionType.SelectPiping);
            }
            else if (m_CurrentModule == ObdanixModule.metaPipingCad)
            {
                m_SelectionController.SetSelectionType(SelectionType.SelectElement);
            }
        }
    }
}
