using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Classe de base pour toutes les normes de calcul de tuyauteries
    /// </summary>
    public partial class PipingCode : CalculationCode
    {
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static PipingCode GetMatchingPipingCode(char code, PipingCode pc, bool pressureStiffening, TeeModeling branchModeling)
        {
            switch (code)
            {
                case '0':
                    return new B31_1_B31JCode(code, itm11_2, pressureStiffening, branchModeling);
                case '1':
                    return new ASME1Code(code, 26, pressureStiffening, branchModeling);
                case '2':
                // Codes '2' and '3' share one implementation; the code character passed on
                // separates them.
                case '3':
                    return new ASME2Code(code, 27, pressureStiffening, branchModeling);
                case '4':
                    return new B31_3Code(code, itm10_1, pressureStiffening, branchModeling);
                case 'E':
                    return new EDFCompositeCode(code, 1, pressureStiffening, branchModeling);
                case 'F':
                    return new EN13480Code(code, 4, pressureStiffening, branchModeling);
                case 'P':
                    return new AppXXVICode(code, 4, pressureStiffening, branchModeling);
                case 'R':
                    return new RCCMRxCode(code, 1, pressureStiffening, branchModeling);
                case '7':
                    return new RCCM1Code(code, 11, pressureStiffening, branchModeling);
                case '8':
                    return new RCCM2Code(code, 11, pressureStiffening, branchModeling);
            }
            // Unknown code characters fall back to the generic code with a second argument of 1.
            return new PipingCode(code, 1);
        }

        /// <summary>
        /// Configuration des options de calcul communes à toutes les normes.
        /// Sépare cette étape de la construction afin d'éviter un appel dans le 
        /// constructeur de la sous classe de la norme elle-même, ce qui serait
        /// trop risqué si l'implémentation de l'une le nécessitait et pas l'autre.
        /// Méthode "virtual" car les options de certaines normes sont déjà spécifiées,
        /// soit car non customizable comme dans ASME 2 (fixée à SIF ASME3 5°),
        /// ou fixée car elles n'ont pas d'existence dans la normalisation comme RCCM-Rx.
        /// </summary>
        /// <param name="pressureStiffening"></param>
        /// <param name="branchModeling"></param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetGeneralOptions(bool pressureStiffening, TeeModeling branchModeling)
        {
        }

        /// <summary>
        /// Converts stresses calculation results (pressure and moment) into equation stress
        /// components
        /// </summary>
        /// <param name="equation">stress equation</param>
        /// <param name="B1">pressure stress run side</param>
        /// <param name="C1">sustained stress run side</param>
        /// <param name="K1">expansion stress run side (includes K factor)</param>
        /// <param name="B2">pressure stress branch side</param>
        /// <param name="C2">sustained stress branch side</param>
        /// <param name="K2">expansion stress branch side (includes K factor)</param>
        /// <param name="C3">occasionnal stress (includes C factor)</param>
        /// <param name="K3">(K3 in the ASME code, undefined for ERM RCCM-R)</param>
        /// <param name="C3p">occasionnal stress including peak stress if existing (includes C factor and peak stress factor)</param>
        /// <param name="allowableStress"></param>
        /// <param name="pressureStress"></param>
        /// <param name="momentStress"></param>
        /// <param name="stressRatio"></param>
        /// <param name="stresses"></param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void ConvertSPPStressesCl1(char equation, double B1, double C1, double K1, double B2, double C2, double K2, double C3, double K3, double C3p,
            double allowableStress, double pressureStress, double momentStress, double stressRatio, ref double[] stresses)
        {
            stresses[0] = stressRatio;
            stresses[1] = pressureStress + momentStress;
            stresses[2] = allowableStress;
            // An array of length 4 passes this test but has no index 4, so a caller must pass
            // either at most 3 or at least 5 entries. Entries 0 to 2 are always written, so at
            // least 3 are required.
            if (stresses.Length >= 4)
            {
                stresses[3] = pressureStress;
                stresses[4] = momentStress;
            }
            // Components beyond 4 have no meaning in the default code and are cleared so earlier
            // values do not remain.
            for (int i = 5; i < stresses.Length; i++)
                stresses[i] = 0;
        }

        /// <summary>
        /// Fatigue calculation, not handled by default
        /// </summary>
        /// <param name="stresses"></param>
        /// <param name="maxRatio"></param>
        /// <param name="maxElem"></param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool CalculateFatigue(ref double[] stresses, out double maxRatio, out Element maxElem)
        {
            // The default reports no fatigue result; only codes that override this return true.
            maxRatio = 0;
            maxElem = null;
            return false;
        }

        /// <summary>
        /// calcul des indices de contrainte au droit du piquage (dimensions
        /// renseignées dans tee).
        /// Ne fait aucune distinction entre les codes, s'il y a des indices
        /// différents entre les codes il faudra déclarer l'implémentation 
        /// correspondante dans la classe du code concerné
        /// </summary>
        /// <param name="tee"></param>
        /// <param name="ci">SIF en sortie</param>
        /// <param name="co">SIF en entrée</param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected static void Cl1BranchFIFs(Tee tee, ref double ci, ref double co, bool RCCMRx = false)
        {
            // Infinity means no index applies; callers receive it for tee types other than these
            // three and outside the geometric limits below.
            ci = double.PositiveInfinity;
            co = double.PositiveInfinity;
            if (tee.Type != TeeType.NewTee && tee.Type != TeeType.Weldolet && tee.Type != TeeType.PartialPenetration)
                return;

            double D = tee.Run1.Diameter;
            double T = tee.Run1.Thickness;
            double d = tee.Branch.Diameter;
            double t = tee.Branch.Thickness;
            // Mean radii from outside diameter and wall. For example, D=200 and T=10 give Rm=95,
            // so Rm/T=9.5, within the limit of 50.
            double Rm = (D - T) / 2.0;
            double rm = (d - t) / 2.0;
            if (Rm / T >= 50.0)
                return;
            if (rm / Rm >= 0.5)
                return;
            // The RCCMRx option adds the limit d/sqrt(D*T) <= 0.8; the negated form also rejects a
            // NaN ratio.
            if (RCCMRx && !(d / Math.Sqrt(D * T) <= 0.8))
                return;

            double Tr, out1, out2, out3, out4;
            BranchReinforcedThickness(tee, out Tr, out out1, out out2, out out3, out out4, RCCMRx, false);
            // Tr is the reinforced run thickness. The two indices then share this factor and
            // differ only in the D/T exponent and coefficient: 1.5 with 0.1, and 1 with 0.2.
            double factor = Math.Sqrt(T / Tr * (d / D)) * (t / T);
            co = tee.Branch.Section.Ix / (0.1 * Math.Pow(D / T, 1.5) * factor) / d;
            ci = tee.Branch.Section.Ix / (0.2 * (D / T) * factor) / d;
        }

        /// <summary>
        /// calculates effective run and branch moments, keeping the combination
        /// of residual moments that gives the largest weighted value
        /// </summary>
        /// <param name="skewed">true if branch is skewed</param>
        /// <param name="Br">run side factor</param>
        /// <param name="Zr">section modulus run side</param>
        /// <param name="Bb">branch side factor</param> 
        /// <param name="Zb">section modulus branch side</param>
        /// <param name="Mr1">head1 end run bending moments</param>
        /// <param name="Mr2">head2 end run bending moments</param>
        /// <param name="Mb">branch end bending moments</param>
        /// <param name="MbOrtho">branch end moment in effective run tee plane</param>
        /// <param name="Mrun">effective run bending moment</param>
        /// <param name="Mbranch">effective branch bending moment</param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected void OptimizedResidualMoments(bool skewed, double Br, double Zr, double Bb, double Zb,
            double[] Mr1, double[] Mr2, double[] Mb, double[] MbOrtho, out double Mrun, out double Mbranch)
        {
            double Mr12_max, Mr12_min, tmp;

            // The run/branch weights decide the method: when Br/Zr exceeds Bb/Zb, the run moment
            // carries more stress per unit, so the residual split is searched for the largest
            // weighted sum; otherwise the plain residual rule below applies.
            if (Br / Zr > Bb / Zb)
            {
                if (skewed == true)
                {
                    // For a skewed branch the split search is not used: the run takes the smaller
                    // end moment per component and the branch its full moment.
                    Mrun = 0;
                    Mbranch = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        Mrun = Mrun + Math.Pow(Math.Min(Math.Abs(Mr1[i]), Math.Abs(Mr2[i])), 2.0);
                        Mbranch = Mbranch + Math.Pow(Mb[i], 2.0);
                    }
                    Mrun = Math.Sqrt(Mrun);
                    Mbranch = Math.Sqrt(Mbranch);
                    return;
                }

                // candidate run moments (Mtp) and branch moments (R)
                double[,] Mtp = new double[2, 3];
                double[,] R = new double[2, 3];
                for (int i = 0; i < 3; i++)
                {
                    double m1 = Math.Abs(Mr1[i]);
                    double m2 = Math.Abs(Mr2[i]);
                    Mr12_max = Math.Max(m1, m2);
                    Mr12_min = Math.Min(m1, m2);
                    tmp = Math.Abs(MbOrtho[i]);
                    Mtp[0, i] = Mr12_min;
                    R[0, i] = Math.Min(Math.Abs(m1 - m2), tmp);
                    // If the branch moment exceeds the larger run end moment, no run moment is
                    // left. For example, run ends of 100 and 60 with a branch moment of 30 give
                    // min(100-30, 60) = 60, and a branch moment of 120 gives 0.
                    Mtp[1, i] = Mr12_max < tmp ? 0 : Math.Min(Mr12_max - tmp, Mr12_min);
                    R[1, i] = tmp;
                }

                Mrun = 0;
                Mbranch = 0;
                // Starting below zero makes the first combination always be kept, even when every
                // moment is zero, so Mrun and Mbranch always come from a real combination.
                double best = -1;
                // All 8 choices of row 0 or row 1 per component are tried independently, and the
                // pair with the largest cost Br/Zr*run + Bb/Zb*branch is kept, so the result is
                // conservative among these splits.
                for (int l = 0; l < 2; l++)
                {
                    for (int m = 0; m < 2; m++)
                    {
                        for (int n = 0; n < 2; n++)
                        {
                            double run = Math.Sqrt(Math.Pow(Mtp[l, 0], 2.0) + Math.Pow(Mtp[m, 1], 2.0) + Math.Pow(Mtp[n, 2], 2.0));
                            double branch = Math.Sqrt(Math.Pow(R[l, 0], 2.0) + Math.Pow(R[m, 1], 2.0) + Math.Pow(R[n, 2], 2.0));
                            double cost = run * Br / Zr + branch * Bb / Zb;
                            if (cost > best)
                            {
                                best = cost;
                                Mrun = run;
                                Mbranch = branch;
                            }
                        }
                    }
                }
                return;
            }

            Mrun = 0;
            Mbranch = 0;
            for (int i = 0; i < 3; i++)
            {
                double m1 = Math.Abs(Mr1[i]);
                double m2 = Math.Abs(Mr2[i]);
                tmp = Math.Abs(MbOrtho[i]);
                Mr12_max = Math.Max(m1, m2);
                Mr12_min = Math.Min(m1, m2);
                // Same residual rule as row 1 of the split search, but the branch keeps its own
                // full moment Mb rather than the in-plane component.
                double residual = Mr12_max < tmp ? 0 : Math.Min(Mr12_max - tmp, Mr12_min);
                Mrun = Mrun + Math.Pow(residual, 2.0);
                Mbranch = Mbranch + Math.Pow(Mb[i], 2.0);
            }
            Mrun = Math.Sqrt(Mrun);
            Mbranch = Math.Sqrt(Mbranch);
        }

        /// <summary>
        /// calculates residual run moment according to pipestress rules
        /// </summary>
        /// <param name="Mr1">head1 end run bending moments</param>
        /// <param name="Mr2">head2 end run bending moments</param>
        /// <param name="MbOrtho">branch end moment in effective run tee plane</param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected double PSResidualMoments(double[] Mr1, double[] Mr2, double[] MbOrtho)
        {
            double penal = 0, tmp;
            double Mr12_max, Mr12_min;
            for (int i = 0; i < 3; i++)
            {
                double m1 = Math.Abs(Mr1[i]);
                double m2 = Math.Abs(Mr2[i]);
                tmp = Math.Abs(MbOrtho[i]);
                Mr12_max = Math.Max(m1, m2);
                Mr12_min = Math.Min(m1, m2);
                double residual;
                // Unlike the optimized rule, this takes the larger of the excess and the smaller
                // end moment. Run ends of 100 and 60 with a branch moment of 30 give max(70, 60) =
                // 70.
                if (Mr12_max < tmp)
                    residual = 0;
                else
                    residual = Math.Max(Mr12_max - tmp, Mr12_min);
                penal += Math.Pow(residual, 2.0);
            }
            return Math.Sqrt(penal);
        }

        /// <summary>
        /// computes simple residual moment
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected double SimpleResidualMoments(double[] Mr1, double[] Mr2, double[] MbOrtho)
        {
            double penal = 0;
            double val, trm, mb;
            for (int i = 0; i < 3; i++)
            {
                val = Math.Abs(Mr1[i]);
                trm = Math.Abs(Mr2[i]);
                mb = Math.Abs(MbOrtho[i]);
                double residual;
                // The tolerance of 1 treats run ends that balance the branch moment within one
                // moment unit as fully transferred, giving a zero residual; otherwise the smaller
                // run end moment counts.
                if (Math.Abs(val + trm - mb) > 1)
                    residual = Math.Min(val, trm);
                else
                    residual = 0;
                penal += Math.Pow(residual, 2.0);
            }
            return Math.Sqrt(penal);
        }

        /// <summary>
        /// computes effective run and branch moments at a tee
        /// </summary>
        /// <param name="signed">true if moments signs are used</param>
        /// <param name="angle">angle between run and branch</param>
        /// <param name="endr1">first tee "run" end</param>
        /// <param name="endr2">second tee "run" end</param>
        /// <param name="Mrun">effective run bending moment</param>
        /// <param name="Mbranch">effective branch bending moment</param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected void EffectiveTeeMoments(bool signed, double angle, int endr1, int endr2,
            double Br, double Zr, double Bb, double Zb, double[] Mr1, double[] Mr2, double[] Mb, double[] MbC, out double Mrun, out double Mbranch)
        {
            if (signed == true)
            {
                Mrun = 0;
                Mbranch = 0;
                for (int i = 0; i < 3; i++)
                {
                    double product;
                    // When both run elements meet the node with the same end index, components 1
                    // and 2 flip sign relative to each other, so their product is negated;
                    // component 0 is not flipped. A residual exists only when the corrected
                    // moments oppose each other.
                    if (endr1 != endr2 || i == 0)
                        product = Mr1[i] * Mr2[i];
                    else
                        product = -Mr1[i] * Mr2[i];
                    double residual = product < 0 ? Math.Min(Math.Abs(Mr1[i]), Math.Abs(Mr2[i])) : 0;
                    Mrun = Mrun + Math.Pow(residual, 2.0);
                    Mbranch = Mbranch + Math.Pow(Mb[i], 2.0);
                }
                Mrun = Math.Sqrt(Mrun);
                Mbranch = Math.Sqrt(Mbranch);
                return;
            }

            double cosa, sina;
            double[] Mbc;
            // The branch-side and optimized rules use the branch end moment itself; the other
            // rules use the moment given in MbC.
            if (model.ResidualRunMoment == ResidualRunMoment.PIPESTRESS_Branch || model.ResidualRunMoment == ResidualRunMoment.Optimized)
                Mbc = Mb;
            else
                Mbc = MbC;

            double[] MbC1 = new double[3];
            // Branches more than 3 degrees off perpendicular (angle below 87 degrees) are treated
            // as skewed, and their moment is projected onto the run axes using the angle.
            bool skewed = (angle < Math.PI * 87.0 / 180.0);
            if (skewed == true)
            {
                cosa = Math.Cos(angle);
                sina = Math.Sin(angle);
                MbC1[0] = Math.Abs(Mbc[2] * sina) - Math.Abs(Mbc[0] * cosa);
                MbC1[1] = Mbc[1];
                MbC1[2] = Math.Abs(Mbc[0] * sina) - Math.Abs(Mbc[2] * cosa);
            }
            else
            {
                // For a perpendicular branch, components 0 and 2 swap to express the branch moment
                // in the run's axes; component 1 is shared.
                MbC1[0] = Mbc[2];
                MbC1[1] = Mbc[1];
                MbC1[2] = Mbc[0];
            }

            if (model.ResidualRunMoment == ResidualRunMoment.Simple)
            {
                Mrun = SimpleResidualMoments(Mr1, Mr2, MbC1);
                Mbranch = Math.Sqrt(Math.Pow(Mb[0], 2.0) + Math.Pow(Mb[1], 2.0) + Math.Pow(Mb[2], 2.0));
            }
            else if (model.ResidualRunMoment == ResidualRunMoment.PIPESTRESS_Branch || model.ResidualRunMoment == ResidualRunMoment.PIPESTRESS_Center)
            {
                Mrun = PSResidualMoments(Mr1, Mr2, MbC1);
                Mbranch = Math.Sqrt(Math.Pow(Mb[0], 2.0) + Math.Pow(Mb[1], 2.0) + Math.Pow(Mb[2], 2.0));
            }
            else
            {
                OptimizedResidualMoments(skewed, Br, Zr, Bb, Zb, Mr1, Mr2, Mb, MbC1, out Mrun, out Mbranch);
            }
        }

        /// <summary>
        /// Gets the tee object and the two "run" elements of the tee reached by a branch
        /// </summary>
        /// <param name="branch">branch element</param>
        /// <param name="tee">tee at the end of the branch</param>
        /// <param name="run">first run element</param>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        protected void GetTeeData(Element branch, out Tee tee, out Element run, out int indexR1, out int indexR2, out int endR1, out int endR2, out int endB)
        {
            Node node = null;
            Element r1 = null, r2 = null;

            // get branch end
            node = branch.Node1;
            endB = 0;
            // The branch meets the tee at its non-generated node; endB records which end it is (0
            // for Node1, 1 for Node2).
            if (branch.Node1.IsGenerated)
            {
                node = branch.Node2;
                endB = 1;
            }

            // get tee element
            tee = model.Tees[node];

            // get run elements in contact with tee
            model.FindSubElement(tee.Run1, node, out r1, out endR1);
            model.FindSubElement(tee.Run2, node, out r2, out endR2);

            // Only the first run element is returned as run; the second is reported by index and
            // end only.
            indexR1 = r1.Index;
            indexR2 = r2.Index;
            run = r1;

            return;
        }
    }
}
