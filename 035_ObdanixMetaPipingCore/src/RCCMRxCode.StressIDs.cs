using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A factory class providing methods to generate Russian RCCM code equations.
    /// </summary>
    public partial class RCCMRxCode : PipingCode
    {
        /// <summary>
        /// Gets the stress intensification factor (SIF) and the flexibility factor (FIF) of a bend
        /// pipe and/or miter bend per Russian RCCM code.
        /// </summary>
        /// <param name="bend">Represents a bend whose FIFs are to be determined}</param>
        /// <param name="oper">Represents an operating condition whose temperature and pressure 
        /// can be used by some code equations}.</param>
        /// <param name="ki">A reference value representing the in-plane FIF}.</param>
        /// <param name="ko">A reference value representing the out-plane FIF}.</param>
        /// <seealso cref="Bend"/>
        /// <seealso cref="OperatingCondition"/>
        /// <exception cref="System.Exception">
        /// Occurs when an error is found during the FIF determination.</exception>
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            // Without an operating condition, the bend factor is computed with pressure stiffening
            // off, zero pressure and a temperature of 20.
            if (oper == null)
                ko = StdBendFIF(bend, false, 0d, 20d);
            else
                ko = StdBendFIF(bend, PressureBendStiffening, oper.Pressure, oper.Temperature);
            // This code uses one flexibility factor for both planes, so the in-plane value always
            // equals the out-of-plane value for a bend.
            ki = ko;
        }
        
        /// <summary>
        /// Gets the stress intensification factor (SIF) and the flexibility factor (FIF) of a 
        /// branch connection including tees and couplets per Russian RCCM code.
        /// </summary>
        /// <param name="tee">Represents a branch connection whose FIFs are to be determined.}</param>
        /// <param name="ki">A reference value representing the in-plane FIF or SIF from the side of the 
        /// header included in the connection}.</param>
        /// <param name="ko">A reference value representing the out-plane FIF or SIF from the 
        /// side of the header included in the connection}.</param>
        /// <param name="kt">A reference value representing the FIF or SIF from the side of the 
        /// branch included in the connection}.</param>
        /// <seealso cref="Tee"/>
        /// <exception cref="System.Exception">
        /// Occurs when an error is found during the FIF determination.</exception>
        /// <remarks>
        /// If the parameter <paramref name="ki"/> is not equal to <paramref name="ko"/>,
        /// it means two reference values must be used to represent the FIFs of a tee.
        /// </remarks>
        public override void GetTeeBranchFIFs(Tee tee, ref double ki, ref double ko, ref double kt)
        {
            // The branch side gets an infinite factor. Only ki and ko come from the class 1 branch
            // calculation below.
            kt = System.Double.PositiveInfinity;
            // The true argument is passed unchanged to Cl1BranchFIFs, which fills ki and ko.
            Cl1BranchFIFs(tee, ref ki, ref ko, true);
        }

        /// <summary>
        /// Create a list of the indices of Russian equations implemented to perform 
        /// piping stress calculations.
        /// </summary>
        /// <returns>
        /// A list of equation indices where an equation index is of one of the 
        /// following: 21, 2222, 2224, 2226, 2228, 2230, 2232
        /// </returns>
        public override List<string> GetEquationIDList()
        {
            // A new list is built on each call, so callers may change the result without affecting
            // later calls.
            return new List<string>
            {
                "21", "2222", "2224", "2226", "2228", "2230", "2232"
            };
        }
        
        /// <summary>
        /// Create of list of indices of the stress types relevant to the given equation.
        /// </summary>
        /// <param name="equation">
        /// A character that represents the equation for which a list of relevant stress 
        /// types is needed.
        /// </param>
        /// <returns>
        /// A list of stress type indices, an empty list for the equations 0 and 1, or null when
        /// the equation is not supported.
        /// </returns>
        public override List<string> GetStressIDList(char equation)
        {
            // Each case here must return a list matching, entry for entry, the one
            // GetStressUnitList returns for the same character. Callers pair a stress ID with its
            // unit by position.
            switch (equation)
            {
                // Equations 2, 4 and 5 share one set of seven stress IDs, and their units are
                // listed in the same order.
                case '2':
                case '4':
                case '5':
                    return new List<string>
                    {
                        "llstr", "hlstr", "msstr", 
                        "ltlto", "htlto", "mstlto", 
                        "lncir"
                    };
                // Equations A, C and D share these four IDs. The first and last are dimensionless,
                // and the middle two are stresses.
                case 'A':
                case 'C':
                case 'D':
                    return new List<string>
                    {
                        "hncir", "nreac", "sreac", "ylstr"
                    };
                // For equations 0 and 1 the result is an empty list rather than null, so these
                // equations count as supported but report no stress quantities.
                case '0':
                case '1':
                    return new List<string>();
                // This case has 22 IDs. Its unit list must keep the same count and order, with two
                // strain entries at positions 19 and 20.
                case '*':
                    return new List<string>
                    {
                        "llstr", "yhstr", 
                        "lljpe", "hljpe", 
                        "snclr", "slmjt", "slmjm", 
                        "snopr", "sempr", "snjpe", 
                        "snjpm", "snjlr", "snjlm", 
                        "sejpe", "sejpm", "sejlr", 
                        "sejlm", "snpnt", "snprg", 
                        "sepnt", "seprg", "sejpb"
                    };
                // All six quantities for this equation are reported as dimensionless.
                case '#':
                    return new List<string>
                    {
                        "llstr", "sejpr", "sejlb", "sejlr", 
                        "pph1", "ppo1"
                    };
            }
            // Null, unlike an empty list, means the character is not an equation this code
            // handles.
            return null;
        }

        /// <summary>
        /// Create of list of units of the stress types where each unit is one of the following: 
        /// dimensionless, stress, strain.
        /// </summary>
        /// <param name="equation">
        /// A character that represents the equation for which a list of relevant stress 
        /// unit is needed.
        /// </param>
        /// <returns>
        /// A list of of units of the stresses, an empty list for the equations 0 and 1, or null 
        /// when the equation is not supported.
        /// </returns>
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // The order and count in each case must follow GetStressIDList for the same character:
            // 7 for 2/4/5, 4 for A/C/D, 0 for 0/1, 22 for *, and 6 for #.
            switch (equation)
            {
                case '2':
                case '4':
                case '5':
                    return new List<UNIT> { UNIT.Dimensionless, UNIT.Dimensionless, UNIT.RStress, UNIT.RStress,
                        UNIT.Dimensionless, UNIT.RStress, UNIT.RStress };
                case 'A':
                case 'C':
                case 'D':
                    return new List<UNIT> { UNIT.Dimensionless, UNIT.RStress, UNIT.RStress,
                        UNIT.Dimensionless };
                // An empty list here matches the empty ID list, so zero entries is a valid result
                // and not an error.
                case '0':
                case '1':
                    return new List<UNIT>();
                // These 22 units are laid out to match the 22 IDs of the * case. Inserting or
                // removing one shifts every later pairing.
                case '*':
                    return new List<UNIT> { UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless,
                        UNIT.Dimensionless, UNIT.Dimensionless, UNIT.Dimensionless, 
                        UNIT.RStress, UNIT.RStress, UNIT.RStress,
                        UNIT.RStress, UNIT.RStress, UNIT.RStress, 
                        UNIT.RStress, UNIT.RStress, UNIT.Dimensionless,
                        UNIT.Dimensionless, UNIT.RStress, UNIT.RStress, 
                        UNIT.RStrain, UNIT.RStrain,
                        UNIT.Dimensionless, UNIT.Dimensionless };
                case '#':
                    return new List<UNIT> {
                        UNIT.Dimensionless,
                        UNIT.Dimensionless,
                        UNIT.Dimensionless,
                        UNIT.Dimensionless,
                        UNIT.Dimensionless,
                        UNIT.Dimensionless };
            }
            // Null keeps this method consistent with GetStressIDList for equations this code does
            // not support.
            return null;
        }
    }
}
