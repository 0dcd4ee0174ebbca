using Obdanix;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Windows;
using Obdanix.Controls;
using Obdanix.Helper;

using Newtonsoft.Json;
using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCMRxCode : PipingCode
    {
        #region Pipe Stress Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Calculates parameters allowing to solve implicit equation 4.F.2‑6 determining Δεpl,fl.
        /// Calculates strain in elastic followup (fl) analyses.
        /// (all entering parameters and output values are used as absolute values) 
        /// </summary>
        /// <param name="material"> refer to RCC‑M F 4111 for creep calculations.</param>
        /// <param name="Tmax"> Tmax is the maximum temperature between two analyzed consecutive Load Sets </param>
        /// <param name="Thold"> Thold is the maximum temperature at which a hold time is observed </param>
        /// <param name="thold">t hold is the longest duration of a stabilized operating period at an elevated temperature </param>
        /// <param name="pmax">p max is the corresponding internal pressure </param>
        /// <param name="DepsPl">‖ΔϵPl‖ is the value of ‖ΔϵPl‖ determined from a preceding stabilized operating period at a 
        /// higher temperature, or from a preceding decrease in temperature under the same internal pressure load </param>
        /// <param name="DP"> ΔP is the difference between pmax and the internal pressure at the end of the preceding operating period </param>
        /// <param name="rrmax"> rr max is the maximum stress range between two analyzed consecutive Load Sets </param>
        /// <param name="sigmak"> σk is a characteristic stress in the strain-hardening range </param>
        /// <param name="DepsPlFl">‖ΔϵPl,fl‖ is the increment in equivalent plastic strain applicable to the operating period 
        /// under consideration, unless verification (d) above has proved non-accumulation of plastic strains </param>
        /// <param name="WA"> corresponds to the second term (termed WA) in the right-hand side of 
        /// the equation; it represents the recoverable part of the equivalent creep strain </param>
        protected void CalculateCreepStrain(RCCMRxMaterial material, double Tmax,
                    double Thold, double thold, double pmax, double DepsPl, double DP, double rrmax, out double sigmak, out double DepsPlFl, out double WA)
        {
            double sigmac, K, Ks, DbTmax;
            double DepsPlel;
            sigmac = material.GetCyclicStress(Tmax, DepsPl);
            K = material.GetProperty("hIG jNCC", Thold);

            // The second argument to GetKs is sigmac / (2K), built from the cyclic stress at Tmax
            // and the property K read at Thold.
            Ks = material.GetKs(Thold, sigmac / (2 * K));
            DbTmax = sigmac - DP;

            // sigmak is the pressure plus the secondary stress Ks·(sigmac − ΔP). The relaxation
            // branch is given only the secondary part, while the branch without relaxation is
            // given the full sigmak.
            sigmak = pmax + Ks * DbTmax;
            if (model.RB3662_Relaxation)
                CalculateStrainWithRelaxation(material, Thold, rrmax, thold, pmax, Ks * DbTmax, out DepsPlel, out WA);
            else
                CalculateStrainWithoutRelaxation(material, Thold, thold, sigmak, out DepsPlel, out WA);
            // The creep increment found for the hold period is added on top of the strain carried
            // over from the preceding period.
            DepsPlFl = DepsPl + DepsPlel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Calculates parameters allowing to solve implicit equation 4.F.2‑6 determining Δεpl,fl.
        /// Calculates strain in elastic followup (fl) analyses.
        /// (all entering parameters and output values are used as absolute values) 
        /// </summary>
        /// <param name="material"> refer to RCC‑M F 4111 for creep calculations.</param>
        /// <param name="Tmax"> Tmax is the maximum temperature between two analyzed consecutive Load Sets </param>
        /// <param name="Thold"> Thold is the maximum temperature at which a hold time is observed </param>
        /// <param name="thold">t hold is the longest duration of a stabilized operating period at an elevated temperature </param>
        /// <param name="pmax">p max is the corresponding internal pressure </param>
        /// <param name="DepsPl">‖ΔϵPl‖ is the value of ‖ΔϵPl‖ determined from a preceding stabilized operating period at a 
        /// higher temperature, or from a preceding decrease in temperature under the same internal pressure load </param>
        /// <param name="DP"> ΔP is the difference between pmax and the internal pressure at the end of the preceding operating period </param>
        /// <param name="rrmax"> rr max is the maximum stress range between two analyzed consecutive Load Sets </param>
        /// <param name="sigmak"> σk is a characteristic stress in the strain-hardening range </param>
        /// <param name="DepsPlFl">‖ΔϵPl,fl‖ is the increment in equivalent plastic strain applicable to the operating period 
        /// under consideration, unless verification (d) above has proved non-accumulation of plastic strains </param>
        /// <param name="WA"> corresponds to the second term (termed WA) in the right-hand side of 
        /// the equation; it represents the recoverable part of the equivalent creep strain </param>
        protected void CalculateCreepStrainAlt(RCCMRxMaterial material, double Tmax,
            double Thold, double thold, double pmax, double DepsPl, double DP, double rrmax, double Snmj, double Spmj, double Snjj, double Spjj, out double sigmak, out double DepsPlFl, out double WA)
        {
            double sigmac, K, Ks, DbTmax, de1, de2, epsA, epsB, SA, sigmaA;
            double DepsPlel;
            sigmac = material.GetCyclicStress(Tmax, DepsPl);
            K = material.GetProperty("hIG jNCC", Thold);

            Ks = material.GetKs(Thold, sigmac / (2 * K));
            DbTmax = sigmac - DP;

            double E = material.GetProperty("e1o3A sMKC", Tmax);

            de1 = 2 * (1 + material.Poisson) * Spjj / (3 * E);
            de2 = 2 * (1 + material.Poisson) * Spmj / (3 * E);

            double param1, param2;
            material.GetCyclicCoefficients(Tmax, out param1, out param2);
            double param3 = PlasticStrain(DP, param1, param2);

            double Kn = material.GetKn(Tmax, Spjj);

            double Ke1 = material.GetKe(Tmax, Snmj);
            double Ke2 = material.GetKe(Tmax, Snjj);

            // epsA and epsB are two strain estimates built from the elastic strains de1 and de2,
            // each scaled by 2(1+ν)/(3E), plus the Ke and Kn corrections and param3.
            epsA = de2 + (Ke1 - 1) * de2 + (Kn - 1) * de1 + param3;
            epsB = de1 - de2 + (Ke2 - 1) * de1 + (Kn - 1) * de1 + param3;
            sigmaA = material.GetCyclicStress(Tmax, epsA);
            SA = Ks * (sigmaA - DP);
            double Sr = Ks * DbTmax - Spmj;

            // The larger of the two secondary stresses SA and Sr decides the result, and a
            // negative value is clamped to zero, so sigmak is never below pmax.
            double Sij = Math.Max(SA, Sr);
            if (Sij < 0)
                Sij = 0;

            sigmak = pmax + Sij;
            if (model.RB3662_Relaxation)
                CalculateStrainWithRelaxation(material, Thold, rrmax, thold, pmax, Sij, out DepsPlel, out WA);
            else
                CalculateStrainWithoutRelaxation(material, Thold, thold, sigmak, out DepsPlel, out WA);

            // The strain estimate chosen matches whichever stress won above: epsA goes with SA and
            // epsB with Sr. When SA equals Sr, epsB is used.
            double sij = SA > Sr ? epsA : epsB;

            // Unlike CalculateCreepStrain, the result is never smaller than the incoming DepsPl.
            DepsPlFl = Math.Max(sij + DepsPlel, DepsPl);

        }

        /// <summary>
        /// Define transitions between load sets.
        /// Define states of system, and number of occurences of each state.
        /// </summary>
        /// <param name="stateTransitions">Transitions between load sets.</param>
        /// <param name="stateOccurences">States of system, and number of occurences of each state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool GetStateTransitionsAndOccurences(out List<StateTransition> stateTransitions, out Dictionary<StaticCase, int> stateOccurences)
        {
            List<List<LoadSet>> sitcyclesLoadSets;
            LoadSet lsCur;
            bool isFound;
            int i, j;
            List<LoadSet> sitcycLsets;
            int cycleNb;

            stateTransitions = new List<StateTransition>();
            stateOccurences = new Dictionary<StaticCase, int>();
            sitcyclesLoadSets = new List<List<LoadSet>>();

            //Group load sets by situation
            for (i = 0; i < model.LoadSets.Count; i++)
            {
                lsCur = model.LoadSets[i];
                if (lsCur.Situation <= 0)
                {
                    Warnings.Add(string.Format("Invalid situation scheme: load set {0} ({1}) has no situation.",
                        i + 1, lsCur.Title));
                    return false;
                }
                if (lsCur.RefCase != lsCur.PressureCase)
                {
                    Warnings.Add(string.Format("Static situation {0} is not based on internal pressure only.",
                        i + 1, lsCur.Title));
                    return false;
                }

                isFound = false;
                for (j = 0; j < sitcyclesLoadSets.Count; j++)
                {
                    if (lsCur.Situation == sitcyclesLoadSets[j][0].Situation)
                    {
                        sitcyclesLoadSets[j].Add(lsCur);
                        // All load sets of one situation have to share the same NbCycles, because
                        // the first set's count is used as the weight for the whole chain.
                        if (lsCur.NbCycles != sitcyclesLoadSets[j][0].NbCycles)
                        {
                            Warnings.Add(string.Format("Invalid situation scheme: situation {0} has different " +
                                "numbers of cycles.", lsCur.Situation));
                            return false;
                        }
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                    sitcyclesLoadSets.Add(new List<LoadSet> { lsCur });
            }

            //Verify number of load sets
            for (i = 0; i < sitcyclesLoadSets.Count; i++)
            {
                // A situation needs at least two load sets to produce any transition.
                if (sitcyclesLoadSets[i].Count < 2)
                {
                    Warnings.Add(string.Format("Invalid situation scheme: situation {0} has less than two load sets.",
                        sitcyclesLoadSets[i][0].Situation));
                    return false;
                }
            }

            //Build transition chain
            for (i = 0; i < sitcyclesLoadSets.Count; i++)
            {
                LoadSet lset0, lset1, lset2;
                sitcycLsets = sitcyclesLoadSets[i];

                // Each situation is read as a cycle that closes on its last load set. The walk
                // goes backwards from that last set, and every change of pressure case between
                // neighbours records a transition from the earlier set to the later one, weighted
                // by the situation's cycle count.
                lset0 = sitcycLsets[sitcycLsets.Count - 1];
                lset1 = lset0;
                cycleNb = lset0.NbCycles;
                for (j = sitcycLsets.Count - 2; j >= 0; j--)
                {
                    lset2 = sitcycLsets[j];

                    if (lset2.PressureCase != lset1.PressureCase)
                    {
                        // Transitions are keyed by their (from, to) pair. When several situations
                        // produce the same pair, their cycle counts are added together instead of
                        // creating another entry.
                        StateTransition st = stateTransitions.Find(s => s.StateFrom == lset2.PressureCase && s.StateTo == lset1.PressureCase);
                        if (st == null)
                        {
                            st = new StateTransition()
                            {
                                StateFrom = lset2.PressureCase,
                                StateTo = lset1.PressureCase,
                                Number = cycleNb
                            };
                            stateTransitions.Add(st);
                        }
                        else
                            st.Number += cycleNb;

                        //Get cycles states occurences
                        if (lset2.PressureCase == null)
                            Warnings.Add(string.Format("Situation {0}: pressure case is not defined.", lset2.Situation));
                        else if (lset2.PressureCase == lset0.PressureCase)
                            Warnings.Add(string.Format("Situation {0}: intermediate load set has the same pressure case as the last one.",
                                lset2.Situation));
                        else if (lset2.PressureCase == lset2.MomentCase)
                        {
                            if (stateOccurences.ContainsKey(lset2.PressureCase))
                                stateOccurences[lset2.PressureCase] += cycleNb;
                            else
                                stateOccurences[lset2.PressureCase] = cycleNb;
                        }
                    }

                    lset1 = lset2;
                }

                // This closes the loop: after the walk, lset1 is the first load set of the
                // situation, and a transition from the last load set back to the first one is
                // recorded when their pressure cases differ.
                if (lset1.PressureCase != lset0.PressureCase)
                {
                    StateTransition st = stateTransitions.Find(s => s.StateFrom == lset0.PressureCase && s.StateTo == lset1.PressureCase);
                    if (st == null)
                    {
                        st = new StateTransition()
                        {
                            StateFrom = lset0.PressureCase,
                            StateTo = lset1.PressureCase,
                            Number = cycleNb
                        };
                        stateTransitions.Add(st);
                    }
                    else
                        st.Number += cycleNb;
                }
            }

            //Add remaining states
            for (i = 0; i < model.LoadSets.Count; i++)
            {
                lsCur = model.LoadSets[i];
                if (lsCur.PressureCase != null && !stateOccurences.ContainsKey(lsCur.PressureCase))
                    stateOccurences[lsCur.PressureCase] = 1;
            }

            return true;
        }

        /// <summary>
        /// Determine transitions allowed for study:
        /// a pair of load set can be studied only if a 
        /// safe path of defined transitions exists
        /// from one of this LSet to the other.
        /// </summary>
        /// <param name="nbLSets">Number of simple load sets</param>
        /// <param name="nbLSetPairs">Number of load set pairs</param>
        /// <param name="stateTransitions">State transitions</param>
        /// <param name="allowedLsetPairs">Allowed load set pairs</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void GetAllowedLoadSetPairs(int nbLSets, int nbLSetPairs, List<StateTransition> stateTransitions, 
            out bool[] allowedLsetPairs)
        {
            bool isAllowed;
            int i, j, indPair;
            StaticCase sc1, sc2;
            int nbTransitions;
            List<List<int>> paths;

            // The first nbLSets entries stand for the load sets on their own, which are always
            // allowed. After them come the pairs (i, j) with i < j in row order, so for 3 sets the
            // indexes 3, 4 and 5 mean (0,1), (0,2) and (1,2).
            allowedLsetPairs = new bool[nbLSets + nbLSetPairs];
            for (i = 0; i < nbLSets; i++)
            {
                allowedLsetPairs[i] = true;
            }            

            indPair = nbLSets - 1;
            for (i = 0; i < nbLSets - 1; i++)
            {
                sc1 = model.LoadSets[i].PressureCase;
                for (j = i + 1; j < nbLSets; j++)
                {
                    indPair++;
                    sc2 = model.LoadSets[j].PressureCase;
                    // Two load sets with the same pressure case need no transition between them.
                    // Otherwise the pair is allowed only when routes exist in both directions.
                    if (sc1 == sc2)
                    {
                        allowedLsetPairs[indPair] = true;
                        continue;
                    }
                    isAllowed = false;
                    GetNbTransitionsBetweenStates(stateTransitions, sc1, sc2, out paths, out nbTransitions);
                    if (nbTransitions > 0)
                    {
                        GetNbTransitionsBetweenStates(stateTransitions, sc2, sc1, out paths, out nbTransitions);
                        if (nbTransitions > 0)
                            isAllowed = true;
                    }
                    allowedLsetPairs[indPair] = isAllowed;                    
                }
            }
        }

        /// <summary>
        /// Calculates paths permitting to reach sc2 from sc1.
        /// </summary>
        /// <param name="stateTransitions">State transitions</param>
        /// <param name="sc1">State 1</param>
        /// <param name="sc2">State 2</param>
        /// <param name="paths">Indexes of state transitions composing paths (valid, non cyclic)</param>
        /// <param name="nbTransitions">Number of transitions allowing to go from state 1 to state 2.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void GetNbTransitionsBetweenStates(List<StateTransition> stateTransitions, StaticCase sc1, 
            StaticCase sc2, out List<List<int>> paths, out int nbTransitions)
        {
            int ind;
            nbTransitions = 0;
            paths = new List<List<int>>();            

            ind = stateTransitions.FindIndex(s => s.StateFrom == sc1 && s.StateTo == sc2);
            if (ind != -1)
            {
                nbTransitions += stateTransitions[ind].Number;
                paths.Add(new List<int>() { ind });
            }

            for (int i = 0; i < stateTransitions.Count; i++)
            {
                StateTransition st = stateTransitions[i];

                // Transitions already used up (Number 0) are skipped as a first leg. The direct
                // transition found above is excluded here, so it is not counted twice.
                if (st.StateFrom == sc1 && st.StateTo != sc2 && st.Number > 0)
                {
                    ind = stateTransitions.FindIndex(s => s.StateFrom == st.StateTo && s.StateTo == sc2);
                    if (ind != -1)
                    {
                        nbTransitions += Math.Min(st.Number, stateTransitions[ind].Number);
                        paths.Add(new List<int>() { i, ind });
                    }
                }
            }
        }

        /// <summary>
        /// Decreases number of cycles for state transitions between sc1 and sc2.
        /// </summary>
        /// <param name="stateTransitions">State transitions</param>
        /// <param name="sc1">State 1</param>
        /// <param name="sc2">State 2</param>
        /// <param name="nbRequestedCycles">Number of cycles to be removed.</param>
        /// <returns>Requested number of cycles.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int GetNbCyclesBetweenStates(List<StateTransition> stateTransitions, StaticCase sc1,
            StaticCase sc2, int nbRequestedCycles)
        {
            int nb1, nb2, nbCycles;
            List<List<int>> paths, paths2;

            GetNbTransitionsBetweenStates(stateTransitions, sc1, sc2, out paths, out nb1);
            if (nb1 == 0)
                return 0;
            GetNbTransitionsBetweenStates(stateTransitions, sc2, sc1, out paths2, out nb2);
            if (nb2 == 0)
                return 0;

            nbCycles = Math.Min(nbRequestedCycles, Math.Min(nb1, nb2));

            List<List<int>> curPaths;
            int curNbCycles;

            // The same count is removed from the forward routes (i == 0) and from the backward
            // routes (i == 1). Each route is drained up to its smallest leg before moving to the
            // next one, in the order the routes were found.
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                    curPaths = paths;
                else
                    curPaths = paths2;
                curNbCycles = nbCycles;
                for (int j = 0; j < curPaths.Count; j++)
                {
                    List<int> p = curPaths[j];
                    // A route can give no more cycles than its weakest leg, and every leg is
                    // reduced by the same amount so the legs stay consistent with each other.
                    int minNb = stateTransitions[p[0]].Number;
                    for (int n = 1; n < p.Count; n++)
                        minNb = Math.Min(minNb, stateTransitions[p[n]].Number);
                    int nbDec = Math.Min(minNb, curNbCycles);
                    for (int n = 0; n < p.Count; n++)
                        stateTransitions[p[n]].Number -= nbDec;
                    curNbCycles -= nbDec;
                    if (curNbCycles == 0)
                        break;
                }
            }
            return nbCycles;
        }
        #endregion

        #region RelaxationStrainFactor

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double RelaxationStrainFactor(RCCMRxMaterial rmat, double min_temperature, double duration, double stress, double exponent)
        {
            double m1, m2;
            double cm;
            double epsRef;
            double eps0, f0, eps1, f1;
            double slope, intercept;
            double tensileStress;
            double cr;
            double time, DeltaT, DeltaTMax;
            double y1, y2, y3, y4;

            rmat.GetSecondaryCreepCoefficients(min_temperature, out m1, out m2);
            // When the secondary-creep coefficient m1 is zero there is no relaxation to model, and
            // the exponent is returned unchanged.
            if (m1 == 0)
                return exponent;

            cm = rmat.GetProperty("e1o3A sMKC", min_temperature);
            epsRef = (exponent + 1) * stress / cm;

            // Secant method on the initial strain
            eps0 = 0;
            f0 = -cm * epsRef / exponent;
            eps1 = stress / cm;
            tensileStress = rmat.GetTensileStress(min_temperature, eps1);
            f1 = tensileStress + cm * (eps1 - epsRef) / exponent;
            do
            {
                slope = (f0 - f1) / (eps0 - eps1);
                intercept = f0 - slope * eps0;
                eps0 = eps1;
                f0 = f1;
                eps1 = -intercept / slope;
                tensileStress = rmat.GetTensileStress(min_temperature, eps1);
                f1 = tensileStress + cm * (eps1 - epsRef) / exponent;
            }
            while (Math.Abs(f1) > 1e6);

            // Stress relaxation, 4th order Runge Kutta method
            DeltaTMax = duration / 10;
            cr = -cm * m1 * 1e-2 / (exponent + 1);
            time = 0;
            do
            {
                // Stress is scaled by 1e-6 before it is raised to the power m2.
                y1 = cr * Math.Pow(tensileStress * 1e-6, m2);
                DeltaT = Math.Min(Math.Min(-1e7 / y1, duration - time), DeltaTMax);
                y2 = cr * Math.Pow((tensileStress + DeltaT * y1 / 2) * 1e-6, m2);
                y3 = cr * Math.Pow((tensileStress + DeltaT * y2 / 2) * 1e-6, m2);
                y4 = cr * Math.Pow((tensileStress + DeltaT * y3) * 1e-6, m2);
                tensileStress += DeltaT * (y1 + 2 * y2 + 2 * y3 + y4) / 6;
                time += DeltaT;
            }
            while (time < duration);

            // The strain left after relaxation, turned into a ratio to the applied stress, minus
            // 1, gives the returned parameter.
            eps1 = epsRef - tensileStress * exponent / cm;
            return cm * eps1 / stress - 1;
        }

        #endregion
    }
}
