using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Base of the structure (beam) codes: ASME_S, RCCM_S, EN13480_S and EN1993_1_1 check the
    /// members and their joints; the anchor plates of the model are checked here with the anchor
    /// code chosen for the study (AnchorCode).
    /// </summary>
    public abstract class StructureCode : CalculationCode
    {
        /// <summary>
        /// Structure code letters, with their names and editions; each letter has a case in
        /// GetStructureCode.
        /// </summary>
        public static List<CodeEditionsDef> Defs = new List<CodeEditionsDef>
        {
            new CodeEditionsDef { Code = 'A', Name = "ASME", Editions = new Dictionary<int, string> { { 1, "1" } } },
            new CodeEditionsDef { Code = 'R', Name = "RCC-M", Editions = new Dictionary<int, string> { { 1, "1" } } },
            new CodeEditionsDef { Code = 'F', Name = "EN 13480", Editions = new Dictionary<int, string> { { 1, "1" }, { 2, "2" }, { 3, "3" }, { 4, "4" } } },
            new CodeEditionsDef { Code = 'E', Name = "EN 1993-1-1", Editions = new Dictionary<int, string> { { 1, "1" } } }
        };

        /// <summary>Anchor code used for the anchor plates; null when none is chosen.</summary>
        public AnchorCode AnchorCode;

        public override CodeTarget Target { get { return CodeTarget.Structure; } }

        /// <summary>
        /// The structure code of a letter and edition, or null for a letter without a code.
        /// </summary>
        public static StructureCode GetStructureCode(char code, int edition)
        {
            StructureCode structureCode;
            switch (code)
            {
                case 'A': structureCode = new ASME_S(); break;
                case 'R': structureCode = new RCCM_S(); break;
                case 'F': structureCode = new EN13480_S(); break;
                case 'E': structureCode = new EN1993_1_1(); break;
                default: return null;
            }
            structureCode.Code = code;
            structureCode.Edition = edition;
            CodeEditionsDef def = Defs.Find(x => x.Code == code);
            structureCode.Name = def.Name;
            structureCode.IsImplemented = def.Editions.ContainsKey(edition);
            structureCode.ReleaseDate = structureCode.IsImplemented ? def.Editions[edition] : "";
            structureCode.Warnings = new List<string>();
            return structureCode;
        }

        public abstract List<string> GetJointStressIDList(char equation);

        public abstract List<UNIT> GetJointStressUnitList(char equation);

        public abstract bool CalculateJointStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, out double maxRatio, out Element maxElem);

        /// <summary>Allowable stress of a plate material at a temperature for a service level.</summary>
        protected abstract double GetPlateAllowable(Material material, double temperature, char level);

        /// <summary>
        /// Stresses in the welds of a beam end that is welded by its flanges and its web, from the
        /// six end forces (N, Vy, Vz, Mt, My, Mz in the beam's axes; Mz bends about the strong axis).
        /// Point 1 is the flange welds (throat af, on one or both faces of each flange), point 2 the
        /// web welds (throat aw, both faces). For each point: a = normal stress on the throat of a
        /// 45° fillet weld, b = shear along the weld, c = normal stress in the welded base metal,
        /// d = shear in the base metal. Signed forces combine with their signs (the worse flange
        /// governs); envelope forces add up as magnitudes. False when the section has no geometry
        /// or a throat is zero.
        /// </summary>
        protected bool CalculateWeldStresses(WeldedJoint joint, Beam beam, int end, bool signed, double[] forces,
            out double a1, out double b1, out double c1, out double d1,
            out double a2, out double b2, out double c2, out double d2)
        {
            a1 = b1 = c1 = d1 = a2 = b2 = c2 = d2 = 0;
            BeamSection section = beam?.Section;
            if (joint == null || section == null || forces == null || forces.Length < 6)
                return false;
            double h = section.H, b = section.B, tw = section.Tw, tf = section.Tf;
            double webHeight = h - 2 * tf;
            if (h <= 0 || b <= 0 || tw <= 0 || tf <= 0 || webHeight <= 0 || joint.af <= 0 || joint.aw <= 0)
                return false;
            double flangeArea = b * tf, webArea = tw * webHeight, area = 2 * flangeArea + webArea;
            double n = forces[0], vy = forces[1], vz = forces[2], my = forces[4], mz = forces[5];
            double lever = h - tf;

            // Flange force: its share of N and the couple of the strong-axis moment, plus the
            // weak-axis moment taken half by each flange as a line moment over its width.
            double flangeForce = signed
                ? Math.Max(Math.Abs(n * flangeArea / area + mz / lever), Math.Abs(n * flangeArea / area - mz / lever))
                : Math.Abs(n) * flangeArea / area + Math.Abs(mz) / lever;
            double flangeLength = joint.DoubleFlangeWeld ? 2 * b : b;
            double flangeLine = flangeForce / flangeLength + (Math.Abs(my) / 2) / (b * b / 6) / (joint.DoubleFlangeWeld ? 2 : 1);
            a1 = flangeLine / joint.af / Math.Sqrt(2);
            b1 = Math.Abs(vz) / 2 / (flangeLength * joint.af);
            c1 = flangeForce / flangeArea + (Math.Abs(my) / 2) / (tf * b * b / 6);
            d1 = Math.Abs(vz) / 2 / flangeArea;

            double webForce = Math.Abs(n) * webArea / area;
            double webLength = 2 * webHeight;
            a2 = webForce / (webLength * joint.aw) / Math.Sqrt(2);
            b2 = Math.Abs(vy) / (webLength * joint.aw);
            c2 = webForce / webArea;
            d2 = Math.Abs(vy) / webArea;
            return true;
        }

        /// <summary>
        /// Forces in the most loaded bolt of a bolted beam end, from the six end forces (N, Vy, Vz,
        /// Mt, My, Mz). The bolts stand in a top row (nSup), a bottom row (nInf) and interior rows
        /// (nInt) of a plate of height hp, the rows aSup and aInf from the plate edges; the strong-axis
        /// moment is a couple between the outer rows, the weak-axis one a couple across sWeb, the
        /// torsion a couple over the outer rows' lever. Signed forces combine with their signs;
        /// envelope forces add up as magnitudes. The edge distance is the smaller of aSup and aInf.
        /// False when there is no bolt or no bolt row.
        /// </summary>
        protected bool CalculateBoltForces(BoltedJoint joint, Beam beam, int end, bool signed, double[] forces,
            out double tension, out double shear, out double edgeDistance)
        {
            tension = shear = edgeDistance = 0;
            if (joint == null || joint.Bolt == null || forces == null || forces.Length < 6)
                return false;
            int count = joint.nSup + joint.nInf + joint.nInt;
            if (count <= 0)
                return false;
            double n = forces[0], vy = forces[1], vz = forces[2], mt = forces[3], my = forces[4], mz = forces[5];
            double lever = joint.hp - joint.aSup - joint.aInf;
            int outerRow = Math.Max(1, Math.Min(joint.nSup > 0 ? joint.nSup : count, joint.nInf > 0 ? joint.nInf : count));

            double fromMoment = lever > 0 ? mz / (lever * outerRow) : 0;
            tension = signed
                ? Math.Max(n / count + fromMoment, n / count - fromMoment)
                : Math.Abs(n) / count + Math.Abs(fromMoment);
            if (joint.sWeb > 0)
                tension += Math.Abs(my) / (joint.sWeb * Math.Max(1, count / 2));
            tension = Math.Max(0, tension);

            shear = Math.Sqrt(vy * vy + vz * vz) / count;
            if (lever > 0)
                shear += Math.Abs(mt) / (lever * outerRow);
            edgeDistance = Math.Min(joint.aSup, joint.aInf);
            return true;
        }

        /// <summary>The anchor code's result names when fasteners are checked; null otherwise.</summary>
        public List<string> GetAnchorStressIDList(char equation, bool checkFasteners)
        {
            return checkFasteners && AnchorCode != null ? AnchorCode.GetStressIDList() : null;
        }

        public List<UNIT> GetAnchorStressUnitList(char equation, bool checkFasteners)
        {
            return checkFasteners && AnchorCode != null ? AnchorCode.GetStressUnitList() : null;
        }

        /// <summary>
        /// Checks the fasteners of every anchor plate with the anchor code, from the restraint
        /// reactions of the load case: nbStresses results per restraint, in restraint order
        /// (zeros for other restraints). The first result of a plate is its fastener ratio;
        /// maxRatio and maxPlate give the largest.
        /// </summary>
        public bool CalculateAnchorStresses(LoadCase lc, int loadset, int nbStresses, ref double[] stresses, ref double maxRatio, ref AnchorPlate maxPlate)
        {
            maxRatio = 0.0;
            maxPlate = null;
            if (AnchorCode == null || nbStresses == 0)
                return false;
            double[] forces = new double[model.Restraints.Count * 6];
            solution.GetRestraintForces(lc.Number, loadset, ref forces);
            bool accidental = lc.Level == 'C' || lc.Level == 'D';
            bool seismic = lc.IsDynamic;
            // Signed cases give the reactions in the opposite convention to the one the anchor
            // code expects for the normal force and the bending moments.
            int sign = lc.IsSigned ? -1 : 1;
            AnchorCode.Output = Output;
            for (int i = 0; i < model.Restraints.Count; i++)
            {
                int index = i * nbStresses;
                Array.Clear(stresses, index, nbStresses);
                AnchorPlate plate = model.Restraints[i] as AnchorPlate;
                if (plate == null || plate.NbFasteners == 0)
                    continue;
                int offset = i * 6;
                double vx = forces[offset], vy = forces[offset + 1], n = forces[offset + 2] * sign;
                double mx = forces[offset + 3] * sign, my = forces[offset + 4] * sign, t = forces[offset + 5];
                AnchorForceCalculator calculator = new AnchorForceCalculator();
                calculator.SetModel(model);
                calculator.SetAnchorPlate(plate);
                calculator.CalculateShear(vx, vy, t);
                calculator.Calculate(vx, vy, n, mx, my, t);
                double[] results;
                AnchorCode.CalculateStresses(plate, model, calculator, accidental, seismic, vx, vy, n, mx, my, t, 0.0, 0.0, 0.0, out results);
                if (results == null)
                    continue;
                Array.Copy(results, 0, stresses, index, Math.Min(results.Length, nbStresses));
                if (results.Length > 0 && results[0] >= maxRatio)
                {
                    maxRatio = results[0];
                    maxPlate = plate;
                }
            }
            return true;
        }
    }
}
