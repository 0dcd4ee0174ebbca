/*
 * Runs the complete design check of one anchor plate for a single load case and fills an
 * AnchorResult with every intermediate factor, resistance and utilisation ratio. The primary force
 * calculator spreads the loads over the fasteners. A secondary calculator, when it is a different
 * object, gives a second tension distribution that drives the flexibility correction of the cone
 * check, and an optional sustained-load pass feeds the bonded-anchor sustained factor. Geometry
 * checks come first and return early with an error code. The tension modes (steel, cone, pull-out,
 * bond, splitting, blow-out) and the shear modes (steel, pry-out, edge) then each keep their worst
 * ratio, and these end in interaction sums, an overall maximum and displacement estimates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public partial class EN1992_4 : AnchorCode
    {
        /// <summary>
        /// Returns a result even when a check fails: result.error then holds a positive code (1
        /// irregular plate, 2 member too thin, 3 to 5 edge or spacing too small, 6 shear-edge
        /// spacing too small), and the fields computed up to that point stay filled.
        /// result.converged is the AND of every force-calculator run. The sustained arguments
        /// default to 0, which skips the sustained pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AnchorResult CheckFastening(double shearX, double shearY, double axial, double momentX, double momentY, double torsion, double axialSus = 0, double momentXSus = 0, double momentYSus = 0)
        {
            var result = new AnchorResult();
            // Regularity is read first but only acted on after the force calculators have run, so
            // an irregular plate still reports its fastener forces next to error 1.
            bool regular = _anchorPlate.CheckRegular();
            result.converged = true;
            // -1 marks "no sustained pass". Later, alphasus tests sustainedMax >= 0 and falls back
            // to 1 when it sees this value.
            double sustainedMax = -1;
            if (regular && _fastener.Type == FastenerType.Bonded)
            {
                if (axialSus != 0 || momentXSus != 0 || momentYSus != 0)
                {
                    // The sustained loads go through the same _forceCalculator before the main
                    // loads, and their peak tension is taken at once into sustainedMax. The main
                    // Calculate below then replaces the calculator state, so the result fields
                    // read afterwards describe the main load case. Swapping the order would report
                    // sustained forces instead.
                    result.converged = _forceCalculator.Calculate(0, 0, axialSus, momentXSus, momentYSus, 0);
                    sustainedMax = _forceCalculator.Tensions.Max();
                }
            }
            // With a shear lug the fasteners take no shear or torsion: the calculator gets zeros
            // for them, and the VEdh loop further down is skipped as well.
            if (!_anchorPlate.ShearLug) result.converged &= _forceCalculator.Calculate(shearX, shearY, axial, momentX, momentY, torsion);
            else result.converged &= _forceCalculator.Calculate(0, 0, axial, momentX, momentY, 0);
            // The cast to object forces a reference comparison. The secondary calculator only runs
            // when it is a separate instance, and it always gets only axial load and moments. When
            // both names refer to one object, the R fields below simply repeat the primary values.
            if ((object)_secondaryForceCalculator != (object)_forceCalculator) result.converged &= _secondaryForceCalculator.Calculate(0, 0, axial, momentX, momentY, 0);
            result.Pm = _forceCalculator.MaxPressure;
            result.compression = _forceCalculator.Compression;
            result.tension = _forceCalculator.Tension;
            result.tensions = _forceCalculator.Tensions;
            result.compresCG = _forceCalculator.CompresCG;
            result.tensionCG = _forceCalculator.TensionCG;
            // Only the Lescouarch calculator exposes a neutral-axis angle and depth. For other
            // calculators, angle and d keep their defaults.
            if (_forceCalculator is Lescouarch lesc)
            {
                result.angle = lesc.Alpha;
                result.d = lesc.D;
            }
            result.shearxs = _forceCalculator.Shearxs;
            result.shearys = _forceCalculator.Shearys;
            result.torsionxs = _forceCalculator.Torsionxs;
            result.torsionys = _forceCalculator.Torsionys;
            result.PmR = _secondaryForceCalculator.MaxPressure;
            result.compressionR = _secondaryForceCalculator.Compression;
            result.tensionR = _secondaryForceCalculator.Tension;
            result.tensionsR = _secondaryForceCalculator.Tensions;
            result.compresCGR = _secondaryForceCalculator.CompresCG;
            result.tensionCGR = _secondaryForceCalculator.TensionCG;
            // Irregular plates stop here with the forces filled and no resistance computed.
            if (!regular)
            {
                result.error = 1;
                return result;
            }

            // Sets the spacing and edge-distance fields that every check below reads, so it must
            // run before the first use of _spacingX, _spacingY or the _edgeDistance values.
            SetSpacingsAndEdgeDistances();
            // The cracked minimum thickness is the default. The uncracked value replaces it only
            // for uncracked concrete and only when the product gives a nonzero value.
            result.hmin = _fastener.HminCr;
            if (!_concrete.IsCracked && _fastener.HminUcr != 0) result.hmin = _fastener.HminUcr;
            if (_concrete.Thickness < result.hmin)
            {
                result.error = 2;
                return result;
            }

            // Two (spacing, edge) pairs bound an allowed zone. The loop checks the X direction (n1
            // fasteners) first, then the Y direction (n2 fasteners), each time against the smaller
            // of the two edge distances on that axis.
            GetMinimumSpacings(out double smin1, out double cmin1, out double smin2, out double cmin2);
            for (int direction = 0; direction < 2; direction++)
            {
                double spacing = direction == 0 ? _spacingX : _spacingY;
                double edge = direction == 0 ? Math.Min(_edgeDistanceLeft, _edgeDistanceRight) : Math.Min(_edgeDistanceBottom, _edgeDistanceTop);
                int count = direction == 0 ? _anchorPlate.n1 : _anchorPlate.n2;
                // An edge closer than the smaller minimum edge distance fails even for a single
                // fastener, because this test comes before the count check.
                if (edge < Math.Min(cmin1, cmin2))
                {
                    result.error = 3;
                    return result;
                }
                // A single fastener along this axis has no spacing to check, so only the edge test
                // applies to it.
                if (count <= 1) continue;
                if (spacing < Math.Min(smin1, smin2))
                {
                    result.error = 4;
                    return result;
                }
                if (spacing < Math.Max(smin1, smin2))
                {
                    // Between the two minimum spacings, the required edge distance is interpolated
                    // linearly. Example: smin1 0.05 with cmin1 0.1, smin2 0.1 with cmin2 0.05, and
                    // spacing 0.075 give 0.1 + 0.025/0.05·(-0.05) = 0.075, so an edge of 0.07
                    // returns error 5.
                    double edgeRequired = cmin1 + (spacing - smin1) / (smin2 - smin1) * (cmin2 - cmin1);
                    if (edge < edgeRequired)
                    {
                        result.error = 5;
                        return result;
                    }
                }
            }

            // NEdh starts at 0, so compressed and zero-tension fasteners never become the
            // governing one. If nothing is tensioned, groupNs keeps its prior value.
            result.NEdh = 0;
            int tensioned = 0;
            // Only tensions above ConstantFactor count as tensioned. That count picks the
            // single-fastener or group factors later, and the largest tension together with its
            // index drives the steel check.
            for (int idx = 0; idx < _fastenerCount; idx++)
            {
                if (result.tensions[idx] > ConstantFactor)
                {
                    tensioned++;
                    if (result.tensions[idx] > result.NEdh)
                    {
                        result.NEdh = result.tensions[idx];
                        result.groupNs = idx;
                    }
                }
            }
            result.VEdh = 0;
            // VEdh is the largest resultant per-fastener shear, for example components 3 and 4
            // give 5. It stays 0 under a shear lug or with no applied shear or torsion, and that 0
            // later skips the shear interaction and all concrete shear checks.
            if (!_anchorPlate.ShearLug && (shearX != 0 || shearY != 0 || torsion != 0))
            {
                for (int idx = 0; idx < _fastenerCount; idx++)
                {
                    double shear = Math.Sqrt(Math.Pow(result.shearxs[idx], 2) + Math.Pow(result.shearys[idx], 2));
                    if (shear > result.VEdh)
                    {
                        result.VEdh = shear;
                        result.groupVs = idx;
                    }
                }
            }

            result.alphagap = 1;
            // The annular-gap factor applies only when _seismic is set. An explicit product
            // value wins; otherwise a hole equal to the fastener diameter gives 1 and any other
            // hole gives 0.5.
            if (_seismic)
            {
                if (_fastener.Alphagap != 0) result.alphagap = _fastener.Alphagap;
                else result.alphagap = _fastener.D == _anchorPlate.Dh ? 1 : 0.5;
            }
            // The steel tension reduction factor is fixed at 1. The design value divides the
            // characteristic value by both the partial factor and _tensionFactor, and the same
            // pattern is used for every later design resistance.
            result.alphaeqs = 1;
            result.NRks = _seismic ? result.alphaeqs * _fastener.NRkseq : _fastener.NRks;
            result.NRds = result.NRks / _tensionYms / _tensionFactor;
            result.ratioNs = result.NEdh / result.NRds;
            result.alphaeqVs = 1;
            // In the _seismic case a group loses 15% of steel shear resistance; a single fastener
            // keeps all of it.
            if (_seismic) result.alphaeqVs = _fastenerCount == 1 ? 1 : 0.85;
            // k7 applies only to groups: a single fastener always starts from 1 before the
            // shallow-embedment cut below.
            result.k7 = _fastenerCount == 1 ? 1 : _fastener.K7;
            // k7 is cut by 20% when the embedment-to-diameter ratio is below 5 and the strength
            // value _concreteStrength is below 2e7, so shallow anchors in weak concrete lose steel
            // shear capacity.
            if (_hef / _fastener.D < 5 && _concreteStrength < 2e7) result.k7 *= 0.8;
            result.VRks0 = _seismic ? _fastener.VRkseq : _fastener.VRks;
            // The steel shear resistance multiplies the base value by the gap factor, the seismic
            // factor and k7. Example: alphagap 0.5, alphaeqVs 0.85, k7 0.8 and VRks0 100 give 34.
            result.VRks = result.alphagap * result.alphaeqVs * result.k7 * result.VRks0;
            result.VRds = result.VRks / _shearYms / _shearFactor;
            result.ratioVs = result.VEdh / result.VRds;

            // && binds tighter than ||, so there is no lever arm either with no grout at all, or
            // with grout no thicker than half the diameter that is at least as strong as the
            // concrete and at least 3e7.
            result.noLeverArm = _anchorPlate.tgrout == 0 || _anchorPlate.tgrout <= 0.5 * _fastener.D && _anchorPlate.fgrout >= _concreteStrength && _anchorPlate.fgrout >= 3e7;
            if (!result.noLeverArm)
            {
                // The lever arm is grout thickness plus half the plate thickness, plus half the
                // nominal diameter unless a washer and nut is used or thin strong grout is
                // present. Example: tgrout 0.01, tp 0.02, DNom 0.016 gives 0.008 + 0.02 = 0.028.
                double plateOffset = _anchorPlate.tgrout + _anchorPlate.tp / 2d;
                double diameterOffset = _anchorPlate.WasherNut || _anchorPlate.fgrout >= 3e7 && _anchorPlate.tgrout <= 0.5 * _fastener.D ? 0 : 0.5 * _fastener.DNom;
                result.la = diameterOffset + plateOffset;
                // A plate that cannot rotate doubles the bending term. When noLeverArm is true, la
                // and alphaM are never set and nothing below reads them.
                result.alphaM = _anchorPlate.CantRotate ? 2 : 1;
            }

            // Without shear on the fasteners, the combined steel ratio is just the tension ratio
            // of the most loaded fastener.
            if (result.VEdh == 0)
            {
                result.ratioNVs = result.ratioNs;
                result.groupNVs = result.groupNs;
            }
            else
            {
                // Shear interaction runs per fastener with exponent K15 for the _seismic case
                // and 2 otherwise. Where a lever arm exists, the ratio is the larger of the
                // interaction sum and shear over the bending-limited resistance.
                double shearTotal = Math.Sqrt(shearX * shearX + shearY * shearY);
                double exponent = _seismic ? _fastener.K15 : 2;
                // minCos starts at 1 when a net applied shear exists. With torsion alone it starts
                // at -1, which is below 0.707, so torsion-only loading is always treated as
                // opposite shear.
                double minCos = shearTotal == 0 ? -1 : 1;
                for (int idx = 0; idx < _fastenerCount; idx++)
                {
                    double shear = Math.Sqrt(Math.Pow(result.shearxs[idx], 2) + Math.Pow(result.shearys[idx], 2));
                    double tension = Math.Abs(result.tensions[idx]);
                    // Example without a lever arm: tension/NRds 0.6 and shear/VRds 0.8 with
                    // exponent 2 give 0.36 + 0.64 = 1.0.
                    double interaction = Math.Pow(tension / result.NRds, exponent) + Math.Pow(shear / result.VRds, exponent);
                    double moment = 0;
                    double shearLever = 0;
                    double shearLeverDesign = 0;
                    if (!result.noLeverArm)
                    {
                        // The bending resistance falls linearly with the tension ratio and is
                        // floored at 0. Example: MRks0 100 and tension ratio 0.4 give 60.
                        moment = Math.Max(_fastener.MRks0 * (1 - tension / result.NRds), 0);
                        shearLever = result.alphagap * result.alphaeqVs * result.alphaM * moment / result.la;
                        // The bending-limited design shear is capped at the plain steel shear
                        // resistance, so the lever-arm path can only raise the ratio.
                        shearLeverDesign = Math.Min(shearLever / _shearYms / _shearFactor, result.VRds);
                        interaction = Math.Max(shear / shearLeverDesign, interaction);
                    }
                    // Only a strictly larger interaction replaces the stored fastener, so on equal
                    // values the lower index is kept. VEd, NEd and the bending values always
                    // describe that same fastener.
                    if (interaction > result.ratioNVs)
                    {
                        result.VEd = shear;
                        result.NEd = tension;
                        result.MRks = moment;
                        result.VRksM = shearLever;
                        result.VRdsM = shearLeverDesign;
                        result.ratioNVs = interaction;
                        result.groupNVs = idx;
                    }
                    if (shear != 0 && shearTotal != 0)
                        minCos = Math.Min(minCos, (result.shearxs[idx] * shearX + result.shearys[idx] * shearY) / shear / shearTotal);
                }
                // oppositeShear later chooses per-fastener pry-out over group pry-out, and enables
                // the two-fastener edge reduction.
                result.oppositeShear = minCos < 0.707;
            }

            result.alphaeqc = 1;
            if (_seismic)
            {
                // The seismic cone factor depends on how many fasteners carry tension: cast-in
                // gives 1 for one and 0.85 for several, other types give 0.85 and 0.75.
                if (_fastener.Type == FastenerType.CastIn) result.alphaeqc = tensioned == 1 ? 1 : 0.85;
                else result.alphaeqc = tensioned == 1 ? 0.85 : 0.75;
            }
            result.ccrN = _fastener.Ccrn;
            result.hefN = _hef;
            // The narrow-member adjustment may change both the effective embedment and the
            // critical edge distance through ref. Every later use of the cone geometry reads these
            // adjusted copies rather than _hef.
            AdjustForNarrowMember(ref result.hefN, ref result.ccrN);
            result.k1 = _concrete.IsCracked ? _fastener.K1Cr : _fastener.K1Ucr;
            // Example: k1 7.7, strength 2.5e7 and hefN 0.1 give 7.7·sqrt(25)·100^1.5 = 7.7·5·1000
            // = 38500.
            result.NRkc0 = result.k1 * Math.Sqrt(_concreteStrength * 0.000001) * Math.Pow(result.hefN * 1000, 1.5);
            // This is the reference area of a single cone, a square of side 2·ccrN.
            result.AcN0 = 4 * Math.Pow(result.ccrN, 2);
            // Dense reinforcement scales with embedment and is capped at 1. Example: hef 0.06
            // gives 0.5 + 0.3 = 0.8, and any hef of 0.1 or more gives 1.
            result.psireN = _concrete.DenseReinforcement ? Math.Min(0.5 + _hef * 5, 1) : 1;
            result.zN = 0;
            result.psiMN = 1;
            // zN is the distance between the compression and tension resultant centroids. It and
            // the compression-zone factor are only computed when both resultants exist; otherwise
            // they stay 0 and 1.
            if (result.compression != 0 && result.tension != 0)
            {
                result.zN = Math.Sqrt(Math.Pow(result.compresCG.X - result.tensionCG.X, 2) + Math.Pow(result.compresCG.Y - result.tensionCG.Y, 2));
                double minEdge = Math.Min(Math.Min(_edgeDistanceLeft, _edgeDistanceRight), Math.Min(_edgeDistanceBottom, _edgeDistanceTop));
                // The factor for a compression zone under the plate is 1 near an edge, when the
                // compression/tension ratio is below 0.8, or when the lever arm is at least 1.5
                // times the embedment. Otherwise it is 2 - z/(1.5·hef), at least 1.
                result.psiMN = minEdge < 1.5 * _hef || result.compression / result.tension < 0.8 || result.zN / _hef >= 1.5 ? 1 : Math.Max(2 - result.zN / (1.5 * _hef), 1);
            }

            // Cone groups come from the primary tensions by default. The flexibility logic below
            // may swap in groups and tensions from the secondary distribution instead.
            var groups = GroupFasteners(result.ccrN, result.tensions);
            double[] coneTensions = result.tensions;
            result.flexCorrection = 0;
            result.psiFlex = 1;
            // flexCorrection records the outcome: 0 means no separate secondary calculator, -3 an
            // ineligible layout, -1 no group with more than two fasteners, -2 different group
            // counts, -4 a non-positive area ratio, and 1 or 2 that the correction applies (equal
            // groups or differing membership).
            if ((object)_secondaryForceCalculator != (object)_forceCalculator)
            {
                if (_anchorPlate.InternalFasteners || _anchorPlate.n1 <= 2 || _anchorPlate.n2 <= 2)
                {
                    result.flexCorrection = -1;
                    foreach (var group in groups)
                    {
                        if (group.Count > 2)
                        {
                            result.flexCorrection = 1;
                            break;
                        }
                    }
                }
                else result.flexCorrection = -3;

                if (result.flexCorrection == 1)
                {
                    var rigidGroups = GroupFasteners(result.ccrN, result.tensionsR);
                    if (groups.Count != rigidGroups.Count) result.flexCorrection = -2;
                    else
                    {
                        for (int idx = 0; idx < groups.Count; idx++)
                        {
                            // A primary group differs from its rigid counterpart when it is larger
                            // or when any member fails IsNotInGroup against groupR. The comparison
                            // pairs groups by list position.
                            var interpreter = new GroupFilter();
                            var group = groups[idx];
                            interpreter.groupR = rigidGroups[idx];
                            if (group.Count > interpreter.groupR.Count || group.Any(interpreter.IsNotInGroup))
                            {
                                result.flexCorrection = 2;
                                break;
                            }
                        }
                    }
                    if (result.flexCorrection > 0)
                    {
                        // When the area ratio is positive, the cone geometry switches to the rigid
                        // groups and tensions, and psiFlex scales each group resistance. Otherwise
                        // the correction is dropped and psiFlex goes back to 1.
                        result.psiFlex = MinAreaRatio(result.tensionsR, result.tensions);
                        if (result.psiFlex > 0)
                        {
                            groups = rigidGroups;
                            coneTensions = result.tensionsR;
                        }
                        else
                        {
                            result.flexCorrection = -4;
                            result.psiFlex = 1;
                        }
                    }
                }
            }

            foreach (var group in groups)
            {
                // Each group supplies its projected area, smallest edge distance, two load
                // eccentricities and summed tension, all taken at the cone edge distance ccrN.
                GetConeGroupData(group, result.ccrN, coneTensions, out int _, out double edgeMin, out double area, out double ecc1, out double ecc2, out double groupTension);
                double psis = EdgeDistanceFactor(edgeMin, result.ccrN);
                double psiec = EccentricityFactor(ecc1, result.ccrN) * EccentricityFactor(ecc2, result.ccrN);
                double resistance = result.alphaeqc * result.NRkc0 * area / result.AcN0 * psis * result.psireN * psiec * result.psiMN;
                // With the flexibility correction, the geometry comes from the rigid distribution
                // but the load is rebuilt as the sum of the positive primary tensions of the
                // group's members.
                if (result.flexCorrection > 0)
                {
                    resistance *= result.psiFlex;
                    groupTension = 0;
                    for (int idx = 0; idx < group.Count; idx++)
                    {
                        if (result.tensions[group[idx]] > 0) groupTension += result.tensions[group[idx]];
                    }
                }
                double design = resistance / _ymc / _tensionFactor;
                double ratio = groupTension / design;
                // Only a strictly larger ratio replaces the stored group, so every cone field in
                // the result belongs to the single governing group.
                if (ratio > result.ratioNc)
                {
                    result.AcN = area;
                    result.cN = edgeMin;
                    result.psisN = psis;
                    result.eN1 = ecc1;
                    result.eN2 = ecc2;
                    result.psiecN = psiec;
                    result.NEdgN = groupTension;
                    result.NRkc = resistance;
                    result.NRdc = design;
                    result.ratioNc = ratio;
                    result.groupNc = group;
                }
            }

            result.psic = ConcreteStrengthFactor(_fastener, _concrete);
            // The cracked or uncracked pull-out value is kept in pullout even in the _seismic
            // case, because the splitting fallback further down still uses it.
            double pullout = _concrete.IsCracked ? _fastener.NrkpCr * result.psic : _fastener.NrkpUcr * result.psic;
            double bondStrength = 0;
            if (_fastener.Type == FastenerType.Bonded)
                bondStrength = _concrete.IsCracked ? _fastener.TauRkCr * result.psic : _fastener.TauRkUcr * result.psic;
            if (_seismic)
            {
                result.alphaeqp = tensioned == 1 ? 1 : 0.85;
                result.NRkp = _fastener.NRkpeq;
            }
            else
            {
                result.alphaeqp = 1;
                result.NRkp = pullout;
            }
            // A cast-in anchor without a product pull-out value gets one from its head area: 7.5
            // (cracked) or 10.5 (uncracked) times Ah times strength. Example: Ah 0.0001 and
            // strength 2.5e7, cracked, give 7.5·2500 = 18750.
            if (_fastener.Type == FastenerType.CastIn && result.NRkp == 0)
            {
                pullout = (_concrete.IsCracked ? 7.5 : 10.5) * _fastener.Ah * _concreteStrength;
                result.NRkp = pullout;
            }
            // The seismic factor is applied after the cast-in fallback, so it also scales the
            // derived value.
            result.NRkp *= result.alphaeqp;
            // A zero pull-out value skips the check entirely. When it runs, it uses the steel
            // check's largest tension and its fastener index.
            if (result.NRkp != 0)
            {
                result.NRdp = result.NRkp / _ymp / _tensionFactor;
                result.ratioNp = result.NEdh / result.NRdp;
                result.groupNp = result.groupNs;
            }

            double combinedPullout = 0;
            if (_fastener.Type == FastenerType.Bonded && bondStrength != 0)
            {
                result.alphaeqpc = 1;
                if (_seismic) result.alphaeqpc = tensioned == 1 ? 1 : 0.85;
                // alphasus is the sustained peak over the design peak, capped at 1. Example: 6
                // over 10 gives 0.6. Without a sustained pass, or with NEdh 0, it is 1.
                result.alphasus = result.NEdh > 0 && sustainedMax >= 0 ? Math.Min(sustainedMax / result.NEdh, 1) : 1;
                // Up to PsiSus0 there is no sustained reduction. Above it the factor drops one for
                // one. Example: PsiSus0 0.74 and alphasus 0.9 give 0.84.
                result.psisus = result.alphasus <= _fastener.PsiSus0 ? 1 : _fastener.PsiSus0 + 1 - result.alphasus;
                double ccrLimit = 7.3 * _fastener.D * Math.Sqrt(result.psisus * _fastener.TauRkUcr * 1e-06);
                // The bond cone half-width is half the smaller of the bond-based distance and
                // 3·hef. It is recomputed if AdjustForNarrowMember reduced the embedment.
                result.ccrNp = Math.Min(ccrLimit, 3 * _hef) / 2;
                result.hefNp = _hef;
                AdjustForNarrowMember(ref result.hefNp, ref result.ccrNp);
                if (result.hefNp != _hef) result.ccrNp = Math.Min(ccrLimit, 3 * result.hefNp) / 2;
                // combinedPullout always uses the static bond strength, while NRkp0 below switches
                // to the seismic bond value. combinedPullout is also reused by the splitting
                // fallback and by the bonded pry-out mode.
                combinedPullout = result.psisus * bondStrength * Math.PI * _fastener.D * result.hefNp;
                result.tauRk = _seismic ? _fastener.TauRkeq : bondStrength;
                result.NRkp0 = result.psisus * result.tauRk * Math.PI * _fastener.D * result.hefNp;
                result.ApN0 = 4 * Math.Pow(result.ccrNp, 2);
                result.sAvg = 0;
                if (_fastenerCount > 1)
                    result.sAvg = ((_anchorPlate.n1 - 1) * _spacingX + (_anchorPlate.n2 - 1) * _spacingY) / (_anchorPlate.n1 + _anchorPlate.n2 - 2);
                result.k3 = _concrete.IsCracked ? 7.7 : 11;
                result.tauRkc = result.k3 * Math.Sqrt(result.hefNp * _concreteStrength * 0.001) / (Math.PI * _fastener.D) * 1000;

                // Bond groups are formed again at the bond cone distance ccrNp, always from the
                // primary tensions, so the flexibility correction does not affect this check.
                foreach (var group in GroupFasteners(result.ccrNp, result.tensions))
                {
                    GetConeGroupData(group, result.ccrNp, result.tensions, out int count, out double edgeMin, out double area, out double ecc1, out double ecc2, out double groupTension);
                    double psig = BondGroupFactor(count, result.sAvg, result.ccrNp, bondStrength, result.tauRkc);
                    double psis = EdgeDistanceFactor(edgeMin, result.ccrNp);
                    double psiec = EccentricityFactor(ecc1, result.ccrNp) * EccentricityFactor(ecc2, result.ccrNp);
                    // The bond resistance follows the cone formula but adds the group factor psig
                    // and has no compression-zone or flexibility factor.
                    double resistance = result.alphaeqpc * result.NRkp0 * area / result.ApN0 * psig * psis * result.psireN * psiec;
                    double design = resistance / _ymp / _tensionFactor;
                    double ratio = groupTension / design;
                    if (ratio > result.ratioNpc)
                    {
                        result.cNp = edgeMin;
                        result.psisNp = psis;
                        result.eNp1 = ecc1;
                        result.eNp2 = ecc2;
                        result.psiecNp = psiec;
                        result.psigNp = psig;
                        result.ApN = area;
                        result.NEdgNp = groupTension;
                        result.NRkpc = resistance;
                        result.NRdpc = design;
                        result.ratioNpc = ratio;
                        result.groupNpc = group;
                    }
                }
            }

            // Splitting is only checked when the member has no splitting reinforcement. Otherwise
            // all splitting fields keep their defaults.
            if (!_concrete.SplittingReinforcement)
            {
                result.alphaeqsp = 1;
                if (_seismic) result.alphaeqsp = tensioned == 1 ? 1 : 0.85;
                result.ccrNsp = GetSplittingEdgeDistance();
                result.hefNsp = _hef;
                AdjustForNarrowMember(ref result.hefNsp, ref result.ccrNsp);
                result.NRksp0 = _fastener.NRksp0;
                // Without a product splitting value, the basic value is the smaller of the cone
                // value and the combined bond value for bonded anchors, or the smaller of the cone
                // and pull-out values otherwise. The cone value alone is used when no pull-out
                // value exists.
                if (result.NRksp0 == 0)
                {
                    if (_fastener.Type == FastenerType.Bonded && combinedPullout != 0) result.NRksp0 = Math.Min(combinedPullout, result.NRkc0);
                    else result.NRksp0 = pullout != 0 ? Math.Min(pullout, result.NRkc0) : result.NRkc0;
                }
                result.AcNsp0 = 4 * Math.Pow(result.ccrNsp, 2);

                foreach (var group in GroupFasteners(result.ccrNsp, result.tensions))
                {
                    GetConeGroupData(group, result.ccrNsp, result.tensions, out int count, out double edgeMin, out double area, out double ecc1, out double ecc2, out double groupTension);
                    // A group is skipped when its smallest edge distance is at least ccrNsp, or
                    // 1.2·ccrNsp for groups of two or more.
                    double edgeFactor = count > 1 ? 1.2 : 1;
                    if (edgeMin >= edgeFactor * result.ccrNsp && _concrete.Thickness >= result.hmin) continue;
                    double psis = EdgeDistanceFactor(edgeMin, result.ccrNsp);
                    double psiec = EccentricityFactor(ecc1, result.ccrNsp) * EccentricityFactor(ecc2, result.ccrNsp);
                    // The thickness factor is capped by an edge-dependent limit between 1 and 2.
                    // Example: hef 0.1, edgeMin 0.1 and hmin 0.2 give a limit of 1.25^(2/3) ≈
                    // 1.16; a thickness of 0.3 gives 1.5^(2/3) ≈ 1.31, so psih is 1.16.
                    double psihLimit = Math.Max(1, Math.Pow((_hef + 1.5 * edgeMin) / result.hmin, 2d / 3d));
                    psihLimit = Math.Min(psihLimit, 2);
                    double psih = Math.Min(Math.Pow(_concrete.Thickness / result.hmin, 2d / 3d), psihLimit);
                    double resistance = result.alphaeqsp * result.NRksp0 * area / result.AcNsp0 * psis * result.psireN * psiec * psih;
                    double design = resistance / _ymsp / _tensionFactor;
                    double ratio = groupTension / design;
                    if (ratio > result.ratioNsp)
                    {
                        result.cNsp = edgeMin;
                        result.psisNsp = psis;
                        result.eNsp1 = ecc1;
                        result.eNsp2 = ecc2;
                        result.psiecNsp = psiec;
                        result.psihsp = psih;
                        result.AcNsp = area;
                        result.NEdgNsp = groupTension;
                        result.NRksp = resistance;
                        result.NRdsp = design;
                        result.ratioNsp = ratio;
                        result.groupNsp = group;
                    }
                }
            }

            // Blow-out is checked only for cast-in anchors, and only at edges no farther than half
            // the embedment.
            if (_fastener.Type == FastenerType.CastIn)
            {
                result.alphaeqcb = 1;
                if (_seismic) result.alphaeqcb = tensioned == 1 ? 1 : 0.85;
                for (int edgeIndex = 0; edgeIndex < 4; edgeIndex++)
                {
                    // Edge indices run 0 bottom, 1 top, 2 left, 3 right. The shear edge loop uses
                    // the same order, and edgeNb and edgeVc record it.
                    double edge = edgeIndex == 0 ? _edgeDistanceBottom : edgeIndex == 1 ? _edgeDistanceTop : edgeIndex == 2 ? _edgeDistanceLeft : _edgeDistanceRight;
                    if (edge > 0.5 * _hef) continue;
                    double otherEdge = AverageSpacing(edgeIndex);
                    // The failure body depth below the head is the smaller of the concrete left
                    // under the embedment and twice the edge distance.
                    double depth = Math.Min(_concrete.Thickness - _hef, 2 * edge);
                    // Fasteners along this edge are split into runs at spacing 2c, and each run is
                    // checked as its own group.
                    foreach (var group in SplitEdgeRuns(edgeIndex, 2 * edge, result.tensions))
                    {
                        GetEdgeRunData(group, edgeIndex, edge, result.tensions, out int count, out double edge2, out double width, out double ecc, out double groupTension);
                        double area = width * (2 * edge + depth);
                        result.k5 = _concrete.IsCracked ? 8.7 : 12.2;
                        double basic = result.k5 * edge * 1000 * Math.Sqrt(_fastener.Ah * _concreteStrength);
                        // The reference area is (4c)², matching a single blow-out body.
                        double area0 = 16 * Math.Pow(edge, 2);
                        double psis = EdgeDistanceFactor(edge2, 2 * edge);
                        // The group factor falls from sqrt(count) toward 1 as spacing grows to 4c,
                        // and is floored at 1. Example: four fasteners, spacing 0.1 and c 0.05
                        // give 2 + (1 - 2)·0.1/0.2 = 1.5.
                        double psig = Math.Max(Math.Sqrt((double)count) + (1 - Math.Sqrt((double)count)) * Math.Min(otherEdge, 4 * edge) / (4 * edge), 1);
                        double psiec = EccentricityFactor(ecc, 2 * edge);
                        double resistance = result.alphaeqcb * basic * area / area0 * psis * psig * psiec;
                        double design = resistance / _ymc / _tensionFactor;
                        double ratio = groupTension / design;
                        if (ratio > result.ratioNcb)
                        {
                            result.NRkcb0 = basic;
                            result.AcNb0 = area0;
                            result.c1Nb = edge;
                            result.c2Nb = edge2;
                            result.psisNb = psis;
                            result.eNb = ecc;
                            result.psiecNb = psiec;
                            result.AcNb = area;
                            result.psigNb = psig;
                            result.NRkcb = resistance;
                            result.NRdcb = design;
                            result.NEdgNb = groupTension;
                            result.ratioNcb = ratio;
                            result.edgeNb = edgeIndex;
                            result.groupNcb = group;
                        }
                    }
                }
            }

            // All concrete shear checks are skipped when no fastener carries shear.
            if (result.VEdh != 0)
            {
                result.alphaeqVcp = 1;
                if (_seismic)
                {
                    if (_fastener.Type == FastenerType.CastIn)
                    {
                        // The seismic pry-out factor follows the fastener count, not the tensioned
                        // count, and is lower for non-cast-in anchors.
                        result.alphaeqVcp = _fastenerCount == 1 ? 1 : 0.85;
                    }
                    else
                    {
                        result.alphaeqVcp = _fastenerCount == 1 ? 0.85 : 0.75;
                    }
                }
                double[] pryoutResist = new double[2];
                double[] pryoutRatios = new double[2];
                // Under opposite shear each fastener is checked alone with its own grid area.
                // Otherwise groups share one eccentric group shear.
                if (result.oppositeShear)
                {
                    for (int row = 0; row < _anchorPlate.n2; row++)
                    {
                        for (int col = 0; col < _anchorPlate.n1; col++)
                        {
                            int fastener = _anchorPlate.FastenerIndex(row, col);
                            if (fastener == -1) continue;
                            for (int mode = 0; mode < 2; mode++)
                            {
                                // The bond-based pry-out mode runs only for bonded anchors with a
                                // nonzero combined bond value.
                                if (mode == 1 && (_fastener.Type != FastenerType.Bonded || combinedPullout == 0)) break;
                                double ccr = mode == 0 ? result.ccrN : result.ccrNp;
                                GridAnchorArea(ccr, row, col, out double area, out double edgeMin);
                                double psis = EdgeDistanceFactor(edgeMin, ccr);
                                double basic;
                                double tensionResist;
                                if (mode == 0)
                                {
                                    basic = result.NRkc0;
                                    tensionResist = result.NRkc0 * area / result.AcN0 * psis * result.psireN;
                                }
                                else
                                {
                                    basic = combinedPullout;
                                    tensionResist = combinedPullout * area / result.ApN0 * psis * result.psireN;
                                }
                                // Pry-out resistance is K8 times the tension resistance of the
                                // cone or bond mode, reduced by the gap and seismic factors and
                                // divided by the concrete partial factor.
                                double resistance = result.alphagap * result.alphaeqVcp * _fastener.K8 * tensionResist;
                                double design = resistance / _ymc / _shearFactor;
                                double shear = Math.Sqrt(Math.Pow(result.shearxs[fastener], 2) + Math.Pow(result.shearys[fastener], 2));
                                double ratio = shear / design;
                                if (ratio > result.ratioVcp)
                                {
                                    result.cNcp = edgeMin;
                                    result.psisNcp = psis;
                                    result.eVcp = 0;
                                    result.psiecNcp = 1;
                                    result.AcNcp = area;
                                    result.VEdgcp = shear;
                                    result.NRkcp0 = basic;
                                    result.NRkcp = tensionResist;
                                    result.VRkcp = resistance;
                                    result.VRdcp = design;
                                    result.ratioVcp = ratio;
                                    result.groupVcp = new List<int>() { fastener };
                                }
                                // For exactly two fasteners the indices are 0 and 1, and each
                                // fastener's worst pry-out resistance is kept for the edge
                                // reduction at the end.
                                if (_fastenerCount == 2 && ratio > pryoutRatios[fastener])
                                {
                                    pryoutResist[fastener] = resistance;
                                    pryoutRatios[fastener] = ratio;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int mode = 0; mode < 2; mode++)
                    {
                        if (mode == 1 && (_fastener.Type != FastenerType.Bonded || combinedPullout == 0)) break;
                        double ccr = mode == 0 ? result.ccrN : result.ccrNp;
                        // Groups are formed at the cone or bond distance with null tensions, and
                        // group shear comes from the per-fastener shear components.
                        foreach (var group in GroupFasteners(ccr, null))
                        {
                            GetShearGroupData(group, ccr, result.shearxs, result.shearys, out int count, out double edgeMin, out double area, out double ecc, out double groupShear);
                            double psiec = EccentricityFactor(ecc, ccr);
                            double psig;
                            double psis;
                            double basic;
                            double tensionResist;
                            if (mode == 0)
                            {
                                // The cone mode has no group factor. Its psig is stored as 0 only
                                // for reporting.
                                psig = 0;
                                psis = EdgeDistanceFactor(edgeMin, result.ccrN);
                                basic = result.NRkc0;
                                tensionResist = result.NRkc0 * area / result.AcN0 * psis * result.psireN * psiec;
                            }
                            else
                            {
                                psig = BondGroupFactor(count, result.sAvg, result.ccrNp, bondStrength, result.tauRkc);
                                psis = EdgeDistanceFactor(edgeMin, result.ccrNp);
                                basic = combinedPullout;
                                tensionResist = combinedPullout * area / result.ApN0 * psig * psis * result.psireN * psiec;
                            }
                            double resistance = result.alphagap * result.alphaeqVcp * _fastener.K8 * tensionResist;
                            double design = resistance / _ymc / _shearFactor;
                            double ratio = groupShear / design;
                            if (ratio > result.ratioVcp)
                            {
                                result.cNcp = edgeMin;
                                result.psisNcp = psis;
                                result.eVcp = ecc;
                                result.psiecNcp = psiec;
                                result.psigNcp = psig;
                                result.AcNcp = area;
                                result.VEdgcp = groupShear;
                                result.NRkcp0 = basic;
                                result.NRkcp = tensionResist;
                                result.VRkcp = resistance;
                                result.VRdcp = design;
                                result.ratioVcp = ratio;
                                result.groupVcp = group;
                            }
                        }
                    }
                }

                result.alphaeqVc = 1;
                if (_seismic) result.alphaeqVc = _fastenerCount == 1 ? 1 : 0.85;
                // cminShear is the larger of 10·hef and 60·DNom. An edge closer than that with a
                // lever arm sets error -1 as a warning, and the check continues.
                result.cminShear = Math.Max(10 * _hef, 60 * _fastener.DNom);
                result.k9 = _concrete.IsCracked ? 1.7 : 2.4;
                result.lf = _fastener.Lf;
                // The effective load-bearing length is capped at 12·DNom for nominal diameters up
                // to 0.024. Above that, the cap is the larger of 8·DNom and 0.3.
                if (_fastener.DNom <= 0.024) result.lf = Math.Min(result.lf, 12 * _fastener.DNom);
                else result.lf = Math.Min(result.lf, Math.Max(8 * _fastener.DNom, 0.3));
                // psireV rises to 1.4 only for cracked concrete that has edge reinforcement.
                result.psireV = _concrete.IsCracked && _concrete.EdgeReinforcement ? 1.4 : 1;
                double[] edgeResist = new double[2];
                double[] edgeRatios = new double[2];
                double[] edgeDistances = new double[2];
                double lastSpacing = 0;
                double[] cornerResist = new double[2];
                double[] cornerRatios = new double[2];
                for (int edgeIndex = 0; edgeIndex < 4; edgeIndex++)
                {
                    double edge = edgeIndex == 0 ? _edgeDistanceBottom : edgeIndex == 1 ? _edgeDistanceTop : edgeIndex == 2 ? _edgeDistanceLeft : _edgeDistanceRight;
                    // An infinite edge distance means there is no edge on that side, so no edge
                    // failure is checked there.
                    if (double.IsInfinity(edge)) continue;
                    double spacing = AverageSpacing(edgeIndex);
                    if (edge < result.cminShear && !result.noLeverArm) result.error = -1;
                    // A nonzero average spacing below 4·DNom stops the check with error 6, which
                    // replaces an earlier -1 warning.
                    if (spacing != 0 && spacing < 4 * _fastener.DNom)
                    {
                        result.error = 6;
                        return result;
                    }
                    double otherEdge = edgeIndex <= 1 ? Math.Max(_edgeDistanceLeft, _edgeDistanceRight) : Math.Max(_edgeDistanceBottom, _edgeDistanceTop);
                    // In a member that is narrow and thin relative to the edge, the edge distance
                    // is replaced. Example: edge 0.2, other edge 0.24, thickness 0.15 and spacing
                    // 0.45 give max(0.16, 0.1) = 0.16, then max(0.16, 0.45/3 = 0.15) = 0.16.
                    if (otherEdge <= 1.5 * edge && _concrete.Thickness <= 1.5 * edge)
                    {
                        double reducedSpacing = Math.Min(spacing, 3 * edge);
                        edge = Math.Max(otherEdge / 1.5, _concrete.Thickness / 1.5);
                        if (reducedSpacing != 0) edge = Math.Max(edge, reducedSpacing / 3);
                    }
                    // The reference area is 3c wide by 1.5c deep, and psih rises above 1 only when
                    // 1.5c exceeds the member thickness.
                    double area0 = 4.5 * edge * edge;
                    double psih = Math.Max(Math.Sqrt(1.5 * edge / _concrete.Thickness), 1);
                    foreach (var group in SplitEdgeRuns(edgeIndex, 1.5 * edge, null))
                    {
                        double width = 0;
                        double ecc = 0;
                        double edge2 = 0;
                        double shearPerp = 0;
                        double shearPar = 0;
                        int corner = 0;
                        // This fills the run's width, eccentricity, lateral edge distance, shear
                        // components perpendicular and parallel to the edge, and a corner flag,
                        // all through ref.
                        GetEdgeSideData(group, edgeIndex, edge, result.cminShear, shearX, shearY, result.shearxs, result.shearys, result.torsionxs, result.torsionys, ref corner, ref edge2, ref width, ref ecc, ref shearPerp, ref shearPar);
                        // Runs with no shear toward or along this edge are skipped. This also
                        // keeps the shear magnitude below from being zero.
                        if (shearPerp == 0 && shearPar == 0) continue;
                        double alpha = ConstantFactor * Math.Sqrt(result.lf / edge);
                        double beta = ConstantFactor * Math.Pow(_fastener.DNom / edge, 0.2);
                        double basic = result.k9 * Math.Pow(_fastener.DNom * 1000, alpha) * Math.Pow(result.lf * 1000, beta) * Math.Sqrt(_concreteStrength * 1e-06) * Math.Pow(edge * 1000, 1.5);
                        double area = width * Math.Min(1.5 * edge, _concrete.Thickness);
                        double psis = EdgeDistanceFactor(edge2, 1.5 * edge);
                        double shear = Math.Sqrt(shearPerp * shearPerp + shearPar * shearPar);
                        // cosAngle keeps its sign, so shear pointing away from the edge gives a
                        // negative cosine. The eccentricity is scaled by it.
                        double cosAngle = shearPerp / shear;
                        double sinAngle = Math.Abs(shearPar / shear);
                        ecc *= cosAngle;
                        double psiec = EccentricityFactor(ecc, 1.5 * edge);
                        // The angle factor is 1 for shear straight at the edge and 2 for shear
                        // parallel to it. Example: cos 0.6 and sin 0.8 give sqrt(1/0.52) ≈ 1.39.
                        double psialpha = Math.Sqrt(1 / (cosAngle * cosAngle + 0.25 * sinAngle * sinAngle));
                        double resistance = result.alphagap * result.alphaeqVc * basic * area / area0 * psis * psih * psiec * psialpha * result.psireV;
                        double design = resistance / _ymc / _shearFactor;
                        double ratio = shear / design;
                        if (ratio > result.ratioVc)
                        {
                            result.VEdgc = shear;
                            result.VEdgc1 = shearPerp;
                            result.VEdgc2 = shearPar;
                            result.alpha = alpha;
                            result.beta = beta;
                            result.c1V = edge;
                            result.c2V = edge2;
                            result.VRkc0 = basic;
                            result.AcV0 = area0;
                            result.AcV = area;
                            result.psisV = psis;
                            result.psihV = psih;
                            result.eV = ecc;
                            result.psiecV = psiec;
                            result.psialphaV = psialpha;
                            result.VRkc = resistance;
                            result.VRdc = design;
                            result.ratioVc = ratio;
                            result.edgeVc = edgeIndex;
                            result.groupVc = group;
                        }
                        // The rest of the loop only collects data for the two-fastener,
                        // opposite-shear reduction.
                        if (_fastenerCount != 2 || !result.oppositeShear) continue;
                        if (corner == 1)
                        {
                            // A corner value is recorded per fastener only when the plate has a
                            // single column (bottom and top edges) or a single row (left and right
                            // edges).
                            if (edgeIndex <= 1 && _anchorPlate.n1 == 1 || edgeIndex > 1 && _anchorPlate.n2 == 1)
                            {
                                int fastener = group[0];
                                cornerResist[fastener] = resistance;
                                cornerRatios[fastener] = ratio;
                            }
                        }
                        else
                        {
                            // Bottom and left map to side 0, top and right to side 1. Each side
                            // keeps its worst edge ratio, and lastSpacing comes from the most
                            // recent improvement on either side.
                            int side = edgeIndex <= 1 ? edgeIndex : edgeIndex - 2;
                            if (ratio > edgeRatios[side])
                            {
                                edgeResist[side] = resistance;
                                edgeRatios[side] = ratio;
                                edgeDistances[side] = edge;
                                lastSpacing = spacing;
                            }
                        }
                    }
                }
                result.edgeStrengthReduction = false;

                if (_fastenerCount == 2 && result.oppositeShear)
                {
                    // Each fastener's resistance is its pry-out value, or the smaller of pry-out
                    // and corner when a corner value exists. The weaker fastener governs, with
                    // fastener 0 winning ties.
                    double firstResist = cornerResist[0] != 0 ? Math.Min(pryoutResist[0], cornerResist[0]) : pryoutResist[0];
                    double secondResist = cornerResist[1] != 0 ? Math.Min(pryoutResist[1], cornerResist[1]) : pryoutResist[1];
                    int governing;
                    double governingResist;
                    if (firstResist <= secondResist)
                    {
                        governing = 0;
                        governingResist = firstResist;
                    }
                    else
                    {
                        governing = 1;
                        governingResist = secondResist;
                    }
                    for (int side = 0; side < 2; side++)
                    {
                        // A side is considered only when its edge resistance exceeds 70% of the
                        // governing resistance.
                        if (edgeResist[side] == 0 || !(edgeResist[side] / governingResist > 0.7)) continue;
                        // The spacing limit includes 1.5·hef when pry-out, not the corner,
                        // governed that fastener.
                        double spacingLimit = pryoutRatios[governing] > cornerRatios[governing] ? 1.5 * _hef + 1.5 * edgeDistances[side] : 1.5 * edgeDistances[side];
                        if (lastSpacing <= spacingLimit && edgeRatios[side] > result.ratioVc * 0.8)
                        {
                            // The edge resistance is cut to 80% and the ratio is raised
                            // accordingly. Example: an edge ratio of 0.6 becomes 0.75, and
                            // edgeStrengthReduction records it.
                            result.VRkc = edgeResist[side] * 0.8;
                            result.VRdc = result.VRkc / _ymc / _shearFactor;
                            result.ratioVc = edgeRatios[side] / 0.8;
                            result.edgeStrengthReduction = true;
                        }
                    }
                }
            }

            // ratioNcMax is the worst concrete tension mode and ratioVcMax the worst concrete
            // shear mode. Modes that were skipped keep their default ratio.
            result.ratioNcMax = result.ratioNc;
            if (result.ratioNp > result.ratioNcMax) result.ratioNcMax = result.ratioNp;
            if (result.ratioNpc > result.ratioNcMax) result.ratioNcMax = result.ratioNpc;
            if (result.ratioNsp > result.ratioNcMax) result.ratioNcMax = result.ratioNsp;
            if (result.ratioNcb > result.ratioNcMax) result.ratioNcMax = result.ratioNcb;
            result.ratioVcMax = result.ratioVcp;
            if (result.ratioVc > result.ratioVcMax) result.ratioVcMax = result.ratioVc;
            // Concrete interaction uses exponent 1.5, or K15 in the _seismic case. ratioMax is
            // the worst of all the ratios and both interactions.
            double interactionExponent = _seismic ? _fastener.K15 : 1.5;
            // Example with exponent 1.5: 0.6^1.5 + 0.5^1.5 ≈ 0.465 + 0.354 = 0.819.
            result.ratioNVc = Math.Pow(result.ratioNcMax, interactionExponent) + Math.Pow(result.ratioVcMax, interactionExponent);
            result.ratioMax = Math.Max(result.ratioNcMax, result.ratioVcMax);
            if (result.ratioNs > result.ratioMax) result.ratioMax = result.ratioNs;
            if (result.ratioVs > result.ratioMax) result.ratioMax = result.ratioVs;
            if (result.ratioNVs > result.ratioMax) result.ratioMax = result.ratioNVs;
            if (result.ratioNVc > result.ratioMax) result.ratioMax = result.ratioNVc;

            // The _seismic displacements scale a product value by the worst utilisation and
            // report no long-term part. Otherwise short- and long-term values are stiffness times
            // peak load.
            if (_seismic)
            {
                result.deltaN0 = Math.Max(result.ratioNs, result.ratioNcMax) * _fastener.DeltaNeq;
                result.deltaV0 = Math.Max(result.ratioVs, result.ratioVcMax) * _fastener.DeltaVeq;
                result.deltaN8 = 0;
                result.deltaV8 = 0;
            }
            else
            {
                result.deltaN0 = (_concrete.IsCracked ? _fastener.DeltaN0Cr : _fastener.DeltaN0Ucr) * result.NEdh;
                result.deltaV0 = (_concrete.IsCracked ? _fastener.DeltaV0Cr : _fastener.DeltaV0Ucr) * result.VEdh;
                result.deltaN8 = (_concrete.IsCracked ? _fastener.DeltaNinfiniteCr : _fastener.DeltaNinfiniteUcr) * result.NEdh;
                result.deltaV8 = (_concrete.IsCracked ? _fastener.DeltaVinfiniteCr : _fastener.DeltaVinfiniteUcr) * result.VEdh;
            }
            // On a full pass no positive error code is set, though error -1 may remain as a
            // warning.
            return result;
        }
    }
}
