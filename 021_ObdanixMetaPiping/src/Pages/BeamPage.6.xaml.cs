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

            // Nothing is drawn until the page is active and the drawing helper exists.
            if (procSingleton == null || !schemaPrototype)
            {
                return;
            }

            // Remove selectable point
            procSingleton.selectablePoint = null;

            // The hover hint on existing beams is shown only in conception mode with nothing
            // selected; otherwise the regular overlays are drawn.
            if (((List<object>)m_FieldPrototype.selectedList).Count == 0 && m_ClientPrototype == ObdanixModule.CONCEPTION)
            {
                _ComparatorPrototype = 0;
                m_StructPrototype = procSingleton.TryToFindPointOnExistingBeam();

                if (m_StructPrototype == null)
                {
                    return;
                }

                // The hovered element is taken as the first entry of the point's data list, which
                // is expected to hold at least one element.
                el = (Element)(((List<object>)m_StructPrototype.Data))[0];

                // Distance from the first node along the beam, used to tell whether the cursor is
                // on an end or in between.
                _ComparatorPrototype = Obdanix.Helper.Geometry.Distance(m_StructPrototype.X, m_StructPrototype.Y, m_StructPrototype.Z, el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z);

                Info = "";
                pickedType = m_StructPrototype.Type;

                switch (pickedType)
                {
                    case DataPointType.Point:

                        Info = ParamsDatabaseConfig.DeleteReponse(340);

                        Info = _BroadcasterSingleton.GetTranslated(Info);

                        // Highlight node
                        procSingleton.DrawSquareOverlay(m_StructPrototype.X, m_StructPrototype.Y, m_StructPrototype.Z, 10, Color.Orange);

                        // Show tooltip
                        procSingleton.DrawTextOverlay(m_StructPrototype.X + _TestsPrototype.X, m_StructPrototype.Y + _TestsPrototype.Y, m_StructPrototype.Z + _TestsPrototype.Z, Info, 8, Color.Black);
                        break;
                    case DataPointType.Element:
                        // Highlight beam

                        if (Compare.Equal(_ComparatorPrototype, 0, procSingleton.nodeProximity))
                        {
                            procSingleton.DrawSquareOverlay(el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z, 10, Color.Green);
                            procSingleton.selectablePoint = new DataPoint(el.Node1.Coor.X, el.Node1.Coor.Y, el.Node1.Coor.Z, DataPointType.Element);
                        }
                        else if (Compare.Equal(_ComparatorPrototype, el.DL.Length, procSingleton.nodeProximity))
                        {
                            procSingleton.DrawSquareOverlay(el.Node2.Coor.X, el.Node2.Coor.Y, el.Node2.Coor.Z, 10, Color.Green);
                            procSingleton.selectablePoint = new DataPoint(el.Node2.Coor.X, el.Node2.Coor.Y, el.Node2.Coor.Z, DataPointType.Element);
                        }
                        else
                        {
                            // Between the ends, the distance from Node1 is shown with the model
                            // length unit, so a cursor 1.5 from Node1 shows 1.5 and the length
                            // label.
                            Info = string.Format(ParamsDatabaseConfig.DeleteReponse(344), _ComparatorPrototype) + m_FieldPrototype.model.Units.GetUnitLabel(UNIT.Length);

                            procSingleton.DrawSquareOverlay(m_StructPrototype.X, m_StructPrototype.Y, m_StructPrototype.Z, 10, Color.Black);
                            procSingleton.DrawTextOverlay(m_StructPrototype.X + _TestsPrototype.X, m_StructPrototype.Y + _TestsPrototype.Y, m_StructPrototype.Z + _TestsPrototype.Z, Info, 8, Color.Black);
                        }

                        break;
                }

                return;
            }

            // The hover state is reset so a stale point or distance from the conception hint is
            // not used outside it.
            m_StructPrototype = null;

            _ComparatorPrototype = 0;
            m_VisitorPrototype.DrawOverlay(aScene, m_ClientPrototype == ObdanixModule.NONE ? null : m_InstancePrototype, _PoolPrototype.GetXDir());

            _ReponsePrototype.DrawOverlay(aScene);
            _PoolPrototype.DrawOverlay(aScene);

            // Beam neighbours are drawn only while the flag is set and a beam is being edited.
            if (producerPrototype && servicePrototype != null)
            {
                procSingleton.DrawBeamNeighbors(servicePrototype);
            }

            // The origin marker for extraPoint is drawn only in conception mode.
            if (procSingleton.extraPoint == null || m_ClientPrototype != ObdanixModule.CONCEPTION)
            {
                return;
            }

            // Draw origin selection
            procSingleton.DrawSquareOverlay(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, 10, Color.Black);

            InfoValue = "";
            pickedType = procSingleton.extraPoint.Type;

            if (pickedType == DataPointType.Point)
            {
                InfoValue = _BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(340));

                // The orange square drawn over the black one marks a free point; the text position
                // is offset by _TestsPrototype so the hint sits beside the marker.
                procSingleton.DrawSquareOverlay(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, 10, Color.Orange);
                procSingleton.DrawTextOverlay(procSingleton.extraPoint.X + _TestsPrototype.X, procSingleton.extraPoint.Y + _TestsPrototype.Y, procSingleton.extraPoint.Z + _TestsPrototype.Z, InfoValue, 8, Color.Black);
            }
            else if (pickedType == DataPointType.Element)
            {
                Element toConnect = (Element)(((List<object>)procSingleton.extraPoint.Data))[0];

                distance = Obdanix.Helper.Geometry.Distance(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, toConnect.Node1.Coor.X, toConnect.Node1.Coor.Y, toConnect.Node1.Coor.Z);

                // The same end test as for hovering: an end gets a green square, and any other
                // spot gets black with the distance from Node1.
                if (Compare.Equal(distance, 0, procSingleton.nodeProximity))
                {
                    // Highlight first node selection
                    procSingleton.DrawSquareOverlay(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, 10, Color.Green);
                }
                else if (Compare.Equal(distance, toConnect.DL.Length, procSingleton.nodeProximity))
                {
                    // Highlight second node selection
                    procSingleton.DrawSquareOverlay(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, 10, Color.Green);
                }
                else
                {
                    InfoValue = String.Format(ParamsDatabaseConfig.DeleteReponse(344), distance) + m_FieldPrototype.model.Units.GetUnitLabel(UNIT.Length);

                    procSingleton.DrawSquareOverlay(procSingleton.extraPoint.X, procSingleton.extraPoint.Y, procSingleton.extraPoint.Z, 10, Color.Black);
                    procSingleton.DrawTextOverlay(procSingleton.extraPoint.X + _TestsPrototype.X, procSingleton.extraPoint.Y + _TestsPrototype.Y, procSingleton.extraPoint.Z + _TestsPrototype.Z, InfoValue, 8, Color.Black);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateSingleton(object sender, SelectionChangedEventArgs e)
        {
            if (!schemaPrototype)
            {
                return;
            }

            // Every section field is reset to the same text before the visible grid is picked for
            // the new beam type.
            AR.Text = ParamsDatabaseConfig.DeleteReponse(140);
            XS.Text = ParamsDatabaseConfig.DeleteReponse(140);
            YS.Text = ParamsDatabaseConfig.DeleteReponse(140);

            IX.Text = ParamsDatabaseConfig.DeleteReponse(140);
            IY.Text = ParamsDatabaseConfig.DeleteReponse(140);
            IT.Text = ParamsDatabaseConfig.DeleteReponse(140);
            Type0Grid.Height = 75;
            HT.Text = ParamsDatabaseConfig.DeleteReponse(140);
            BF.Text = ParamsDatabaseConfig.DeleteReponse(140);

            TW.Text = ParamsDatabaseConfig.DeleteReponse(140);
            TF.Text = ParamsDatabaseConfig.DeleteReponse(140);

            AllTypeGrid.Height = 0;

            // Index 0 shows the Type0 grid, 75 high; any other beam type hides it and shows the
            // shared grid, 50 high.
            if (BeamType.SelectedIndex > 0)
            {
                Type0Grid.Height = 0;
                AllTypeGrid.Height = 50;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        BeamJointType SelectSingleton(ComboBox combo)
        {
            BeamJointType jointType = BeamJointType.NONE;

            int indexJoint = combo.SelectedIndex;

            // Combo indices map to joint types as 0 none, 1 plain joint, 2 bolted, 3 welded;
            // indices 0 and 1 both return NONE here.
            if (indexJoint == 2)
                jointType = BeamJointType.BOLTED;
            else if (indexJoint == 3)
                jointType = BeamJointType.WELDED;

            return jointType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PatchSingleton(object sender, RoutedEventArgs e)
        {
            // The extremity scales stay at 1 when no beam is being edited, because only an
            // existing beam can be measured.
            double patchPositionZ0 = 1, patchPositionZMax = 1;
            BeamSection selectedSection;

            JointDefinitionWindow jD;

            if (servicePrototype != null)
            {
                selectedSection = servicePrototype.Section;

                // Extremity 1 is measured on the edited beam; the dialog gets its section and the
                // Z scale range at that end.
                procSingleton.FindBeamExtremityScales(servicePrototype, 1, m_FieldPrototype.model.ZVertical, ref patchPositionZ0, ref patchPositionZMax);
            }
            else
            {
                selectedSection = _PrototypePrototype.currentPipingValues.MKS_SpecBeamSection;
            }

            jD = new JointDefinitionWindow(_PrototypePrototype, procSingleton);

            if (jD.ShowModal(_BroadcasterSingleton, m_FieldPrototype.model, selectedSection, SelectSingleton(Joint1Combo), _ConsumerPrototype, _UtilsPrototype, m_IssuerPrototype, m_IteratorPrototype, patchPositionZ0, patchPositionZMax, true))
            {
                _ConsumerPrototype = Joint.DeepClone(jD.joint);
                _UtilsPrototype = jD.plateMaterial;
                m_IssuerPrototype = jD.boltMaterial;
                m_IteratorPrototype = jD.weldMaterial;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PostSingleton(object sender, RoutedEventArgs e)
        {
            double patchPositionZ0 = 1, patchPositionZMax = 1;
            BeamSection selectedSection;

            JointDefinitionWindow jD;

            if (servicePrototype != null)
            {
                selectedSection = servicePrototype.Section;

                // Same as the first end, but it measures extremity 2 and passes false as the last
                // dialog argument.
                procSingleton.FindBeamExtremityScales(servicePrototype, 2, m_FieldPrototype.model.ZVertical, ref patchPositionZ0, ref patchPositionZMax);
            }
            else
            {
                selectedSection = _PrototypePrototype.currentPipingValues.MKS_SpecBeamSection;
            }

            jD = new JointDefinitionWindow(_PrototypePrototype, procSingleton);

            if (jD.ShowModal(_BroadcasterSingleton, m_FieldPrototype.model, selectedSection, SelectSingleton(Joint2Combo), merchantPrototype, connectionPrototype, _ImporterPrototype, _RefPrototype, patchPositionZ0, patchPositionZMax, false))
            {
                merchantPrototype = Joint.DeepClone(jD.joint);
                connectionPrototype = jD.plateMaterial;
                _ImporterPrototype = jD.boltMaterial;
                _RefPrototype = jD.weldMaterial;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ChangeSingleton(object sender, SelectionChangedEventArgs e)
        {
            BeamSection section;
            Joint previousJoint = null;

            int extremity1Value = 0, extremity2Value = 0;

            if (servicePrototype != null)
            {
                section = servicePrototype.Section;
            }
            else
            { section = _PrototypePrototype.currentPipingValues.MKS_SpecBeamSection; }

            // With no section on the beam and none in the current specification, joint changes are
            // ignored and the joint state stays as it was.
            if (section == null)
            {
                return;
            }

            if (sender == Joint1Combo)
            {
                // Plate, bolt and weld materials belong to the previous joint type, so they are
                // cleared on every change of the first end joint.
                _UtilsPrototype = null;
                m_IssuerPrototype = null;
                m_IteratorPrototype = null;

                if (Joint1Combo.SelectedIndex > 0)
                {
                    // The old joint is cloned before it is replaced so its stiffness can be
                    // carried over to the new joint type; index 0 means no joint, so nothing is
                    // kept.
                    previousJoint = _ConsumerPrototype != null ? Joint.DeepClone(_ConsumerPrototype) : null;
                }

                switch (Joint1Combo.SelectedIndex)
                {
                    case 0:
                        _ConsumerPrototype = null;
                        break;
                    case 1:
                        _ConsumerPrototype = new Joint();
                        break;
                    case 2:
                        _ConsumerPrototype = new BoltedJoint();
                        break;
                    case 3:
                        _ConsumerPrototype = new WeldedJoint();
                        break;
                    default:
                        break;
                }

                // Stiffness is copied only when both an old and a new joint exist; switching to
                // index 0 leaves the joint null and drops the old values.
                if (_ConsumerPrototype != null && previousJoint != null)
                {
                    previousJoint.CopyStiffnessTo(_ConsumerPrototype);
                }
            }
            else
            {
                // Same reset for the second end: its plate, bolt and weld materials are cleared
                // whenever its joint type changes.
                connectionPrototype = null;
                _ImporterPrototype = null;
                _RefPrototype = null;

                if (Joint2Combo.SelectedIndex > 0)
                {
                    previousJoint = merchantPrototype != null ? Joint.DeepClone(merchantPrototype) : null;
                }

                switch (Joint2Combo.SelectedIndex)
                {
                    case 0:
                        merchantPrototype = null;
                        break;
                    case 1:
                        merchantPrototype = new Joint();
                        break;
                    case 2:
                        merchantPrototype = new BoltedJoint();
                        break;
                    case 3:
                        merchantPrototype = new WeldedJoint();
                        break;
                    default:
                        break;
                }

                if (merchantPrototype != null && previousJoint != null)
                {
                    previousJoint.CopyStiffnessTo(merchantPrototype);
                }
            }

            if (servicePrototype != null)
            {
                extremity1Value = Extremity1Combo.SelectedIndex;
                extremity2Value = Extremity2Combo.SelectedIndex;
            }

            // ExcludeSingleton can reset the extremity combos, so their indices are saved before
            // the call and put back after it when an existing beam is being edited.
            ExcludeSingleton();

            if (servicePrototype != null)
            {
                Extremity1Combo.SelectedIndex = extremity1Value;
                Extremity2Combo.SelectedIndex = extremity2Value;
            }

            // Bolted joints (index 2) are refused on TUBE and PIPE sections: the combo is reset to
            // no joint, which re-enters this handler through SelectionChanged and clears the joint
            // object.
            if (((ComboBox)sender).SelectedIndex == 2 && (section.Type == BeamSectionType.TUBE || section.Type == BeamSectionType.PIPE))
            {
                ((ComboBox)sender).SelectedIndex = 0;
                System.Windows.MessageBox.Show(ParamsDatabaseConfig.DeleteReponse(348));
                tokenPrototype = null;
            }
        }
    }
}
