/*
 * Refreshes the beam page whenever the selection changes, by first clearing the cached selection
 * state and resetting every input to its default, then filling the page according to what is
 * selected. With zero or several items selected, it shows a translated message in place of the
 * properties. With a single Node, it sets the page up around that node, using the spec's current
 * section and material. With a single Beam found in the model, it loads that beam's section, mass
 * model, joints, extremities, buckling values and material into the controls.
 * GetExtremityComboIndex turns a BeamExtremity into the extremity combo row whose Tag matches it.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour BeamPage.xaml
    /// </summary>
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        #region Selection button click event
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Triggered when selection changed in tree view or geometry
        /// </summary>
        public void SelectionChanged()
        {
            // This check comes before any field is reset, so when it returns true the page keeps
            // all of its previous state.
            if (ParamsDatabaseConfig.InvokeReponse(228))
                return;

            // Case of selection change before displaying the page
            if (selectionController == null)
                return;
            // Like the two returns above, this leaves the page untouched, so selectedNode,
            // selectedBeam and the frames keep their last values.
            if (!m_HasValues)
                return;

            // Shared selection state is cleared first, so later code sees no node or beam until a
            // branch below sets one; only the beam branch sets m_HasChanged back to true.
            selectedNode = null;
            selectedBeam = null;
            m_HasChanged = false;
            selectedNodeCoordinates.X = selectedNodeCoordinates.Y = selectedNodeCoordinates.Z = 0;
            nodeDirection.X = nodeDirection.Y = nodeDirection.Z = 0;
            // A frame is hidden by giving it a height of 0, and each branch below restores only
            // the frames it needs.
            ButtonFrame.Height = 0;
            NextNodeFrame.Height = 0;
            SetInsertVisible(false);

            // Covers both an empty selection and a multiple selection; the message text depends on
            // the selection type and is only rewritten when m_Application is set.
            if (selectionController.selectedList.Count != 1)
            {
                if (m_Application != null)
                {
                    if (selectionController.GetSelectionType() == SelectionType.ElementSelection)
                        messagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    else
                        messagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(320));
                }
                MessageFrame.Height = 40;
                BeamProperties.Visibility = Visibility.Hidden;
                BeamPanel.Height = 0;
                StructurePanel.Height = 0;
                drawController.InvalidateScene(false);
                return;
            }

            // The module decides which panel is shown: Plant3D shows BeamPanel, Structure3D shows
            // StructurePanel, and any other module hides both with a height of 0.
            MessageFrame.Height = 0;
            BeamProperties.Visibility = Visibility.Visible;
            BeamPanel.Visibility = m_Module == ObdanixModule.Plant3D ? Visibility.Visible : Visibility.Hidden;
            BeamPanel.Height = m_Module == ObdanixModule.Plant3D ? beamPanelHeight : 0;
            StructurePanel.Visibility = m_Module == ObdanixModule.Structure3D ? Visibility.Visible : Visibility.Hidden;
            StructurePanel.Height = m_Module == ObdanixModule.Structure3D ? structurePanelHeight : 0;
            // The local X page is cleared to a zero vector with no beam; only the beam branch sets
            // real values later.
            localXPage.SetValues(0, 0, 0, null);

            // Length starts enabled here, but both the node branch and the beam branch disable it
            // again.
            Length.Text = ParamsDatabaseConfig.HiddenString(140);
            Length.IsEnabled = true;
            chkCable.IsChecked = false;
            E.Text = ParamsDatabaseConfig.HiddenString(140);
            R1.IsChecked = false;
            R2.IsChecked = false;
            // Radio1 with only D1 enabled is the default mass state; the beam branch may switch it
            // to another radio and box.
            Radio1.IsChecked = true;
            D1.Text = ParamsDatabaseConfig.HiddenString(140);
            D1.IsEnabled = true;
            D2.Text = ParamsDatabaseConfig.HiddenString(140);
            D2.IsEnabled = false;
            D3.Text = ParamsDatabaseConfig.HiddenString(140);
            D3.IsEnabled = false;
            OrientationFrame.Height = 0;
            orientationPage.SetActive(false);
            InsertionFrame.Height = 0;
            GraphicalEndingGrid.Height = graphicalEndingGridHeight;
            Extremity1Combo.SelectedIndex = 0;
            Extremity2Combo.SelectedIndex = 0;
            Offset1Textbox.Text = ParamsDatabaseConfig.HiddenString(140);
            Offset2Textbox.Text = ParamsDatabaseConfig.HiddenString(140);
            // An index of -1 leaves the joint combos with no selection; the node branch sets them
            // to 0 and the beam branch sets them from the beam's joints.
            Joint1Combo.SelectedIndex = -1;
            Joint2Combo.SelectedIndex = -1;
            beamJoint1 = null;
            beamJoint2 = null;
            joint1PlateMaterial = null;
            joint1BoltMaterial = null;
            joint2PlateMaterial = null;
            joint2BoltMaterial = null;
            joint1WeldMaterial = null;
            joint2WeldMaterial = null;
            BucklingXTextbox.Text = ParamsDatabaseConfig.HiddenString(312);
            BucklingYTextbox.Text = ParamsDatabaseConfig.HiddenString(312);
            BucklingZTextbox.Text = ParamsDatabaseConfig.HiddenString(312);
            LTBCombobox.SelectedIndex = 0;

            // Because the cast uses as, anything other than a Node gives null and falls through to
            // the Beam test below.
            Node node = selectionController.selectedList[0] as Node;

            if (node != null)
            {
                selectedNode = node;
                // The working section and material come from the spec values, and both are set to
                // null when the spec has no beam section.
                if (specController.currentPipingValues.MKS_SpecBeamSection != null)
                {
                    currentBeamSection = specController.currentPipingValues.MKS_SpecBeamSection.DeepClone();
                    beamMaterial = specController.currentPipingValues.SpecMaterial;
                }
                else
                {
                    currentBeamSection = null;
                    beamMaterial = null;
                }

                GraphicalEndingGrid.Height = 0;
                // The orientation page is initialized at the node's coordinates, which are also
                // kept in selectedNodeCoordinates for later use.
                orientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                selectedNodeCoordinates.X = node.Coor.X;
                selectedNodeCoordinates.Y = node.Coor.Y;
                selectedNodeCoordinates.Z = node.Coor.Z;

                // nodeDirection was zeroed above and is filled here by reference from the node.
                Obdanix.MetaPiping.Core.ModelHelper.CalculateDirection(node, ref nodeDirection);

                // The user's current beam type is kept, and the first type is chosen only when
                // nothing is selected yet.
                if (BeamType.SelectedIndex == -1)
                    BeamType.SelectedIndex = 0;

                // A node with exactly one attached element enables the orientation frame; any
                // other count turns the insert option off and calls PrintSingleton with null
                // arguments.
                if (node.Elements.Count == 1)
                {
                    OrientationFrame.Height = orientationFrameHeight;
                    orientationPage.SetActive(true);
                }
                else
                {
                    SetInsertVisible(false);
                    ChkInsert.IsChecked = false;
                    PrintSingleton(null, null);
                }

                Length.IsEnabled = false;
                // The extremity combos are refilled before their indices are set to 0, so that
                // index refers to the refreshed items.
                FillExtremityCombos();
                Joint1Combo.SelectedIndex = 0;
                Joint2Combo.SelectedIndex = 0;
                Extremity1Combo.SelectedIndex = 0;
                Extremity2Combo.SelectedIndex = 0;

                // When the spec has a section, it is shown with its dimensions converted from MKS
                // and the combobox is locked; otherwise the combobox keeps its previous selection.
                if (specController.currentPipingValues.MKS_SpecBeamSection != null)
                {
                    SectionCombobox.SelectedItem = specController.currentPipingValues.MKS_SpecBeamSection.Description;
                    SectionCombobox.IsEnabled = false;
                    HTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, specController.currentPipingValues.MKS_SpecBeamSection.H);
                    BTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, specController.currentPipingValues.MKS_SpecBeamSection.B);
                    TWTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, specController.currentPipingValues.MKS_SpecBeamSection.Tw);
                    TFTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, specController.currentPipingValues.MKS_SpecBeamSection.Tf);
                    SectionCanvas.Children.Clear();
                    drawController.DrawBeamSectionOnCanvas(specController.currentPipingValues.MKS_SpecBeamSection, SectionCanvas, System.Windows.Media.Brushes.White, 1);
                }

                materialPage.SetCurrentMaterial(specController.currentPipingValues.SpecMaterial);
                materialPage.SelectionChanged(selectionController.model);
                // The next-node frame is only reopened in this branch.
                NextNodeFrame.Height = nextNodeFrameHeight;
                drawController.InvalidateScene(false);
                return;
            }

            // A single item that is neither a Node nor a Beam hides both the message and the
            // properties, so the page shows neither.
            Beam beam = selectionController.selectedList[0] as Beam;
            if (beam == null)
            {
                MessageFrame.Height = 0;
                BeamProperties.Visibility = Visibility.Hidden;
                drawController.InvalidateScene(false);
                return;
            }

            selectedBeam = beam;
            // A beam that is not found in the model hides the properties, but the material page is
            // still refreshed.
            if (!Obdanix.MetaPiping.Core.ModelHelper.IsSelectedFromModel(selectedBeam, selectionController.model))
            {
                MessageFrame.Height = 0;
                BeamProperties.Visibility = Visibility.Hidden;
                materialPage.SelectionChanged(selectionController.model);
                drawController.InvalidateScene(false);
                return;
            }

            // The working section and material are built through DeepClone and Clone from the
            // beam's own values.
            currentBeamSection = beam.Section.DeepClone();
            beamMaterial = new MaterialModel("");
            beamMaterial.Clone(selectionController.model, beam.Material);

            Length.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, beam.DL.Length);
            Length.IsEnabled = false;
            chkCable.IsChecked = beam.IsCable;

            // Only a selected beam shows the 55-high button frame and sets m_HasChanged.
            ButtonFrame.Height = 55;
            m_HasChanged = true;
            // This must run before GetExtremityComboIndex below, because that method searches the
            // combo items filled here.
            FillExtremityCombos();
            // The section type enum is cast straight to an index, so the BeamType items must
            // follow the enum's order.
            BeamType.SelectedIndex = (int)beam.Section.Type;

            localXPage.SetValues(beam.XDir.X, beam.XDir.Y, beam.XDir.Z, beam);

            // With index 0 the section's A, Ax, Ay, Ix, Iy and It fill the property boxes; any
            // other index fills the H, B, Tw and Tf boxes, and the boxes of the other group keep
            // their previous text.
            if (BeamType.SelectedIndex == 0)
            {
                AR.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, beam.Section.A);
                XS.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, beam.Section.Ax);
                YS.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, beam.Section.Ay);
                IX.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.SectionInertia, beam.Section.Ix);
                IY.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.SectionInertia, beam.Section.Iy);
                IT.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.SectionInertia, beam.Section.It);
            }
            else
            {
                HT.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.H);
                BF.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.B);
                TW.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.Tw);
                TF.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.Tf);
            }

            E.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Density, beam.E);
            // R1 and R2 are checked only when the beam has the matching joint.
            R1.IsChecked = beam.Joint1 != null;
            R2.IsChecked = beam.Joint2 != null;

            // Each mass model checks its own radio and enables only its own box, D1 and D2 in
            // linear mass units and D3 in mass units; any other value keeps the Radio1 defaults
            // from the reset.
            switch (beam.MassModel)
            {
                case MassModel.Density:
                    Radio1.IsChecked = true;
                    D1.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.LinearMass, beam.Mass);
                    D1.IsEnabled = true;
                    break;
                case MassModel.MaterialDensity:
                    Radio2.IsChecked = true;
                    D2.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.LinearMass, beam.Mass);
                    D2.IsEnabled = true;
                    break;
                case MassModel.Linear:
                    Radio3.IsChecked = true;
                    D3.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, beam.Mass);
                    D3.IsEnabled = true;
                    break;
            }

            Offset1Textbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Offset1);
            Offset2Textbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Offset2);
            // The joint kind maps to a combo row: no joint gives 0, BoltedJoint gives 2,
            // WeldedJoint gives 3, and any other joint type gives 1; for example, a welded Joint1
            // selects row 3.
            Joint1Combo.SelectedIndex = (beam.Joint1 == null) ? 0 : (beam.Joint1 is BoltedJoint) ? 2 : (beam.Joint1 is WeldedJoint) ? 3 : 1;
            Joint2Combo.SelectedIndex = (beam.Joint2 == null) ? 0 : (beam.Joint2 is BoltedJoint) ? 2 : (beam.Joint2 is WeldedJoint) ? 3 : 1;
            // An extremity with no matching item falls back to row 0.
            Extremity1Combo.SelectedIndex = GetExtremityComboIndex(beam.Extremity1, 1);
            Extremity2Combo.SelectedIndex = GetExtremityComboIndex(beam.Extremity2, 2);

            // Unlike in the node branch, the section combobox stays enabled for an existing beam.
            SectionCombobox.SelectedItem = beam.Section.Description;
            SectionCombobox.IsEnabled = true;
            HTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.H);
            BTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.B);
            TWTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.Tw);
            TFTextbox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, beam.Section.Tf);

            // Update section 2D drawing
            SectionCanvas.Children.Clear();
            drawController.DrawBeamSectionOnCanvas(beam.Section, SectionCanvas, System.Windows.Media.Brushes.White, 1);

            // A joint is deep-cloned only when it exists; a missing joint leaves beamJoint1 or
            // beamJoint2 at the null set during the reset.
            if (beam.Joint1 != null)
                beamJoint1 = Joint.DeepClone(beam.Joint1);

            if (beam.Joint2 != null)
                beamJoint2 = Joint.DeepClone(beam.Joint2);

            // Buckling values are formatted as plain numbers with no unit conversion.
            BucklingXTextbox.Text = StrUtils.SmartFormat(beam.BucklingX);
            BucklingYTextbox.Text = StrUtils.SmartFormat(beam.BucklingY);
            BucklingZTextbox.Text = StrUtils.SmartFormat(beam.BucklingZ);

            // The LTB model enum is cast straight to an index, so the combobox items must follow
            // the enum's order.
            LTBCombobox.SelectedIndex = (int)beam.LTBmodel;

            // The material is set before materialPage.SelectionChanged runs, which is the same
            // order the node branch uses.
            materialPage.SetCurrentMaterial(selectionController.model, beam.Material);
            labelPage.SetLabel(beam.Label);
            materialPage.SelectionChanged(selectionController.model);

            drawController.InvalidateScene(false);
        }
        #endregion

        /// <summary>
        /// Finds the row of the chosen extremity combo whose Tag equals aExtremity: 1 selects
        /// Extremity1Combo and any other number selects Extremity2Combo. Each item is expected to
        /// be a ComboBoxItem whose Tag is a BeamExtremity, or the cast fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetExtremityComboIndex(Obdanix.MetaPiping.Core.BeamExtremity aExtremity, int aExtremityNumber = 1)
        {
            ComboBox combo = null;
            if (aExtremityNumber == 1)
                combo = Extremity1Combo;
            else
                combo = Extremity2Combo;

            // This is a linear scan that returns the first matching row; for example, if only the
            // item at position 2 has a Tag equal to aExtremity, the result is 2.
            for (int i = 0; i < combo.Items.Count; i++)
            {
                if ((BeamExtremity)((ComboBoxItem)combo.Items[i]).Tag == aExtremity)
                    return i;
            }
            // When no item matches, or the combo is empty, row 0 is returned, the same row the
            // reset above selects.
            return 0;
        }
    }
}
