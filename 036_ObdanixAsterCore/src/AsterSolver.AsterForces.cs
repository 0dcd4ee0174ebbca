/*
 * Builds a 12-value-per-element force vector for one load case and step, 6 values for each element
 * end. It first copies per-element forces read through a handle into slots found from the element
 * group names. For a StaticCase it then adds equivalent end loads for weight, static accelerations
 * and distributed loads, then restrained thermal, pressure elongation, cold spring and
 * stratification terms. At the end it can rescale every element's 12 components by a ratio of
 * moduli. All stages accumulate into the same caller-owned array, which must hold at least 12
 * entries per element of _solvedModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        public void GetAsterForces(IntPtr handleAs, string fieldStr, int[] elemNodes, LoadCase lc, int step, ref double dt, ref double[] forces)
        {
            // When WritePrototype(92) returns false the method exits at once, leaving forces and
            // dt exactly as the caller passed them.
            if (!AccountCandidateMessage.WritePrototype(92))
            {
                return;
            }
            // dim stays 2 and is passed to both VerifyToken and WriteToken. inf, unknownValues and
            // elementNumbers start at zero and are filled by VerifyToken through ref.
            int dim = 2, inf = 0, unknownValues = 0, elementNumbers = 0;
            // The builder gets a name from VerifyToken, and that same string is then handed to
            // WriteToken and ReadProfile, so the three calls must run in this order.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(65);
            double[] tempForce;
            int[] asterElemNodes;

            //Retrieve the force data from aster.
            VerifyToken(handleAs, fieldStr, dim, ref inf, ref unknownValues, ref elementNumbers, sb);
            // The buffer size is the product of the three counts from VerifyToken, so if any of
            // them is zero the buffer is empty.
            tempForce = new double[unknownValues * elementNumbers * inf];
            WriteToken(handleAs, fieldStr, dim, sb.ToString(), step, ref dt, tempForce);
            // One entry per block, later read as 1-based numbers by subtracting 1.
            asterElemNodes = new int[inf];
            ReadProfile(handleAs, sb.ToString(), asterElemNodes);
            //Integration of the elemental force data into a homogenous global force vector.
            int i;
            for (i = 0; i < inf; ++i)
            {
                int asterIndex = asterElemNodes[i] - 1;
                // The slot index comes from the group name: the first character is dropped and
                // anything from the first underscore on is cut. For example "E12_3" gives "12" and
                // then slot 12; a name with no underscore keeps its whole tail.
                string idStr = _elementGroupNames[i].Substring(1);
                int idLoc = idStr.IndexOf('_');
                if (idLoc > 0)
                {
                    idStr = idStr.Substring(0, idLoc);
                }
                // Convert.ToInt32 throws if the cut text is not an integer.
                int elementIndex = Convert.ToInt32(idStr);
                for (int dj = 0; dj < 2; ++dj)
                {
                    // Each block has two ends, and elemNodes holds two node numbers per element.
                    // An end whose node number is above the model's node count is not copied, so
                    // its six slots keep their earlier values.
                    if (elemNodes[2 * asterIndex + dj] > _solvedModel.Nodes.Count)
                    {
                        continue;
                    }
                    // Each end copies six values from block i into the parsed element's slot: end
                    // 0 goes to offsets 0 to 5 and end 1 to offsets 6 to 11.
                    Array.Copy(tempForce, i * 12 + dj * 6, forces, elementIndex * 12 + dj * 6, 6);
                }
            }

            StaticCase sc = lc as StaticCase;
            if (sc != null)
            {
                // Body and distributed loads are added only for a nonlinear static case where at
                // least one of rules, _nonLinearRestraintCount or m_Database is nonzero, and the
                // case has weight, static accelerations or distributed loads.
                if (sc.IsNonLinear && (rules != 0 || _nonLinearRestraintCount != 0 || m_Database != 0)
                    && (sc.Weight != WeightOption.None || sc.StaticAccelerations != null || sc.DistributedLoads != null))
                {
                    // Accelerations are in multiples of standard gravity, so each term is
                    // direction times mass times 9.80665.
                    double gravity = 9.80665;
                    Vector3D weightDirection = new Vector3D(0d, 0d, 0d);
                    // Weight points down the vertical axis, which is -Z when the model is
                    // Z-vertical and -Y otherwise. With no weight the base acceleration stays
                    // zero.
                    if (sc.Weight != WeightOption.None)
                    {
                        if (_solvedModel.ZVertical)
                        {
                            weightDirection.Z = -1d;
                        }
                        else
                        {
                            weightDirection.Y = -1d;
                        }
                    }
                    Vector loads = new Vector(6, 0d);
                    Vector3D axis1 = new Vector3D();
                    Vector3D axis2 = new Vector3D();
                    Vector3D axis3 = new Vector3D();
                    for (int k = 0; k < _solvedModel.Elements.Count; k++)
                    {
                        Element element = _solvedModel.Elements[k];
                        // Springs, matrices, bellows and contacts get no body or distributed load.
                        if (element is Spring || element is Matrix || element is Bellow || element is Contact)
                        {
                            continue;
                        }
                        // Accelerations and distributed loads are looked up on the element
                        // returned by FindSupElement, not on the element itself.
                        Element sup = _solvedModel.FindSupElement(element);
                        // The six-entry load vector is reused for every element, so it is cleared
                        // here.
                        for (int m = 0; m < 6; m++)
                        {
                            loads[m] = 0d;
                        }
                        double mass, rotaryMass;
                        ComputeFactory(element, sc, false, out mass, out rotaryMass);
                        if (mass != 0d || rotaryMass != 0d)
                        {
                            // Vector3D is a value type, so adding the static acceleration does not
                            // change weightDirection for later elements.
                            Vector3D acceleration = weightDirection;
                            if (sc.StaticAccelerations != null)
                            {
                                StaticAcceleration staticAcceleration = sc.GetStaticAcceleration(sup);
                                if (staticAcceleration != null)
                                {
                                    acceleration += staticAcceleration.Acceleration;
                                }
                            }
                            if (acceleration.X != 0d || acceleration.Y != 0d || acceleration.Z != 0d)
                            {
                                loads[0] = acceleration.X * mass * gravity;
                                loads[1] = acceleration.Y * mass * gravity;
                                loads[2] = acceleration.Z * mass * gravity;
                                // Moment components come from rotaryMass and are filled only when
                                // it is nonzero.
                                if (rotaryMass != 0d)
                                {
                                    loads[3] = acceleration.X * rotaryMass * gravity;
                                    loads[4] = acceleration.Y * rotaryMass * gravity;
                                    loads[5] = acceleration.Z * rotaryMass * gravity;
                                }
                            }
                        }
                        if (sc.DistributedLoads != null)
                        {
                            DistributedLoad distributedLoad = sc.GetDistributedLoad(sup);
                            if (distributedLoad != null)
                            {
                                Vector3D loadDirection;
                                double forceValue, momentValue;
                                // GetLoadVector gives a direction and separate force and moment
                                // magnitudes, and these add to any gravity terms already in loads.
                                GetLoadVector(element, distributedLoad, out loadDirection, out forceValue, out momentValue);
                                loads[0] += loadDirection.X * forceValue;
                                loads[1] += loadDirection.Y * forceValue;
                                loads[2] += loadDirection.Z * forceValue;
                                if (momentValue != 0d)
                                {
                                    loads[3] += loadDirection.X * momentValue;
                                    loads[4] += loadDirection.Y * momentValue;
                                    loads[5] += loadDirection.Z * momentValue;
                                }
                            }
                        }
                        // Elements whose six load components are all zero add nothing and skip the
                        // axis and length work.
                        if (loads[0] == 0d && loads[1] == 0d && loads[2] == 0d && loads[3] == 0d && loads[4] == 0d && loads[5] == 0d)
                        {
                            continue;
                        }

                        // w1, w2 and w3 are the global force projected on the local axes at end 0:
                        // on axis3, on axis2, and the negated projection on axis1.
                        element.GetLocalAxes(0, out axis1, out axis2, out axis3);
                        double w1 = loads[0] * axis3.X + loads[1] * axis3.Y + loads[2] * axis3.Z;
                        double w2 = loads[0] * axis2.X + loads[1] * axis2.Y + loads[2] * axis2.Z;
                        double w3 = -loads[0] * axis1.X - loads[1] * axis1.Y - loads[2] * axis1.Z;
                        int j = k * 12;
                        double L;
                        Bend bend = element as Bend;
                        if (bend != null)
                        {
                            // The bend is split into pieces no finer than BendMeshAngle, with at
                            // least one piece; the cast truncates. For example Angle = pi/2 and
                            // BendMeshAngle = pi/12 gives 6 pieces.
                            int numberOfPieces = (int)Math.Max(bend.Angle / _solvedModel.BendMeshAngle, 1d);
                            // L is the length of one piece: R·tan(half-angle) with _chordBends
                            // set, else the chord 2·R·sin(half-angle). With R = 1, one piece and
                            // Angle = pi/2, this gives 1 and about 1.414.
                            if (_chordBends)
                            {
                                L = bend.Radius * Math.Tan(bend.Angle / numberOfPieces / 2);
                            }
                            else
                            {
                                L = bend.Radius * Math.Sin(bend.Angle / numberOfPieces / 2) * 2;
                            }
                        }
                        else if (element is Reducer)
                        {
                            // A reducer uses half its DL length.
                            L = element.DL.Length / 2;
                        }
                        else
                        {
                            L = element.DL.Length;
                        }
                        // These are fixed-end terms for a uniform load: wL/2 for the forces and
                        // wL²/12 for the moments. For L = 2 and w2 = 3, slot 1 gains 3 and slot 5
                        // gains 4·3/12 = 1.
                        forces[j] += L * w1 / 2;
                        forces[j + 1] += L * w2 / 2;
                        forces[j + 2] += L * w3 / 2;
                        forces[j + 4] -= Math.Pow(L, 2d) * w3 / 12;
                        forces[j + 5] += Math.Pow(L, 2d) * w2 / 12;
                        // Moves to the end-1 half of the element's 12 slots.
                        j += 6;
                        // A bend projects again on its end-1 axes. A reducer instead projects
                        // loads 3 to 5 on the end-0 axes. Other elements reuse the end-0 values.
                        if (bend != null)
                        {
                            element.GetLocalAxes(1, out axis1, out axis2, out axis3);
                            w1 = loads[0] * axis3.X + loads[1] * axis3.Y + loads[2] * axis3.Z;
                            w2 = loads[0] * axis2.X + loads[1] * axis2.Y + loads[2] * axis2.Z;
                            w3 = -loads[0] * axis1.X - loads[1] * axis1.Y - loads[2] * axis1.Z;
                        }
                        else if (element is Reducer)
                        {
                            w1 = loads[3] * axis3.X + loads[4] * axis3.Y + loads[5] * axis3.Z;
                            w2 = loads[3] * axis2.X + loads[4] * axis2.Y + loads[5] * axis2.Z;
                            w3 = -loads[3] * axis1.X - loads[4] * axis1.Y - loads[5] * axis1.Z;
                        }
                        // At end 1 the force terms are subtracted, while the moment terms keep the
                        // same signs as at end 0.
                        forces[j] -= L * w1 / 2;
                        forces[j + 1] -= L * w2 / 2;
                        forces[j + 2] -= L * w3 / 2;
                        forces[j + 4] -= Math.Pow(L, 2d) * w3 / 12;
                        forces[j + 5] += Math.Pow(L, 2d) * w2 / 12;
                    }
                }

                // When the case has no RefCase, its own operating conditions are used for every
                // following stage.
                StaticCase refCase = sc.RefCase ?? sc;
                if (sc.ThermalExpansion && refCase.OperatingConditions != null)
                {
                    for (int k = 0; k < _solvedModel.Elements.Count; k++)
                    {
                        Element element = _solvedModel.Elements[k];
                        Spring spring = element as Spring;
                        // Dynamic springs and contacts get no restrained thermal force.
                        if (spring != null && spring.IsDynamic)
                        {
                            continue;
                        }
                        if (element is Contact)
                        {
                            continue;
                        }
                        OperatingCondition oc = refCase.GetOperatingCondition(_solvedModel.FindSupElement(element));
                        Vector startForces, endForces;
                        // The start-end forces are added at offsets 0 to 5 and the end-end forces
                        // are subtracted at offsets 6 to 11.
                        GetRestrainedThermalForces(element, oc, sc.ColdModulus, ((LoadCase)sc).Duration, out startForces, out endForces);
                        for (int m = 0; m < 6; m++)
                        {
                            forces[k * 12 + m] += startForces[m];
                            forces[k * 12 + 6 + m] -= endForces[m];
                        }
                    }
                }
                if (sc.PressureElongation && refCase.OperatingConditions != null)
                {
                    for (int k = 0; k < _solvedModel.Elements.Count; k++)
                    {
                        Pipe pipe = _solvedModel.Elements[k] as Pipe;
                        if (pipe == null)
                        {
                            continue;
                        }
                        OperatingCondition oc = refCase.GetOperatingCondition(_solvedModel.FindSupElement(pipe));
                        double modulus = GetYoungModulus(pipe, oc, sc.ColdModulus, ((LoadCase)sc).Duration);
                        // When no operating condition is found, the pressure is taken as 0.
                        double elongation = GetPressureStrainFactor(pipe, oc == null ? 0d : oc.Pressure, modulus);
                        // Axial force is modulus times strain times the value from GetMetalArea. It
                        // is subtracted from component 0 at both ends.
                        double force = modulus * elongation * GetMetalArea(pipe);
                        forces[k * 12] -= force;
                        forces[k * 12 + 6] -= force;
                    }
                }
                if (sc.ColdSprings != null)
                {
                    // InstantiateColdSpring gives the pipe and its shortening. The axial force is
                    // modulus times shortening times metal area, subtracted from component 0 at
                    // both ends of that pipe's Index.
                    foreach (KeyValuePair<Element, ColdSpring> pair in sc.ColdSprings)
                    {
                        Pipe pipe;
                        double shortening;
                        InstantiateColdSpring(pair, out pipe, out shortening);
                        OperatingCondition oc = refCase.GetOperatingCondition(pair.Key);
                        double force = GetYoungModulus(pipe, oc, sc.ColdModulus, ((LoadCase)sc).Duration) * shortening * GetMetalArea(pipe);
                        forces[pipe.Index * 12] -= force;
                        forces[pipe.Index * 12 + 6] -= force;
                    }
                }
                if (sc.Stratifications != null)
                {
                    // The unit vertical matches the weight axis chosen above, +Z or +Y.
                    Vector3D vertical = _solvedModel.ZVertical ? new Vector3D(0d, 0d, 1d) : new Vector3D(0d, 1d, 0d);
                    foreach (Element element in _solvedModel.Elements)
                    {
                        Piping piping = element as Piping;
                        if (piping == null || element is Bellow)
                        {
                            continue;
                        }
                        Element sup = _solvedModel.FindSupElement(element);
                        Stratification stratification;
                        // Piping elements with no stratification entry for their FindSupElement
                        // key are skipped, as are bellows and non-piping elements.
                        if (!sc.Stratifications.TryGetValue(sup, out stratification))
                        {
                            continue;
                        }
                        double curvature1, curvature2;
                        GetStratificationBending(piping, stratification, vertical, out curvature1, out curvature2);
                        if (curvature1 == 0d && curvature2 == 0d)
                        {
                            continue;
                        }
                        OperatingCondition oc = refCase.GetOperatingCondition(sup);
                        double modulus = GetYoungModulus(element, oc, sc.ColdModulus, ((LoadCase)sc).Duration);
                        Bend bend = element as Bend;
                        if (bend != null)
                        {
                            double factor1 = 0d;
                            double factor2 = 0d;
                            PipingCode pipingCode = ((Piping)bend).PipingCode;
                            // When the bend has no piping code of its own, the model's
                            // CalculationCode is cast and used. The two curvatures are divided by
                            // the factors from GetBendFIFs.
                            if (pipingCode == null)
                            {
                                pipingCode = (PipingCode)_solvedModel.CalculationCode;
                            }
                            pipingCode.GetBendFIFs(bend, oc, ref factor1, ref factor2);
                            curvature1 /= factor1;
                            curvature2 /= factor2;
                        }
                        double diameter = piping.OutsideDiameter;
                        double thickness = piping.Thickness;
                        // For composite material the bending section uses the structural wall: top
                        // coat and liner are taken out, or for a non-miter bend with a special
                        // thickness, the wall is that special layer over the liner.
                        if (((Element)piping).Material.Type == MaterialType.Composite)
                        {
                            Bend pipingBend = piping as Bend;
                            if (piping is Pipe || piping is Reducer
                                || (pipingBend != null && (pipingBend.Miter || ((Piping)pipingBend).Section.SpecialThickness == 0d)))
                            {
                                diameter = piping.Section.Diameter - 2d * piping.Section.TopCoatThickness;
                                thickness = piping.Section.Thickness - piping.Section.TopCoatThickness - piping.Section.LinerThickness;
                            }
                            else if (pipingBend != null)
                            {
                                diameter = piping.Section.InsideDiameter + 2d * (piping.Section.LinerThickness + piping.Section.SpecialThickness);
                                thickness = piping.Section.SpecialThickness;
                            }
                        }
                        // This is the ring inertia π(D⁴ − d⁴)/64 with d = D − 2t. For D = 0.1 and
                        // t = 0.01 it gives π·(1e-4 − 4.096e-5)/64 ≈ 2.9e-6.
                        double inertia = Math.PI * (Math.Pow(diameter, 4d) - Math.Pow(diameter - 2d * thickness, 4d)) / 64d;
                        double moment1 = curvature1 * modulus * inertia;
                        double moment2 = curvature2 * modulus * inertia;
                        // The moments are subtracted from slots 4 and 5 at end 0. A reducer
                        // recomputes them from Section2.Ix before the end-1 slots 10 and 11 are
                        // changed.
                        forces[element.Index * 12 + 4] -= moment1;
                        forces[element.Index * 12 + 5] -= moment2;
                        Reducer reducer = element as Reducer;
                        if (reducer != null)
                        {
                            inertia = ((Section)reducer.Section2).Ix;
                            moment1 = curvature1 * modulus * inertia;
                            moment2 = curvature2 * modulus * inertia;
                        }
                        forces[element.Index * 12 + 10] -= moment1;
                        forces[element.Index * 12 + 11] -= moment2;
                    }
                }
            }

            StaticCase correctionCase = null;
            // When EcEhCorrection returns false the vector is left as built. Otherwise it supplies
            // the case whose operating conditions drive the rescaling.
            if (!_solvedModel.EcEhCorrection(lc, out correctionCase))
            {
                return;
            }
            for (int k = 0; k < _solvedModel.Elements.Count; k++)
            {
                Element element = _solvedModel.Elements[k];
                OperatingCondition oc = correctionCase.GetOperatingCondition(_solvedModel.FindSupElement(element));
                if (oc == null)
                {
                    continue;
                }
                // Both moduli come from the same material property, once at the operating
                // temperature and once at the element's room temperature.
                double hotModulus = element.Material.GetProperty(AccountCandidateMessage.HiddenString(720), oc.Temperature, 0d);
                double coldModulus = element.Material.GetProperty(AccountCandidateMessage.HiddenString(720), _solvedModel.GetElementRoomTemperature(element), 0d);
                // All 12 components, including values copied in the first stage, are scaled by
                // cold over hot. For example 200 over 180 multiplies each by about 1.11.
                for (int m = 0; m < 12; m++)
                {
                    forces[k * 12 + m] *= coldModulus / hotModulus;
                }
            }
        }
    }
}
