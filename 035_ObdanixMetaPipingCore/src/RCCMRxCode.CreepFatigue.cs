/*
 * Computes creep-fatigue usage: it orders the cyclic combinations of each data row by a derived
 * key, walks the chosen combinations while using up cycle counts per load set and per thermal
 * case, writes per-element criterion tables, and decides whether creep can be treated as
 * negligible. The NegligibleCreep flag sets the item layout that the first two methods share: one
 * item per data row when it is set, and three items per row otherwise, so an item index splits as
 * row = index / 3 and variant = index % 3. Cycle bookkeeping lives in local arrays indexed by load
 * set and in a copy of the thermal-case counts, so each call starts again from the counts the
 * caller passes in. Output is built through the shared Output object by adding titles or cells and
 * then writing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCMRxCode : PipingCode
    {
        /// <summary>
        /// Fills cyclicOrder with item indices sorted by ascending key. Keys are written from slot
        /// zero, so cyclicOrder needs at least elemCount entries when NegligibleCreep is set and 3
        /// * elemCount otherwise; any extra slots keep a key of zero. Array.Sort moves cyclicOrder
        /// along with the keys, so cyclicOrder[0] ends up as the index of the smallest key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SortCyclicEquivalents(double[,] data, int[] cyclicOrder)
        {
            var elemCount = data.GetLength(0);
            var nbItem = cyclicOrder.Length;
            var cyclicEquiv = new double[nbItem];

            // The identity order is needed because Array.Sort only permutes the indices it is
            // given alongside the keys.
            for (var i = 0; i < nbItem; i++) cyclicOrder[i] = i;

            if (NegligibleCreep)
            {
                // With negligible creep the key is column 9 of each row, one item per row.
                for (var i = 0; i < elemCount; i++) cyclicEquiv[i] = data[i, 9];
            }
            else
            {
                var index = 0;
                for (var i = 0; i < elemCount; i++)
                {
                    // For variants 0 and 1 the key is x / (1 + x * s) - e, with x, s and e read
                    // through creepCycleColumns, serializerSpecification and creepStrainColumns.
                    // For example, x = 100, s = 0.01 and e = 0.5 give 100 / 2 - 0.5 = 49.5.
                    for (var j = 0; j < 2; j++)
                        cyclicEquiv[index + j] = data[i, creepCycleColumns[j]] /
                            (1 + data[i, creepCycleColumns[j]] * data[i, serializerSpecification[j]]) - data[i, creepStrainColumns[j]];

                    // Variant 2 is column 9 minus column 8, and index advances by 3, so row i owns
                    // items 3i, 3i+1 and 3i+2.
                    cyclicEquiv[index + 2] = data[i, 9] - data[i, 8];
                    index += 3;
                }
            }

            // Keys end up ascending, and Array.Sort is unstable, so equal keys keep no particular
            // order.
            Array.Sort(cyclicEquiv, cyclicOrder);
        }

        /// <summary>
        /// Walks nbUsed in its given order. Each combination gets as many cycles as both load sets
        /// still allow, and in creep mode also as many as its thermal case and the transitions
        /// allow; those cycles are then deducted, so later combinations see fewer. totalDemand sums
        /// cyc / allowable cycles, and totalAmount sums cyc times the per-cycle column for variants
        /// 0 and 1. totalConsumedFatigue comes from material.FatigueCreepCheck only when creep is
        /// not negligible and stays 0 otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateCreepFatigueUsage(bool writeInfo, double[,] data, int[] cyclicOrder, int[] nbUsed, RCCMRxMaterial material, List<StateTransition> initialTransition, Dictionary<StaticCase, int> nbThermal,
            out double totalDemand, out double totalAmount, out double totalConsumedFatigue)
        {
            // The transitions are copied into a local list of clones, and that list is what
            // GetNbCyclesBetweenStates receives, so initialTransition as a list is left untouched.
            var transition = new List<StateTransition>();
            foreach (var tt in initialTransition) transition.Add(tt.Clone());
            Dictionary<StaticCase, int> r_Dpf1_stat;
            // Holds the cycles still available per thermal case. It can stay null with negligible
            // creep because only variants 0 and 1 read it, and those variants occur only when
            // creep is not negligible.
            if (NegligibleCreep) r_Dpf1_stat = null;
            else r_Dpf1_stat = new Dictionary<StaticCase, int>(nbThermal);

            var nbSets = model.LoadSets.Count;
            var nbItem = nbUsed.Length;
            var nbCyc = new int[nbSets];
            var nbk = new int[nbSets];
            var nbj = new int[nbSets];

            for (var i = 0; i < model.LoadSets.Count; i++)
            {
                nbCyc[i] = model.LoadSets[i].NbCycles;

                // For a flagged load set, Flag - 1 selects the group of three entries 3j..3j+2 of
                // cyclicOrder, and nbk gets NbCycles times the largest of them. For example,
                // NbCycles 10 with entries 4, 7 and 2 gives nbk = 70, the budget used when both
                // sets of a pair share that flag.
                if (model.LoadSets[i].Flag != 0)
                {
                    var j = model.LoadSets[i].Flag - 1;
                    var maxNbOc = Math.Max (cyclicOrder[3*j], Math.Max (cyclicOrder[3*j+1], cyclicOrder[3*j+2]));
                    nbk[i] = nbCyc[i] * maxNbOc;
                }

                // nbj counts the cycles charged to each load set through its thermal case.
                nbj[i] = 0;
            }

            if (writeInfo)
            {
                Output.RemoveTiles(4);
                Output.AddTitle("Table 3-2000-1");
                Output.AddTitle("Référence 2620");
                Output.AddTitle();

                if (NegligibleCreep)
                {
                    Output.AddTitle("Condition des amplitudes prise comme étant les contraintes" +
                        " équivalentes (3-200-G3000)");
                    Output.AddTitle("Sélection N suivant t pour le tableau 3-2000-3");
                    Output.AddTitle("Séquence considérée");
                }
                else
                {
                    Output.AddTitle("Combinaison séquences amortissement normal" +
                        " et amortissement faible  (3-200-G3300)");
                    Output.AddTitle("Sélection N suivant t°max de fluage pour le tableau 3-2000-3");
                    Output.AddTitle("Sélection N suivant delta t° pour les critères de rochet");
                }

                Output.WriteTitles();
            }

            // Fatigue Check Begin
            totalDemand = 0.0;
            totalAmount = 0.0;
            totalConsumedFatigue = 0.0;

            // évaluation du coef rochet rcc-m nouvelle version à exclure
            for (var c = 0; c < nbItem; c++)
            {
                int c_elem, j;

                // In negligible mode nbUsed holds row indices and every item is variant 2.
                // Otherwise an item index splits into row and variant, so 7 gives row 2, variant
                // 1.
                if (NegligibleCreep)
                {
                    c_elem = nbUsed[c];
                    j = 2;
                }
                else { c_elem = nbUsed[c] / 3; j = nbUsed[c] % 3; }


                // Rows marked -1 in column 0 are skipped.
                if (data[c_elem, 0] == -1) continue;
                var currentImp = j == 2 ? data[c_elem, 9] : data[c_elem, creepCycleColumns[j]];
                // A zero allowable is skipped, which also keeps cyc / currentImp from dividing by
                // zero.
                if (currentImp == 0) continue;
                var currentStat = j == 2 ? data[c_elem, 8] : data[c_elem, creepStrainColumns[j]];

                // Columns 0 and 1 hold the two load set indices of the pair.
                var k1 = (int)data[c_elem, 0]; var k2 = (int)data[c_elem, 1];
                var f1 = model.LoadSets[k1].Flag; var f2 = model.LoadSets[k2].Flag;
                int nb1, nb2, cyc;
                StaticCase thermalKey = null; var l_chosenMax = -1; var l_other = -1;
                // A pair of distinct load sets sharing the same non-zero flag draws on the nbk
                // budgets. Every other pair draws on nbCyc and, for variants 0 and 1, on the
                // thermal and transition limits as well.
                if (f1 != 0 && f2 == f1 && k2 != k1)
                {
                    nb1 = nbk[k1]; nb2 = nbk[k2];
                    cyc = Math.Min(nb1, nb2);
                    if (cyc == 0) continue;
                }
                else
                {
                    nb1 = nbCyc[k1]; nb2 = nbCyc[k2];
                    cyc = Math.Min(nb1, nb2); if (cyc == 0) continue;
                    var t1 = model.LoadSets[k1].PressureCase;
                    var t2 = model.LoadSets[k2].PressureCase;
                    if (j != 2)
                    {
                        // Variant 0 ties the combination to k1's pressure case and variant 1 to
                        // k2's; the situation of the other set is then used to find cycles already
                        // charged.
                        l_chosenMax = j == 0 ? k1 : k2;
                        l_other = j == 0 ? k2 : k1;
                        thermalKey = j == 0 ? t1 : t2;

                        {
                            // Caps the count by the cycles left for this thermal case. The lookup
                            // requires thermalKey to be a key of nbThermal.
                            var nbAvail = r_Dpf1_stat[thermalKey];
                            cyc = Math.Min(cyc, nbAvail); if (cyc == 0) continue;
                        }

                        var l_stat = model.LoadSets[l_other].Situation;

                        {
                            // Finds the first load set with the other set's situation and the same
                            // thermal case object, and takes the cycles already charged to it
                            // through nbj. The other set's NbCycles minus that is a further cap,
                            // so NbCycles 50 with 20 already charged leaves at most 30.
                            var usedThermal = 0;
                            for (var l = 0; l < model.LoadSets.Count; l++)
                            {
                                var r = model.LoadSets[l];
                                if (r.Situation != l_stat) continue;
                                if (!ReferenceEquals(r.PressureCase, thermalKey)) continue;
                                usedThermal = nbj[l];
                                break;
                            }

                            var nbAvail = model.LoadSets[l_other].NbCycles - usedThermal;
                            cyc = Math.Min(cyc, nbAvail); if (cyc == 0) continue;
                        }
                    }

                    // When the two pressure cases are different objects, the count is replaced by
                    // what GetNbCyclesBetweenStates returns for t1 to t2 under the current cap.
                    if (!ReferenceEquals(t1, t2))
                    { cyc = GetNbCyclesBetweenStates(transition, t1, t2, cyc); if (cyc == 0) continue; }

                    // The thermal budget and the chosen set's nbj are charged only after every cap
                    // has passed, so a skipped combination consumes nothing.
                    if (j != 2)
                    {
                        r_Dpf1_stat[thermalKey] -= cyc;
                        nbj[l_chosenMax] += cyc;
                    }
                }

                if (writeInfo)
                {
                    // The first row shows the 1-based load set numbers, columns 3 and 4, the
                    // strain, both available counts, the cycles used, the allowable and their
                    // ratio. It then shows either the thermal case number, its duration divided by
                    // its count in nbThermal and cyc times the per-cycle column, or AddCell(30) in
                    // their place.
                    Output.AddCell(string.Format(Strings.ConversionToC1, k1 + 1) + Strings.Separator + string.Format(Strings.ConversionToC1, k2 + 1) + Strings.Separator);
                    Output.AddCell(data[c_elem, 3], UNIT.RStress, Strings.Separator);
                    Output.AddCell(data[c_elem, 4], UNIT.RStress, Strings.Separator);
                    Output.AddCell(currentStat, UNIT.RStrain, Strings.Separator);
                    Output.AddCell(nb1, Strings.Separator); Output.AddCell(nb2, Strings.Separator); Output.AddCell(cyc, Strings.Separator);
                    Output.AddCell(FormatCycle(currentImp)); Output.AddCell(cyc / currentImp, Strings.Separator);

                    if (j != 2 && thermalKey != null)
                    {
                        Output.AddCell(thermalKey.Number, Strings.Separator);
                        Output.AddCell(thermalKey.Duration / nbThermal[thermalKey], Strings.Separator);
                        Output.AddCell(cyc * data[c_elem, serializerSpecification[j]], Strings.Separator);
                    }
                    else Output.AddCell(30);

                    if (f1 != 0 && f2 == f1 && k1 != k2) Output.AddCell(string.Format(Strings.ConversionToS3, f1));
                    Output.WriteCells();

                    // The second row shows the cycles each set has left after this combination.
                    Output.AddCell(40);
                    Output.AddCell(nb1 - cyc, Strings.Separator);
                    Output.AddCell(nb2 - cyc, Strings.Separator);
                    Output.WriteCells();
                }

                // For example, cyc = 10 against currentImp = 1000 adds 0.01. The int is promoted,
                // so this is a real division.
                totalDemand += cyc / currentImp;
                if (j != 2) totalAmount += cyc * data[c_elem, serializerSpecification[j]];

                if (f1 != 0) nbk[k1] -= cyc; // Rule of using max cycle from transferring point is used only once
                if (f2 != 0 && k2 != k1) nbk[k2] -= cyc; // Rule of using max cycle from transferring point is used only once

                // For same-flag pairs the nbk leftovers move into nbCyc and nbk is zeroed, so
                // later same-flag pairs of these sets get no cycles while other pairs use the
                // leftovers. For example, nbk values of 70 and 40 with cyc 40 leave nbCyc at 30
                // and 0.
                if (f1 != 0 && f2 == f1 && k1 != k2)
                {
                    nbCyc[k1] = nbk[k1]; nbCyc[k2] = nbk[k2]; nbk[k1] = 0; nbk[k2] = 0;
                }
                else
                {
                    // Otherwise both sets lose the cycles used, and only once when k1 and k2 are
                    // the same set.
                    nbCyc[k1] -= cyc;
                    if (k2 != k1) nbCyc[k2] -= cyc;
                }
            }

            // In negligible mode only the summed ratio is reported, and totalConsumedFatigue stays
            // 0.
            if (NegligibleCreep)
            {
                if (writeInfo)
                {
                    Output.WriteLine("C) Evaluation du coefficient rochet (uniquement 3-2000 fatigue)");
                    Output.WriteLine("CFbar126 =" + string.Format(Strings.ConversionToS3, totalDemand));
                }
            }
            else
            {
                totalConsumedFatigue = material.FatigueCreepCheck(totalDemand, totalAmount);

                if (writeInfo)
                {
                    Output.WriteLine("C) Evaluation du coefficient de fatigue-fluage RCC-MRx");
                    Output.WriteLine("U =" + string.Format(Strings.ConversionToS3, totalDemand));
                    Output.WriteLine("Facc =" + string.Format(Strings.ConversionToS3, totalAmount));
                    Output.WriteLine();

                    Output.WriteLine("CFbar126fat =" + string.Format(Strings.ConversionToS3, totalConsumedFatigue));

                    // Any thermal case with cycles left over adds a footnote to the report.
                    if (r_Dpf1_stat.Any(item => item.Value != 0)) { Output.WriteLine(); Output.WriteLine("* non pris en compte Dpf1 insuffisant"); }
                }
            }
        }

        /// <summary>
        /// Writes a title block chosen by NegligibleCreep, then one row per end of each element
        /// from firstElem to lastElem. Each element end reads a block of cyclicCount values
        /// starting at (i * 2 + end) * cyclicCount, so element 3, end 1 with cyclicCount 22 starts
        /// at 154. Entries 1 to 4, 14, 15, 20 and 21 are compared with 1, and a value above 1 puts
        /// Strings.Error in the flag cell. Blocks need 14 entries, or 22 when creep is not
        /// negligible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteCreepFatigueCriterion(double[] cyclicEquiv, int cyclicCount)
        {
            Output.RemoveTiles(0);
            Output.AddTitle("Critére de vérification du coefficient de fatigue sous fatigue-fluage");
            Output.AddTitle();
            Output.AddTitle("élement" + Strings.Separator + "Loi de comp." + model.OutUnits.GetUnitLabel(UNIT.RStress) + " à chaud " +
                "Mat." + "SS/SPS/SpA.H" + Strings.Separator + "SS/SPS/SpA.H" + Strings.Separator + "PS, séisme" + Strings.Separator + "PS, séisme" + Strings.Separator + "Voir(3)" + Strings.Separator + "Voir(6)" + Strings.Separator + "Voir(5)" + "à 20*C  ksi " + model.OutUnits.GetUnitLabel(UNIT.RStrain));
            Output.AddTitle();

            if (NegligibleCreep)
            {
                Output.AddTitle("Coefficient" + Strings.Separator + "combinaison endomm. rapide" + Strings.Separator + "U=" + Strings.Separator +
                    "Critere" + Strings.Separator + "combinaison fatigue" + Strings.Separator + "Criteres pour la");
                Output.AddTitle("rochet" + Strings.Separator + "CU/C1 (3-200-G3000)" + Strings.Separator + "CF1bar126 =" + Strings.Separator + "C.F. (3-2000-3)" + Strings.Separator + "W/WO = CF1(writeInfo6/CFbar126)");
            }
            else
            {
                Output.AddTitle("Coefficient" + Strings.Separator
                    + "combinaison endomm. rapide" + Strings.Separator + "U=" + Strings.Separator
                    + "Critere Dmex(T)" + Strings.Separator + "combinaison endomm. lente" + Strings.Separator + "Critere" + Strings.Separator + "combinaison fatigue" + Strings.Separator + "Criteres pour la");

                Output.AddTitle("rochet" + Strings.Separator + "CU/C1 (3-200-G3000)" + Strings.Separator
                    + "Dpf1 (Dpf3) min %" + Strings.Separator + "Dpf1/(Dpf1+Dpf3)=" + Strings.Separator + "CF1 =C.F. (3-2000-3)" + Strings.Separator + "Dpf1/Mmax" + Strings.Separator + "CF1f=CF1(Mmax/(Dpf1+Dpf3))" + Strings.Separator
                    + "CFbar126=" + Strings.Separator + "CD=" + Strings.Separator + "W/WO = CF1(writeInfo7/CFbar126)");
            }

            Output.WriteTitles();

            for (var i = firstElem; i <= lastElem; i++)
            {
                var elem = model.Elements[i];
                // Elements that fail IsElementChecked, or whose material type is not RCCMRx, get
                // only their description and no values.
                var followRcc = IsElementChecked(elem) && elem.Material.Type == MaterialType.RCCMRx; // Masked element or inconsistent material

                for (var end = 0; end < 2; end++)
                {
                    var index = (i * 2 + end) * cyclicCount;
                    WriteElementDescription(elem, end);

                    if (followRcc)
                    {
                        Output.AddCell(cyclicEquiv[index + 5], Strings.TinyNumber);
                        Output.AddCell(cyclicEquiv[index + 1] > 1 ? Strings.Error : Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 6], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 7], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 8], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 9], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 2] > 1 ? Strings.Error : Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 10], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 3] > 1 ? Strings.Error : Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 11], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 12], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 13], UNIT.RStress, Strings.Separator);
                        Output.AddCell(cyclicEquiv[index + 4], Strings.TinyNumber);
                        Output.AddCell(cyclicEquiv[index + 4] > 1 ? Strings.Error : Strings.Separator);

                        if (!NegligibleCreep)
                        {
                            Output.AddCell(cyclicEquiv[index + 16], UNIT.RStress, Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 17], UNIT.RStress, Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 18], UNIT.RStrain, Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 14] > 1 ? Strings.Error : Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 19], UNIT.RStrain, Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 15] > 1 ? Strings.Error : Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 20], Strings.TinyNumber);
                            Output.AddCell(cyclicEquiv[index + 20] > 1 ? Strings.Error : Strings.Separator);
                            Output.AddCell(cyclicEquiv[index + 21], Strings.TinyNumber);
                            Output.AddCell(cyclicEquiv[index + 21] > 1 ? Strings.Error : Strings.Separator);
                        }
                    }

                    Output.WriteCells();
                }
            }
        }

        /// <summary>
        /// Returns false when any checked element with an RCCMRx material sums duration / allowable
        /// creep duration above 1 over the thermal static cases at or above its creep temperature.
        /// For example, 500 h and 300 h against 1000 h each sum to 0.8, while 700 h and 400 h sum
        /// to 1.1 and give false. A material with EpsDpf1 of zero stops that element's sum, and
        /// once such a material is found the result is forced to true with one warning per
        /// material.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CheckNegligibleCreep()
        {
            var result = true;

            // When no static case has ThermalExpansion set, creep is treated as negligible
            // without looking at any material.
            if (model.StaticCases.All(item => !item.ThermalExpansion))
                return true; // default behavior

            var criticalMaterials = new HashSet<RCCMRxMaterial>();
            foreach (var item in model.Elements)
            {
                if (!IsElementChecked(item)) continue;  // don't check masked elements
                if (item.Material.Type != MaterialType.RCCMRx) continue;  // don't check element with inconsistent material
                var material = (RCCMRxMaterial)item.Material;
                var creepTemperature = material.CreepTemperature;

                var totalChoc = 0.0;
                foreach (var stat in model.StaticCases)
                {
                    if (!stat.ThermalExpansion) continue;

                    var duration = stat.Duration;
                    // Zero-duration cases add nothing and are skipped.
                    if (duration == 0) continue;

                    var condition = stat.GetOperatingCondition(item);
                    // Cases with no operating condition for this element are skipped.
                    if (condition == null) continue;

                    var temperature = condition.Temperature;
                    if (temperature < creepTemperature) continue;

                    if (material.EpsDpf1 == 0)
                    {
                        criticalMaterials.Add(material);
                        break;
                    }

                    var maxLoading = material.GetCreepDuration(temperature);

                    totalChoc += duration / maxLoading;
                }

                // result only moves to false here and never back to true inside the loop.
                if (totalChoc > 1.0) result = false;
            }

            // Any critical material overrides the duration test and forces the result to true.
            if (criticalMaterials.Count > 0)
            {
                result = true;
                foreach (var material in criticalMaterials)
                    Warnings.Add("Dpf Equation 3-2134-6 not satisfied for material : " + material.Name + "(Dpf1 > 0 => Dpf1 = 0 to respect the hypothesis of negligible creep)");
            }
            return result;
        }
    }
}
