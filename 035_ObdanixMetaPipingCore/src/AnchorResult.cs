using System.Collections.Generic;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Plain data holder with public mutable fields and no constructor. Numeric fields start at 0,
    /// bools at false, and the Point fields at (0,0). The arrays and lists stay null until
    /// something assigns them, so check them before indexing or iterating. The fields ending in R
    /// belong to the second load case used for the polar chart. They are separate from the
    /// primary-case fields of the same base name, so filling one set never changes the other.
    /// </summary>
    public class AnchorResult
    {
        //toleranceSet
        public int toleranceSet;

        //error - -1: error during calculation
        public int error;

        // if = 1, indicates friction force < axial action force, resorting to axial action forces without friction force
        public bool converged;

        //alpha
        public double angle;

        //d
        public double d;

        /********************Group anchor factors*********************/
        public double alphagap;      // gap factor – Article 5.3.1

        /********************Concrete breakout for tension – Article 5.2.3.2*********************/
        public double alphaeqs;         // equivalent spacing factor
        /// <summary>
        /// Every section keeps its own equivalent spacing factor, so changing the value for one
        /// failure mode never affects another.
        /// </summary>
        public double alphaeqp;         // equivalent spacing factor – Article 5.2.3.2(3)
        public double alphaeqpc;        // equivalent spacing factor – Article 5.2.3.2(3)
        public double alphaeqsp;        // equivalent spacing factor – Article 5.2.3.3(3)
        public double alphaeqc;        // equivalent spacing factor – Article 5.2.3.4(3)
        public double alphaeqcb;         // equivalent spacing factor – Article 5.2.3.5(3)
        public double alphaeqVs;        // equivalent spacing factor – Article 5.2.4.2(4)
        public double alphaeqVcp;        // equivalent spacing factor – Article 5.2.4.3(4)
        public double alphaeqVc;        // equivalent spacing factor – Article 5.2.4.4(4)

        //Pm
        public double Pm;

        //Compression (+) + tension (-)
        public double compression;

        //Tension (+)
        public double tension;

        //tensions[4]:
        //[0]: right - back
        //[1]: left  - back
        //[2]: left  - front
        //[3]: right - front
        public double[] tensions;

        //SHEAR FACTOR X
        public double[] shearxs;

        //SHEAR FACTOR Y
        public double[] shearys;

        //TORSION FACTOR X
        public double[] torsionxs;

        //TORSION FACTOR Y
        public double[] torsionys;

        //Compression point
        public Point compresCG;

        //Tension point
        public Point tensionCG;

        /*Steel strenth for tension – Article 5.2.2.2*/
        //N_Ed^h
        public double NEdh;

        //Nrk,s
        public double NRks;

        //Nrd,s
        public double NRds;

        //Tensile utilization ratio
        public double ratioNs;

        //group concrete screw threads
        public int groupNs;

        //single anchor factors
        // e1 and e2
        public double eN1, eN2;
        /// <summary>
        /// Declared with the single anchor factors but not covered by the e1 and e2 note above.
        /// </summary>
        public double zN, cN;

        /*Concrete cone breakout for tension – Article 5.2.3.2*/
        public double ccrN;
        public double hefN;
        public double k1;
        public double NRkc0;

        //FactorPression Actual Ac,N0 and Ac,N
        public double AcN0, AcN;

        public double psisN;   // edge effect factor
        public double psireN;    // re-bar effect factor
        public double psiecN;    // eccentricity effect factor
        public double psiMN; // sd force factor

        //NEd^g
        public double NEdgN;

        //Nr,c
        public double NRkc;

        //Nr,d
        public double NRdc;

        //Tensile Utilization ratio
        public double ratioNc;

        //groupped anchors
        public List<int> groupNc;

        /*Pullout strength in tension – Article 5.2.3.3*/
        // anchor channel factor for calculation
        public double psic;    // crack state factor – Article 5.2.3.3(6)

        //Nrk,p
        public double NRkp;

        //Nrd,p
        public double NRdp;

        //Ratio
        public double ratioNp;

        //groupNp
        public int groupNp;

        /*Local pryout failure for tension and shear – Article 5.2.2.5*/
        public double sAvg;

        /// <summary>
        /// Pryout-section eccentricities. They are separate fields from eN1 and eN2, so values from
        /// the breakout section are not shared here.
        /// </summary>
        public double eNp1, eNp2;
        public double cNp;
        public double psisus;
        public double ccrNp;
        public double hefNp;
        public double k3;
        public double tauRk;
        //N0 Rk,p
        public double NRkp0;

        /// <summary>
        /// Reference and actual areas for this failure mode, declared together. They keep the same
        /// "0 reference, no suffix actual" naming as AcN0 and AcN.
        /// </summary>
        public double ApN0, ApN;

        //tau Rk,c
        public double tauRkc;

        public double psigNp;    // group effect factor
        public double psisNp;    // edge effect factor
        public double psiecNp;   // eccentricity effect factor

        //alpha sus
        public double alphasus;

        //NEd^gp
        public double NEdgNp;

        //NRk^pc
        public double NRkpc;

        //NRd^pc
        public double NRdpc;

        //Tensile utilization ratio
        public double ratioNpc;

        //ratio grouped anchors
        public List<int> groupNpc;

        /*Splitting failure in tension – Article 5.2.4.4*/
        public double hmin;
        /// <summary>
        /// Splitting-section eccentricities, kept apart from the other sections' e1 and e2 values.
        /// </summary>
        public double eNsp1, eNsp2;
        public double cNsp;
        public double ccrNsp;
        public double hefNsp;

        //N0 Rk,sp
        public double NRksp0;

        //FactorPression Actual Ac,N0 and Ac,N
        public double AcNsp0, AcNsp;

        public double psisNsp;   // edge effect factor
        public double psiecNsp;    // eccentricity effect factor
        public double psihsp;     // member thickness factor

        //NEd^g
        public double NEdgNsp;

        // NRk,sp
        public double NRksp;

        //NRd^sp
        public double NRdsp;
        /// <summary>
        /// Splitting utilisation ratio. It sits after NRdsp, while the other sections put their
        /// ratio under a heading comment.
        /// </summary>
        public double ratioNsp;
        //groupingNsp
        public List<int> groupNsp;

        /*Concrete breakout failure in side-face blowout under tension – Article 5.2.3.5*/
        public double eNb;
        public double c1Nb;
        public double c2Nb;
        public double s2Nb;
        public double k5;

        //N0 Rk,c
        public double NRkcb0;

        /// <summary>
        /// Reference and actual areas for side-face blowout, in the same "0 then actual" order as
        /// the other area pairs.
        /// </summary>
        public double AcNb0, AcNb;

        public double psisNb;    // edge effect factor
        public double psigNb; //group anchor factor
        public double psiecNb;      // eccentricity effect factor

        //NEd^g
        public double NEdgNb;

        //NRk,c
        public double NRkcb;

        //NRd,c
        public double NRdcb;

        //tension ratio
        public double ratioNcb;

        //edgeIndex
        public int edgeNb;

        //group Index
        public List<int> groupNcb;

        //NOT CALCULATE LEVER ARM
        public bool noLeverArm;

        //OPPOSITE
        public bool oppositeShear;

        /*Steel failure for shear – Article 5.2.3.1*/
        //V_Ed^h
        public double VEdh;

        //V_Rks,0
        public double VRks0;

        //k7
        public double k7;

        //V_Rk,s
        public double VRks;

        //V_Rd,s
        public double VRds;

        /*Lever arm – Article 5.3.2*/
        //l_a
        public double la;

        //a_m
        public double alphaM;

        //V_Ed
        public double VEd;

        //N_Ed
        public double NEd;

        //M_Rk,s
        public double MRks;

        //V_Rk,s,M
        public double VRksM;

        //V_Rd,s,M
        public double VRdsM;

        //ratioShear
        public double ratioVs;

        //Ratio Tension and Shear
        public double ratioNVs;

        //groupShear
        public int groupVs;

        //groupNVs
        public int groupNVs;

        /*Concrete pryout failure shear –Article 5.2.3.4*/

        // e_V^cp

        //eVcp
        public double eVcp;

        //cNcp
        public double cNcp;

        //AcN
        public double AcNcp;

        //psisNcp
        public double psisNcp;
        public double psiecNcp;
        public double psigNcp;

        //V_Ed^g
        public double VEdgcp;

        //N_Rk,cp0        
        public double NRkcp0;

        //N_Rk,cp
        public double NRkcp;

        //V_Rk,cp
        public double VRkcp;

        //V_Rd,cp
        public double VRdcp;

        //cratioVcp        
        public double ratioVcp;

        //group pry out        
        public List<int> groupVcp;

        /*Concrete edge breakout for shear – Article 5.2.3.6*/
        public double cminShear;

        public double k9;

        // lf
        public double lf;

        // alpha
        public double alpha;

        // beta
        public double beta;

        // e_V
        public double eV;

        // c1_V
        public double c1V;

        // c2_V
        public double c2V;

        // A0-V
        public double AcV0, AcV;

        // Psi_s,V
        public double psisV;

        // Psi_h,V
        public double psihV;

        // Psi_ec,V
        public double psiecV;

        // Psi_alpha,v
        public double psialphaV;

        // Psi_reV
        public double psireV;

        //V_Ed^g
        public double VEdgc;

        //VEdgc1
        public double VEdgc1;

        //VEdgc2
        public double VEdgc2;

        //Vrk0
        public double VRkc0;

        // V_Rk,c
        public double VRkc;

        // V_Rd,c
        public double VRdc;

        // ratioVc
        public double ratioVc;

        //edge Index
        public int edgeVc;

        // if true --> CASE DOUBLE EDGE AND FACTORED REQUIRED
        public bool edgeStrengthReduction;

        //grouping Anchor
        public List<int> groupVc;

        /// <summary>
        /// These maximum and combined ratios default to 0 like every double here. A reading of 0
        /// therefore cannot tell an unassigned result from a zero utilisation.
        /// </summary>
        public double ratioNcMax;
        public double ratioVcMax;
        public double ratioNVc;

        /// <summary>
        /// Also 0 until assigned. Compare it only after the calculation has written it, for example
        /// after checking error, which the field comment says is -1 on failure.
        /// </summary>
        public double ratioMax;

        //Displacement Tension

        public double deltaN0;

        //Displacement Shear

        public double deltaV0;

        //Displacement 80%

        public double deltaN8;

        //Displacement 80% Shear

        public double deltaV8;

        //2nd Design for Polar Chart
        //Pm
        public double PmR;

        //Compression (+) + tension (-)
        public double compressionR;

        //Tension (+)
        public double tensionR;

        //tensions[4]:
        //[0]: right - back
        //[1]: left  - back
        //[2]: left  - frornt
        //[3]: right - front
        public double[] tensionsR;

        //Compression point
        public Point compresCGR;

        //Tension point
        public Point tensionCGR;

        //FlexCorrection
        public double psiFlex;

        //Flex correction type
        public int flexCorrection;
    }
}
