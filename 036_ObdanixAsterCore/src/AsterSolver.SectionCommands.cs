/*
 * Builds one command for a static or modal case and writes it to the given writer. The command
 * holds per-element section properties, restraint, spring, contact and soil stiffnesses, node
 * masses, and local orientations. WriteSectionCharacteristics walks the solved model several times
 * and formats each property set as a string. A dictionary collects the element, node or restraint
 * labels that share an identical string, so each distinct set is emitted once with all its labels.
 * The Add_Ffield calls divide the output in order: element sections, cables when any exist,
 * stiffness and mass data, then orientations. It reads solver state that must already be filled
 * (the counters, _nodeMasses, _contentMasses, _soilSprings, _springStiffnesses, _Field and
 * customer), and it changes spring rotational stiffnesses and content masses as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

using Obdanix.MetaPiping.Core;

using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core;

public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
{

    /// <summary>
    /// Writes the whole command for one case. When modal is true, staticCase serves only as the
    /// operating case and may be null. Nonlinearity, temperature and duration are taken from the
    /// case. Node masses are listed one per node only in modal runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WriteSectionCharacteristics(StaticCase staticCase, bool modal, StreamWriter writer)
    {
        // The method writes nothing and returns at once when WritePrototype(140) returns true.
        if (AccountCandidateMessage.WritePrototype(140))
        {
            return;
        }

        // nonLinear is forced off for modal runs. When it is on, the restraint sides without a gap
        // and the unsymmetric soil springs carry real stiffness in the 2720-format sets. In that
        // case the axial restraint value and the soil third value are written as zero. When it is
        // off, the reverse holds.
        bool nonLinear = staticCase != null && staticCase.IsNonLinear;
        if (modal)
        {
            nonLinear = false;
        }

        // Duration feeds GetYoungModulus and GetGlobalStiffnessMatrix below. It is zero in modal
        // runs and when no case is given.
        double duration = !modal && staticCase != null ? ((LoadCase)staticCase).Duration : 0.0;

        StaticCase operatingCase;
        bool coldModulus;
        bool dynamic;
        // Both branches choose three things: the case whose operating conditions give
        // temperatures, whether cold modulus applies, and the dynamic flag that later decides
        // which springs count as static.
        if (modal)
        {
            operatingCase = staticCase;
            coldModulus = _solvedModel.ColdModulus;
            dynamic = true;
            SetCaseOptions(WeightOption.None, true, true);
        }
        else
        {
            // A load case with a reference case takes its operating conditions from that
            // reference, otherwise from itself.
            operatingCase = ((LoadCase)staticCase).RefCase ?? staticCase;
            coldModulus = staticCase.ColdModulus;
            dynamic = ((LoadCase)staticCase).IsDynamic;
            SetCaseOptions(staticCase.Weight, dynamic, !staticCase.DisableHangers);
        }

        AsterCommand command = new AsterCommand(AccountCandidateMessage.HiddenString(2672), AccountCandidateMessage.HiddenString(860), "");
        command.AddField(AccountCandidateMessage.HiddenString(1028), AccountCandidateMessage.HiddenString(1032));
        command.Add_Ffield(AccountCandidateMessage.HiddenString(2676));

        // groups maps a formatted property string to the labels that AddToGroup files under it.
        // The emit loops then write one field set per key, listing every label first and the key
        // last. The same dictionary is reused, and it is cleared before most blocks.
        Dictionary<string, List<string>> groups = new Dictionary<string, List<string>>();

        // This first pass covers piping, beams and rigids. Bellows, springs, matrices, contacts
        // and cables are written in later blocks. Any element that is none of these is skipped
        // without output.
        foreach (Element element in _solvedModel.Elements)
        {
            if (element is Bellow || element is Spring || element is Matrix)
            {
                continue;
            }
            Beam beam = element as Beam;
            if (beam != null && beam.IsCable)
            {
                continue;
            }
            if (element is Contact)
            {
                continue;
            }

            // torsionFactor scales only the fourth format argument, the beam It or the tube
            // polarInertia. For composites it is twice the second material property divided by the
            // first at the element temperature, so 10 and 25 give 0.8. Other materials keep 1.
            double torsionFactor = 1.0;
            if (element.Material.Type == MaterialType.Composite)
            {
                OperatingCondition condition = operatingCase?.GetOperatingCondition(_solvedModel.FindSupElement(element));
                // Room temperature is used when there is no operating condition or cold modulus is
                // requested; otherwise the condition's temperature is used.
                double temperature = (condition == null | coldModulus) ? _solvedModel.GetElementRoomTemperature(element) : condition.Temperature;
                double young = element.Material.GetProperty(AccountCandidateMessage.HiddenString(720), temperature, 0.0);
                double shear = element.Material.GetProperty(AccountCandidateMessage.HiddenString(2680), temperature, 0.0);
                torsionFactor = 2.0 * shear / young;
            }

            double area;
            double shearFactor;
            double polarInertia;

            Piping piping = element as Piping;
            if (piping == null)
            {
                if (beam != null)
                {
                    Section beamSection = (Section)beam.Section;
                    // Each ratio is A divided by the matching Ax or Ay, or 1 when that value is
                    // zero: A = 10 and Ax = 5 give 2. ratioY is passed before ratioX in the
                    // format.
                    double ratioX = beamSection.Ax != 0.0 ? beamSection.A / beamSection.Ax : 1.0;
                    double ratioY = beamSection.Ay != 0.0 ? beamSection.A / beamSection.Ay : 1.0;
                    AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), beamSection.A, ratioY, ratioX, beamSection.It * torsionFactor, beamSection.Iy, beamSection.Ix), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
                    continue;
                }

                Rigid rigid = element as Rigid;
                if (rigid == null)
                {
                    continue;
                }
                // Rigid elements are written from length coefficients instead of section
                // properties, with the third coefficient repeated as the fourth argument.
                GetLengthCoefficients(rigid, out double rigidFirst, out double rigidSecond, out double rigidThird);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2688), rigidFirst, rigidSecond, rigidThird, rigidThird), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
                continue;
            }

            // For composite piping the top coat comes off both sides of the diameter, and the top
            // coat plus liner come off the wall. Diameter 100, thickness 10, top coat 2 and liner
            // 3 give 96 and 5.
            double diameter = piping.Section.Diameter;
            double thickness = piping.Section.Thickness;
            if (piping.Material.Type == MaterialType.Composite)
            {
                diameter -= 2.0 * piping.Section.TopCoatThickness;
                thickness -= piping.Section.TopCoatThickness + piping.Section.LinerThickness;
            }

            // A reducer yields two sets for the same index under two different label formats, one
            // per end section. Each end gets its own composite adjustment.
            Reducer reducer = element as Reducer;
            if (reducer != null)
            {
                // In every tube case shearFactor fills both the second and third arguments, and
                // half of polarInertia fills both the fifth and sixth.
                GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0, polarInertia / 2.0), string.Format(AccountCandidateMessage.HiddenString(2504), element.Index));

                diameter = reducer.Section2.Diameter;
                thickness = reducer.Section2.Thickness;
                if (reducer.Material.Type == MaterialType.Composite)
                {
                    diameter -= 2.0 * reducer.Section2.TopCoatThickness;
                    thickness -= reducer.Section2.TopCoatThickness + reducer.Section2.LinerThickness;
                }
                GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0, polarInertia / 2.0), string.Format(AccountCandidateMessage.HiddenString(2508), element.Index));
                continue;
            }

            Bend bend = element as Bend;
            if (bend != null)
            {
                // The bend section is picked in this order. Miter bends, and composites whose
                // SpecialThickness is zero, use the adjusted pipe section. Other composites use a
                // wall of SpecialThickness laid over the liner. Metal bends use a wall of
                // BendThickness on the inside diameter when it differs from Thickness: inside
                // diameter 80 with BendThickness 12 gives 104 outside.
                if (bend.Miter || (piping.Material.Type == MaterialType.Composite && piping.Section.SpecialThickness == 0.0))
                {
                    GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                }
                else if (piping.Material.Type == MaterialType.Composite)
                {
                    GetSectionProperties(piping.Section.InsideDiameter + 2.0 * (piping.Section.LinerThickness + piping.Section.SpecialThickness), piping.Section.SpecialThickness, out area, out shearFactor, out polarInertia);
                }
                else if (piping.Section.BendThickness == piping.Section.Thickness)
                {
                    GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                }
                else
                {
                    GetSectionProperties(piping.Section.InsideDiameter + 2.0 * piping.Section.BendThickness, piping.Section.BendThickness, out area, out shearFactor, out polarInertia);
                }

                // Both factors start at zero and are set by GetBendFIFs from the element's piping
                // code, or from the model's code when the element has none. Half of polarInertia
                // is then divided by each factor for the fifth and sixth arguments.
                double factorY = 0.0;
                double factorZ = 0.0;
                OperatingCondition bendCondition = operatingCase?.GetOperatingCondition(_solvedModel.FindSupElement(element));
                PipingCode code = piping.PipingCode ?? (PipingCode)_solvedModel.CalculationCode;
                code.GetBendFIFs(bend, bendCondition, ref factorY, ref factorZ);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0 / factorY, polarInertia / 2.0 / factorZ), string.Format(AccountCandidateMessage.HiddenString(2500), element.Index));
                continue;
            }

            if (element is Pipe)
            {
                GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0, polarInertia / 2.0), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
                continue;
            }

            // Piping that is not a reducer, bend, pipe or branch uses OutsideDiameter and
            // Thickness directly, without the composite adjustment made above.
            Branch branch = element as Branch;
            if (branch == null)
            {
                GetSectionProperties(piping.OutsideDiameter, piping.Thickness, out area, out shearFactor, out polarInertia);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0, polarInertia / 2.0), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
                continue;
            }

            // When TeeModeling is anything but Pipe, a branch is written like a rigid from length
            // coefficients. Under Pipe it becomes a plain tube with the adjusted section.
            if ((piping.PipingCode ?? (PipingCode)_solvedModel.CalculationCode).TeeModeling != TeeModeling.Pipe)
            {
                GetLengthCoefficients(branch, out double branchFirst, out double branchSecond, out double branchThird);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2688), branchFirst, branchSecond, branchThird, branchThird), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
            }
            else
            {
                GetSectionProperties(diameter, thickness, out area, out shearFactor, out polarInertia);
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2684), area, shearFactor, shearFactor, polarInertia * torsionFactor, polarInertia / 2.0, polarInertia / 2.0), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
            }
        }

        // Emits the element section groups: one field set per distinct property string, holding
        // its labels followed by the string itself.
        foreach (KeyValuePair<string, List<string>> group in groups)
        {
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
            foreach (string value in group.Value)
            {
                command.Add_FfieldFieldValue(value);
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(2692), AccountCandidateMessage.HiddenString(2696));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2700));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), group.Key);
        }

        // Cables are grouped only by their section A, after their own Add_Ffield call. Their key
        // is wrapped between the strings 252 and 276, like the keys of later groups.
        if (_cableCount > 0)
        {
            command.Add_Ffield(AccountCandidateMessage.HiddenString(2704));
            groups.Clear();
            foreach (Element element in _solvedModel.Elements)
            {
                Beam cable = element as Beam;
                if (cable == null || !cable.IsCable)
                {
                    continue;
                }
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2708), ((Section)cable.Section).A), string.Format(AccountCandidateMessage.HiddenString(2512), cable.Index));
            }

            foreach (KeyValuePair<string, List<string>> group in groups)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
                foreach (string value in group.Value)
                {
                    command.Add_FfieldFieldValue(value);
                }
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(2692), AccountCandidateMessage.HiddenString(2696));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2712));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
            }
        }

        command.Add_Ffield(AccountCandidateMessage.HiddenString(2716));

        // This block runs only when nonlinear restraints are counted. Each side with nonzero K1m
        // or K1p gets an entry that holds the stiffness only when nonLinear is on and that side's
        // gap is zero. K1m 500 with Gapm 0 writes 500; with Gapm 1 it writes 0.
        if (_nonLinearRestraintCount != 0)
        {
            groups.Clear();
            foreach (Restraint restraint in _solvedModel.Restraints)
            {
                NonLinearRestraint nonLinearRestraint = restraint as NonLinearRestraint;
                if (nonLinearRestraint == null)
                {
                    continue;
                }
                if (nonLinearRestraint.K1m != 0.0)
                {
                    double minusStiffness = (nonLinear && nonLinearRestraint.Gapm == 0.0) ? nonLinearRestraint.K1m : 0.0;
                    AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2720), minusStiffness), string.Format(AccountCandidateMessage.HiddenString(2540), restraint.Index));
                }
                if (nonLinearRestraint.K1p != 0.0)
                {
                    double plusStiffness = (nonLinear && nonLinearRestraint.Gapp == 0.0) ? nonLinearRestraint.K1p : 0.0;
                    AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2720), plusStiffness), string.Format(AccountCandidateMessage.HiddenString(2548), restraint.Index));
                }
            }

            // Soil springs where Ku differs from Kd or Gu from Gd add two entries here: twice Kd
            // and twice Ku when nonLinear is on, zero otherwise. Springs with equal pairs get no
            // entry in this block.
            foreach (SoilSpring soil in _soilSprings)
            {
                if (soil.Ku == soil.Kd && soil.Gu == soil.Gd)
                {
                    continue;
                }
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2720), nonLinear ? 2.0 * soil.Kd : 0.0), string.Format(AccountCandidateMessage.HiddenString(2556), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2720), nonLinear ? 2.0 * soil.Ku : 0.0), string.Format(AccountCandidateMessage.HiddenString(2560), soil.Node.Index));
            }

            foreach (KeyValuePair<string, List<string>> group in groups)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
                foreach (string value in group.Value)
                {
                    command.Add_FfieldFieldValue(value);
                }
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2724));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2732));
            }
        }

        // Every restraint gets an entry under its 2740 label. Ordinary restraints use their _Field
        // string as key. Nonlinear ones use an axial stiffness that is zero when nonLinear is on.
        groups.Clear();
        foreach (Restraint restraint in _solvedModel.Restraints)
        {
            NonLinearRestraint nonLinearRestraint = restraint as NonLinearRestraint;
            if (nonLinearRestraint == null)
            {
                AddToGroup(groups, _Field[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2740), restraint.Index));
                continue;
            }
            // A second stiffness entry per side is added when K1 is nonzero, K2 differs from K1
            // and FL is nonzero. It carries twice K1, so K1p 300 writes 600.
            if (nonLinearRestraint.K1m != 0.0 && nonLinearRestraint.K2m != nonLinearRestraint.K1m && nonLinearRestraint.FLm != 0.0)
            {
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2736), 2.0 * nonLinearRestraint.K1m), string.Format(AccountCandidateMessage.HiddenString(2544), restraint.Index));
            }
            if (nonLinearRestraint.K1p != 0.0 && nonLinearRestraint.K2p != nonLinearRestraint.K1p && nonLinearRestraint.FLp != 0.0)
            {
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2736), 2.0 * nonLinearRestraint.K1p), string.Format(AccountCandidateMessage.HiddenString(2552), restraint.Index));
            }
            double axialStiffness = nonLinear ? 0.0 : ((AxialRestraint)nonLinearRestraint).Stiffness;
            AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2492), axialStiffness), string.Format(AccountCandidateMessage.HiddenString(2740), restraint.Index));
        }

        foreach (KeyValuePair<string, List<string>> group in groups)
        {
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
            foreach (string value in group.Value)
            {
                command.Add_FfieldFieldValue(value);
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2744));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2732));
        }

        // This loop takes zero-length springs, plus nonzero-length springs that are dynamic while
        // the case is not. The matrix loop below takes exactly the remaining springs, so each
        // spring is written once. isStatic is true unless the spring is dynamic and the case is
        // not.
        foreach (Spring spring in _solvedModel.Elements.Where(element => element is Spring))
        {
            bool isStatic = !spring.IsDynamic | dynamic;
            Vector3D springLength = spring.DL;
            if (springLength.Length != 0.0 & isStatic)
            {
                continue;
            }

            // When a cached rotation triple exists, Krx, Kry and Krz are overwritten with that
            // triple scaled by GetYoungModulus at the spring's condition. An infinite component
            // leaves the current value in place. This changes the spring object itself, not only
            // the output.
            if (_springStiffnesses.TryGetValue(spring, out var rotations))
            {
                OperatingCondition condition = operatingCase != null ? operatingCase.GetOperatingCondition(_solvedModel.FindSupElement(spring)) : null;
                double factor = GetYoungModulus(spring, condition, coldModulus, duration);
                if (!double.IsInfinity(rotations.Item1))
                {
                    spring.Krx = factor * rotations.Item1;
                }
                if (!double.IsInfinity(rotations.Item2))
                {
                    spring.Kry = factor * rotations.Item2;
                }
                if (!double.IsInfinity(rotations.Item3))
                {
                    spring.Krz = factor * rotations.Item3;
                }
            }

            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), string.Format(AccountCandidateMessage.HiddenString(2512), spring.Index));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2744));
            // Static springs list their six stiffnesses in the order Kz, Ky, Kx, Krz, Kry, Krx.
            // Non-static ones get the fixed string 2748 instead.
            if (isStatic)
            {
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), string.Format(AccountCandidateMessage.HiddenString(2752), spring.Kz, spring.Ky, spring.Kx, spring.Krz, spring.Kry, spring.Krx));
            }
            else
            {
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(2748));
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2732));
        }

        // Bellows, matrices and the nonzero-length springs that count in this case each get a full
        // stiffness matrix in their own set, with no grouping.
        foreach (Element element in _solvedModel.Elements.Where(item => item is Bellow || item is Matrix || item is Spring))
        {
            Spring spring = element as Spring;
            if (spring != null)
            {
                Vector3D springLength = spring.DL;
                if (springLength.Length == 0.0)
                {
                    continue;
                }
                if (spring.IsDynamic && !dynamic)
                {
                    continue;
                }
            }

            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));

            // The operating condition is dropped when cold modulus is requested or there is no
            // operating case.
            OperatingCondition condition = (coldModulus || operatingCase == null) ? null : operatingCase.GetOperatingCondition(element);
            SquareMatrix stiffness = element.GetGlobalStiffnessMatrix(condition, duration, (PipingCode)null);
            // The transfer matrix is built from the vector between the two nodes. offDiagonal is
            // its transpose times the element stiffness, and firstBlock is that product times the
            // transfer matrix again.
            Vector3D direction = element.Node2.Coor - element.Node1.Coor;
            SquareMatrix transfer = SquareMatrix.TransferMatrix(direction.X, direction.Y, direction.Z);
            SquareMatrix offDiagonal = transfer.Transpose() * stiffness;
            SquareMatrix firstBlock = offDiagonal * transfer;

            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2756));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), "");
            // Writes the upper triangle of a 12 by 12 matrix column by column, 78 values in all.
            // Columns 0 to 5 read firstBlock, the upper right block reads offDiagonal negated, and
            // the lower right block reads stiffness directly. Column 7, row 3 writes minus
            // offDiagonal[3, 1].
            for (int column = 0; column < 12; column++)
            {
                for (int row = 0; row <= column; row++)
                {
                    double value;
                    if (column < 6)
                    {
                        value = firstBlock[row, column];
                    }
                    else if (row < 6)
                    {
                        value = -offDiagonal[row, column - 6];
                    }
                    else
                    {
                        value = stiffness[row - 6, column - 6];
                    }
                    command.Add_FfieldFieldValue(value.ToString());
                }
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2760));
        }

        // Contacts carry their stiffness only when Gap is zero. Gapped contacts write zero and
        // share one set per value.
        if (_contactCount != 0)
        {
            groups.Clear();
            foreach (Contact contact in _solvedModel.Elements.Where(element => element is Contact))
            {
                double contactStiffness = contact.Gap == 0.0 ? contact.Stiffness : 0.0;
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2720), contactStiffness), string.Format(AccountCandidateMessage.HiddenString(2512), contact.Index));
            }

            foreach (KeyValuePair<string, List<string>> group in groups)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
                foreach (string value in group.Value)
                {
                    command.Add_FfieldFieldValue(value);
                }
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2724));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2732));
            }
        }

        // This block is skipped when there are no node masses. Content masses are rebuilt for
        // modal runs and for cases with weight or static accelerations. The keys are copied with
        // ToList before their values are reset to zero.
        if (_nodeMasses.Count > 0)
        {
            if (modal || staticCase.Weight != WeightOption.None || staticCase.StaticAccelerations != null)
            {
                foreach (Node node in _contentMasses.Keys.ToList())
                {
                    _contentMasses[node] = 0.0;
                }

                foreach (Bellow bellow in _solvedModel.Elements.Where(element => element is Bellow))
                {
                    // Each bellow splits its content mass equally between its two nodes. The mass
                    // is DL length times pi times ContentDiameter squared times the fill ratio
                    // times 999.552, divided by 8. Length 2, diameter 0.1 and ratio 1 give about
                    // 7.85 per node. Both nodes must already be keys of _contentMasses, because
                    // the indexer read throws KeyNotFoundException otherwise.
                    double fillRatio = CreateFactory(bellow, staticCase, 0);
                    Vector3D bellowLength = bellow.DL;
                    double halfMass = bellowLength.Length * Math.PI * bellow.ContentDiameter * bellow.ContentDiameter * fillRatio * 999.552 / 8.0;
                    _contentMasses[bellow.Node1] = _contentMasses[bellow.Node1] + halfMass;
                    _contentMasses[bellow.Node2] = _contentMasses[bellow.Node2] + halfMass;
                }
            }

            // Modal runs write one set per node, adding its content mass when present and
            // repeating the total three times. Static runs write a single set of fixed strings
            // instead.
            if (modal)
            {
                foreach (KeyValuePair<Node, double> entry in _nodeMasses)
                {
                    command.Add_FfieldFieldSet();
                    double mass = entry.Value;
                    if (_contentMasses.TryGetValue(entry.Key, out double contentMass))
                    {
                        mass += contentMass;
                    }
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), string.Format(AccountCandidateMessage.HiddenString(1296), entry.Key.Index));
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2764));
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), string.Format(AccountCandidateMessage.HiddenString(2768), mass, mass, mass));
                }
            }
            else
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), AccountCandidateMessage.HiddenString(2476));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2764));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(2748));
            }
        }

        if (_soilSprings.Count > 0)
        {
            groups.Clear();
            foreach (SoilSpring soil in _soilSprings)
            {
                // A value of -1 for Ff, Kh or Kd is replaced by 1e+09. The friction value is Ff
                // divided by Gf, with 0.0004 used when Gf is zero, so Ff 200 and Gf 0 give 500000.
                double frictionStiffness = soil.Ff == -1.0 ? 1e+09 : soil.Ff / (soil.Gf == 0.0 ? 0.0004 : soil.Gf);
                double lateralStiffness = soil.Kh == -1.0 ? 1e+09 : soil.Kh;
                // A soil spring with Ku equal to Kd and Gu equal to Gd needs one entry. Any other
                // spring gets three entries. The first has a third value of zero when nonLinear is
                // on and the larger of Kd and Ku when it is off, without the -1 substitution. The
                // other two hold twice Kd and twice Ku under their own labels.
                if (soil.Ku == soil.Kd && soil.Gu == soil.Gd)
                {
                    double verticalStiffness = soil.Kd == -1.0 ? 1e+09 : soil.Kd;
                    AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2772), frictionStiffness, lateralStiffness, verticalStiffness), string.Format(AccountCandidateMessage.HiddenString(1296), soil.Node.Index));
                    continue;
                }
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2772), frictionStiffness, lateralStiffness, nonLinear ? 0.0 : Math.Max(soil.Kd, soil.Ku)), string.Format(AccountCandidateMessage.HiddenString(1296), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2776), 2.0 * soil.Kd), string.Format(AccountCandidateMessage.HiddenString(2564), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2776), 2.0 * soil.Ku), string.Format(AccountCandidateMessage.HiddenString(2568), soil.Node.Index));
            }

            foreach (KeyValuePair<string, List<string>> group in groups)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
                foreach (string value in group.Value)
                {
                    command.Add_FfieldFieldValue(value);
                }
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2780));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
                command.Add_FfieldField(AccountCandidateMessage.HiddenString(2728), AccountCandidateMessage.HiddenString(2732));
            }
        }

        // From here the field sets carry orientations. groups is cleared once and then shared by
        // restraints and soil springs until the emit loop below.
        command.Add_Ffield(AccountCandidateMessage.HiddenString(2784));

        groups.Clear();
        foreach (Restraint restraint in _solvedModel.Restraints)
        {
            // Each restraint's customer string is the key for its 2740 label and for every
            // nonlinear side label created in the stiffness blocks, under the same conditions.
            // This way those sets share the restraint's orientation.
            AddToGroup(groups, customer[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2740), restraint.Index));
            NonLinearRestraint nonLinearRestraint = restraint as NonLinearRestraint;
            if (nonLinearRestraint == null)
            {
                continue;
            }
            if (nonLinearRestraint.K1m != 0.0)
            {
                if (nonLinearRestraint.Gapm == 0.0)
                {
                    AddToGroup(groups, customer[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2540), restraint.Index));
                }
                if (nonLinearRestraint.K2m != nonLinearRestraint.K1m && nonLinearRestraint.FLm != 0.0)
                {
                    AddToGroup(groups, customer[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2544), restraint.Index));
                }
            }
            if (nonLinearRestraint.K1p != 0.0)
            {
                if (nonLinearRestraint.Gapp == 0.0)
                {
                    AddToGroup(groups, customer[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2548), restraint.Index));
                }
                if (nonLinearRestraint.K2p != nonLinearRestraint.K1p && nonLinearRestraint.FLp != 0.0)
                {
                    AddToGroup(groups, customer[restraint.Index], string.Format(AccountCandidateMessage.HiddenString(2552), restraint.Index));
                }
            }
            // Restraints with no gap on either side are done here. A gapped restraint also gets
            // its own set at once, listing only the labels of its gapped sides.
            if (nonLinearRestraint.Gapm == 0.0 && nonLinearRestraint.Gapp == 0.0)
            {
                continue;
            }

            // The orientation is the part of the customer string that starts two characters after
            // its third comma. "a, b, c, d, e" yields "d, e". The string is expected to hold at
            // least three commas.
            int position = -1;
            for (int commaCount = 0; commaCount < 3; commaCount++)
            {
                position = customer[restraint.Index].IndexOf(',', position + 1);
            }
            string orientation = AccountCandidateMessage.HiddenString(252) + customer[restraint.Index].Substring(position + 2) + AccountCandidateMessage.HiddenString(276);

            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
            if (nonLinearRestraint.Gapm != 0.0)
            {
                command.Add_FfieldFieldValue(string.Format(AccountCandidateMessage.HiddenString(2540), restraint.Index));
            }
            if (nonLinearRestraint.Gapp != 0.0)
            {
                command.Add_FfieldFieldValue(string.Format(AccountCandidateMessage.HiddenString(2548), restraint.Index));
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2788));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), orientation);
        }

        if (_soilSprings.Count > 0)
        {
            // The vertical direction is the unit Z vector when ZVertical is set and the unit Y
            // vector otherwise.
            Vector3D vertical = new Vector3D(0.0, 0.0, 0.0);
            if (!_solvedModel.ZVertical)
            {
                vertical.Y = 1.0;
            }
            else
            {
                vertical.Z = 1.0;
            }

            foreach (SoilSpring soil in _soilSprings)
            {
                Vector3D axis = soil.Axis;
                // normal is the normalized cross product of the vertical and the spring axis, or
                // the unit X vector when the axis is vertical. binormal is axis cross normal. With
                // Z vertical and axis (1,0,0), normal is (0,1,0) and binormal is (0,0,1).
                Vector3D normal = Vector3D.CrossProduct(vertical, axis);
                if (normal.Length != 0.0)
                {
                    normal.Normalize();
                }
                else
                {
                    normal = new Vector3D(1.0, 0.0, 0.0);
                }
                Vector3D binormal = Vector3D.CrossProduct(axis, normal);

                // Every soil spring gets axis then normal. The unsymmetric ones add four more
                // labels, each with binormal then axis.
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2752), axis.X, axis.Y, axis.Z, normal.X, normal.Y, normal.Z), string.Format(AccountCandidateMessage.HiddenString(1296), soil.Node.Index));
                if (soil.Ku == soil.Kd && soil.Gu == soil.Gd)
                {
                    continue;
                }
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2752), binormal.X, binormal.Y, binormal.Z, axis.X, axis.Y, axis.Z), string.Format(AccountCandidateMessage.HiddenString(2556), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2752), binormal.X, binormal.Y, binormal.Z, axis.X, axis.Y, axis.Z), string.Format(AccountCandidateMessage.HiddenString(2560), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2752), binormal.X, binormal.Y, binormal.Z, axis.X, axis.Y, axis.Z), string.Format(AccountCandidateMessage.HiddenString(2564), soil.Node.Index));
                AddToGroup(groups, string.Format(AccountCandidateMessage.HiddenString(2752), binormal.X, binormal.Y, binormal.Z, axis.X, axis.Y, axis.Z), string.Format(AccountCandidateMessage.HiddenString(2568), soil.Node.Index));
            }
        }

        // Restraint and soil spring orientation groups are emitted together, since the dictionary
        // was not cleared between them.
        foreach (KeyValuePair<string, List<string>> group in groups)
        {
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
            foreach (string value in group.Value)
            {
                command.Add_FfieldFieldValue(value);
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2792));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
        }

        groups.Clear();
        Vector3D axisX = default(Vector3D);
        Vector3D axisY = default(Vector3D);
        Vector3D axisZ = default(Vector3D);
        foreach (Element element in _solvedModel.Elements)
        {
            // Local axes are taken at index 0 for every element. axisY drives the grouping, and
            // axisZ and axisY are used for zero-length springs and contacts.
            element.GetLocalAxes(0, out axisX, out axisY, out axisZ);
            // A matrix element is skipped when its local z axis does not exactly equal its
            // normalized DL direction.
            if (element is Matrix)
            {
                Vector3D direction = element.DL;
                Vector3D matrixLength = element.DL;
                if (axisZ != direction / matrixLength.Length)
                {
                    continue;
                }
            }

            // Zero-length springs and contacts get an individual set listing local z then local y.
            // Every other element is grouped by its local y axis through AddElementToGroup.
            if (element is Spring || element is Contact)
            {
                Vector3D elementLength = element.DL;
                if (elementLength.Length == 0.0)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2792));
                    command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), string.Format(AccountCandidateMessage.HiddenString(2752), axisZ.X, axisZ.Y, axisZ.Z, axisY.X, axisY.Y, axisY.Z));
                    continue;
                }
            }

            string localOrientation = string.Format(AccountCandidateMessage.HiddenString(2796), axisY.X, axisY.Y, axisY.Z);
            AddElementToGroup(groups, localOrientation, element);
        }

        foreach (KeyValuePair<string, List<string>> group in groups)
        {
            command.Add_FfieldFieldSet();
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(1092), "");
            foreach (string value in group.Value)
            {
                command.Add_FfieldFieldValue(value);
            }
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(860), AccountCandidateMessage.HiddenString(2788));
            command.Add_FfieldField(AccountCandidateMessage.HiddenString(888), AccountCandidateMessage.HiddenString(252) + group.Key + AccountCandidateMessage.HiddenString(276));
        }

        // Nothing is written until every block has been added. The complete command then goes to
        // writer in one call.
        command.Output(writer);
    }
}
