/*
 * Fills a review data grid with node coordinates or lumped masses, rebuilds whichever review view
 * is current, and colours model elements in the 3D view by material or by section. Each fill
 * method calls PrepareGrid first and stops if it fails. It then clears the draw controller's
 * custom legend and records m_ReviewDataType so FillGrid can rebuild the same view. Next it adds
 * bound text columns and one row object per item, and finally switches selection to nodes. The two
 * colouring methods clear the colour list, then map each element's position in a name-sorted list
 * to a fraction in [0, 1) that WPFUtils.GetMapColor turns into a colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.Helper;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        /// <summary>
        /// Colours each element by the rank of its material among the model's materials sorted by
        /// name. For example, materials A, B and C give fractions 0, 1/3 and 2/3.
        /// </summary>
        private void ColorElementsByMaterial()
        {
            drawController.UncolorList();
            List<Material> materials = m_Model.Materials;
            // Sorting makes a material's colour follow its name order rather than the model's list
            // order; OrderBy is stable, so materials with equal names keep their original order.
            materials = materials.OrderBy(material => material.Name).ToList();
            int max = materials.Count;
            foreach (Element element in m_Model.Elements)
            {
                int index = materials.IndexOf(element.Material);
                // The double casts keep the division fractional; integer division would give 0 for
                // every index below max.
                drawController.AddElementToColorList(element, WPFUtils.GetMapColor((double)index / (double)max));
            }
        }

        /// <summary>
        /// Colours pipes and beams by the rank of their section among the selected sections sorted
        /// by name. For example, pipe sections P1 and P2 give fractions 0 and 0.5.
        /// </summary>
        private void ColorElementsBySection()
        {
            drawController.UncolorList();
            List<Section> sections = new List<Section>();
            foreach (Section section in m_Model.Sections)
            {
                // When m_CurrentModule is 0 only pipe sections are ranked; for Streamline3D every
                // section is; any other value leaves the list empty and nothing gets coloured.
                if (m_CurrentModule == 0)
                {
                    if (section is PipeSection)
                    {
                        sections.Add(section);
                    }
                }
                else if (m_CurrentModule == ObdanixModule.Streamline3D)
                {
                    sections.Add(section);
                }
            }
            sections = sections.OrderBy(section => section.Name).ToList();
            int max = sections.Count;
            foreach (Element element in m_Model.Elements)
            {
                Piping piping = element as Piping;
                if (piping != null)
                {
                    Section pipeSection;
                    Reducer reducer = piping as Reducer;
                    // A reducer is ranked by its Section2, while any other piping element is
                    // ranked by its Section.
                    if (reducer != null)
                    {
                        pipeSection = reducer.Section2;
                    }
                    else
                    {
                        pipeSection = piping.Section;
                    }
                    int index = sections.IndexOf(pipeSection);
                    // A section dropped by the module filter gives -1 here, and its elements are
                    // left without a colour.
                    if (index > -1)
                    {
                        drawController.AddElementToColorList(element, WPFUtils.GetMapColor((double)index / (double)max));
                    }
                }
                else if (element is Beam)
                {
                    int index2 = sections.IndexOf((element as Beam).Section);
                    if (index2 > -1)
                    {
                        drawController.AddElementToColorList(element, WPFUtils.GetMapColor((double)index2 / (double)max));
                    }
                }
            }
        }

        /// <summary>
        /// Binds the column to the named property of each row object; the int width converts
        /// implicitly to a fixed DataGridLength.
        /// </summary>
        private void AddTextColumn(DataGrid grid, string header, string path, int width)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = header;
            column.Binding = new System.Windows.Data.Binding(path);
            column.Width = width;
            grid.Columns.Add(column);
        }

        /// <summary>
        /// Shows every node's X, Y and Z, converted from MKS into the model's length unit and
        /// rounded to m_Counter fractional digits. For example, 1.23456 m shown in metres with
        /// m_Counter 3 becomes 1.235.
        /// </summary>
        public void FillCoordinates()
        {
            // PrepareGrid gates the fill; when it fails the grid, legend and data type are left
            // unchanged.
            if (!PrepareGrid(dataGrid))
            {
                return;
            }
            drawController.customLegend = null;
            // Recording the type lets a later FillGrid call rebuild this same view.
            m_ReviewDataType = ReviewDataType.NodesCoordinates;
            // Both header and binding path come from HiddenString; each of the next three headers
            // splices the length unit label between two such strings.
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(372), ProccesorPolicyListener.HiddenString(376), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(380) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(388), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(392) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(396), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(400) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(404), 50);
            foreach (Node node in m_Model.Nodes)
            {
                // Each row keeps a reference to its node object as well as the displayed values.
                dataGrid.Items.Add(new NodeCoordinates
                {
                    node = node,
                    Name = node.Name,
                    X = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.Coor.X), m_Counter),
                    Y = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.Coor.Y), m_Counter),
                    Z = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, node.Coor.Z), m_Counter)
                });
            }
            // Node selection matches the grid's rows, which are all nodes.
            m_SelectionController.SetSelectionType(SelectionType.Node);
        }

        /// <summary>
        /// Rebuilds the view named by m_ReviewDataType. Lump mass display is switched off first,
        /// and FillLumpedMasses turns it back on for its own view. An unlisted type returns with
        /// the grid untouched but lump masses hidden.
        /// </summary>
        private void FillGrid()
        {
            drawController.SetShowLumpMasses(false);
            switch (m_ReviewDataType)
            {
                case ReviewDataType.Materials:
                    FillMaterials();
                    break;
                case ReviewDataType.Restraints:
                    FillRestraints();
                    break;
                case ReviewDataType.Specifications:
                    FillSpecifications();
                    break;
                case ReviewDataType.LumpedMasses:
                    FillLumpedMasses();
                    break;
                case ReviewDataType.EndConditions:
                    FillEndConditions();
                    break;
                case ReviewDataType.Tees:
                    FillTees();
                    break;
                case ReviewDataType.NodeLinks:
                    FillNodeLinks();
                    break;
                case ReviewDataType.Elements:
                    FillElements();
                    break;
                case ReviewDataType.NodesCoordinates:
                    FillCoordinates();
                    break;
                case ReviewDataType.Sif:
                    FillSifs();
                    break;
                case ReviewDataType.Sections:
                    FillSections();
                    break;
                case ReviewDataType.LocalCoordinates:
                    FillLocalCoordinates();
                    break;
                case ReviewDataType.StressOnOff:
                    FillStressOnOff();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Lists the model's explicit lumped masses first, then the masses carried by valve,
        /// structural, socket, rigid, bellow and flange elements, passing each element's mass
        /// model, mass, end nodes and label to AddLumpedMassRows.
        /// </summary>
        public void FillLumpedMasses()
        {
            if (!PrepareGrid(dataGrid))
            {
                return;
            }
            drawController.customLegend = null;
            // If PrepareGrid fails, this line is never reached and the false set by FillGrid
            // stays.
            drawController.SetShowLumpMasses(true);
            m_ReviewDataType = ReviewDataType.LumpedMasses;
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(372), ProccesorPolicyListener.HiddenString(376), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(408) + m_Model.Units.GetUnitLabel(UNIT.Mass) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(412), 50);
            AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(416), ProccesorPolicyListener.HiddenString(416), 100);

            foreach (LumpedMass loader in m_Model.LumpedMasses)
            {
                dataGrid.Items.Add(new NodeLumpedMass
                {
                    node = loader.Node,
                    Name = loader.Node.Name,
                    Mass = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Mass, loader.Mass), m_Counter),
                    Description = ""
                });
            }

            foreach (Element expectation in m_Model.Elements)
            {
                Valve valve = expectation as Valve;
                if (valve != null)
                {
                    // A valve with PC puts its whole mass at PC as an AtStart mass, ignoring its
                    // own mass model. Failing that, it uses PB; only otherwise does it use its own
                    // model across Node1 and Node2.
                    if (valve.PC != null)
                    {
                        AddLumpedMassRows(MassModel.AtStart, valve.Mass, valve.PC, null, valve.Label);
                    }
                    else if (valve.PB != null)
                    {
                        AddLumpedMassRows(MassModel.AtStart, valve.Mass, valve.PB, null, valve.Label);
                    }
                    else
                    {
                        AddLumpedMassRows(valve.MassModel, valve.Mass, valve.Node1, valve.Node2, valve.Label);
                    }
                    // Each continue keeps an element from also being matched by the later type
                    // checks.
                    continue;
                }

                Structural structural = expectation as Structural;
                if (structural != null)
                {
                    AddLumpedMassRows(structural.MassModel, structural.Mass, structural.Node1, structural.Node2, structural.Label);
                    continue;
                }

                Socket socket = expectation as Socket;
                if (socket != null)
                {
                    AddLumpedMassRows(socket.MassModel, socket.Mass, socket.Node1, socket.Node2, socket.Label);
                    continue;
                }

                Rigid rigid = expectation as Rigid;
                if (rigid != null)
                {
                    AddLumpedMassRows(rigid.MassModel, rigid.Mass, rigid.Node1, rigid.Node2, rigid.Label);
                    continue;
                }

                Bellow bellow = expectation as Bellow;
                if (bellow != null)
                {
                    AddLumpedMassRows(bellow.MassModel, bellow.Mass, bellow.Node1, bellow.Node2, bellow.Label);
                    continue;
                }

                // Flange is the last check, so it needs no continue; elements of any other type
                // add no rows.
                Flange flange = expectation as Flange;
                if (flange != null)
                {
                    AddLumpedMassRows(flange.MassModel, flange.Mass, flange.Node1, flange.Node2, flange.Label);
                }
            }

            // Rows are nodes here too, so selection switches to nodes.
            m_SelectionController.SetSelectionType(SelectionType.Node);
        }

    }
}
