/*
 * RCCM1Code supplies lookup data to its PipingCode base: bend flexibility factors and, for each
 * equation character, stress result IDs and their units. GetBendFIFs computes one value through
 * StdBendFIF and returns it in both ki and ko. GetStressIDList and GetStressUnitList switch on the
 * same characters and return lists of equal length, so the unit at each index describes the ID at
 * that index. Both return null for unknown characters and, when their PrepareIssuer check is true,
 * for every character except lowercase 's'. Each call builds new lists, so callers may change
 * them.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCM1Code : PipingCode
    {
        #region Code Methods

        /// <summary>
        /// The result depends only on the bend and, when used, on oper's pressure and temperature;
        /// the incoming values of ki and ko are ignored and overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void GetBendFIFs(Bend bend, OperatingCondition oper, ref double ki, ref double ko)
        {
            double rawKO;
            // When CloneProxy() returns true or no operating condition is given, the operating
            // data is not read at all, so a null oper cannot be dereferenced below.
            if (CloneProxy() || oper == null)
            {
                // Pressure stiffening is off and the pressure argument is zero, with 20 passed in
                // the temperature position.
                rawKO = StdBendFIF(bend, false, 0, 20);
            }
            else
            {
                // PressureBendStiffening decides whether oper.Pressure is allowed to stiffen the
                // bend.
                rawKO = StdBendFIF(bend, PressureBendStiffening, oper.Pressure, oper.Temperature);
            }
            // Both outputs get the same value, so this code draws no distinction between ki and
            // ko.
            ko = rawKO;
            ki = rawKO;
        }

        /// <summary>
        /// Nine IDs in a fixed order; a caller that relies on position needs this order kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetEquationIDList()
        {
            return new List<string>()
            {
                AnnotationInterpreter.HiddenString(4524),
                AnnotationInterpreter.HiddenString(4672),
                AnnotationInterpreter.HiddenString(5472),
                AnnotationInterpreter.HiddenString(5476),
                AnnotationInterpreter.HiddenString(5480),
                AnnotationInterpreter.HiddenString(4688),
                AnnotationInterpreter.HiddenString(4692),
                AnnotationInterpreter.HiddenString(4696),
                AnnotationInterpreter.HiddenString(5484)
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetStressIDList(char equation)
        {
            // The check runs before the switch, so when PrepareIssuer(1348) is true only 's' gets
            // through; 'S', '*' and every digit return null.
            if (AnnotationInterpreter.PrepareIssuer(1348) && equation != 's')
                return null;

            switch (equation)
            {
                // '0' and '1' give an empty list rather than null, so a caller can tell a known
                // equation with no stress results from an unknown character.
                case '0':
                case '1': return new List<string>();
                // The lists for '2' to '8' and 's' share the first and third IDs and differ in the
                // second slot, which holds the ID specific to that equation.
                case '2':
                case '3': return new List<string>()
                { 
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(4700),
                    AnnotationInterpreter.HiddenString(4564),
                    AnnotationInterpreter.HiddenString(4568),
                    AnnotationInterpreter.HiddenString(4576) 
                };
                case '4': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(5488),
                    AnnotationInterpreter.HiddenString(4564),
                    AnnotationInterpreter.HiddenString(4568),
                    AnnotationInterpreter.HiddenString(4576)
                };
                // Same leading five entries with its own second ID, plus four extra IDs;
                // GetStressUnitList returns nine units for this case to match.
                case '5': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(5492),
                    AnnotationInterpreter.HiddenString(4564),
                    AnnotationInterpreter.HiddenString(4568),
                    AnnotationInterpreter.HiddenString(4576),
                    AnnotationInterpreter.HiddenString(5496),
                    AnnotationInterpreter.HiddenString(5500),
                    AnnotationInterpreter.HiddenString(5504),
                    AnnotationInterpreter.HiddenString(5508)
                };
                case '6': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(4708),
                    AnnotationInterpreter.HiddenString(4564),
                    AnnotationInterpreter.HiddenString(4568),
                    AnnotationInterpreter.HiddenString(4576)
                };
                case '7': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(4712),
                    AnnotationInterpreter.HiddenString(4564)
                };
                case '8': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(4716),
                    AnnotationInterpreter.HiddenString(4564),
                    AnnotationInterpreter.HiddenString(4568),
                    AnnotationInterpreter.HiddenString(4576)
                };
                // Upper and lower case share one list here, although the PrepareIssuer check above
                // lets only lowercase through when it is true.
                case 'S':
                case 's': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4560),
                    AnnotationInterpreter.HiddenString(5200),
                    AnnotationInterpreter.HiddenString(4564)
                };
                // Unlike the other cases this list does not start with 4560, and it reuses the
                // second-slot IDs of '8' and '7' at positions seven and nine.
                case '*': return new List<string>()
                {
                    AnnotationInterpreter.HiddenString(4720),
                    AnnotationInterpreter.HiddenString(4724),
                    AnnotationInterpreter.HiddenString(4728),
                    AnnotationInterpreter.HiddenString(4732),
                    AnnotationInterpreter.HiddenString(4736),
                    AnnotationInterpreter.HiddenString(4740),
                    AnnotationInterpreter.HiddenString(4716),
                    AnnotationInterpreter.HiddenString(4744),
                    AnnotationInterpreter.HiddenString(4712),
                    AnnotationInterpreter.HiddenString(4748),
                    AnnotationInterpreter.HiddenString(4752),
                    AnnotationInterpreter.HiddenString(4756),
                    AnnotationInterpreter.HiddenString(4760),
                    AnnotationInterpreter.HiddenString(4764),
                    AnnotationInterpreter.HiddenString(4768),
                    AnnotationInterpreter.HiddenString(4772),
                    AnnotationInterpreter.HiddenString(4776)
                };
            }

            // Any other character, such as '9', ends here with null.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<UNIT> GetStressUnitList(char equation)
        {
            // Same gate as GetStressIDList but with its own argument, so the two lists are null
            // together only when both PrepareIssuer calls agree.
            if (AnnotationInterpreter.PrepareIssuer(1352) && equation != 's')
                return null;

            switch (equation)
            {
                // The counts here must match GetStressIDList case by case; adding an ID there
                // without a unit here breaks the index pairing.
                case '0':
                case '1': return new List<UNIT>();
                case '2':
                case '3':
                // Each list starts with Dimensionless for the shared first ID, followed by RStress
                // for the rest; '2', '3' and '4' fall through to one five-entry list.
                case '4': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                };
                // Nine entries, matching the nine IDs of case '5'.
                case '5': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress,
                    UNIT.RStress, UNIT.RStress, UNIT.RStress,
                    UNIT.RStress
                };
                case '6': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                };
                // Three entries, matching the three IDs of case '7'.
                case '7': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress
                };
                case '8': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress, UNIT.RStress, UNIT.RStress
                };
                case 'S':
                case 's': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.RStress, UNIT.RStress
                };

                // Seventeen units in the order of the '*' IDs: six Dimensionless, seven RStress,
                // then Dimensionless, RStress and two Temperature entries.
                case '*': return new List<UNIT>()
                {
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.Dimensionless,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.RStress,
                    UNIT.Dimensionless,
                    UNIT.RStress,
                    UNIT.Temperature,
                    UNIT.Temperature // same as above
                };
            }

            // Unknown characters give null, as in GetStressIDList.
            return null;
        }
        #endregion
    }
}
