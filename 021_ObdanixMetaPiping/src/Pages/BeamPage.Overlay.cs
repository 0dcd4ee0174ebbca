/*
 * Draws hover and picking feedback over the 3D beam scene and handles the combos and buttons that
 * set each beam end's joint. DrawOverlay has two modes. In the conception module with an empty
 * selection, it hit-tests existing beams and either snaps to an end node or labels the distance
 * along the beam. Otherwise it hands drawing to the orientation, insertion and local-X sub-pages
 * and marks drawController.extraPoint. The joint handlers share the beamJoint1/beamJoint2 fields
 * and their plate, bolt and weld materials: ChangeSingleton rebuilds a joint when its combo
 * changes, and PatchSingleton/PostSingleton open JointDefinitionWindow to edit end 1 or end 2.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Specification;
using Obdanix.Helper;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Media;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour BeamPage.xaml
    /// </summary>
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            double distance;
            string Info;
            DataPointType pickedType;
            string InfoValue;
            Element el;

            // Nothing is drawn until a draw controller exists and m_HasValues is set; this exit
            // comes before selectablePoint is cleared, so a value from an earlier pass stays in
            // place.
            if (drawController == null || !m_HasValues)
            {
                return;
            }

            // Remove selectable point
            drawController.selectablePoint = null;

            // Hover mode runs only with no selection in the conception module, and it always
            // returns at its end, so the sub-page overlays further down are skipped while
            // hovering. The cast assumes selectedList is a List<object>.
            if (((List<object>)selectionController.selectedList).Count == 0 && m_Module == ObdanixModule.CONCEPTION)
            {
                // Hover state is reset on every pass so a point or distance from an earlier frame
                // is never reused.
                hoveredBeamDistance = 0;
                hoveredBeamPoint = drawController.TryToFindPointOnExistingBeam();

                // With no beam under the cursor, hoveredBeamPoint stays null and
                // hoveredBeamDistance stays 0.
                if (hoveredBeamPoint == null)
                {
                    return;
                }

                // A picked point's Data holds a list whose first item is the Element that was hit.
                el = (Element)(((List<object>)hoveredBeamPoint.Data))[0];

                // This distance from the hit to the element's Node1 decides the case below; for
                // example, with Node1 at (0,0,0) and a hit at (3,4,0), it is 5.
                hoveredBeamDistance = Obdanix.Helper.Geometry.Distance(hoveredBeamPoint.X, hoveredBeamPoint.Y, hoveredBeamPoint.Z, el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z);

                Info = "";
                pickedType = hoveredBeamPoint.Type;

                switch (pickedType)
                {
                    // A free point gets an orange square and its translated label, placed beside
                    // the marker by textOverlayOffset.
                    case DataPointType.Point:

                        Info = ParamsDatabaseConfig.HiddenString(340);

                        Info = m_Application.GetTranslated(Info);

                        // Highlight node
                        drawController.DrawSquareOverlay(hoveredBeamPoint.X, hoveredBeamPoint.Y, hoveredBeamPoint.Z, 10, Color.Orange, 1f);

                        // Show tooltip
                        drawController.DrawTextOverlay(hoveredBeamPoint.X + textOverlayOffset.X, hoveredBeamPoint.Y + textOverlayOffset.Y, hoveredBeamPoint.Z + textOverlayOffset.Z, Info, 8, Color.Black);
                        break;
                    // A hit whose distance matches 0 (Node1) or el.DL.Length (Node2), as judged by
                    // Compare.Equal with nodeProximity, snaps to that node: the green square and
                    // selectablePoint use the node's coordinates, not the cursor's. Any other
                    // distance gets a black square and a distance label.
                    case DataPointType.Element:
                        // Highlight beam

                        if (Compare.Equal(hoveredBeamDistance, 0, drawController.nodeProximity))
                        {
                            drawController.DrawSquareOverlay(el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z, 10, Color.Green, 1f);
                            // selectablePoint is set only in these two end-node branches; in every
                            // other case it stays null after the reset above.
                            drawController.selectablePoint = new DataPoint(el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z, DataPointType.Element);
                        }
                        else if (Compare.Equal(hoveredBeamDistance, el.DL.Length, drawController.nodeProximity))
                        {
                            drawController.DrawSquareOverlay(el.Node2.Coor.X, el.Node2.Coor.Y, el.Node2.Coor.Z, 10, Color.Green, 1f);
                            drawController.selectablePoint = new DataPoint(el.Node2.Coor.X, el.Node2.Coor.Y, el.Node2.Coor.Z, DataPointType.Element);
                        }
                        else
                        {
                            // The distance is formatted with the string from HiddenString(344),
                            // and the model's length unit label is appended.
                            Info = string.Format(ParamsDatabaseConfig.HiddenString(344), hoveredBeamDistance) + selectionController.model.Units.GetUnitLabel(UNIT.Length);

                            drawController.DrawSquareOverlay(hoveredBeamPoint.X, hoveredBeamPoint.Y, hoveredBeamPoint.Z, 10, Color.Black, 1f);
                            drawController.DrawTextOverlay(hoveredBeamPoint.X + textOverlayOffset.X, hoveredBeamPoint.Y + textOverlayOffset.Y, hoveredBeamPoint.Z + textOverlayOffset.Z, Info, 8, Color.Black);
                        }

                        break;
                }

                return;
            }

            // Leaving hover mode clears the hover state so it is not carried into later passes.
            hoveredBeamPoint = null;

            hoveredBeamDistance = 0;
            // The orientation overlay gets a null section when the module is NONE, plus the X
            // direction currently held by localXPage.
            orientationPage.DrawOverlay(aScene, m_Module == ObdanixModule.NONE ? null : currentBeamSection, localXPage.GetXDir());

            insertionPage.DrawOverlay(aScene);
            localXPage.DrawOverlay(aScene);

            // Neighbours of the selected beam are drawn only when m_HasChanged is set.
            if (m_HasChanged && selectedBeam != null)
            {
                drawController.DrawBeamNeighbors(selectedBeam);
            }

            // The extraPoint marker is drawn only in the conception module and only when a point
            // has been picked.
            if (drawController.extraPoint == null || m_Module != ObdanixModule.CONCEPTION)
            {
                return;
            }

            // Draw origin selection
            drawController.DrawSquareOverlay(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, 10, Color.Black, 1f);

            InfoValue = "";
            // pickedType is reused here for extraPoint; types other than Point and Element keep
            // only the black square.
            pickedType = drawController.extraPoint.Type;

            if (pickedType == DataPointType.Point)
            {
                InfoValue = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(340));

                // The orange square drawn over the black one marks a free point; the text position
                // is offset by textOverlayOffset so the hint sits beside the marker.
                drawController.DrawSquareOverlay(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, 10, Color.Orange, 1f);
                drawController.DrawTextOverlay(drawController.extraPoint.X + textOverlayOffset.X, drawController.extraPoint.Y + textOverlayOffset.Y, drawController.extraPoint.Z + textOverlayOffset.Z, InfoValue, 8, Color.Black);
            }
            else if (pickedType == DataPointType.Element)
            {
                // extraPoint follows the same Data convention as the hover point: its first list
                // item is the Element.
                Element toConnect = (Element)(((List<object>)drawController.extraPoint.Data))[0];

                // The end-node test matches the hover branch, but the green squares are drawn at
                // extraPoint itself, which sits within nodeProximity of the node.
                distance = Obdanix.Helper.Geometry.Distance(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, toConnect.Node1.Coor.X, toConnect.Node1.Coor.Y, toConnect.Node1.Coor.Z);

                if (Compare.Equal(distance, 0, drawController.nodeProximity))
                {
                    // Highlight first node selection
                    drawController.DrawSquareOverlay(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, 10, Color.Green, 1f);
                }
                else if (Compare.Equal(distance, toConnect.DL.Length, drawController.nodeProximity))
                {
                    // Highlight second node selection
                    drawController.DrawSquareOverlay(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, 10, Color.Green, 1f);
                }
                else
                {
                    // A point between the ends gets the same formatted distance plus unit label as
                    // in hover mode.
                    InfoValue = String.Format(ParamsDatabaseConfig.HiddenString(344), distance) + selectionController.model.Units.GetUnitLabel(UNIT.Length);

                    drawController.DrawSquareOverlay(drawController.extraPoint.X, drawController.extraPoint.Y, drawController.extraPoint.Z, 10, Color.Black, 1f);
                    drawController.DrawTextOverlay(drawController.extraPoint.X + textOverlayOffset.X, drawController.extraPoint.Y + textOverlayOffset.Y, drawController.extraPoint.Z + textOverlayOffset.Z, InfoValue, 8, Color.Black);
                }
            }
        }

        /// <summary>
        /// Both grids' heights are set from BeamType: index 0 or no selection (-1) gives Type0Grid
        /// 75 and AllTypeGrid 0, while any higher index, for example 2, gives Type0Grid 0 and
        /// AllTypeGrid 50. Before that, each listed control's Text is set to the string from
        /// HiddenString(140).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateSingleton(object sender, SelectionChangedEventArgs e)
        {
            if (!m_HasValues)
            {
                return;
            }

            AR.Text = ParamsDatabaseConfig.HiddenString(140);
            XS.Text = ParamsDatabaseConfig.HiddenString(140);
            YS.Text = ParamsDatabaseConfig.HiddenString(140);

            IX.Text = ParamsDatabaseConfig.HiddenString(140);
            IY.Text = ParamsDatabaseConfig.HiddenString(140);
            IT.Text = ParamsDatabaseConfig.HiddenString(140);
            Type0Grid.Height = 75;
            HT.Text = ParamsDatabaseConfig.HiddenString(140);
            BF.Text = ParamsDatabaseConfig.HiddenString(140);

            TW.Text = ParamsDatabaseConfig.HiddenString(140);
            TF.Text = ParamsDatabaseConfig.HiddenString(140);

            AllTypeGrid.Height = 0;

            // Only indices above 0 switch the layout, so an empty selection (-1) keeps the index-0
            // layout.
            if (BeamType.SelectedIndex > 0)
            {
                Type0Grid.Height = 0;
                AllTypeGrid.Height = 50;
            }
        }

        /// <summary>
        /// Maps a joint combo index to a joint type: 2 gives BoltedJoint, 3 gives WeldedJoint, and
        /// every other index, including 0, 1 and -1, gives Joint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        BeamJointType GetSelectedJointType(ComboBox combo)
        {
            BeamJointType jointType = BeamJointType.Joint;

            int indexJoint = combo.SelectedIndex;

            if (indexJoint == 2)
                jointType = BeamJointType.BoltedJoint;
            else if (indexJoint == 3)
                jointType = BeamJointType.WeldedJoint;

            return jointType;
        }

        /// <summary>
        /// Opens the joint editor for end 1. With a selected beam, it uses the beam's section and
        /// asks FindBeamExtremityScales for extremity 1's scales. Without one, it uses the spec
        /// section and leaves both scales at 1. On confirmation, beamJoint1 becomes Joint.DeepClone
        /// of the window's joint and the three materials are taken from the window. On cancel,
        /// these fields are left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PatchSingleton(object sender, RoutedEventArgs e)
        {
            double patchPositionZ0 = 1, patchPositionZMax = 1;
            BeamSection selectedSection;

            JointDefinitionWindow jointWindow;

            if (this.selectedBeam != null)
            {
                selectedSection = this.selectedBeam.Section;

                drawController.FindBeamExtremityScales(this.selectedBeam, 1, selectionController.model.ZVertical, out patchPositionZ0, out patchPositionZMax);
            }
            else
            {
                selectedSection = specController.currentPipingValues.MKS_SpecBeamSection;
            }

            jointWindow = new JointDefinitionWindow(specController, drawController);

            // The final true marks the first end; PostSingleton passes false for the second.
            if (jointWindow.ShowModal(m_Application, selectionController.model, selectedSection, GetSelectedJointType(Joint1Combo), beamJoint1, joint1PlateMaterial, joint1BoltMaterial, joint1WeldMaterial, patchPositionZ0, patchPositionZMax, true))
            {
                beamJoint1 = Joint.DeepClone(jointWindow.joint);
                joint1PlateMaterial = jointWindow.plateMaterial;
                joint1BoltMaterial = jointWindow.boltMaterial;
                joint1WeldMaterial = jointWindow.weldMaterial;
            }
        }

        /// <summary>
        /// Mirrors PatchSingleton for end 2: it passes extremity 2 to FindBeamExtremityScales, uses
        /// Joint2Combo and the joint2 fields, and passes false to ShowModal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PostSingleton(object sender, RoutedEventArgs e)
        {
            double patchPositionZ0 = 1, patchPositionZMax = 1;
            BeamSection selectedSection;

            JointDefinitionWindow jointWindow;

            if (this.selectedBeam != null)
            {
                selectedSection = this.selectedBeam.Section;

                drawController.FindBeamExtremityScales(this.selectedBeam, 2, selectionController.model.ZVertical, out patchPositionZ0, out patchPositionZMax);
            }
            else
            {
                selectedSection = specController.currentPipingValues.MKS_SpecBeamSection;
            }

            jointWindow = new JointDefinitionWindow(specController, drawController);

            if (jointWindow.ShowModal(m_Application, selectionController.model, selectedSection, GetSelectedJointType(Joint2Combo), beamJoint2, joint2PlateMaterial, joint2BoltMaterial, joint2WeldMaterial, patchPositionZ0, patchPositionZMax, false))
            {
                beamJoint2 = Joint.DeepClone(jointWindow.joint);
                joint2PlateMaterial = jointWindow.plateMaterial;
                joint2BoltMaterial = jointWindow.boltMaterial;
                joint2WeldMaterial = jointWindow.weldMaterial;
            }
        }

        /// <summary>
        /// Both joint combos call this handler, and sender picks which end is rebuilt; nothing
        /// changes when neither the selected beam nor the spec supplies a section.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangeSingleton(object sender, SelectionChangedEventArgs e)
        {
            BeamSection section;
            Joint previousJoint = null;

            int extremity1Value = 0, extremity2Value = 0;

            if (selectedBeam != null)
            {
                section = selectedBeam.Section;
            }
            else
            { section = specController.currentPipingValues.MKS_SpecBeamSection; }

            if (section == null)
            {
                return;
            }

            // Any sender other than Joint1Combo is treated as Joint2Combo.
            if (sender == Joint1Combo)
            {
                // The end's materials are cleared on every call, even when the same joint type is
                // chosen again.
                joint1PlateMaterial = null;
                joint1BoltMaterial = null;
                joint1WeldMaterial = null;

                if (Joint1Combo.SelectedIndex > 0)
                {
                    // The old joint is cloned only when the new index is above 0, so that
                    // stiffness can be carried over; index 0 drops the joint entirely.
                    previousJoint = beamJoint1 != null ? Joint.DeepClone(beamJoint1) : null;
                }

                switch (Joint1Combo.SelectedIndex)
                {
                    case 0:
                        beamJoint1 = null;
                        break;
                    case 1:
                        beamJoint1 = new Joint();
                        break;
                    case 2:
                        beamJoint1 = new BoltedJoint();
                        break;
                    case 3:
                        beamJoint1 = new WeldedJoint();
                        break;
                    // An index outside 0 to 3 keeps the current joint object, though its materials
                    // were already cleared above.
                    default:
                        break;
                }

                // Stiffness moves from the old joint to the new one; for example, switching from
                // index 2 to 3 creates a WeldedJoint and copies stiffness from the clone of the
                // BoltedJoint.
                if (beamJoint1 != null && previousJoint != null)
                {
                    previousJoint.CopyStiffnessTo(beamJoint1);
                }
            }
            else
            {
                joint2PlateMaterial = null;
                joint2BoltMaterial = null;
                joint2WeldMaterial = null;

                if (Joint2Combo.SelectedIndex > 0)
                {
                    previousJoint = beamJoint2 != null ? Joint.DeepClone(beamJoint2) : null;
                }

                switch (Joint2Combo.SelectedIndex)
                {
                    case 0:
                        beamJoint2 = null;
                        break;
                    case 1:
                        beamJoint2 = new Joint();
                        break;
                    case 2:
                        beamJoint2 = new BoltedJoint();
                        break;
                    case 3:
                        beamJoint2 = new WeldedJoint();
                        break;
                    default:
                        break;
                }

                if (beamJoint2 != null && previousJoint != null)
                {
                    // Same stiffness carry-over as for end 1.
                    previousJoint.CopyStiffnessTo(beamJoint2);
                }
            }

            // Extremity indices are saved only when a beam is being edited; for a new beam,
            // whatever FillExtremityCombos sets is kept.
            if (selectedBeam != null)
            {
                extremity1Value = Extremity1Combo.SelectedIndex;
                extremity2Value = Extremity2Combo.SelectedIndex;
            }

            // FillExtremityCombos can reset the extremity combos, so their indices are saved before
            // the call and put back after it when an existing beam is being edited.
            FillExtremityCombos();

            if (selectedBeam != null)
            {
                Extremity1Combo.SelectedIndex = extremity1Value;
                Extremity2Combo.SelectedIndex = extremity2Value;
            }

            // Index 2 (BoltedJoint in GetSelectedJointType) is rejected for Tube and
            // TubularSection sections: the combo is set back to 0, a message is shown and
            // copiedJoint is cleared. The BoltedJoint created above is still in the beamJoint
            // field at this point.
            if (((ComboBox)sender).SelectedIndex == 2 && (section.Type == BeamSectionType.Tube || section.Type == BeamSectionType.TubularSection))
            {
                ((ComboBox)sender).SelectedIndex = 0;
                System.Windows.MessageBox.Show(ParamsDatabaseConfig.HiddenString(348));
                copiedJoint = null;
            }
        }
    }
}
