/*
 * Helpers for the solver that turn one element into the scalar factors its stress and load
 * calculations need. They cover a weighted stiffness and dead-load factor, a pressure strain
 * factor, a cold-spring strain, a distributed-load vector with exposed widths, bending from
 * thermal stratification, section properties with an interpolated factor, and length-based
 * stiffness coefficients. Each method sets its results only through return values or out
 * parameters. Apart from reading the solved model and, in the stratification helper, adding to
 * Warnings, they share no state and need no particular call order.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// prepare the factoring for computing the stress
        /// </summary>
        /// <param name="element">subject of stress calculation</param>
        /// <param name="opeCondition">operating condition</param>
        /// <param name="useSimpleFormula">using simple formula to compute KV</param>
        /// <param name="outerDiameter">outer diameter</param>
        /// <param name="mkv_f">weighted stiffness of the element</param>
        /// <param name="deadLoadFactor">Dead load factor</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetFactory(Element element, OperatingCondition opeCondition,
            bool useSimpleFormula, double outerDiameter, out double mkv_f, out double deadLoadFactor)
        {
            double kv = 0d, modulus;
            Spring spring;
            Bellow bellow;
            SquareMatrix stiffness;
            Branch branch;
            Piping pipe;
            Beam beam;
            Reducer reducer;

            // The temperature-dependent multiplier is applied to every stiffness branch below, so
            // mkv_f scales linearly with it.
            double factor = GetTemperatureChange(element, opeCondition);
            mkv_f = 0d;

            // Type tests run in order: spring, then bellow, then the rigid or tee case, then
            // piping and beam. Any other element type leaves mkv_f at 0.
            if ((spring = element as Spring) != null)
            {
                //spring
                mkv_f = spring.Kz * factor * element.DL.Length;
            }
            else if ((bellow = element as Bellow) != null)
            {
                // When useSimpleFormula is set, a null operating condition is passed instead of
                // opeCondition to build the bellow's local stiffness matrix.
                stiffness = ((Element)bellow).GetLocalStiffnessMatrix(useSimpleFormula
                        ? null
                        : opeCondition, outerDiameter, (PipingCode)null);
                mkv_f = stiffness[2, 2] * factor * element.DL.Length; //bending in local z
            }
            else
            {
                // A Branch is also a Piping, so it has to be tested here, before the Piping
                // branch. Otherwise a non-flexible tee would get the metal-area stiffness instead
                // of the anchor stiffness.
                bool rigid = element is Rigid;
                if (!rigid && (branch = element as Branch) != null)
                {
                    PipingCode code = ((Piping)branch).PipingCode;
                    // A tee with no piping code of its own falls back to the model's calculation
                    // code.
                    if (code == null)
                    {
                        code = (PipingCode)_solvedModel.CalculationCode;
                    }
                    // Every tee modeling other than Flexible is handled as rigid.
                    rigid = code.TeeModeling != TeeModeling.Flexible;
                }

                // Rigid elements use the model's anchor translational stiffness times the element
                // length, not a material property.
                if (rigid)
                {
                    //rigid
                    mkv_f = Model.ANCH_TSTIFF * factor * element.DL.Length;
                }
                else if ((pipe = element as Piping) != null)
                {
                    // kv keeps this modulus for the reducer dead-load factor below. It is set only
                    // when this Piping branch runs and stays 0 on every other path.
                    kv = GetYoungModulus(pipe, opeCondition, useSimpleFormula, outerDiameter);
                    mkv_f = kv * factor * GetMetalArea(pipe);
                }
                else if ((beam = element as Beam) != null)
                {
                    // A nonzero modulus stored on the beam takes priority over the modulus looked
                    // up for the operating condition.
                    modulus = beam.E != 0d
                        ? beam.E
                        : GetYoungModulus(beam, opeCondition, useSimpleFormula, outerDiameter);
                    mkv_f = modulus * ((Section)beam.Section).A * factor;
                }
            }

            //the reducer case
            reducer = element as Reducer;
            // A reducer scales kv by its area ratio instead of reusing mkv_f. Every other element
            // reuses mkv_f unchanged as its dead-load factor.
            deadLoadFactor = (reducer != null) ? kv * factor * GetReducerAreaRatio(reducer) : mkv_f;
        }

        /// <summary>
        /// retrieve the axial strain factor of a pipe due to pressure
        /// </summary>
        /// <param name="pipe">subject of computation</param>
        /// <param name="pressure">pressure</param>
        /// <param name="modulus">elasticity modulus</param>
        /// <returns>(1 - 2 * poisson) * pressure / modulus * Di^2 / (Do^2 - Di^2)</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private double GetPressureStrainFactor(Pipe pipe, double pressure, double modulus)
        {
            double outerDiameter, innerDiameter;
            // Both diameters start from the nominal section: inner diameter equals outer diameter
            // minus twice the wall thickness.
            outerDiameter = ((Piping)pipe).Section.Diameter;
            innerDiameter = ((Piping)pipe).Section.Diameter - 2 * ((Piping)pipe).Section.Thickness; //the inner diameter
            // For composite material the top coat and the liner are removed, so only the
            // structural wall enters the ratio.
            if (pipe.Material.Type == MaterialType.Composite)
            {
                outerDiameter -= 2 * ((Piping)pipe).Section.TopCoatThickness;
                innerDiameter += 2 * ((Piping)pipe).Section.LinerThickness;
            }
            // Example: Do = 100, Di = 80 and Poisson 0.3 give 0.4 × p / E × 6400 / 3600 ≈ 0.711 ×
            // p / E.
            return (1.0 - 2.0 * pipe.Material.Poisson) * pressure / modulus * Math.Pow(innerDiameter, 2.0) / (Math.Pow(outerDiameter, 2.0) - Math.Pow(innerDiameter, 2.0));
        }

        /// <summary>
        /// Instantiate cold spring if any
        /// </summary>
        /// <param name="source">source cold spring</param>
        /// <param name="pipe">output pipe</param>
        /// <param name="spring">spring length changed</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InstantiateColdSpring(KeyValuePair<Element, ColdSpring> source, out Pipe pipe, out double spring)
        {
            pipe = (Pipe)source.Key;
            List<Element> subElements;
            // If the solved model split this pipe into sub-elements, the first Pipe among them
            // supplies the length used below.
            if (_solvedModel.SubElements.TryGetValue(pipe, out subElements))
            {
                pipe = (Pipe)subElements.Find((x) => x is Pipe);
            }
            // The cold-spring length change is turned into a strain. For example, 5 over a length
            // of 1000 gives 0.005.
            spring = source.Value.LengthChange / pipe.DL.Length;
        }

        /// <summary>
        /// Computes the load vector and the exposed widths of an element under a distributed load
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="load">load</param>
        /// <param name="force">resulting load vector</param>
        /// <param name="width">exposed width of the element</param>
        /// <param name="secondWidth">exposed width at the second end of a reducer</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetLoadVector(Element element, DistributedLoad load, out Vector3D force, out double width, out double secondWidth)
        {
            Piping pipe;
            Vector3D direction;
            Reducer reducer;
            Beam beam;

            // All outputs start at zero, so the early return for unsupported elements yields a
            // null load and zero widths.
            force = new Vector3D(0.0, 0.0, 0.0);
            width = 0;
            secondWidth = 0;
            if (load.Type == DistributedLoadType.Arm || load.Type == DistributedLoadType.Force)
            {
                // Only non-branch piping gets a width from its section: outer diameter plus
                // insulation on both sides. A Branch falls through to the beam path.
                if ((pipe = element as Piping) != null && !(element is Branch))
                {
                    width = pipe.Section.Diameter + 2 * pipe.Section.InsulationThickness;
                }
                else
                {
                    beam = element as Beam;
                    // Non-beam elements, including branches, and L-section beams return with no
                    // load. Other beams are exposed over the larger of H and B.
                    if (beam == null || beam.Section.Type == BeamSectionType.L)
                    {
                        return;
                    }
                    width = Math.Max(beam.Section.H, beam.Section.B);
                }

                // The element axis is normalized so that the dot and cross products below measure
                // only the load's components.
                direction = element.DL;
                direction.Normalize();
                if (load.Type == DistributedLoadType.Arm)
                {
                    //component of the load perpendicular to the element
                    force = load.Load - Vector3D.DotProduct(load.Load, direction) * direction;
                }
                else
                {
                    // For the Force type the load keeps its own direction, but its size is reduced
                    // to |load| × sin of the angle to the element. A load of 10 at 30° to the axis
                    // gives magnitude 5.
                    Vector3D unit = load.Load;
                    unit.Normalize();
                    force = unit * Vector3D.CrossProduct(load.Load, direction).Length;
                }

                // A reducer exposes a second width at its other end, taken from Section2 with its
                // insulation.
                if ((reducer = element as Reducer) != null)
                {
                    secondWidth = reducer.Section2.Diameter + 2 * reducer.Section2.InsulationThickness;
                }
            }
            else
            {
                // Any other load type passes through unchanged. Widths of 1 leave the vector
                // unscaled when it is multiplied by width.
                force = load.Load;
                width = 1;
                if (element is Reducer)
                {
                    secondWidth = 1;
                }
            }
        }

        /// <summary>
        /// compute the bending components caused by a stratification in a pipe
        /// </summary>
        /// <param name="pipe">pipe</param>
        /// <param name="stratify">stratification</param>
        /// <param name="stretch">reference direction of the stratification</param>
        /// <param name="firstComponent">first bending component</param>
        /// <param name="secondComponent">second bending component</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetStratificationBending(Piping pipe, Stratification stratify, Vector3D stretch, out double firstComponent, out double secondComponent)
        {
            double inclination, ratio = 0;
            Vector3D localX = default(Vector3D), localY = default(Vector3D), localZ = default(Vector3D);
            Bend bend;

            firstComponent = 0;
            secondComponent = 0;
            // A zero Alpha multiplies every component to zero, so the method returns zeros at
            // once.
            if (stratify.Alpha == 0)
            {
                return;
            }
            // Transient stratification is not evaluated: a warning is added and both components
            // stay 0.
            if (stratify.Type == StratificationType.Transient)
            {
                Warnings.Add(AccountCandidateMessage.HiddenString(3088));
                return;
            }
            // This relies on the enum order. Every type declared after Equivalent uses the
            // gradients Gu and Gv directly instead of a profile.
            if (stratify.Type > StratificationType.Equivalent)
            {
                // For a straight element with a nonzero reference vector V, an in-plane frame is
                // built from V and the local axis. The two gradients are then projected onto local
                // x and y.
                if (!(pipe is Bend) && (stratify.V.X != 0 || stratify.V.Y != 0 || stratify.V.Z != 0))
                {
                    ((Element)pipe).GetLocalAxes(0, out localX, out localY, out localZ);
                    // side is normalized, but normal is not normalized again. It is unit length
                    // only when side is perpendicular to localZ, which a cross product with localZ
                    // guarantees.
                    Vector3D side = Vector3D.CrossProduct(stratify.V, localZ);
                    side.Normalize();
                    Vector3D normal = Vector3D.CrossProduct(localZ, side);
                    firstComponent = (-Vector3D.DotProduct(localY, normal) * stratify.Gv
                        + Vector3D.DotProduct(localY, side) * stratify.Gu) * stratify.Alpha;
                    secondComponent = (Vector3D.DotProduct(localX, normal) * stratify.Gv
                        - Vector3D.DotProduct(localX, side) * stratify.Gu) * stratify.Alpha;
                }
                else
                {
                    // Bends, or a zero V, take the gradients as given, with both signs flipped,
                    // without any projection.
                    firstComponent = -stratify.Gv * stratify.Alpha;
                    secondComponent = -stratify.Gu * stratify.Alpha;
                }
                return;
            }
            // Types declared before Equivalent need a uniform section profile, so reducers are
            // skipped with a warning.
            if (pipe is Reducer && stratify.Type < StratificationType.Equivalent)
            {
                Warnings.Add(AccountCandidateMessage.HiddenString(3092));
                return;
            }

            // With stretch of unit length, this is the absolute cosine between the element and the
            // stretch direction. Small values mean the element lies nearly perpendicular to it.
            inclination = Math.Abs(Vector3D.DotProduct(((Element)pipe).DL, stretch)) / ((Element)pipe).DL.Length;
            if ((bend = pipe as Bend) != null)
            {
                // For a bend, the worse of its two legs decides.
                inclination = Math.Max(Math.Abs(Vector3D.DotProduct(bend.DL1, stretch)) / bend.DL1.Length,
                    Math.Abs(Vector3D.DotProduct(bend.DL2, stretch)) / bend.DL2.Length);
            }
            // Elements that deviate more than one degree from the perpendicular get no
            // stratification bending.
            if (inclination > 0.0174524064372835) //sine of one degree
            {
                return;
            }

            // Equivalent takes its bending ratio directly from Gu. Any type not matched by the
            // switch below leaves ratio at 0.
            if (stratify.Type == StratificationType.Equivalent)
            {
                ratio = stratify.Gu;
            }
            else
            {
                double diameter = pipe.Section.Diameter;
                double thickness = pipe.Section.Thickness;
                double t1 = stratify.T1;
                double t2 = stratify.T2;
                double v1 = stratify.V1;
                double v2 = stratify.V2;
                double outerRadius = diameter / 2;
                double innerRadius = outerRadius - thickness;
                switch (stratify.Type)
                {
                    case StratificationType.HorizontalLinear:
                        // A linear profile across the diameter: for example, t2 − t1 = 50 over D =
                        // 200 gives 0.25 per unit length.
                        ratio = (t2 - t1) / diameter;
                        break;
                    case StratificationType.HorizontalStep:
                        // A step change at level v1 gives a ratio of the temperature moment of the
                        // annular segment above v1 to the section's second moment, scaled by (t2 −
                        // t1).
                        ratio = 8 * (t2 - t1) * (Math.Pow(outerRadius * outerRadius - v1 * v1, 1.5) - Math.Pow(innerRadius * innerRadius - v1 * v1, 1.5))
                            / (3 * Math.PI * (Math.Pow(outerRadius, 4) - Math.Pow(innerRadius, 4)));
                        break;
                    case StratificationType.Gradient:
                        {
                            double deltaT = t2 - t1;
                            double deltaV = v2 - v1;
                            double slope = 0;
                            double offset = 0;
                            // Equal levels v1 and v2 mean a pure step. slope and offset stay 0,
                            // and the linear-gradient terms below are skipped.
                            if (deltaV != 0)
                            {
                                slope = deltaT / deltaV;
                                offset = t1 - v1 * slope;
                            }

                            // Math.Asin returns NaN when |v| exceeds the radius, and that NaN
                            // carries through into ratio.
                            double angle1 = Math.Asin(v1 / outerRadius);
                            double angle2 = Math.Asin(v2 / outerRadius);
                            ratio = -2 * t1 * Math.Pow(outerRadius * Math.Cos(angle1), 3) / 3;
                            if (deltaV != 0)
                            {
                                ratio += -2 * offset * (Math.Pow(outerRadius * Math.Cos(angle2), 3) - Math.Pow(outerRadius * Math.Cos(angle1), 3)) / 3
                                    - 2 * slope * Math.Pow(outerRadius, 4) * (Math.Sin(4 * angle2) - Math.Sin(4 * angle1) - 4 * angle2 + 4 * angle1) / 32;
                            }
                            ratio += 2 * t2 * Math.Pow(outerRadius * Math.Cos(angle2), 3) / 3;

                            angle1 = Math.Asin(v1 / innerRadius);
                            angle2 = Math.Asin(v2 / innerRadius);
                            ratio += 2 * t1 * Math.Pow(innerRadius * Math.Cos(angle1), 3) / 3;
                            if (deltaV != 0)
                            {
                                ratio += 2 * offset * (Math.Pow(innerRadius * Math.Cos(angle2), 3) - Math.Pow(innerRadius * Math.Cos(angle1), 3)) / 3
                                    + 2 * slope * Math.Pow(innerRadius, 4) * (Math.Sin(4 * angle2) - Math.Sin(4 * angle1) - 4 * angle2 + 4 * angle1) / 32;
                            }
                            ratio += -2 * t2 * Math.Pow(innerRadius * Math.Cos(angle2), 3) / 3;
                            // Dividing by π(Ro⁴ − Ri⁴)/4, the second moment of the annulus, turns
                            // the integrated temperature moment into an equivalent linear
                            // gradient.
                            ratio /= Math.PI * (Math.Pow(outerRadius, 4) - Math.Pow(innerRadius, 4)) / 4;
                            break;
                        }
                }
            }

            ((Element)pipe).GetLocalAxes(0, out localX, out localY, out localZ);
            // The bending axis is perpendicular to both the stratification direction and the
            // element axis. Its projections onto local y and −x give the two components.
            Vector3D axis = Vector3D.CrossProduct(stretch, localZ);
            firstComponent = Vector3D.DotProduct(axis, localY) * ratio * stratify.Alpha;
            secondComponent = -Vector3D.DotProduct(axis, localX) * ratio * stratify.Alpha;
        }

        /// <summary>
        /// Determines the cross area, the tabulated factor from the radius ratio and the polar moment of inertia of a pipe section.
        /// </summary>
        /// <param name="diameter">outer diameter</param>
        /// <param name="thickness">wall thickness</param>
        /// <param name="area">area</param>
        /// <param name="factor">factor interpolated from the inner to outer radius ratio</param>
        /// <param name="inertia">polar moment of inertia</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetSectionProperties(double diameter, double thickness, out double area, out double factor, out double inertia)
        {
            double outerRadius, innerRadius, ratio;

            outerRadius = diameter / 2;
            innerRadius = outerRadius - thickness;
            // Area and polar inertia come straight from the outer and inner radii. For example, D
            // = 100 and t = 10 give Ro = 50 and Ri = 40.
            area = Math.PI * (Math.Pow(outerRadius, 2d) - Math.Pow(innerRadius, 2d));
            inertia = Math.PI / 2 * (Math.Pow(outerRadius, 4d) - Math.Pow(innerRadius, 4d));
            // ratio is the inner-to-outer radius ratio: 0 for a solid bar, approaching 1 for a
            // thin wall.
            ratio = (outerRadius - thickness) / outerRadius;

            // Piecewise-linear interpolation over 0.1-wide bands, plus two 0.05 bands below 0.1.
            // For example, ratio 0.8 gives 1.902 + 0.1 × 0.058 / 0.1 = 1.96, and 0.85 gives 1.96 +
            // 0.05 × 0.031 / 0.1 = 1.9755.
            if (ratio <= 0.05)
            {
                factor = 1.167 + ratio * (1.174 - 1.167) / 0.05;
            }
            else if (ratio <= 0.1)
            {
                factor = 1.174 + (ratio - 0.05) * (1.199 - 1.174) / 0.05;
            }
            else if (ratio <= 0.2)
            {
                factor = 1.199 + (ratio - 0.1) * (1.289 - 1.199) / 0.1;
            }
            else if (ratio <= 0.3)
            {
                factor = 1.289 + (ratio - 0.2) * (1.419 - 1.289) / 0.1;
            }
            else if (ratio <= 0.4)
            {
                factor = 1.419 + (ratio - 0.3) * (1.563 - 1.419) / 0.1;
            }
            else if (ratio <= 0.5)
            {
                factor = 1.563 + (ratio - 0.4) * (1.7 - 1.563) / 0.1;
            }
            else if (ratio <= 0.6)
            {
                factor = 1.7 + (ratio - 0.5) * (1.815 - 1.7) / 0.1;
            }
            else if (ratio <= 0.7)
            {
                factor = 1.815 + (ratio - 0.6) * (1.902 - 1.815) / 0.1;
            }
            else if (ratio <= 0.8)
            {
                factor = 1.902 + (ratio - 0.7) * (1.96 - 1.902) / 0.1;
            }
            else if (ratio <= 0.9)
            {
                factor = 1.96 + (ratio - 0.8) * (1.991 - 1.96) / 0.1;
            }
            else
            {
                // Ratios above 0.9 interpolate toward 2.0 at ratio 1. A thickness of zero or less
                // gives a ratio of 1 or more, which extrapolates from this last band.
                factor = 1.991 + (ratio - 0.9) * (2.0 - 1.991) / 0.1;
            }
        }

        /// <summary>
        /// Determines the length based coefficients of an element.
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="axial">axial coefficient</param>
        /// <param name="torsional">torsional coefficient</param>
        /// <param name="bending">bending coefficient</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetLengthCoefficients(Element element, out double axial, out double torsional, out double bending)
        {
            double length = element.DL.Length;
            // All three coefficients divide by the default Young's modulus, so they do not depend
            // on the element's material.
            axial = Model.ANCH_TSTIFF * length / DefaultYoungModulus;
            // The larger of a translational term growing with length cubed and a rotational term
            // growing linearly with length is used. The cubic term dominates for long elements.
            bending = Math.Max(Model.ANCH_TSTIFF * Math.Pow(length, 3d) / DefaultYoungModulus / 3d, Model.ANCH_RSTIFF * length / DefaultYoungModulus);
            // The torsional coefficient uses a fixed constant in place of an anchor stiffness and
            // scales linearly with length.
            torsional = 2.938e10 * length / DefaultYoungModulus;
        }
    }
}
