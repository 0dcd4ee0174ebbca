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
