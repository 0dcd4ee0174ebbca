/*
 * Builds the beam page's end-treatment controls, reads its section, material and mass inputs, and
 * splits the beam under the cursor. FillExtremityCombos rebuilds the extremity, neighbour-beam,
 * joint and offset controls from selectedBeam, the beams adjacent to each node and any anchor
 * plate found on that node. ReadBeamInputs parses the text boxes and converts the values to MKS
 * through selectionController.model.Units. It then reports whether the chosen local X direction is
 * usable for the beam axis it is given. CutHoveredBeam uses hoveredBeamPoint and
 * hoveredBeamDistance to queue a cut command, selects the resulting node and rebuilds the page.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using devDept.Eyeshot;
using Obdanix.MetaPiping.Project;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Pages
{
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        /// <summary>
        /// Every call clears and refills both extremity combos, so L-Miter is always item 0 and is
        /// the only choice when no beam is selected.
        /// </summary>
        void FillExtremityCombos()
        {
            Extremity1Combo.Items.Clear();
            Extremity1Combo.Items.Add(new ComboBoxItem
            {
                Content = m_Application.GetTranslated("L-Miter"),
                Tag = BeamExtremity.LMiter
            });
            Extremity2Combo.Items.Clear();
            Extremity2Combo.Items.Add(new ComboBoxItem
            {
                Content = m_Application.GetTranslated("L-Miter"),
                Tag = BeamExtremity.LMiter
            });
            // Everything is hidden first so that, without a selected beam, only the joint label
            // and combo for each end stay shown.
            Extremity1Combo.Visibility = Visibility.Hidden;
            Beam1Combo.Visibility = Visibility.Hidden;
            Extremity2Combo.Visibility = Visibility.Hidden;
            Beam2Combo.Visibility = Visibility.Hidden;
            Extremity1Text.Visibility = Visibility.Hidden;
            Extremity2Text.Visibility = Visibility.Hidden;
            Beam1Text.Visibility = Visibility.Hidden;
            Beam2Text.Visibility = Visibility.Hidden;
            // The edit buttons appear only when the matching joint object exists, whether or not a
            // beam is selected.
            EditJoint1.Visibility = (beamJoint1 != null) ? Visibility.Visible : Visibility.Hidden;
            EditJoint2.Visibility = (beamJoint2 != null) ? Visibility.Visible : Visibility.Hidden;
            Joint1Text.Visibility = Visibility.Visible;
            Joint1Combo.Visibility = Visibility.Visible;
            Joint2Text.Visibility = Visibility.Visible;
            Joint2Combo.Visibility = Visibility.Visible;
            Offset1Textbox.Visibility = Visibility.Hidden;
            Offset2Textbox.Visibility = Visibility.Hidden;
            Offset1Text.Visibility = Visibility.Hidden;
            Offset2Text.Visibility = Visibility.Hidden;

            // Without a selected beam the method stops here, leaving the neighbour combos and
            // extra extremity choices untouched.
            if (selectedBeam == null)
                return;

            Extremity1Combo.Visibility = Visibility.Visible;
            Beam1Combo.Visibility = Visibility.Visible;
            Extremity2Combo.Visibility = Visibility.Visible;
            Beam2Combo.Visibility = Visibility.Visible;
            Extremity1Text.Visibility = Visibility.Visible;
            Extremity2Text.Visibility = Visibility.Visible;
            Beam1Text.Visibility = Visibility.Visible;
            Beam2Text.Visibility = Visibility.Visible;
            Joint1Text.Visibility = Visibility.Visible;
            Joint1Combo.Visibility = Visibility.Visible;
            Joint2Text.Visibility = Visibility.Visible;
            Joint2Combo.Visibility = Visibility.Visible;
            Offset1Textbox.Visibility = Visibility.Visible;
            Offset2Textbox.Visibility = Visibility.Visible;
            Offset1Text.Visibility = Visibility.Visible;
            Offset2Text.Visibility = Visibility.Visible;

            // Beams connected at the first node
            int i = 1;
            // Each neighbour appears as its 1-based position in the list, while the beam object
            // itself sits in Tag for the later lookup.
            Beam1Combo.Items.Clear();
            var adjBeamsOnTheNode1 = selectedBeam.GetAdjacentBeams(selectedBeam.Node1);
            foreach (var item in adjBeamsOnTheNode1)
            {
                var newComboBoxItem = new ComboBoxItem { Content = i, Tag = item };
                Beam1Combo.Items.Add(newComboBoxItem);
                i++;
            }
            // T-Joint and both removal options need at least one neighbour. For example, a node
            // shared with two other beams gives Beam1Combo items 1 and 2 and four extremity
            // choices.
            if (adjBeamsOnTheNode1.Count > 0)
            {
                Extremity1Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("T-Joint"),
                    Tag = BeamExtremity.TJoint
                });
                Extremity1Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(260)),
                    Tag = BeamExtremity.RemoveDoubleEnd
                });
                Extremity1Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("Remove Single End"),
                    Tag = BeamExtremity.RemoveSingleEnd
                });
            }
            // Free End is offered on its own condition, when an anchor plate is found on the node
            // within 0.001. It can therefore be added even when the node has no neighbours.
            if (ModelHelper.FindFirstAnchorPlateOnNode(selectionController.model, selectedBeam.Node1, 0.001) != null)
                Extremity1Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("Free End"),
                    Tag = BeamExtremity.FreeEnd
                });

            // The stored neighbour is found by comparing each Tag with it. If it is no longer
            // adjacent, no item matches and Beam1Combo stays unselected after the clear.
            if (selectedBeam.Extremity1Beam != null)
            {
                foreach (ComboBoxItem ci in Beam1Combo.Items)
                {
                    if (ci.Tag == selectedBeam.Extremity1Beam)
                    {
                        Beam1Combo.SelectedItem = ci;
                        break;
                    }
                }
            }
            else if (Beam1Combo.Items.Count > 0)
                Beam1Combo.SelectedIndex = 0;
            // When no neighbour ends up selected, the extremity falls back to item 0, L-Miter.
            // Otherwise it is left unselected here.
            if (Beam1Combo.SelectedIndex == -1)
                Extremity1Combo.SelectedIndex = 0;

            // Beams connected at the second node
            i = 1;
            // The second node repeats the first node's steps against Node2, Extremity2Beam and the
            // second set of combos.
            Beam2Combo.Items.Clear();
            var adjBeamsOnTheNode2 = selectedBeam.GetAdjacentBeams(selectedBeam.Node2);
            foreach (var item in adjBeamsOnTheNode2)
            {
                var newComboBoxItem = new ComboBoxItem { Content = i, Tag = item };
                Beam2Combo.Items.Add(newComboBoxItem);
                i++;
            }
            if (adjBeamsOnTheNode2.Count > 0)
            {
                Extremity2Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("T-Joint"),
                    Tag = BeamExtremity.TJoint
                });
                Extremity2Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(260)),
                    Tag = BeamExtremity.RemoveDoubleEnd
                });
                Extremity2Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("Remove Single End"),
                    Tag = BeamExtremity.RemoveSingleEnd
                });
            }
            // As at the first node, Free End depends only on an anchor plate found within 0.001 of
            // Node2.
            if (ModelHelper.FindFirstAnchorPlateOnNode(selectionController.model, selectedBeam.Node2, 0.001) != null)
                Extremity2Combo.Items.Add(new ComboBoxItem
                {
                    Content = m_Application.GetTranslated("Free End"),
                    Tag = BeamExtremity.FreeEnd
                });

            // The stored second neighbour is matched through Tag. Without a match Beam2Combo keeps
            // no selection.
            if (selectedBeam.Extremity2Beam != null)
            {
                foreach (ComboBoxItem ci in Beam2Combo.Items)
                {
                    if (ci.Tag == selectedBeam.Extremity2Beam)
                    {
                        Beam2Combo.SelectedItem = ci;
                        break;
                    }
                }
            }
            else if (Beam2Combo.Items.Count > 0)
                Beam2Combo.SelectedIndex = 0;
            // With no selected second neighbour, Extremity2Combo defaults to L-Miter.
            if (Beam2Combo.SelectedIndex == -1)
                Extremity2Combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads the section, material and mass inputs and converts them to SI units. It returns
        /// false when the local X direction lies along the beam axis (beamDX, beamDY, beamDZ). The out
        /// values are filled even when it returns false.
        /// </summary>
        bool ReadBeamInputs(double beamDX, double beamDY, double beamDZ, out double xAxisX, out double xAxisY, out double xAxisZ
            , out int type, out double modulus, out bool isR1Checked, out bool isR2Checked, out double ht, out double bf
            , out double tw, out double tf, out double area, out double xs, out double ys, out double ix
            , out double iy, out double it, out MassModel massModel
            , out double mass)
        {
            // An all-zero result from localXPage means no orientation was given, which triggers
            // the default below.
            localXPage.GetValues(out xAxisX, out xAxisY, out xAxisZ);

            // Without a defined orientation, use the vertical axis unless the beam itself is vertical
            if (xAxisX == 0 && xAxisY == 0 && xAxisZ == 0)
            {
                // In a Z-vertical model any horizontal component in the beam gives (0,0,1). A beam
                // along Z, such as (0,0,5), gets (1,0,0) instead. In a Y-vertical model the beam
                // gets (0,1,0) unless its X and Z are both zero, in which case it gets (0,0,1).
                if (selectionController.model.ZVertical)
                {
                    if (beamDX != 0 || beamDY != 0) xAxisZ = 1;
                    else xAxisX = 1;
                }
                else
                {
                    if (beamDX != 0 || beamDZ != 0) xAxisY = 1;
                    else xAxisZ = 1;
                }
            }

            // Each box that fails to parse yields 0 instead of an error, so empty or malformed
            // fields pass through as zero.
            if (double.TryParse(E.Text, out modulus))
            { }
            else modulus = 0;
            if (double.TryParse(HT.Text, out ht))
            { }
            else ht = 0;
            if (double.TryParse(BF.Text, out bf))
            { }
            else bf = 0;
            if (double.TryParse(TW.Text, out tw))
            { }
            else tw = 0;
            if (double.TryParse(TF.Text, out tf))
            { }
            else tf = 0;
            if (double.TryParse(AR.Text, out area))
            { }
            else area = 0;
            if (double.TryParse(XS.Text, out xs))
            { }
            else xs = 0;
            if (double.TryParse(YS.Text, out ys))
            { }
            else ys = 0;
            if (double.TryParse(IX.Text, out ix))
            { }
            else ix = 0;
            if (double.TryParse(IY.Text, out iy))
            { }
            else iy = 0;
            if (double.TryParse(IT.Text, out it))
            { }
            else it = 0;

            isR1Checked = R1.IsChecked.Value;
            isR2Checked = R2.IsChecked.Value;

            // The checked radio button picks the mass model. Radio1 and Radio2 both read a
            // density, each from its own box, while the fallback reads a linear mass from D3 with
            // a different unit.
            if (Radio1.IsChecked.Value)
            {
                if (double.TryParse(D1.Text, out mass))
                { }
                else mass = 0;
                mass = selectionController.model.Units.ConvertToMKS(UNIT.Density, mass);
                massModel = MassModel.Density;
            }
            else if (Radio2.IsChecked.Value)
            {
                if (double.TryParse(D2.Text, out mass))
                { }
                else mass = 0;
                mass = selectionController.model.Units.ConvertToMKS(UNIT.Density, mass);
                massModel = MassModel.MaterialDensity;
            }
            else
            {
                if (double.TryParse(D3.Text, out mass))
                { }
                else mass = 0;
                mass = selectionController.model.Units.ConvertToMKS(UNIT.LinearMass, mass);
                massModel = MassModel.Linear;
            }

            // Conversion happens only after parsing. The xs and ys values use the area unit, ix,
            // iy and it use the inertia unit, and the four dimensions use length.
            modulus = selectionController.model.Units.ConvertToMKS(UNIT.YoungModulus, modulus);
            area = selectionController.model.Units.ConvertToMKS(UNIT.SectionArea, area);
            xs = selectionController.model.Units.ConvertToMKS(UNIT.SectionArea, xs);
            ys = selectionController.model.Units.ConvertToMKS(UNIT.SectionArea, ys);
            ix = selectionController.model.Units.ConvertToMKS(UNIT.SectionInertia, ix);
            iy = selectionController.model.Units.ConvertToMKS(UNIT.SectionInertia, iy);
            it = selectionController.model.Units.ConvertToMKS(UNIT.SectionInertia, it);
            ht = selectionController.model.Units.ConvertToMKS(UNIT.Length, ht);
            bf = selectionController.model.Units.ConvertToMKS(UNIT.Length, bf);
            tw = selectionController.model.Units.ConvertToMKS(UNIT.Length, tw);
            tf = selectionController.model.Units.ConvertToMKS(UNIT.Length, tf);

            // The index of the BeamType selection is passed through as the section type, so it is
            // -1 when nothing is selected.
            type = BeamType.SelectedIndex;

            // The local X direction must not be parallel to the beam axis
            Vector3D d2 = localXPage.GetXDir();
            // This check uses localXPage.GetXDir() rather than the xAxis out values, so the
            // default set above is not what gets tested.
            d2.Normalize();
            Vector3D vec = new Vector3D(beamDX, beamDY, beamDZ);
            vec.Normalize();
            // Vector3D.Equals compares components exactly, so only a direction that normalizes to
            // exactly the beam axis is rejected.
            if (Vector3D.Equals(d2, vec))
                return false;
            // The exact opposite direction is rejected too; any other direction returns true.
            return !Vector3D.Equals(d2, -vec);
        }

        /// <summary>
        /// Nothing happens unless a beam point is currently hovered.
        /// </summary>
        void CutHoveredBeam()
        {
            if (hoveredBeamPoint == null)
                return;
            // The beam to cut is taken as the first entry of the hovered point's Data list.
            var item = (Element)((List<Object>)hoveredBeamPoint.Data)[0];
            // The cut is given the beam's Node1 and the hovered distance, with an empty string and
            // false as its remaining arguments.
            var c1 = new CutCommandEx(selectionController.model, item, item.Node1, hoveredBeamDistance, "", false);
            // The command goes through m_CommandController, and its newNode is read only after it
            // has been added.
            m_CommandController.AddCommand(c1);
            // The previous selection is replaced by the new node before plugins are notified, so
            // they see only the cut point.
            selectionController.UnselectList();
            selectionController.AddNodeToSelection(c1.newNode);
            selectionController.NotifyAllPluginsFromSelectionChanged();
            // The tool switches to Point, and the page is rebuilt to match the new selection.
            drawController.currentTool = DrawTool.Point;
            InitializePage();
        }
    }
}
