/*
 * Fills the review grid with one row per restraint in the model, so restraint input can be checked
 * in a table beside the 3D view. The method prepares the grid and turns on support drawing, then
 * adds fifteen columns whose headers carry the model's current length, stiffness and force unit
 * labels. Each restraint is matched by type to decide which value cells it fills, and its node
 * coordinates are converted to the current length unit. The selection mode is switched to
 * restraint input only after every row is added; either early return leaves the grid and view as
 * they were.
 */
using System;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using static Obdanix.MetaPiping.Revision.Listeners.ProccesorPolicyListener;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        public void FillRestraints()
        {
            if (GetTest(92))
                return;
            if (!PrepareGrid(dataGrid))
                return;

            // Clearing the custom legend keeps a legend from an earlier review mode from showing
            // over the support drawing.
            drawController.customLegend = null;
            drawController.SetShowSupports(true);
            m_ReviewDataType = ReviewDataType.Restraints;

            // The columns are added in the same order as the RestraintBased properties set below:
            // node, class, level, X/Y/Z, label, six directional stiffnesses, single stiffness,
            // then force.
            AddTextColumn(dataGrid, HiddenString(372), HiddenString(860), 50);
            AddTextColumn(dataGrid, HiddenString(864), HiddenString(868), 120);
            AddTextColumn(dataGrid, HiddenString(872), HiddenString(872), 50);
            AddTextColumn(dataGrid, string.Concat(HiddenString(380), m_Model.Units.GetUnitLabel(UNIT.Length), HiddenString(384)), HiddenString(388), 50);
            AddTextColumn(dataGrid, string.Concat(HiddenString(392), m_Model.Units.GetUnitLabel(UNIT.Length), HiddenString(384)), HiddenString(396), 50);
            AddTextColumn(dataGrid, string.Concat(HiddenString(400), m_Model.Units.GetUnitLabel(UNIT.Length), HiddenString(384)), HiddenString(404), 50);
            AddTextColumn(dataGrid, HiddenString(588), HiddenString(588), 100);
            AddTextColumn(dataGrid, string.Concat(HiddenString(876), m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness), HiddenString(384)), HiddenString(880), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(884), m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness), HiddenString(384)), HiddenString(888), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(892), m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness), HiddenString(384)), HiddenString(896), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(900), m_Model.Units.GetUnitLabel(UNIT.RotationStiffness), HiddenString(384)), HiddenString(904), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(908), m_Model.Units.GetUnitLabel(UNIT.RotationStiffness), HiddenString(384)), HiddenString(912), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(916), m_Model.Units.GetUnitLabel(UNIT.RotationStiffness), HiddenString(384)), HiddenString(920), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(924), m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness), HiddenString(384)), HiddenString(928), 70);
            AddTextColumn(dataGrid, string.Concat(HiddenString(932), m_Model.Units.GetUnitLabel(UNIT.Force), HiddenString(384)), HiddenString(936), 70);

            foreach (Restraint r in m_Model.Restraints)
            {
                // Every cell starts empty, so a restraint fills only the columns that apply to its
                // kind and the rest stay blank; a restraint matching none of the checked types
                // gets a row with only node, class, level, coordinates and label.
                string kx = "";
                string ky = "";
                string kz = "";
                string krx = "";
                string kry = "";
                string krz = "";
                string stiffness = "";
                string force = "";

                Vector3D localX = default(Vector3D), localY = default(Vector3D), localZ = default(Vector3D);
                // The local axes at the restraint are used below to turn stiffnesses given along
                // local directions into global X, Y and Z components.
                m_Model.GetLocalAxesAtRestraint(r, out localX, out localY, out localZ);

                Vector3D stiffnessVector;
                // The checks run in a fixed order (anchor, multi, linear, nonlinear, hanger), so
                // an object that is more than one of these kinds is shown only as the first one it
                // matches.
                Anchor anchor = r as Anchor;
                if (anchor != null)
                {
                    // Each local stiffness scales its local axis and the three vectors are summed.
                    // For example, Kx = 100, Ky = 0, Kz = 0 with localX = (0, 1, 0) gives (0, 100,
                    // 0), so the KY cell shows 100 and KX and KZ show 0. Math.Abs keeps an axis
                    // that points along a negative global direction from showing a negative
                    // stiffness.
                    stiffnessVector = anchor.Kx * localX + anchor.Ky * localY + anchor.Kz * localZ;
                    kx = m_Model.ConvertTrStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.X));
                    ky = m_Model.ConvertTrStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.Y));
                    kz = m_Model.ConvertTrStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.Z));

                    // The rotational stiffnesses use the same local-to-global sum, but with the
                    // rotational unit conversion.
                    stiffnessVector = anchor.Krx * localX + anchor.Kry * localY + anchor.Krz * localZ;
                    krx = m_Model.ConvertRoStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.X));
                    kry = m_Model.ConvertRoStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.Y));
                    krz = m_Model.ConvertRoStiffnessFromMKS(HiddenString(940), Math.Abs(stiffnessVector.Z));
                }
                else
                {
                    MultiRestraint multi = r as MultiRestraint;
                    if (multi != null)
                    {
                        stiffnessVector = multi.Kx * localX + multi.Ky * localY + multi.Kz * localZ;
                        // For a multi restraint the cell does not show the number. It shows
                        // HiddenString(948) when the conversion returns an empty string, and it
                        // stays empty in all other cases.
                        kx = m_Model.ConvertTrStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.X)) == "" ? HiddenString(948) : "";
                        ky = m_Model.ConvertTrStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.Y)) == "" ? HiddenString(948) : "";
                        kz = m_Model.ConvertTrStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.Z)) == "" ? HiddenString(948) : "";

                        stiffnessVector = multi.Krx * localX + multi.Kry * localY + multi.Krz * localZ;
                        krx = m_Model.ConvertRoStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.X)) == "" ? HiddenString(948) : "";
                        kry = m_Model.ConvertRoStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.Y)) == "" ? HiddenString(948) : "";
                        krz = m_Model.ConvertRoStiffnessFromMKS(HiddenString(944), Math.Abs(stiffnessVector.Z)) == "" ? HiddenString(948) : "";
                    }
                    else
                    {
                        LinearRestraint linear = r as LinearRestraint;
                        if (linear != null)
                        {
                            // The cast to AxialRestraint requires every linear restraint to also
                            // be an AxialRestraint; otherwise it throws InvalidCastException. A
                            // Type value other than the three handled cases leaves the stiffness
                            // cell empty.
                            switch (linear.Type)
                            {
                                case LinearRestraintType.Translational:
                                    stiffness = m_Model.ConvertTrStiffnessFromMKS(HiddenString(952), ((AxialRestraint)linear).Stiffness);
                                    break;
                                case LinearRestraintType.Rotational:
                                    stiffness = m_Model.ConvertRoStiffnessFromMKS(HiddenString(956), ((AxialRestraint)linear).Stiffness);
                                    break;
                                // A snubber uses the translational conversion, since it acts along a
                                // direction as a translational stiffness does.
                                case LinearRestraintType.Snubber:
                                    stiffness = m_Model.ConvertTrStiffnessFromMKS(HiddenString(960), ((AxialRestraint)linear).Stiffness);
                                    break;
                            }
                        }
                        else
                        {
                            NonLinearRestraint nonLinear = r as NonLinearRestraint;
                            if (nonLinear != null)
                            {
                                // A nonlinear restraint always uses the translational conversion,
                                // whatever it acts on.
                                stiffness = m_Model.ConvertTrStiffnessFromMKS(HiddenString(952), ((AxialRestraint)nonLinear).Stiffness);
                            }
                            else
                            {
                                SpringHanger hanger = r as SpringHanger;
                                if (hanger != null)
                                {
                                    stiffness = m_Model.ConvertTrStiffnessFromMKS(HiddenString(964), ((AxialRestraint)hanger).Stiffness);
                                    // Spring hangers are the only kind that fill the Force column;
                                    // their force is converted from MKS to the current force unit.
                                    force = m_Model.Units.ConvertFromMKSToString(UNIT.Force, hanger.Force, 20, false);
                                }
                            }
                        }
                    }
                }

                // A converted stiffness equal to HiddenString(968) is shown as an empty cell
                // rather than that text.
                if (stiffness == HiddenString(968))
                    stiffness = "";

                // Coordinates are converted from MKS to the current length unit and rounded to the
                // digit count held in m_Counter.
                dataGrid.Items.Add(new RestraintBased
                {
                    restraint = r,
                    NodeName = r.Node.Name,
                    ClassName = r.GetType().Name,
                    Level = r.Level,
                    X = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, r.Node.Coor.X), m_Counter),
                    Y = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, r.Node.Coor.Y), m_Counter),
                    Z = Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, r.Node.Coor.Z), m_Counter),
                    Label = r.Label,
                    KX = kx, KY = ky, KZ = kz, KRX = krx, KRY = kry, KRZ = krz,
                    Stiffness = stiffness,
                    Force = force
                });
            }

            // This runs last, so restraint-input selection is turned on only once the grid is
            // filled.
            m_SelectionController.SetSelectionType(SelectionType.RestraintInput);
        }
    }
}
