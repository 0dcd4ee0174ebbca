using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This Class use for to define every anchor code should be derived from this class.
    /// </summary>
    public abstract class AnchorCode : BaseCode
    {
        /// <summary>
        /// This table lists each anchor code letter with its name and its editions, keyed by
        /// edition number. Each letter here should have a matching case in GetAnchorCode.
        /// </summary>
        public static List<CodeEditionsDef> Defs = new List<CodeEditionsDef> { new CodeEditionsDef { Code = 'E', Name = Alphabetic.EN1992_4, Editions = new Dictionary<int, string> { { 1, "2018" } } } };

        /// <summary> Target code of System</summary>
        public override CodeTarget Target { get { return CodeTarget.Anchor; } }

        /// <summary>
        /// This method response to return list of available stress units from the codes
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetStressIDList();
        /// <summary>
        /// This method response to return list of stress unit type of system
        /// </summary>
        /// <returns></returns>
        public abstract List<UNIT> GetStressUnitList();

        /// <summary>
        /// Calculate stress for given anchor plate and right code
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="model"></param>
        /// <param name="AFC"></param>
        /// <param name="accidental"></param>
        /// <param name="seismic"></param>
        /// <param name="Vx"></param>
        /// <param name="Vy"></param>
        /// <param name="N"></param>
        /// <param name="Mx"></param>
        /// <param name="My"></param>
        /// <param name="T"></param>
        /// <param name="NSust"></param>
        /// <param name="MxSust"></param>
        /// <param name="MySust"></param>
        /// <param name="stresses"></param>
        /// <returns></returns>
        public abstract int CalculateStresses(AnchorPlate plate, Model model, AnchorForceCalculator AFC, bool accidental, bool seismic, double Vx, double Vy, double N, double Mx, double My, double T, double NSust, double MxSust, double MySust, out double[] stresses);

        /// <summary>
        /// Return the error message corresponding to the error code
        /// </summary>
        /// <param name="error"> error code</param>
        /// <returns></returns>
        public abstract string GetErrorDescription(int error);

        /// <summary>
        /// Factory method pattern for this class
        /// parameter should be provide value of code and respective edition for that code
        /// </summary>
        /// <param name="code">code value</param>
        /// <param name="edition">edition value for that code</param>
        /// <returns></returns>
        public static AnchorCode GetAnchorCode(char code, int edition)
        {
            // Any letter without a case returns null, so callers must handle a null code.
            switch (code)
            {
                case 'E': return new EN1992_4(code, edition);
            }
            return null;
        }
    }
}
