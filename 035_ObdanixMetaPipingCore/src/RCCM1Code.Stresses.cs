/*
 * Evaluates the RCCM1Code design-rule checks for one load case. It reads element end forces from
 * the solution and takes allowable stresses from material properties at the operating temperature.
 * For each checked element end it computes stress values and a stress ratio, prints them as a
 * table row and copies them into the stresses vector. The load case's Equation character decides
 * which SIF columns are read, which titles are written, which allowable factor applies and which
 * stress terms are formed. Two cursors move in step through the flat stresses and forces arrays,
 * so every element end, checked or not, must advance them before ExtendBranchStresses completes
 * the vector.
 */
using System;
using Obdanix.Controls;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCM1Code : PipingCode
    {
        /// <summary>
		/// Calculates maximum stress ratios (design rules) for a given load case.
		/// </summary>
		/// <param name="lc">
		/// Load case to be analyzed.
		/// </param>
		/// <param name="loadset">
		/// Index of loadset.
		/// </param>
		/// <param name="nbStresses">
		/// Number of stress values to be encoded for each element at this solution point.
		/// </param>
		/// <param name="stresses">
		/// List of stress values for selected elements. Analysis values must be assigned 
		/// by the metafile into vectors of length 'nbStresses' for each element included 
		/// within the 'Elements' property and in the corresponding order.
		/// </param>
		/// <param name="maxRatio">
		/// Maximum of all ratios.
		/// </param>
		/// <param name="maxElem">
		/// Element with maximum stress ratio.
		/// </param>
		/// <returns>
		/// Should return <c>True</c> when the calculations succeed and <c>False</c> in 
		/// case of failure.
		/// </returns>
		/// <remarks>
		/// The default behavior is to compute a vector <c>R</c> of <c>nbStresses</c> elements. 
		/// The maximum stress ratio is placed in <c>R[0]</c> and a list of stress ratios for 
		/// each of the failure modes is assigned to <c>R[1], R[2], ..., R[nbStresses-1]</c>. 
		/// On success, these values are placed into the stresses vector associated with the 
		/// selected element in the load case (see <see cref="ExtendBranchStresses(int,ref double[],bool)"/>). 
		/// On failure, this method should produce a call to <see cref="Warnings.Add"/> 
		/// with a message describing the reason for failure.
		/// </remarks>
		public override bool CalculateStresses(LoadCase lc, int loadset, int nbStresses,
            ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // Rs is refilled for each element end. Slot 0 holds the ratio, slot 1 the governing
            // stress, slot 2 the allowable, slots 3 and 4 the pressure and moment parts, and slots
            // 5 to 8 the extra checks of equation '5'.
            double[] Rs;                   //  List of stress ratios for each failure mode
            // maxRatio starts at zero and the test at the end uses >=, so the first evaluated end
            // sets maxElem even when its ratio is zero; maxElem stays null only if no end is
            // evaluated.
            maxRatio = 0;
            maxElem = null;

            // Load cases of type StressCase are rejected at once: a warning carrying the case
            // number is added and false is returned before any output is written.
            var sc = lc as StressCase;
            if (sc != null)
            {
                Warnings.Add(string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5512), sc.Number));
                return false;
            }

            // Rs has exactly nbStresses slots. Equation '5' writes up to Rs[8] and the other
            // pressure equations up to Rs[4], so a smaller nbStresses makes those writes throw.
            Rs = new double[nbStresses];

            //  Element forces of the load case
            double[] forces = new double[model.Elements.Count * 12];
            // forces holds 12 values per element, 6 per end, with the three moment components at
            // offsets 3 to 5 of each end; the tee and plain-element reads below rely on this
            // layout.
            solution.GetForces(lc.Number, loadset, ref forces);

            // Operating conditions come from the referenced static case when there is one,
            // otherwise from the load case itself if it is a StaticCase; if neither applies, st is
            // null and pressure falls to zero below.
            StaticCase st = lc.RefCase==null ? (lc as StaticCase) : lc.RefCase;

            //  Column of the primary and secondary indices
            int bIndex = 0;
            int cIndex = 3;
            // Equations '7', '8', 'S' and 's' read SIF columns 1 and 4 instead of 0 and 3. The
            // last index of SIFs picks the b1 value (bIndex) and the sif value (cIndex).
            if (lc.Equation == '7' || lc.Equation == '8' || lc.Equation == 'S' || lc.Equation == 's')
            {
                bIndex = 1;
                cIndex = 4;
            }

            double[] momC = new double[3];
            double[] momA = new double[3];
            double[] momB = new double[3];
            double[] momD = new double[3];

            // GetTeeData fills these for branch elements only: the branch and run element indices,
            // the end of each that meets the tee, and this element's own end.
            int brElem = -1, brEnd = -1, runElem = -1, runEnd = -1, ownEnd = -1;
            Element brPipe = null;
            Tee tee = null;
            // Passed to EffectiveTeeMoments to select how the tee moments are combined.
            bool algebraic = lc.IsAlgebraic;

            // Unit labels are taken once here so the column titles match the units of the values
            // printed in each row.
            string sUnit = model.OutUnits.GetUnitLabel(UNIT.RStress, 9);
            string pUnit = model.OutUnits.GetUnitLabel(UNIT.Pressure, 9);
            string mUnit = model.OutUnits.GetUnitLabel(UNIT.RMoment, 9);
            string zUnit = model.OutUnits.GetUnitLabel(UNIT.SectionModulus, 9);

            WriteHeaders(lc, false);

            // longTitle includes the pressure unit and shortTitle leaves it out; the short form
            // goes with equations '7', 'S' and 's', whose rows carry no pressure cells.
            string longTitle = string.Concat(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4620), pUnit,
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4620), mUnit,
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(424), zUnit, mUnit,
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(424), zUnit, sUnit);
            string shortTitle = string.Concat(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4620), mUnit,
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(424), zUnit, mUnit,
                Obdanix.Wrappers.AnnotationInterpreter.HiddenString(424), zUnit, sUnit);

            // The titles written here must follow the same order as the cells added per row later.
            // Equation '6' takes a different title when Edition is above 9, matching its different
            // allowable.
            switch (lc.Equation)
            {
                case '2':
                case '3':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4784));
                    Output.AddTitle(longTitle);
                    break;

                case '4':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5516));
                    Output.AddTitle(longTitle);
                    break;

                case '5':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5520));
                    Output.AddTitle(longTitle);
                    break;

                case '6':
                    if (Edition > 9)
                        Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5528));
                    else
                        Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5524));
                    Output.AddTitle(longTitle);
                    break;

                case '7':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4820));
                    Output.AddTitle(shortTitle);
                    break;

                case '8':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4824));
                    Output.AddTitle(longTitle);
                    break;

                case 'S':
                case 's':
                    Output.AddTitle(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(5532));
                    Output.AddTitle(shortTitle);
                    break;
            }

            // The empty title closes the header before WriteTitles prints it.
            Output.AddTitle();
            Output.WriteTitles();

            // These values are cached across elements. They are recomputed only when the
            // supporting element changes, and material properties only when the material or
            // temperature changes.
            Element refElem = null;
            Material mat = null;
            OperatingCondition design = null;
            double pressure = 0;
            double temp = 0;
            double Sm = 0;
            double limB = 0;

            double[] b1 = new double[2];
            double[] sif = new double[2];
            double[] endForces = new double[6];

            // lastBar indexes stresses at nbStresses values per end and two ends per element;
            // lastSol indexes forces at 12 values per element. With firstElem 3 and nbStresses 9,
            // lastBar starts at 54 and lastSol at 36.
            int lastBar = firstElem * nbStresses * 2;
            int lastSol = firstElem * 12;

            for (int e = firstElem; e <= lastElem; e++)
            {
                var E = model.Elements[e];

                // Skipped elements still flush both ends, which receive the cursors by reference,
                // so the positions of later elements stay aligned with the arrays.
                if (!IsElementChecked(E) || (int)E.Material.Type > 9)
                {
                    FlushElementStresses(E, 0, stresses, nbStresses, ref lastBar, ref lastSol);
                    FlushElementStresses(E, 1, stresses, nbStresses, ref lastBar, ref lastSol);
                    continue;
                }

                bool branch = (E is Branch);
                if (branch)
                    GetTeeData(E, out tee, out brPipe, out brElem, out runElem, out brEnd, out runEnd, out ownEnd);

                //  Operating conditions and material properties
                var supElem = model.FindSupElement(E);
                // The design condition, pressure and temperature are recomputed only when the
                // supporting element differs from the one cached in refElem.
                if (supElem != refElem)
                {
                    refElem = supElem;
                    design = ((Piping)refElem).DesignCondition ?? model.DefaultDesignCondition;

                    OperatingCondition oc = st != null ? st.GetOperatingCondition(refElem) : null;
                    // The absolute value is taken, so a negative operating pressure gives the same
                    // pressure stress as a positive one.
                    pressure = oc != null ? System.Math.Abs(oc.Pressure) : 0;
                    // Without an operating condition, the temperature is the element's room
                    // temperature, or the model default when that is not set.
                    double opTemp = oc != null ? oc.Temperature : (refElem.RoomTemperature ?? model.DefaultRoomTemperature);

                    if (mat != refElem.Material || temp != opTemp)
                    {
                        mat = refElem.Material;
                        temp = opTemp;

                        // If the first property is NaN at this temperature, a warning naming the
                        // material is added and a second property is read instead.
                        Sm = mat.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3464), temp, 0);
                        if (double.IsNaN(Sm))
                        {
                            Warnings.Add(string.Concat(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4828), mat.Name, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4832)));
                            Sm = mat.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2220), temp, 0);
                        }

                        // limB is read only for equation '6' up to edition 9, the only case whose
                        // allowable uses it. If it is missing, it falls back to 1.5 times Sm, so
                        // Sm 120 gives 180.
                        if (lc.Equation == '6' && Edition <= 9)
                        {
                            limB = mat.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2768), temp, 0);
                            if (double.IsNaN(limB))
                            {
                                Warnings.Add(string.Concat(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4836), mat.Name, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4840)));
                                limB = 1.5 * Sm;
                            }
                        }
                    }
                }

                //  Branch made of another material: keep the lowest limits
                if (branch && brPipe.Material != mat)
                {
                    // A branch of another material has its limits read at the same temperature,
                    // using the same fallbacks but without warnings.
                    double brSm = brPipe.Material.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3464), temp, 0);
                    if (double.IsNaN(brSm))
                        brSm = brPipe.Material.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2220), temp, 0);

                    double brLimB = 0;
                    if (lc.Equation == '6' && Edition <= 9)
                    {
                        brLimB = brPipe.Material.GetProperty(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2768), temp, 0);
                        if (double.IsNaN(brLimB))
                            brLimB = 1.5 * brSm;
                    }

                    // When the limits differ, the smaller ones are kept. Clearing refElem and mat
                    // makes the next element reload its own values instead of inheriting these
                    // lowered ones.
                    if (brSm != Sm || brLimB != limB)
                    {
                        Sm = System.Math.Min(Sm, brSm);
                        limB = System.Math.Min(limB, brLimB);
                        refElem = null;
                        mat = null;
                    }
                }

                //  Allowable stress
                double allow;
                // With Sm 100 the allowable is 150 for '2' and '3', 190 for '4', and 300 for '5',
                // '7', '8', 'S' and 's'. Equation '6' uses 1.35 times limB up to edition 9 and 1.9
                // times Sm after it; any other equation gets 0.
                switch (lc.Equation)
                {
                    case '2':
                    case '3':
                        allow = 1.5 * Sm;
                        break;

                    case '4':
                        allow = 1.9 * Sm;
                        break;

                    case '6':
                        allow = (Edition <= 9) ? 1.35 * limB : 1.9 * Sm;
                        break;

                    case '5':
                    case '7':
                    case '8':
                    case 'S':
                    case 's':
                        allow = 3 * Sm;
                        break;

                    default:
                        allow = 0;
                        break;
                }

                // Index 2 of the second dimension gives element-wide values, which fill slot 0,
                // while slot 1 takes the current end's values inside the loop.
                b1[0] = SIFs[e, 2, bIndex];
                sif[0] = SIFs[e, 2, cIndex];

                for (int end = 0; end < 2; end++)
                {
                    b1[1] = SIFs[e, end, bIndex];
                    sif[1] = SIFs[e, end, cIndex];
                    double Z1 = Z[e, end];
                    double dot = Dot[e, end];

                    // For a reducer with column 3 in use, the element-wide sif is divided by the
                    // DotCorrection of the current end's section, Section for end 0 and Section2
                    // for end 1.
                    if (cIndex == 3 && E is Reducer red)
                    {
                        PipeSection sec = (end == 0) ? red.Section : red.Section2;
                        double corr = DotCorrection(sec.Diameter, sec.Thickness, red.Material, design);
                        sif[0] = SIFs[e, 2, 3] / corr;
                    }

                    double sifBr = 0, zBr = 0, momBr = 0;
                    double M;

                    if (branch)
                    {
                        // A branch end with a zero sif is flushed instead of evaluated. The
                        // continue skips the cursor advance further down, so the flush must move
                        // the cursors itself.
                        if (sif[1] == 0)
                        {
                            FlushElementStresses(E, end, stresses, nbStresses, ref lastBar, ref lastSol);
                            continue;
                        }

                        // The branch adds its own sif, Z and moment term, and dot takes the larger
                        // of the two elements' values.
                        sifBr = SIFs[brElem, brEnd, cIndex];
                        zBr = Z[brElem, brEnd];
                        dot = System.Math.Max(dot, Dot[brElem, brEnd]);

                        // The moments at the branch end, the run end, the current cursor position
                        // and this element's own tee end are each copied from offset element*12 +
                        // end*6 + 3. EffectiveTeeMoments then gives the branch moment momBr and
                        // the moment M.
                        Array.Copy(forces, brElem * 12 + brEnd * 6 + 3, momA, 0, 3);
                        Array.Copy(forces, runElem * 12 + runEnd * 6 + 3, momB, 0, 3);
                        Array.Copy(forces, lastSol + 3, momC, 0, 3);
                        Array.Copy(forces, e * 12 + ownEnd * 6 + 3, momD, 0, 3);

                        EffectiveTeeMoments(algebraic, tee.Angle, brEnd, runEnd, sifBr, zBr, sif[1], Z1,
                            momA, momB, momC, momD, out momBr, out M);
                    }
                    else
                    {
                        // A plain element takes the six end forces at the cursor, and
                        // ResultantMoment reduces them to the single moment M.
                        Array.Copy(forces, lastSol, endForces, 0, 6);
                        M = ResultantMoment(endForces);
                    }

                    WriteElementDescription(E, end);

                    // Rs is reused for every end and the governing search compares against Rs[1],
                    // so it is cleared first. Equations not handled below leave it all zero.
                    for (int k = 0; k < nbStresses; k++)
                        Rs[k] = 0;

                    char equ = lc.Equation;

                    // Moment-only check: the larger sif times M over Z1, plus the branch term. For
                    // example sif 2, M 1000 and Z1 50 give 40; against an allowable of 300 the
                    // ratio is about 0.133.
                    if (equ == '7' || equ == 'S' || equ == 's')
                    {
                        Rs[1] = System.Math.Max(sif[0], sif[1]) * M / Z1;
                        if (branch)
                            Rs[1] += sifBr * momBr / zBr;

                        Rs[2] = allow;
                        Rs[0] = Rs[1] / Rs[2];

                        Output.AddCell(M, UNIT.RMoment, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(340));
                        Output.AddCell((object)System.Math.Max(sif[0], sif[1]), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                        Output.AddCell(Z1, UNIT.SectionModulus, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));

                        if (branch)
                        {
                            Output.AddCell(momBr, UNIT.RMoment, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sifBr, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(zBr, UNIT.SectionModulus, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        }
                        else
                            Output.AddCell(27);
                    }
                    else if (equ == '2' || equ == '3' || equ == '4' || equ == '5' || equ == '6' || equ == '8')
                    {
                        //  Governing combination of pressure and moment stresses
                        int gov = 0;
                        // Both sif slots are tried and a zero one is skipped. The largest Sp plus
                        // Sb is kept, with its parts in Rs[3] and Rs[4], and gov records which
                        // slot's b1 and sif get printed. For example b1 0.5, dot 1 and pressure 10
                        // give Sp 5, and sif 2, M 1000 and Z1 50 give Sb 40, so the total is 45;
                        // with an allowable of 190 the ratio is about 0.237.
                        for (int ix = 0; ix < 2; ix++)
                        {
                            if (sif[ix] == 0)
                                continue;

                            double Sp = b1[ix] * dot * pressure;
                            double Sb = sif[ix] * M / Z1;
                            if (branch)
                                Sb += sifBr * momBr / zBr;

                            double Stot = Sp + Sb;
                            if (Stot > Rs[1])
                            {
                                gov = ix;
                                Rs[1] = Stot;
                                Rs[3] = Sp;
                                Rs[4] = Sb;
                            }
                        }

                        Rs[2] = allow;
                        Rs[0] = Rs[1] / Rs[2];

                        Output.AddCell(pressure, UNIT.Pressure, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell((object)b1[gov], Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                        Output.AddCell((object)dot, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                        Output.AddCell(M, UNIT.RMoment, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(340));
                        Output.AddCell((object)sif[gov], Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                        Output.AddCell(Z1, UNIT.SectionModulus, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));

                        if (branch)
                        {
                            Output.AddCell(momBr, UNIT.RMoment, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(340));
                            Output.AddCell((object)sifBr, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                            Output.AddCell(zBr, UNIT.SectionModulus, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        }
                        else
                            Output.AddCell(27);

                        Output.AddCell(Rs[3], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Rs[4], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));

                        // Equation '5' prints its stress and allowable here, before its extra
                        // checks, so the common cells added later are skipped for it.
                        if (lc.Equation == '5')
                        {
                            Output.AddCell(Rs[1], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(Rs[2], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));

                            // The extra moment check runs only when dot times pressure is at most
                            // Sm. It compares the moment stress with 2.5 times Sm and can raise
                            // Rs[0]; for example Sm 100 and dot times pressure 80 give a limit of
                            // 250.
                            if (dot * pressure <= Sm)
                            {
                                Rs[5] = System.Math.Max(sif[0], sif[1]) * M / Z1;
                                if (branch)
                                    Rs[5] += sifBr * momBr / zBr;

                                Rs[6] = 2.5 * Sm;
                                Rs[0] = System.Math.Max(Rs[0], Rs[5] / Rs[6]);
                                Output.AddCell(Rs[5], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                                Output.AddCell(Rs[6], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                            }
                            else
                                Output.AddCell(18);

                            // The pressure term is always checked for equation '5' against 2 times
                            // Sm. For example 80 against 200 gives 0.4, and Rs[0] becomes the
                            // largest of the three ratios.
                            Rs[7] = dot * pressure;
                            Rs[8] = 2 * Sm;
                            Rs[0] = System.Math.Max(Rs[0], Rs[7] / Rs[8]);
                            Output.AddCell(Rs[7], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell(Rs[8], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                            Output.AddCell((object)Rs[0], Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                        }
                    }

                    // The whole Rs vector is stored for this end, then the cursors move on by one
                    // end: nbStresses values in stresses and 6 in forces.
                    Array.Copy(Rs, 0, stresses, lastBar, nbStresses);
                    lastBar += nbStresses;
                    lastSol += 6;

                    if (lc.Equation != '5')
                    {
                        Output.AddCell(Rs[1], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell(Rs[2], UNIT.RStress, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(404));
                        Output.AddCell((object)Rs[0], Obdanix.Wrappers.AnnotationInterpreter.HiddenString(408));
                    }

                    Output.WriteCells();

                    // Because the test is >=, when ratios are equal the later element end wins.
                    if (Rs[0] >= maxRatio)
                    {
                        maxRatio = Rs[0];
                        maxElem = E;
                    }
                }
            }

            // Once every end has been written in order, ExtendBranchStresses is called on the
            // filled vector.
            ExtendBranchStresses(nbStresses, ref stresses, true);

            return true;
        }
    }
}
