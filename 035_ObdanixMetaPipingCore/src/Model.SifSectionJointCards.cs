/*
 * Builds output cards for user SIF entries, pipe sections and operating conditions, and fills
 * joint, long-weld, vector and coordinate fields on cards that callers pass in. Each top-level
 * writer passes the object's stored Line to GetCardAt, fills the card, sets Line to the index the
 * card will take, and appends it to m_OutCards, so the next write of the same object passes that
 * index. The helper writers only set fields on the card they are given and never add it to
 * m_OutCards. Values pass through unit factors such as m_DiameterFactor or m_LengthFactor, with a
 * width of m_MaxLength or 20.
 */
using System;
using System.Linq;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// Writes one user SIF card and records its index in m_OutCards in pSIF.Line. Any SIF key
        /// that is missing is written as 0.
        /// </summary>
        void WriteUserSIF(UserSIF pSIF)
        {
            //add user defined SIF card
            FreCard tFreCard = GetCardAt(pSIF.Line, pSIF.IsBodySIF ? AnnotationInterpreter.HiddenString(2048) : AnnotationInterpreter.HiddenString(2044), AnnotationInterpreter.HiddenString(2880), pSIF.NodeAt.Name, false);
            // When no NodeAf is set, the field gets an empty string instead of a node name.
            tFreCard.SetFieldValue("OPTIONS.CON.IFAPPLICATION", pSIF.NodeAf != null ? pSIF.NodeAf.Name : "", false);
            double tSIFValue;
            // Since && binds tighter than ||, this holds for code 'F' at any edition, or for code
            // '0' at edition 19 or later. That case writes three fields; any other writes one.
            if (CalculationCode.Code == 'F' || CalculationCode.Code == '0' && CalculationCode.Edition >= 19)
            {
                // Each lookup falls back to 0 when its key is missing; tSIFValue is shared scratch
                // space and is overwritten by every TryGetValue. The field written and the
                // dictionary key read are different strings here.
                tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2912), pSIF.SIFs.TryGetValue(AnnotationInterpreter.HiddenString(2900), out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
                tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2916), pSIF.SIFs.TryGetValue(AnnotationInterpreter.HiddenString(2904), out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
                tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2688), pSIF.SIFs.TryGetValue(AnnotationInterpreter.HiddenString(2920), out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            }
            else
                tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2896), pSIF.SIFs.TryGetValue(AnnotationInterpreter.HiddenString(2908), out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            // These keys are written in every code path, and each dictionary key equals its field
            // name, with scale 1 and width 20.
            tFreCard.SetFieldValue("OPTIONS.CON.SIF", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIF", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFb", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFb", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFc", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFc", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFi", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFi", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFTIi", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFTIi", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFTIj", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFTIj", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFs", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFs", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFSi", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFSi", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            tFreCard.SetFieldValue("OPTIONS.CON.SIFSs", pSIF.SIFs.TryGetValue("OPTIONS.CON.SIFSs", out tSIFValue) ? tSIFValue : 0, 1, 20, false, false);
            // Line is read before Add, so it equals the index of the card about to be appended;
            // with 5 cards already present, Line becomes 5 and the card sits at index 5.
            pSIF.Line = m_OutCards.Count;
            m_OutCards.Add(tFreCard);
        }

        void WritePipeSection(PipeSection pSection)
        {
            FreCard tFreCard;

            // The matcher holds the section so that IsPipingOfSection can serve as the predicate
            // for Elements.Any below.
            var matcher = new PipingSectionMatcher();
            matcher.section = pSection;
            // An empty section name passes null instead of "MATERIAL.NAME" as the field argument.
            tFreCard = GetCardAt(matcher.section.Line, "MATERIAL", matcher.section.Name != "" ? "MATERIAL.NAME" : null, matcher.section.Name, false);
            // Status is 3 only under code 'E' when at least one element matches this section;
            // otherwise it is 0.
            int tStatus = 0;
            if (CalculationCode.Code == 'E' && Elements.Any(matcher.IsPipingOfSection))
                tStatus = 3;
            tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2736), tStatus, false);
            tFreCard.SetFieldValue("MATERIAL.OD", matcher.section.Diameter, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.WT", matcher.section.Thickness, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.LINEARMASS", matcher.section.LinearMass, m_LinearMassFactor, m_MaxLength, false, false);
            // -1 marks an unset density and is replaced by DefaultOperatingDensity; the test
            // density below uses the same rule with DefaultTestDensity.
            tFreCard.SetFieldValue("MATERIAL.OPERDENSITY", matcher.section.OperatingDensity != -1 ? matcher.section.OperatingDensity : DefaultOperatingDensity, 1, 20, false, false);
            tFreCard.SetFieldValue("MATERIAL.TESTDENSITY", matcher.section.TestDensity != -1 ? matcher.section.TestDensity : DefaultTestDensity, 1, 20, false, false);
            tFreCard.SetFieldValue("MATERIAL.INSTHK", matcher.section.InsulationThickness, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.MILL", matcher.section.Corrosion, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.EROSION", matcher.section.Erosion, m_DiameterFactor, m_MaxLength, false, false);
            // The ovalization option enum is written as its integer value.
            tFreCard.SetFieldValue("MATERIAL.OVAL", (int)matcher.section.OvalizationOption, false);
            tFreCard.SetFieldValue("MATERIAL.RATIO", matcher.section.OvalizationRatio, 1, 20, false, false);
            tFreCard.SetFieldValue("MATERIAL.LTHK", matcher.section.LinerThickness, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.TCLTHK", matcher.section.TopCoatThickness, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.SPECIALWT", matcher.section.SpecialThickness, m_DiameterFactor, m_MaxLength, false, false);
            // A null description is written as an empty string, using m_Separator.
            tFreCard.SetFieldValue("MATERIAL.DESCRIPTION", matcher.section.Description ?? "", m_Separator);
            matcher.section.Line = m_OutCards.Count;

            //add material to global list
            m_OutCards.Add(tFreCard);

            // No bend card is produced under code 'E', or when the bend thickness exactly equals
            // the straight wall thickness, since the doubles are compared with ==.
            if (CalculationCode.Code == 'E' || matcher.section.BendThickness == matcher.section.Thickness)
                return;

            // The bend card is built fresh, not through GetCardAt, so it is not tied to a stored
            // line. Only the straight-pipe card's index is recorded in section.Line.
            tFreCard = new FreCard("MATERIAL", -1, -1);
            tFreCard.SetFieldValue("MATERIAL.NAME", matcher.section.Name, false);
            // Unlike the integer status on the straight card, this card's status field gets a
            // string value.
            tFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2736), AnnotationInterpreter.HiddenString(3432), false);
            // The bend card keeps the same inner diameter as the straight pipe. OD is therefore
            // shifted by twice the wall difference. Example: OD 100, WT 6, bend WT 8 gives OD 100
            // + 2*(8-6) = 104.
            tFreCard.SetFieldValue("MATERIAL.OD", matcher.section.Diameter + 2 * (matcher.section.BendThickness - matcher.section.Thickness), m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.WT", matcher.section.BendThickness, m_DiameterFactor, m_MaxLength, false, false);
            // Bend wall area is pi times mean diameter times wall, where the mean diameter is the
            // straight inner diameter plus the bend wall. Example: OD 100, WT 6, bend WT 8 gives
            // (100 - 12 + 8) = 96, so the area is pi * 96 * 8, about 2412.7.
            double tBendArea = Math.PI * (matcher.section.Diameter - 2 * matcher.section.Thickness + matcher.section.BendThickness) * matcher.section.BendThickness;
            // Linear mass scales by the ratio of bend area to the section's A. If A is 0, the
            // result is infinite or NaN.
            double tBendLinearMass = matcher.section.LinearMass * tBendArea / matcher.section.A;
            tFreCard.SetFieldValue("MATERIAL.LINEARMASS", tBendLinearMass, m_LinearMassFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.OPERDENSITY", matcher.section.OperatingDensity != -1 ? matcher.section.OperatingDensity : DefaultOperatingDensity, 1, 20, false, false);
            tFreCard.SetFieldValue("MATERIAL.TESTDENSITY", matcher.section.TestDensity != -1 ? matcher.section.TestDensity : DefaultTestDensity, 1, 20, false, false);
            tFreCard.SetFieldValue("MATERIAL.INSTHK", matcher.section.InsulationThickness, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.MILL", matcher.section.Corrosion, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.EROSION", matcher.section.Erosion, m_DiameterFactor, m_MaxLength, false, false);
            tFreCard.SetFieldValue("MATERIAL.OVAL", (int)matcher.section.OvalizationOption, false);
            tFreCard.SetFieldValue("MATERIAL.RATIO", matcher.section.OvalizationRatio, 1, 20, false, false);
            // The bend card also differs from the straight card by this MSTATUS value, and it
            // omits LTHK, TCLTHK and SPECIALWT.
            tFreCard.SetFieldValue("MATERIAL.MSTATUS", "MANUFACTURED", false);
            tFreCard.SetFieldValue("MATERIAL.DESCRIPTION", matcher.section.Description ?? "", m_Separator);
            // The bend card goes right after the straight card, so it lands at section.Line + 1.
            m_OutCards.Add(tFreCard);
        }

        /// <summary>
        /// pIsCopy picks whether the code character is a prefix or a suffix of the field name. For
        /// example, 'A' gives "AOPTIONS.ADJX" when true and "OPTIONS.ADJXA" when false. pAdjustment
        /// is the scale factor. Unlike WriteCoordinates, no near-zero clamping or imperial flag is
        /// applied.
        /// </summary>
        void WriteVector(FreCard pFreCard, char pCode, System.Windows.Media.Media3D.Vector3D pPoint, double pAdjustment = 1, bool pIsCopy = true)
        {
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJX", pPoint.X, pAdjustment, m_MaxLength, false, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJX" + pCode.ToString(), pPoint.X, pAdjustment, m_MaxLength, false, false);
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJY", pPoint.Y, pAdjustment, m_MaxLength, false, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJY" + pCode.ToString(), pPoint.Y, pAdjustment, m_MaxLength, false, false);
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJZ", pPoint.Z, pAdjustment, m_MaxLength, false, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJZ" + pCode.ToString(), pPoint.Z, pAdjustment, m_MaxLength, false, false);
        }

        /// <summary>
        /// Naming follows WriteVector. Any component whose magnitude is below 1e-9 is written as
        /// exactly 0, so a value like -1e-12 does not appear as a tiny signed number. Components
        /// are scaled by m_LengthFactor and formatted with m_WriteImperial.
        /// </summary>
        void WriteCoordinates(FreCard pFreCard, char pCode, System.Windows.Media.Media3D.Vector3D pPoint, bool pIsCopy = true)
        {
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJX", Math.Abs(pPoint.X) < 1e-9 ? 0 : pPoint.X, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJX" + pCode.ToString(), Math.Abs(pPoint.X) < 1e-9 ? 0 : pPoint.X, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJY", Math.Abs(pPoint.Y) < 1e-9 ? 0 : pPoint.Y, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJY" + pCode.ToString(), Math.Abs(pPoint.Y) < 1e-9 ? 0 : pPoint.Y, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
            if (pIsCopy)
                pFreCard.SetFieldValue(pCode.ToString() + "OPTIONS.ADJZ", Math.Abs(pPoint.Z) < 1e-9 ? 0 : pPoint.Z, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
            else
                pFreCard.SetFieldValue("OPTIONS.ADJZ" + pCode.ToString(), Math.Abs(pPoint.Z) < 1e-9 ? 0 : pPoint.Z, m_LengthFactor, m_MaxLength, m_WriteImperial, false);
        }

        /// <summary>
        /// Splits the node's integer JointType across the JOINTS.PJC and JOINTS.JNTC fields by
        /// range.
        /// </summary>
        void WriteJoint(FreCard pFreCard, Node pNode)
        {
            var jointType = (int)pNode.JointType;
            // Type 0 writes 0 to both fields.
            if (jointType == 0)
            {
                pFreCard.SetFieldValue("JOINTS.PJC", 0, false);
                pFreCard.SetFieldValue("JOINTS.JNTC", 0, false);
            }
            else if (jointType <= 6)
            {
                // Values up to 6 go straight into PJC, which also covers negative values.
                pFreCard.SetFieldValue("JOINTS.PJC", jointType, false);
                pFreCard.SetFieldValue("JOINTS.JNTC", 0, false);
            }
            else if (jointType <= 19)
            {
                // For 7 to 19, JNTC gets the value minus 10; for example, 12 becomes 2.
                pFreCard.SetFieldValue("JOINTS.PJC", 0, false);
                pFreCard.SetFieldValue("JOINTS.JNTC", jointType - 10, false);
            }
            else if (jointType <= 104)
            {
                pFreCard.SetFieldValue("JOINTS.PJC", 0, false);
                // For 20 to 104, JNTC gets a letter counted from 'A'; 101 gives 'A' and 104 gives
                // 'D'.
                pFreCard.SetFieldValue("JOINTS.JNTC", (char)('A' + jointType - 101), false);
            }
            else if (jointType <= 204)
            {
                pFreCard.SetFieldValue("JOINTS.PJC", 0, false);
                // For 105 to 204, JNTC gets the value minus 200; for example, 203 becomes 3. Above
                // 204, neither field is written.
                pFreCard.SetFieldValue("JOINTS.JNTC", jointType - 200, false);
            }
            // These three fields are written for every joint type, each with width 20 and
            // m_DiameterFactor.
            pFreCard.SetFieldValue("JOINTS.Y", pNode.Mismatch, m_DiameterFactor, 20, false, false);
            pFreCard.SetFieldValue("JOINTS.X", pNode.FilletLength, m_DiameterFactor, 20, false, false);
            pFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(2680), pNode.TMax, m_DiameterFactor, 20, false, false);
        }

        /// <summary>
        /// The mismatch is written only for as-welded butt welds. It goes into the same JOINTS.Y
        /// field that WriteJoint fills from the node.
        /// </summary>
        void WriteLongWeld(FreCard pFreCard, Piping p)
        {
            // The long weld type is written as its integer enum value.
            pFreCard.SetFieldValue(AnnotationInterpreter.HiddenString(3228), (int)p.LongWeldType, false);
            if (p.LongWeldType == LongWeldType.ButtWeldAsWelded)
                pFreCard.SetFieldValue("JOINTS.Y", p.LongWeldMismatch, m_DiameterFactor, m_MaxLength, false, false);
        }

        void WriteOperatingCondition(OperatingCondition pOperatingCondition)
        {
            // Unlike the other writers, this passes no name field or name, and its final argument
            // is true.
            var tFreCard = GetCardAt(pOperatingCondition.Line, "OPERATION", null, null, true);
            // Temperature is converted from MKS by Units and written with factor 1, while pressure
            // is scaled by m_PressureFactor. Both calls pass true as their final argument.
            tFreCard.SetFieldValue("OPERATION.TEMP", Units.ConvertTemperatureFromMKS(pOperatingCondition.Temperature), 1, m_MaxLength, false, true);
            tFreCard.SetFieldValue("OPERATION.P", pOperatingCondition.Pressure, m_PressureFactor, m_MaxLength, false, true);
            // The index is recorded before Add, the same way as for SIF cards and pipe sections.
            pOperatingCondition.Line = m_OutCards.Count;
            m_OutCards.Add(tFreCard);
        }
    }
}
