/*
 * Checks one flange element against a set of loading results and writes the outcome as text to a
 * report. The constructor takes the model, the flange code, edition and method from the post
 * model. Calculate then copies geometry, materials and design conditions from a PostFlange into
 * fields and validates the inputs for the chosen method. When no warning arises, it turns each
 * group's pressure into a modified pressure and runs one of four analyses, the fourth handing off
 * to AnalyzeStandardFlange or TaylorForge_RCCM. Those two share ComputeFlangeFactors,
 * ComputeHubFactors and ComputeTorqueFactors, and they read fields that only Calculate fills, so
 * Calculate has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.MetaPiping.Core;
using Obdanix.PostProcessing.Connections;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Represents flange-check implementation for evaluating post-processing criteria.
    /// </summary>
    public class FlangeCheck
    {
        /// <summary>
        /// Checks the flanges of a definition, writing to the given report: the definition's
        /// flange code, edition and method choose the rules and sections.
        /// </summary>
        public FlangeCheck(PostModel aPostModel, TextReport aReport)
        {
            // The model is kept for its default design condition, its default room temperature and
            // its output units, which Calculate and the table rows read later.
            model = aPostModel.Model;
            report = aReport;
            // These three selectors stay fixed for the object's life. testCode is compared against
            // 'A', 'R' and 'F'. attribute only picks header text in WriteFlangeHeader.
            // flangeGasket values 1 to 4 pick the analysis branch in Calculate; any other value
            // passes validation with no warnings and then runs no analysis at all.
            testCode = aPostModel.FlangeCode;
            attribute = aPostModel.FlangeEdition;
            flangeGasket = aPostModel.FlangeMethod;
        }

        #region Private Fields.

        /// <summary>
        /// Flange test code ('A'SME, 'R'CCM, 'F'EA).
        /// </summary>
        private char testCode;

        /// <summary>
        /// Flange attribute option (0, 1 or 2).
        /// </summary>
        private int attribute;

        /// <summary>
        /// Flange check kind --> 1:Ring 2:Full 3:None 4:Standard bolts.
        /// </summary>
        private int flangeGasket;

        /// <summary>
        /// Represents element model abstraction.
        /// </summary>
        private Model model;

        /// <summary>
        /// Represents textual-report generator abstraction.
        /// </summary>
        private TextReport report;

        /// <summary>
        /// Represents a prefix label for report.
        /// </summary>
        private string reportLabel;

        /// <summary>
        /// Represents a prefix label for qualifier.
        /// </summary>
        private string qualifierLabel;

        /// <summary>
        /// Represents a prefix label for identifier.
        /// </summary>
        private string identifierLabel;

        /// <summary>
        /// Represents a prefix label for input.
        /// </summary>
        private string inputLabel;

        /// <summary>
        /// Represents a prefix label for mandatory.
        /// </summary>
        private string mandatoryLabel;

        /// <summary>
        /// Element description label.
        /// </summary>
        private string descriptionLabel;

        /// <summary>
        /// Flange type.
        /// </summary>
        private FlangeType flangeType;

        /// <summary>
        /// Flange dimension: external diameter.
        /// </summary>
        private double DG;

        /// <summary>
        /// Flange dimension: bolt-center diameter (pitch-circle diameter "PCD").
        /// </summary>
        private double BC;

        /// <summary>
        /// Flange dimension, DR : (1) Weld Neck- the test weld neck section OD, (2) Blind- the seal barel diameter.
        /// </summary>
        private double DR;

        /// <summary>
        /// Flange dimension, TF : (1) WN--> neck end thickness, (2) Blind-seal barel height, (3) Optional--> neck end thickness.
        /// </summary>
        private double TF;

        /// <summary>
        /// Flange dimension, DH : hub ID at the small end.
        /// </summary>
        private double DH;

        /// <summary>
        /// Flange dimension, DF : hub OD at the large end.
        /// </summary>
        private double DF;

        /// <summary>
        /// Flange dimension, DI : inside diameter of pipe. Used to determine moment arms.
        /// </summary>
        private double DI;

        /// <summary>
        /// Flange dimension, HL : hub length.
        /// </summary>
        private double HL;

        /// <summary>
        /// Flange dimension, g0 : hub thickness at small end.
        /// </summary>
        private double G0;

        /// <summary>
        /// Flange dimension, g1 : hub thickness at large end.
        /// </summary>
        private double G1;

        /// <summary>
        /// Flange dimension, BG : Facing-and-gasket thickness.
        /// </summary>
        private double BG;

        /// <summary>
        /// Flange dimension, MG : Effective gasket factor.
        /// </summary>
        private double MG;

        /// <summary>
        /// Flange dimension, YG : Effective gasket facing seat stress.
        /// </summary>
        private double YG;

        /// <summary>
        /// Flange dimension, MU - Friction factor.
        /// </summary>
        private double MU;

        /// <summary>
        /// Flange dimension, DB : Bolt (stud) diameter.
        /// </summary>
        private double DB;

        /// <summary>
        /// Flange dimension, AB : Bolt (stud) total sectional area.
        /// </summary>
        private double AB;

        /// <summary>
        /// Flange dimension, PC : Bolt (stud) pitch.
        /// </summary>
        private double PC;

        /// <summary>
        /// Flange dimension, DP : Bolt diameter at the base of the thread.
        /// </summary>
        private double DP;

        /// <summary>
        /// Flange dimension, DN : Bearing surface diameter on the flange nut side.
        /// </summary>
        private double DN;

        /// <summary>
        /// Flange dimension, BE (degree) : thread angle used for the torque coefficients.
        /// </summary>
        private double BE;

        /// <summary>
        /// Flange dimension, B1 (void) : FHA / FA
        /// </summary>
        private double B1;

        /// <summary>
        /// Flange dimension, B2 (void) : FHA / FA
        /// </summary>
        private double B2;

        /// <summary>
        /// Flange dimension, t1 (void) : FTA / FA
        /// </summary>
        private double T1;

        /// <summary>
        /// Flange dimension, t2 (void) : FTA / FA
        /// </summary>
        private double T2;

        /// <summary>
        /// Flange dimension, WS (void) : bolt load factor.
        /// </summary>
        private double WS;

        /// <summary>
        /// Gasket dimension, XG : inner diameter of the gasket contact area.
        /// </summary>
        private double XG;

        /// <summary>
        /// Gasket dimension, NG : outer diameter of the gasket contact area.
        /// </summary>
        private double NG;

        /// <summary>
        /// Design pressure.
        /// </summary>
        private double designPressure;

        /// <summary>
        /// Design temperature.
        /// </summary>
        private double designTemperature;

        /// <summary>
        /// Room temperature.
        /// </summary>
        private double roomTemperature;

        /// <summary>
        /// Flange user option for minimum gasket and bolt loads (0: none, 1 or 2).
        /// </summary>
        private int gasketOption;

        /// <summary>
        /// Flange dimension, NB (void) : Number of bolts.
        /// </summary>
        private int NB;

        /// <summary>
        /// Flange Test Condition.
        /// </summary>
        private bool changedAfterTest;

        /// <summary>
        /// Flange Rated Pressure profile.
        /// </summary>
        private RatingCurve rating;

        /// <summary>
        /// Represents main material of the element.
        /// </summary>
        private Material flangeMaterial;

        /// <summary>
        /// Represents neck material.
        /// </summary>
        private Material neckMaterial;

        /// <summary>
        /// Represents bolt material.
        /// </summary>
        private Material boltMaterial;

        #endregion Private Fields.


        #region Entry Point.
        /// <summary>
        /// Entry Point Function for calculating flange checks.
        /// </summary>
        /// <param name="pFlange">Post flange object.</param>
        /// <param name="allGroups">All post groups.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Calculate(PostFlange pFlange, List<FlangeGroupResult> allGroups)
        {
            // The whole check runs only when ProcessMapping.FindUtils(24) returns true. Otherwise
            // no field is filled and nothing reaches the report.
            if (ProcessMapping.FindUtils(24))
            {
                // Flange Geometry
                flangeType = pFlange.Type;
                // Geometry is copied into fields because every helper method reads it from there
                // rather than from the PostFlange.
                DG = pFlange.DG;
                BC = pFlange.BC;
                DR = pFlange.DR;
                TF = pFlange.TF;
                DH = pFlange.DH;
                DF = pFlange.DF;

                // When PipeInsideDiameter is set, DI is the attached section's diameter minus two
                // wall thicknesses. For example, 0.1143 with a 0.006 wall gives 0.1023. The
                // explicit cast requires Flange to be a Piping.
                DI = pFlange.PipeInsideDiameter ? ((Piping)pFlange.Flange).Section.Diameter - 2 * ((Piping)pFlange.Flange).Section.Thickness : pFlange.DI;
                HL = pFlange.HL;
                // Hub thicknesses are entered as diameters and turned into wall thickness against
                // DI, so DI must be set first. For example, DG0 0.13 with DI 0.1 gives G0 0.015.
                // An input of zero or less leaves the thickness at 0, which the standard-method
                // validation reports for hubbed flanges.
                G0 = (pFlange.DG0 > 0) ? (pFlange.DG0 - DI) / 2 : 0;
                G1 = (pFlange.DG1 > 0) ? (pFlange.DG1 - DI) / 2 : 0;
                BG = pFlange.BG;
                MG = pFlange.MG;
                YG = pFlange.YG;
                MU = pFlange.MU;
                DB = pFlange.DB;
                NB = pFlange.NB;
                // A nonzero AB input is taken as the area of one bolt. Otherwise a per-bolt area
                // is estimated as π(DB − 1.2268·PC)²/4; for example, DB 0.02 and PC 0.0025 give
                // about 2.252e-4. Either value is multiplied by NB on the next line, so from then
                // on AB holds the total bolt area.
                AB = (pFlange.AB != 0) ? pFlange.AB : Math.PI * Math.Pow(pFlange.DB - 1.2268 * pFlange.PC, 2) / 4;
                AB *= NB;
                PC = pFlange.PC;
                // The default root diameter is DB − 0.6495·PC, e.g. 0.02 − 0.6495·0.0025 ≈
                // 0.01838. Here and on the lines below, zero means "use the default", so an
                // explicit zero cannot be entered for these inputs.
                DP = (pFlange.DP != 0) ? pFlange.DP : pFlange.DB - 0.6495 * pFlange.PC;
                // The default nut bearing diameter is one and a half bolt diameters, e.g. 0.03 for
                // a 0.02 bolt.
                DN = (pFlange.DN != 0) ? pFlange.DN : 1.5 * pFlange.DB;
                // BE defaults to 30 degrees and the four friction factors default to 0.15.
                // ComputeTorqueFactors uses all five. AnalyzeStandardFlange also uses T1 and T2
                // directly as torque factors when gasketOption is nonzero.
                BE = (pFlange.BE != 0) ? pFlange.BE : 30;
                B1 = (pFlange.B1 != 0) ? pFlange.B1 : 0.15;
                B2 = (pFlange.B2 != 0) ? pFlange.B2 : 0.15;
                T1 = (pFlange.T1 != 0) ? pFlange.T1 : 0.15;
                T2 = (pFlange.T2 != 0) ? pFlange.T2 : 0.15;
                // WS is kept exactly as entered. A value of one or more makes both standard
                // analyses scale their required bolt load by WS. Any smaller value, zero included,
                // makes them average the required and available bolt capacity instead.
                WS = pFlange.WS;

                // Gasket Factor
                XG = pFlange.XG;
                // The gasket contact diameters are read only by AnalyzeStandardFlange, and there
                // only when gasketOption is at least one.
                NG = pFlange.NG;

                // In TaylorForge_RCCM, this flag decides how test-level ('T') groups are handled.
                // When false, their load only feeds the governing bolt load. When true, they are
                // checked in full on their own.
                changedAfterTest = pFlange.ChangedAfterTest;

                // Flange Pressure Profile
                rating = pFlange.Rating;
                // Without an explicit flange material, the flange element's own material is used.
                flangeMaterial = pFlange.FlangeMaterial != null ? pFlange.FlangeMaterial : ((Element)pFlange.Flange).Material;

                // neck material.
                if (pFlange.PipeIsNeck)
                {
                    // With PipeIsNeck set, the neck material comes from the first Pipe found on
                    // one end node of the flange: Node1 when MassModel is AtStart, otherwise
                    // Node2. If that node has no Pipe, the flange element's material is used
                    // instead.
                    var neck = (((Element)pFlange.Flange).MassModel == MassModel.AtStart ? ((Element)pFlange.Flange).Node1 : ((Element)pFlange.Flange).Node2).Elements.Find(el => el is Pipe);
                    neckMaterial = neck != null ? neck.Material : ((Element)pFlange.Flange).Material;
                }
                else
                {
                    // Otherwise an explicit neck material wins, then the flange material chosen
                    // above. This line therefore has to stay after flangeMaterial is set.
                    neckMaterial = pFlange.NeckMaterial != null ? pFlange.NeckMaterial : flangeMaterial;
                }

                // bolt material.
                boltMaterial = pFlange.BoltMaterial;

                // Temperature and Pressure
                OperatingCondition o = ((Piping)pFlange.Flange).DesignCondition != null ? ((Piping)pFlange.Flange).DesignCondition : model.DefaultDesignCondition;
                // The element's own design condition overrides the model default. Its temperature
                // and pressure are the single design values used by every analysis below.
                designTemperature = o.Temperature;
                designPressure = o.Pressure;
                // RoomTemperature on the element may be null, in which case the model default is
                // used. The room value sets the ambient allowables and the seating checks in both
                // standard analyses.
                roomTemperature = ((Element)pFlange.Flange).RoomTemperature != null ? (double)((Element)pFlange.Flange).RoomTemperature : model.DefaultRoomTemperature;
                // The header is written before validation, so a flange that fails validation still
                // gets its identifying lines in the report.
                WriteFlangeHeader(pFlange);

                // Validations.
                List<string> warnings = new List<string>();
                // Each method has its own list of required inputs. Every failed test adds one
                // message and nothing stops early, so a single flange can collect several
                // warnings. A method value outside 1 to 4 matches no case and collects none.
                switch (flangeGasket)
                {
                    case 1:     // Ring
                        // The ring analysis needs a rating curve because it divides the pressure
                        // by the rated pressure at each group temperature.
                        if (rating == null) { warnings.Add(ProcessMapping.HiddenString(192)); }
                        if (DG <= 0) { warnings.Add(ProcessMapping.HiddenString(196)); }
                        if (testCode == 'F' && BC < DG) { warnings.Add(ProcessMapping.HiddenString(200)); }
                        break;
                    case 2:     // Full
                        // The bolt-only analysis reads a bolt material property and divides by
                        // AB·BC. The bolt material and a positive AB and BC are therefore all
                        // required.
                        if (boltMaterial == null) { warnings.Add(ProcessMapping.HiddenString(204)); }
                        if (AB <= 0) { warnings.Add(ProcessMapping.HiddenString(208)); }
                        if (BC <= 0) { warnings.Add(ProcessMapping.HiddenString(200)); }
                        break;
                    case 3:     // None
                        if (boltMaterial == null) { warnings.Add(ProcessMapping.HiddenString(204)); }
                        // The rating curve is required here only under code 'A', the only code
                        // whose no-bolt branch computes a pressure ratio.
                        if (testCode == 'A' && rating == null) { warnings.Add(ProcessMapping.HiddenString(192)); }
                        if (AB <= 0) { warnings.Add(ProcessMapping.HiddenString(208)); }
                        if (DR <= 0) { warnings.Add(ProcessMapping.HiddenString(212)); }
                        // The bolt circle must be positive and at least as large as DR.
                        if (BC <= 0 || BC < DR) { warnings.Add(ProcessMapping.HiddenString(200)); }
                        break;
                    case 4:
                        // The standard method requires the chain DI ≤ DG < BC < DF, plus a
                        // positive thickness, bolt count and thread data. ComputeFlangeFactors
                        // divides by DI, TF, K − 1 and K² − 1 and takes log10 of K = DF/DI, so DF
                        // has to exceed DI.
                        if (TF <= 0) { warnings.Add(ProcessMapping.HiddenString(216)); }
                        if (DI <= 0) { warnings.Add(ProcessMapping.HiddenString(220)); }
                        if (DG <= 0 || DG < DI) { warnings.Add(ProcessMapping.HiddenString(196)); }
                        if (BC <= 0 || BC <= DG) { warnings.Add(ProcessMapping.HiddenString(200)); }
                        if (DF <= 0 || DF <= BC) { warnings.Add(ProcessMapping.HiddenString(224)); }
                        if (HL < 0) { warnings.Add(ProcessMapping.HiddenString(228)); }
                        // Hub thicknesses are checked only when a hub exists, meaning an Integral
                        // flange or any flange with a positive hub length. G1 must also be at
                        // least G0.
                        if (flangeType == FlangeType.Integral || HL > 0)
                        {
                            if (G0 <= 0) { warnings.Add(ProcessMapping.HiddenString(232)); }
                            if (G1 <= 0 || G1 < G0) { warnings.Add(ProcessMapping.HiddenString(236)); }
                        }
                        if (NB <= 0) { warnings.Add(ProcessMapping.HiddenString(240)); }
                        if (DB <= 0) { warnings.Add(ProcessMapping.HiddenString(244)); }
                        if (PC <= 0) { warnings.Add(ProcessMapping.HiddenString(248)); }
                        if (PC <= 0) { warnings.Add(ProcessMapping.HiddenString(248)); }
                        if (DP <= 0) { warnings.Add(ProcessMapping.HiddenString(252)); }
                        // DH and DN set the bearing radius used in ComputeTorqueFactors.
                        if (DH <= 0) { warnings.Add(ProcessMapping.HiddenString(256)); }
                        if (DN <= 0) { warnings.Add(ProcessMapping.HiddenString(260)); }
                        if (boltMaterial == null) { warnings.Add(ProcessMapping.HiddenString(204)); }
                        break;
                }

                // printing warnings if found.
                if (warnings.Count > 0)
                {
                    // With any warning, the node names and the messages are written and no
                    // analysis runs, so every FlangeGroupResult is left untouched.
                    report.WriteLine(ProcessMapping.HiddenString(264) + ((Element)pFlange.Flange).Node1.Name + ProcessMapping.HiddenString(48) + ((Element)pFlange.Flange).Node2.Name + ProcessMapping.HiddenString(268));
                    for (int i = 0; i < warnings.Count; i++)
                    {
                        report.WriteLine(warnings[i]);
                    }
                }
                else
                {
                    // result for valid flange only.
                    List<FlangeGroupResult> results = allGroups.Where(g => g.PostGroup != null).ToList();

                    // Ring type : If test code = 'F' then find P'bx = Pbx + (16.Mf / FA.BC) + (4.F'ax / FA) else if test code = 'R' then P'bx = Pbx + (16.Mf/FA.DG) + (4.Fax /FA) else if test code = 'A' then P'bx= Pbx +
                    //(16.Mf / Fa.DG)
                    if (flangeGasket == 1 || flangeGasket == 4)
                    {
                        // Only groups that have a PostGroup are analysed. The ring and standard
                        // methods first store in Pprime an equivalent pressure that adds the
                        // bending moment and, for 'F' and 'R', the axial force. For any other code
                        // Pprime is not set here.
                        foreach (var result in results)
                        {
                            if (testCode == 'F')
                            {
                                // Code 'F' spreads the moment over BC and counts only tensile
                                // axial force, through Math.Max with 0. Example: P 1e6, Mf 1000,
                                // Fax 0, DG 0.1 and BC 0.2 give 16·1000/(π·0.01·0.2) ≈ 2.546e6, so
                                // Pprime ≈ 3.546e6.
                                result.Pprime = result.P + (16 * result.Mf / (Math.PI * Math.Pow(DG, 2) * BC)) + (4 * Math.Max(result.Fax, 0) / (Math.PI * Math.Pow(DG, 2)));
                            }
                            else if (testCode == 'R')
                            {
                                // Code 'R' uses DG³ in the moment term and keeps the signed axial
                                // force, so a compressive Fax lowers Pprime below P.
                                result.Pprime = result.P + (16 * result.Mf / (Math.PI * Math.Pow(DG, 3))) + (4 * result.Fax / (Math.PI * Math.Pow(DG, 2)));
                            }
                            else if (testCode == 'A')
                            {
                                // Code 'A' uses the larger of Mf and To and ignores axial force.
                                // The multiplier is 8 for dynamic groups and 16 otherwise. With Mf
                                // 1000, To 500, DG 0.1 and a static group, the added term is
                                // 16000/(π·0.001) ≈ 5.093e6.
                                result.Pprime = result.P + (result.PostGroup.IsDynamic ? 8 : 16) * Math.Max(result.Mf, result.To) / (Math.PI * Math.Pow(DG, 3));
                            }
                        }
                    }

                    // The four branches below are exclusive. Each writes its own property lines, a
                    // group table and a final verdict line chosen by whether its largest ratio
                    // exceeds 1.
                    if (flangeGasket == 1)   // Ring Flange Analysis
                    {
                        // Ring analysis divides the larger of Pprime and design pressure by the
                        // rated pressure at the group temperature. For example, Pprime 3e6, design
                        // 2e6 and PM 4e6 give 0.75. The maximum starts at 0, so with no groups the
                        // verdict is decided on 0.
                        double maxPressureRatio = 0;
                        foreach (var result in results)
                        {
                            // Evaluate Pressure Ratio
                            result.PM = rating.GetRatedPressure(result.T);
                            result.Ratio_PR = Math.Max(result.Pprime, designPressure) / result.PM;
                            if (result.Ratio_PR > maxPressureRatio)
                            {
                                maxPressureRatio = result.Ratio_PR;
                            }
                        }

                        // Flange properties.
                        report.WritePropertyLine(ProcessMapping.HiddenString(272), 40, designPressure, UNIT.Pressure, ProcessMapping.HiddenString(276));
                        // The design values and DG are printed once, above the table. BC is
                        // printed only for 'F', because only the 'F' pressure formula uses it.
                        report.WriteTemperatureLine(ProcessMapping.HiddenString(280), 40, designTemperature, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(284), 40, DG, UNIT.Length, ProcessMapping.HiddenString(276));
                        if (testCode == 'F')
                        {
                            report.WritePropertyLine(ProcessMapping.HiddenString(288), 40, BC, UNIT.Length, ProcessMapping.HiddenString(276));
                        }
                        report.WriteLine('-', 132);

                        // Calculated Stress.
                        if (testCode == 'A')
                        {
                            // The column headers differ by code because 'A' rows show one combined
                            // moment and a dynamic flag, while the other codes show Fax and Mf
                            // separately.
                            report.WriteLine(ProcessMapping.HiddenString(292));
                            report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(300) + qualifierLabel);
                        }
                        else
                        {
                            report.WriteLine(ProcessMapping.HiddenString(308));
                            report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + inputLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(304) + qualifierLabel);
                        }

                        foreach (var result in results)
                        {
                            // Each group gives one row: its number and level, then the values. The
                            // AddCell calls must follow the header's column order, and WriteCells
                            // is called after the last cell of each row.
                            report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                            report.AddCell(result.P, UNIT.Pressure, ProcessMapping.HiddenString(316));
                            report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(result.T), ProcessMapping.HiddenString(320));
                            if (testCode == 'A')
                            {
                                report.AddCell(Math.Max(result.Mf, result.To), UNIT.Moment, ProcessMapping.HiddenString(324));
                                report.AddCell(result.PostGroup.IsDynamic ? ProcessMapping.HiddenString(328) : ProcessMapping.HiddenString(300));
                                report.AddCell(result.Pprime, UNIT.Pressure, ProcessMapping.HiddenString(276));
                            }
                            else
                            {
                                report.AddCell(result.Fax, UNIT.Force, ProcessMapping.HiddenString(324));
                                report.AddCell(result.Mf, UNIT.Moment, ProcessMapping.HiddenString(324));
                                report.AddCell(result.Pprime, UNIT.Pressure, ProcessMapping.HiddenString(316));
                            }
                            report.AddCell(result.PM, UNIT.Pressure, ProcessMapping.HiddenString(332));
                            report.AddCell(result.Ratio_PR, ProcessMapping.HiddenString(4));
                            report.WriteCells();
                        }

                        if (testCode == 'A')
                        {
                            report.WriteLine();
                            report.WriteLine(ProcessMapping.HiddenString(336));
                        }

                        // Ratio
                        report.WriteLine('-', 132);
                        report.WriteLine();
                        // The verdict text depends only on whether the largest ratio is above 1. A
                        // ratio of exactly 1 takes the same text as a smaller one.
                        report.WriteLine(ProcessMapping.HiddenString(340) + (maxPressureRatio > 1 ? ProcessMapping.HiddenString(348) : ProcessMapping.HiddenString(344)));
                        report.WriteLine();
                    }
                    else if (flangeGasket == 2)  // Full Bolts
                    {
                        // The bolt-only analysis compares the larger of Mf and To with the bending
                        // capacity of the bolt group, using the bolt material property Sb at the
                        // group temperature. Ratio_PR is reset to 0 because pressure is not
                        // checked in this branch.
                        double maxBoltRatio = 0;
                        foreach (var result in results)
                        {
                            result.Ratio_PR = 0;
                            result.Sb = boltMaterial.GetProperty(ProcessMapping.HiddenString(352), result.T);
                            double fastener_head_root = Math.Max(result.Mf, result.To);     // maximum tensile force in fastener for head and root.

                            if (testCode == 'A')
                            {
                                // The ratio is 4·M/(AB·BC·Sb), with 2·M for dynamic groups under
                                // 'A'. Example: M 1000, AB 0.002, BC 0.2 and Sb 1.5e8 give
                                // 4000/60000 ≈ 0.067 for a static group and half that for a
                                // dynamic one.
                                result.Ratio_MF = (result.PostGroup.IsDynamic ? fastener_head_root * 2 : fastener_head_root * 4) / (AB * BC * result.Sb);
                            }
                            else
                            {
                                result.Ratio_MF = fastener_head_root * 4 / (AB * BC * result.Sb);
                            }

                            if (result.Ratio_MF > maxBoltRatio)
                            {
                                maxBoltRatio = result.Ratio_MF;
                            }
                        }

                        // Flange properties.
                        report.WritePropertyLine(ProcessMapping.HiddenString(272), 40, designPressure, UNIT.Pressure, ProcessMapping.HiddenString(276));
                        report.WriteTemperatureLine(ProcessMapping.HiddenString(280), 40, designTemperature, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(356), 40, AB, UNIT.Area, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(288), 40, BC, UNIT.Length, ProcessMapping.HiddenString(276));
                        report.WriteLine('-', 132);

                        // Calculated Stress.
                        report.WriteLine(ProcessMapping.HiddenString(360));
                        report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(364) + descriptionLabel);

                        foreach (var result in results)
                        {
                            report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                            report.AddCell(result.P, UNIT.Pressure, ProcessMapping.HiddenString(316));
                            report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(result.T), ProcessMapping.HiddenString(320));
                            report.AddCell(Math.Max(result.Mf, result.To), UNIT.Moment, ProcessMapping.HiddenString(324));
                            report.AddCell(testCode == 'A' && result.PostGroup.IsDynamic ? ProcessMapping.HiddenString(328) : ProcessMapping.HiddenString(300));
                            report.AddCell(result.Sb, UNIT.Stress, ProcessMapping.HiddenString(320));
                            report.AddCell(result.Ratio_MF, ProcessMapping.HiddenString(4));
                            report.WriteCells();
                        }

                        if (testCode == 'A')
                        {
                            report.WriteLine();
                            report.WriteLine(ProcessMapping.HiddenString(336));
                        }

                        // Ratio
                        report.WriteLine('-', 132);
                        report.WriteLine();
                        report.WriteLine(ProcessMapping.HiddenString(340) + (maxBoltRatio > 1 ? ProcessMapping.HiddenString(348) : ProcessMapping.HiddenString(344)));
                        report.WriteLine();

                        if (testCode == 'A')
                        {
                            // After the verdict, code 'A' adds a note when design pressure or
                            // design temperature exceeds fixed limits. Code 'R' does the same with
                            // its own limits of 700000 and 100. Other codes get no note.
                            if (designPressure > 689475.72931684 || designTemperature > 93.333)
                            {
                                report.WriteLine(ProcessMapping.HiddenString(368));
                            }
                        }
                        else if (testCode == 'R')
                        {
                            if (designPressure > 700000 || designTemperature > 100)
                            {
                                report.WriteLine(ProcessMapping.HiddenString(372));
                            }
                        }
                    }
                    else if (flangeGasket == 3)  // No Bolts
                    {
                        // The no-bolt analysis skips test-level groups and sets both of their
                        // ratios to 0. For every other group it builds a moment capacity M from AB
                        // and BC, scaled by SyF over a fixed reference value capped at 1. The
                        // moment ratio is then max(Mf, To)/M.
                        double maxStressRatio = 0;
                        foreach (var result in results)
                        {
                            if (result.PostGroup.Level == 'T')
                            {
                                result.Ratio_PR = 0;
                                result.Ratio_MF = 0;
                                continue;
                            }

                            // SyF is read from the flange material at the group temperature and
                            // stored on the result, so the table below can print it.
                            result.SyF = flangeMaterial.GetProperty(ProcessMapping.HiddenString(376), result.T);

                            // Maximum tensile force for head and root.
                            double head_root = Math.Max(result.Mf, result.To);

                            double M;
                            // Code 'A' also checks pressure, as P over the rated pressure divided
                            // by a level factor: 1.1 for 'B', 1 for the other non-C/D levels, 1.5
                            // for 'C' and 2 for 'D'. For example, P 2e6, PM 4e6 at level B gives
                            // 0.5/1.1 ≈ 0.455. Only the pressure ratio gets this factor.
                            if (testCode == 'A')
                            {
                                result.PM = rating.GetRatedPressure(result.T);
                                if (result.PostGroup.Level != 'C' && result.PostGroup.Level != 'D')
                                {
                                    double Fpc = result.PostGroup.Level == 'B' ? 1.1 : 1;
                                    result.Ratio_PR = (result.P / result.PM) / Fpc;
                                    // For levels other than C and D, the capacity is proportional
                                    // to AB·BC times the capped strength factor and then scaled by
                                    // fixed constants. Dynamic groups get twice that capacity.
                                    M = 3125 * Math.Min(1, result.SyF / (36000 * 6894.7572931684)) * AB * BC * 4.4482216152605 / Math.Pow(0.0254, 2);
                                    if (result.PostGroup.IsDynamic)
                                    {
                                        M = M * 2;
                                    }
                                }
                                else
                                {
                                    double Fpc = result.PostGroup.Level == 'C' ? 1.5 : 2;
                                    result.Ratio_PR = (result.P / result.PM) / Fpc;
                                    // Levels C and D subtract a pressure term in DR² from the bolt
                                    // term before multiplying by BC. A higher P or a larger DR
                                    // therefore lowers the capacity.
                                    M = (11250 * AB - Math.PI / 16 * Math.Pow(DR, 2) * result.P / 6894.7572931684) * BC * Math.Min(1, result.SyF / (36000 * 6894.7572931684)) * 4.4482216152605 / Math.Pow(0.0254, 2);
                                }

                                if (result.Ratio_PR > maxStressRatio)
                                {
                                    maxStressRatio = result.Ratio_PR;
                                }
                            }
                            else
                            {
                                // Other codes skip the pressure check and use a capacity of
                                // 2.16e7·AB·BC times min(1, SyF/2.5e8), raised by a fixed 1.9954
                                // for dynamic groups. Example: AB 0.002, BC 0.2 and SyF 3e8 cap
                                // the factor at 1 and give M 8640, so Mf 1000 yields a ratio of
                                // about 0.116.
                                result.Ratio_PR = 0;
                                if (result.PostGroup.Level != 'C' && result.PostGroup.Level != 'D')
                                {
                                    M = 2.16e+07 * Math.Min(1, result.SyF / 250000000) * AB * BC;
                                    if (result.PostGroup.IsDynamic)
                                    {
                                        M *= 1.9953703703703702;
                                    }
                                }
                                else
                                {
                                    // Levels C and D use (77.6e6·AB − π/16·DR²·P)·BC times the
                                    // same capped factor.
                                    M = (77.6 * AB * 1e+6 - Math.PI / 16 * Math.Pow(DR, 2) * result.P) * BC * Math.Min(1, result.SyF / 250000000);
                                }
                            }

                            // maxStressRatio collects both the pressure ratio and the moment ratio
                            // of every non-test group, so either one can fail the flange.
                            result.Ratio_MF = head_root / M;
                            if (result.Ratio_MF > maxStressRatio)
                            {
                                maxStressRatio = result.Ratio_MF;
                            }
                        }

                        // Flange properties.
                        report.WritePropertyLine(ProcessMapping.HiddenString(272), 40, designPressure, UNIT.Pressure, ProcessMapping.HiddenString(276));
                        report.WriteTemperatureLine(ProcessMapping.HiddenString(280), 40, designTemperature, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(356), 40, AB, UNIT.Area, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(288), 40, BC, UNIT.Length, ProcessMapping.HiddenString(276));
                        report.WritePropertyLine(ProcessMapping.HiddenString(380), 40, DR, UNIT.Length, ProcessMapping.HiddenString(276));
                        report.WriteLine('-', 132);

                        // Calculated Stress.
                        report.WriteLine(ProcessMapping.HiddenString(384));
                        report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(364) + qualifierLabel + ProcessMapping.HiddenString(388) + descriptionLabel);
                        foreach (var result in results)
                        {
                            report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                            report.AddCell(result.P, UNIT.Pressure, ProcessMapping.HiddenString(316));
                            report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(result.T), ProcessMapping.HiddenString(320));
                            report.AddCell(Math.Max(result.Mf, result.To), UNIT.Moment, ProcessMapping.HiddenString(324));
                            report.AddCell(result.PostGroup.IsDynamic ? ProcessMapping.HiddenString(328) : ProcessMapping.HiddenString(300));
                            if (testCode == 'A')
                            {
                                report.AddCell(result.PM, UNIT.Pressure, ProcessMapping.HiddenString(320));
                            }
                            else
                            {
                                report.AddCell(13);
                            }
                            report.AddCell(result.SyF, UNIT.Stress, ProcessMapping.HiddenString(392));
                            if (testCode == 'A')
                            {
                                report.AddCell(result.Ratio_PR, ProcessMapping.HiddenString(396));
                            }
                            else
                            {
                                report.AddCell(16);
                            }
                            report.AddCell(result.Ratio_MF, ProcessMapping.HiddenString(4));
                            report.WriteCells();
                        }

                        // Ratio
                        report.WriteLine();
                        report.WriteLine(ProcessMapping.HiddenString(336));
                        report.WriteLine('-', 132);
                        report.WriteLine();
                        report.WriteLine(ProcessMapping.HiddenString(340) + (maxStressRatio > 1 ? ProcessMapping.HiddenString(348) : ProcessMapping.HiddenString(344)));
                        report.WriteLine();

                        if (testCode == 'A')
                        {
                            // After the verdict, a note is added when a bolt material property
                            // falls at or below a fixed limit. Code 'A' reads it at a fixed
                            // temperature and 'R' at room temperature. Other codes get no note.
                            if (boltMaterial.GetProperty(ProcessMapping.HiddenString(352), 37.778) <= 1.37895145863368E+08)
                            {
                                report.WriteLine(ProcessMapping.HiddenString(400));
                            }
                        }
                        else
                        {
                            if (testCode == 'R')
                            {
                                if (boltMaterial.GetProperty(ProcessMapping.HiddenString(352), roomTemperature) <= 1.4e+08)
                                {
                                    report.WriteLine(ProcessMapping.HiddenString(404));
                                }
                            }
                        }
                    }
                    else if (flangeGasket == 4)  // STANDARD Bolts
                    {
                        // Standard method: codes 'A' and 'F' go to AnalyzeStandardFlange, and
                        // every other code goes to TaylorForge_RCCM. Both read the Pprime values
                        // computed above.
                        if (testCode == 'A' || testCode == 'F')
                        {
                            AnalyzeStandardFlange(results);
                        }
                        else
                        {
                            TaylorForge_RCCM(results);
                        }

                        report.WriteLine();

                        // If the flange is an optional type flange.
                        if (flangeType == FlangeType.Optional)
                        {
                            // Optional flanges get an extra note when G0, the DI/G0 ratio, design
                            // pressure or design temperature passes fixed limits. 'A' and 'R'
                            // share one set of limits and other codes use another. A G0 of 0 makes
                            // DI/G0 infinite, so that case always adds the note.
                            if (testCode == 'A' || testCode == 'R')
                            {
                                // Consider limit for HUB with taper greater than 3, refer to VIII-1 Table UIG-45 	Limits on the Thickness of Shells
                                if (G0 > (15.875 * 0.001) || DI / G0 > 300 || designPressure > 2.06842718795052E+06 || designTemperature > 371.111)
                                {
                                    report.WriteLine(ProcessMapping.HiddenString(408));
                                }
                            }
                            else
                            {
                                if (G0 > (16 * 0.001) || DI / G0 > 300 || designPressure > 2e+06 || designTemperature > 370)
                                {
                                    report.WriteLine(ProcessMapping.HiddenString(412));
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion


        #region Private Methods (Flange Analysis)

        /// <summary>
        /// Function to perform the standard flange analysis for test codes 'A' and 'F'.
        /// </summary>
        /// <param name="groups">Post groups.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AnalyzeStandardFlange(List<FlangeGroupResult> groups)
        {
            // When ProcessMapping.FindUtils(28) returns true, this returns at once and none of the
            // analysis reaches the report.
            if (ProcessMapping.FindUtils(28))
            {
                return;
            }

            // maxP is the largest Pprime among the groups. It starts at 0, so with no groups, or
            // with only negative values, the design pressure governs below.
            double maxP = 0;

            // Evaluate maximum modified pressure.
            foreach (var group in groups)
            {
                if (group.Pprime > maxP)
                {
                    maxP = group.Pprime;
                }
            }

            double[] F = new double[2];
            // With a gasket option, MG and later YG are raised to at least fixed minimums. This
            // overwrites the fields, so the property lines printed later show the raised values.
            if (gasketOption >= 1)
            {
                MG = Math.Max(MG, 1.75);
            }

            // The operating load F[0] is the pressure end force on DG plus the gasket term
            // 2·BG·π·DG·MG·P, using the larger of maxP and design pressure for the end force.
            // Example: DG 0.1, P 2e6, BG 0.005 and MG 3 give 15708 + 18850 ≈ 34558.
            double A_Bolts = (Math.PI / 4) * Math.Pow(DG, 2) * Math.Max(maxP, designPressure);
            F[0] = A_Bolts + (2 * BG * Math.PI * DG * MG * designPressure);

            if (gasketOption >= 1)
            {
                YG = Math.Max(YG, (1200 * 6894.7572931684));
            }

            // The seating load F[1] is π·BG·DG·YG and does not depend on pressure.
            F[1] = (Math.PI * BG * DG * YG);

            double S_Bolts = boltMaterial.GetProperty(ProcessMapping.HiddenString(352), designTemperature);
            double S_BoltsAmbient = boltMaterial.GetProperty(ProcessMapping.HiddenString(352), roomTemperature);
            // The required bolt area takes the worse of two cases: operating load over the bolt
            // value at design temperature, and seating load over the bolt value at room
            // temperature. For example, F[1] 78540 over 1.7e8 gives 4.62e-4, and with AB 0.002
            // RATIO_Bolt is 0.231.
            double A_Bolt_Required = Math.Max(F[0] / S_Bolts, F[1] / S_BoltsAmbient);
            double RATIO_Bolt = A_Bolt_Required / AB;
            double fluid = 0;
            double A_BoltMin = 0;
            double additionalBolt = 0;
            double gasketArea = 0;

            // With a gasket option, a gasket-area load is added, 0.785·(NG² − XG²) times a fixed
            // stress set by option 1 or 2. The bolt ratio is then recomputed against the
            // design-temperature value alone. An option above 2 leaves both stresses at 0, so the
            // extra load is 0.
            if (gasketOption >= 1)
            {
                double ODInmm = NG;
                double IDInmm = XG;
                gasketArea = 0.785 * (Math.Pow(ODInmm, 2) - Math.Pow(IDInmm, 2));
                if (gasketOption == 1)
                {
                    fluid = 2000 * 6894.7572931684;
                    A_BoltMin = 2200 * 6894.7572931684;
                }
                else if (gasketOption == 2)
                {
                    fluid = 1800 * 6894.7572931684;
                    A_BoltMin = 2000 * 6894.7572931684;
                }

                additionalBolt = gasketArea * fluid;
                RATIO_Bolt = Math.Max(Math.Max(F[0], F[1]), additionalBolt) / AB / S_Bolts;
            }

            // Flange factors.
            double hD, hG, hT, factorF, factorV, hubf, factorE, factorL, factorY, factorZ, factorB1;
            // The moment arms and factors depend only on geometry fields. For an Integral flange
            // entered with HL 0, this call writes 0.001 into the HL field, and the later checks
            // and printing see that value.
            ComputeFlangeFactors(out hD, out hG, out hT, out factorF, out factorV, out hubf, out factorE, out factorL, out factorY, out factorZ, out factorB1);

            // Bolt loads (operating, seating).
            double[] W = new double[2];
            double[] Mo = new double[2];
            W[0] = F[0];
            // W[0] is the operating load. The seating load W[1] is WS·required area·ambient value
            // when WS is at least 1, and otherwise the mean of required and actual area times that
            // value. For example, 4.62e-4 and 0.002 at 1.7e8 give about 2.09e5. A gasket option
            // replaces W[1] with the larger of F[1] and the gasket-area load.
            W[1] = WS >= 1 ? WS * A_Bolt_Required * S_BoltsAmbient : (A_Bolt_Required + AB) * S_BoltsAmbient / 2;
            if (gasketOption >= 1)
            {
                W[1] = Math.Max(F[1], additionalBolt);
            }

            // hydrostatic end force of pressure
            double H_D = (Math.PI / 4) * Math.Pow(DI, 2) * designPressure;
            // H_D is the pressure end force over DI. Code 'F' uses the larger of maxP and design
            // pressure, while other codes use design pressure alone.
            if (testCode == 'F')
            {
                H_D = (Math.PI / 4) * Math.Pow(DI, 2) * Math.Max(maxP, designPressure);
            }

            // The operating moment splits the load into three parts, each times its arm: the end
            // force on DI, the gasket part (W[0] minus the end force on DG) and the ring part
            // between the two.
            double H_G = W[0] - A_Bolts;
            double H_T = A_Bolts - H_D;
            Mo[0] = (H_D * hD) + (H_G * hG) + (H_T * hT);
            // The seating moment is W[1] on the arm (BC − DG)/2.
            Mo[1] = W[1] * (BC - DG) / 2;

            double mx = 1;
            // Code 'F' scales both moments by a bolt-spacing factor that is never below 1.
            // Example: BC 0.2, NB 8, DB 0.02, TF 0.03 and MG 3 give 0.0785/(0.04 + 0.0514) ≈
            // 0.859, whose root is below 1, so the factor stays 1. WM1 later divides this factor
            // back out.
            if (testCode == 'F')
            {
                mx = Math.Max(Math.Sqrt(Math.PI * BC / NB / ((2 * DB) + (6 * TF / (MG + 0.5)))), 1);
                Mo[0] *= mx;
                Mo[1] *= mx;
            }

            double[] ST = new double[2];
            double[] SH = new double[2];
            double[] SR = new double[2];
            double[] SA = new double[2];

            // No Hub
            if (flangeType != FlangeType.Integral && HL == 0)
            {
                // Without a hub (not Integral and HL 0), only tangential stress is computed, as
                // |Y·Mo|/(TF²·DI), with the average stress half of it. Hub and radial stresses
                // stay 0. Index 0 is the operating case and index 1 the seating case.
                for (int i = 0; i < 2; i++)
                {
                    ST[i] = Math.Abs(factorY * Mo[i] / Math.Pow(TF, 2) / DI);
                    SH[i] = 0;
                    SR[i] = 0;
                    SA[i] = ST[i] / 2;
                }
            }
            else
            {
                // With a hub, the three stress factors come from the flange factors, and the
                // average factor adds the hub factor to the larger of the radial and tangential
                // factors. Each stress is then its factor times the moment. Validation ensures G1
                // is positive on this branch.
                double hubFactor = Math.Abs(hubf / factorL / Math.Pow(G1, 2) / factorB1);
                double radialFactor = Math.Abs(((1.33 * TF * factorE) + 1) / factorL / Math.Pow(TF, 2) / DI);
                double tangentialFactor = Math.Abs((factorY / Math.Pow(TF, 2) / DI) - (factorZ * radialFactor));
                double averageFactor = hubFactor + Math.Max(radialFactor, tangentialFactor);
                for (int i = 0; i < 2; i++)
                {
                    SH[i] = hubFactor * Mo[i];
                    SR[i] = radialFactor * Mo[i];
                    ST[i] = tangentialFactor * Mo[i];
                    SA[i] = 0.5 * averageFactor * Mo[i];
                }
            }

            // Allowable Stresses
            double[,] fAllow = new double[2, 2];
            double[,] RATIO = new double[4, 2];
            double S_FO = flangeMaterial.GetProperty(ProcessMapping.HiddenString(352), designTemperature);
            double SM_FO = neckMaterial.GetProperty(ProcessMapping.HiddenString(352), designTemperature);
            double S_FA = flangeMaterial.GetProperty(ProcessMapping.HiddenString(352), roomTemperature);
            double SM_FA = neckMaterial.GetProperty(ProcessMapping.HiddenString(352), roomTemperature);
            // Row 0 of fAllow holds the hub allowable, 1.5 times the smaller of the flange and
            // neck values. Row 1 holds the flange value used for radial, tangential and average
            // stress. Column 0 is at design temperature and column 1 at room temperature, matching
            // the operating and seating moments.
            fAllow[0, 0] = Math.Min(1.5 * S_FO, 1.5 * SM_FO);
            fAllow[0, 1] = Math.Min(1.5 * S_FA, 1.5 * SM_FA);
            fAllow[1, 0] = S_FO;
            fAllow[1, 1] = S_FA;
            double SWC = 1;
            // Code 'F' divides every allowable by SWC = 2/3·(1 + DI/2), clamped to the range 1 to
            // 1.333. For example, DI 0.1 gives 0.7, which is clamped up to 1. Only a DI above 1
            // raises SWC.
            if (testCode == 'F')
            {
                SWC = Math.Min(Math.Max(2f / 3 * (1 + DI / 2), 1), 1.333);
                for (int i = 0; i < 2; i++)
                {
                    fAllow[0, i] = fAllow[0, i] / SWC;
                    fAllow[1, i] = fAllow[1, i] / SWC;
                }
            }

            // RATIO rows follow the stress order hub, radial, tangential, average. Its columns are
            // the operating and seating cases.
            for (int i = 0; i < 2; i++)
            {
                RATIO[0, i] = SH[i] / fAllow[0, i];
                RATIO[1, i] = SR[i] / fAllow[1, i];
                RATIO[2, i] = ST[i] / fAllow[1, i];
                RATIO[3, i] = SA[i] / fAllow[1, i];
            }

            // tSTUD[i] is the total torque coefficient and niu[i] the thread-only coefficient for
            // friction set i. Set 0 uses T1 and B1, and set 1 uses T2 and B2.
            ComputeTorqueFactors(out double[] tSTUD, out double[] niu);

            // Design Summary Property
            double[] Wmax = new double[2];
            double[] Tmin = new double[2];
            double[] Tmax = new double[2];
            double St1 = 0;
            double St2 = 0;
            // St1 and St2 are the worst stress ratios of the operating and seating cases.
            for (int i = 0; i < 4; i++)
            {
                St1 = Math.Max(St1, RATIO[i, 0]);
                St2 = Math.Max(St2, RATIO[i, 1]);
            }

            // WM1 is the per-bolt operating load that would bring the worst operating ratio to
            // exactly 1. It scales Mo[0] down by St1 and mx, removes the end and ring parts,
            // divides by hG to get a gasket force and adds A_Bolts back. WM2 does the same for
            // seating. A ratio of 0 means no limit, so the result is infinity.
            double WM1 = St1 != 0 ? (A_Bolts + ((Mo[0] / St1 / mx) - (H_D * hD) - (H_T * hT)) / hG) / NB : double.PositiveInfinity;
            double WM2 = St2 != 0 ? W[1] / St2 / NB : double.PositiveInfinity;
            // This Sb is read with the same property key as SyF elsewhere, not the key used for
            // S_Bolts.
            double Sb = boltMaterial.GetProperty(ProcessMapping.HiddenString(376), designTemperature);
            for (int i = 0; i < 2; i++)
            {
                // Wmax is the per-bolt load at which combined tension and thread torsion reach 2/3
                // of Sb. The square root sqrt((NB/AB)² + 4·(16·niu·DB/(π·DP³))²) is the stress
                // produced per unit of bolt load.
                Wmax[i] = (2f / 3) * Sb / Math.Sqrt(Math.Pow(NB / AB, 2) + 4 * Math.Pow(16 * niu[i] * DB / Math.PI / Math.Pow(DP, 3), 2));
            }

            double WM0;
            // Without a gasket option, the minimum per-bolt load is max(F[0], F[1])/NB and the
            // torques use tSTUD. With an option, the gasket-area load also enters that maximum,
            // Wmax is capped by gasketArea·A_BoltMin/NB, and the torques use T1 and T2 directly.
            if (gasketOption == 0)
            {
                WM0 = Math.Max(F[0], F[1]) / NB;
                for (int i = 0; i < 2; i++)
                {
                    Tmin[i] = tSTUD[i] * DB * WM0;
                    Tmax[i] = tSTUD[i] * DB * Math.Min(Wmax[i], Math.Min(WM1, WM2));
                }
            }
            else
            {
                WM0 = Math.Max(Math.Max(F[0], F[1]), additionalBolt) / NB;
                for (int i = 0; i < 2; i++)
                {
                    Wmax[i] = Math.Min(gasketArea * A_BoltMin / NB, Wmax[i]);
                    double t = (i == 0) ? T1 : T2;
                    Tmin[i] = t * DB * WM0;
                    Tmax[i] = t * DB * Math.Min(Wmax[i], Math.Min(WM1, WM2));
                }
            }

            // The properties are printed only after every value is computed, so a raised MG, YG or
            // HL appears in its final form.
            WriteFlangeProperties();

            report.WritePropertyLine(ProcessMapping.HiddenString(416), 40, S_BoltsAmbient, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(420), 40, S_Bolts, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(424), 40, Sb, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(428), 40, S_FA, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(432), 40, S_FO, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(436), 40, SM_FA, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(440), 40, SM_FO, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WriteLine('-', 132);

            if (testCode == 'A')
            {
                report.WriteLine(ProcessMapping.HiddenString(444));
                report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(300) + qualifierLabel);
            }
            else
            {
                report.WriteLine(ProcessMapping.HiddenString(448));
                report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + ProcessMapping.HiddenString(304) + inputLabel + ProcessMapping.HiddenString(304) + mandatoryLabel + ProcessMapping.HiddenString(304) + qualifierLabel);
            }

            foreach (var result in groups)
            {
                report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                report.AddCell(result.P, UNIT.Pressure, ProcessMapping.HiddenString(316));
                report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(result.T), ProcessMapping.HiddenString(320));
                if (testCode == 'A')
                {
                    report.AddCell(Math.Max(result.Mf, result.To), UNIT.Moment, ProcessMapping.HiddenString(324));
                    report.AddCell(result.PostGroup.IsDynamic ? ProcessMapping.HiddenString(328) : ProcessMapping.HiddenString(300));
                    report.AddCell(result.Pprime, UNIT.Pressure, ProcessMapping.HiddenString(276));
                }
                else
                {
                    report.AddCell(result.Fax, UNIT.Force, ProcessMapping.HiddenString(324));
                    report.AddCell(result.Mf, UNIT.Moment, ProcessMapping.HiddenString(324));
                    report.AddCell(result.Pprime, UNIT.Pressure, ProcessMapping.HiddenString(316));
                }

                report.WriteCells();
            }

            if (testCode == 'A')
            {
                report.WriteLine();
                report.WriteLine(ProcessMapping.HiddenString(336));
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(452));
            report.WritePropertyLine(ProcessMapping.HiddenString(456), 40, F[0], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(460), 40, F[1], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteLine(ProcessMapping.HiddenString(464));
            report.WritePropertyLine(ProcessMapping.HiddenString(468), 40, A_Bolt_Required, UNIT.Area, ProcessMapping.HiddenString(472));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(476), RATIO_Bolt));
            report.WriteLine('-', 132);

            // If the bolts are overloaded, the report ends after the bolt section, with no
            // factors, stresses, torques or final verdict.
            if (RATIO_Bolt > 1)
            {
                report.WriteLine(ProcessMapping.HiddenString(480));
                return;
            }

            report.WriteLine(ProcessMapping.HiddenString(484));
            // Hub factors and B1 are printed only when a hub exists, matching the branch that uses
            // them.
            if (flangeType == FlangeType.Integral || HL > 0)
            {
                report.WriteLine(string.Format(ProcessMapping.HiddenString(488), factorF));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(492), factorV));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(496), hubf));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(500), factorL));
            }

            report.WriteLine(string.Format(ProcessMapping.HiddenString(504), factorY));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(508), factorZ));
            if (flangeType == FlangeType.Integral || HL > 0)
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(512), 40, factorB1, UNIT.Length, ProcessMapping.HiddenString(276));
            }
            report.WritePropertyLine(ProcessMapping.HiddenString(516), 40, hD, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(520), 40, hG, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(524), 40, hT, UNIT.Length, ProcessMapping.HiddenString(276));
            // mx and SWC are printed only for 'F', the only code that changes them from 1.
            if (testCode == 'F')
            {
                report.WriteLine(string.Format(ProcessMapping.HiddenString(528), mx));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(532), SWC));
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(536));
            report.WritePropertyLine(ProcessMapping.HiddenString(540), 40, W[0], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(544), 40, W[1], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteLine(ProcessMapping.HiddenString(548));
            report.WritePropertyLine(ProcessMapping.HiddenString(552), 40, Mo[0], UNIT.Moment, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(556), 40, Mo[1], UNIT.Moment, ProcessMapping.HiddenString(8));
            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(560));
            report.WriteLine(ProcessMapping.HiddenString(564) + descriptionLabel);
            // Two blocks are written, operating then seating. Each has four rows giving the
            // stress, the allowable and the ratio for hub, radial, tangential and average stress.
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    report.WriteLine(ProcessMapping.HiddenString(568));
                }
                else
                {
                    report.WriteLine(ProcessMapping.HiddenString(572));
                }

                report.AddCell(ProcessMapping.HiddenString(576));
                report.AddCell(SH[i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(fAllow[0, i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(RATIO[0, i], ProcessMapping.HiddenString(4));
                report.WriteCells();
                report.AddCell(ProcessMapping.HiddenString(580));
                report.AddCell(SR[i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(fAllow[1, i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(RATIO[1, i], ProcessMapping.HiddenString(4));
                report.WriteCells();
                report.AddCell(ProcessMapping.HiddenString(584));
                report.AddCell(ST[i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(fAllow[1, i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(RATIO[2, i], ProcessMapping.HiddenString(4));
                report.WriteCells();
                report.AddCell(ProcessMapping.HiddenString(588));
                report.AddCell(SA[i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(fAllow[1, i], UNIT.Stress, ProcessMapping.HiddenString(276));
                report.AddCell(RATIO[3, i], ProcessMapping.HiddenString(4));
                report.WriteCells();
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(592));
            report.WritePropertyLine(ProcessMapping.HiddenString(596), 40, F[0] / NB, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(600), 40, F[1] / NB, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteLine(ProcessMapping.HiddenString(604));
            report.WritePropertyLine(ProcessMapping.HiddenString(608), 40, WM1, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(612), 40, WM2, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(616), 40, Wmax[0], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WritePropertyLine(ProcessMapping.HiddenString(620), 40, Wmax[1], UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(624));
            report.WriteLine(ProcessMapping.HiddenString(564) + mandatoryLabel + ProcessMapping.HiddenString(628) + inputLabel);
            double WMmin = Math.Min(WM1, WM2);
            // Each row is one friction set. It shows the minimum and maximum torque, the minimum
            // per-bolt load, and the smaller of the bolt limit and the flange limit.
            for (int i = 0; i < 2; i++)
            {
                if (i == 0)
                {
                    report.AddCell(ProcessMapping.HiddenString(632));
                }
                else
                {
                    report.AddCell(ProcessMapping.HiddenString(636));
                }

                report.AddCell(Tmin[i], UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(Tmax[i], UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(WM0, UNIT.Force, ProcessMapping.HiddenString(8));
                report.AddCell(Math.Min(Wmax[i], WMmin), UNIT.Force, ProcessMapping.HiddenString(8));
                report.WriteCells();
            }

            report.WriteLine();
            // A torque range shared by both friction sets exists only if the larger minimum does
            // not exceed the smaller maximum. Otherwise a message is written instead of the range
            // row.
            if (Math.Max(Tmin[0], Tmin[1]) <= Math.Min(Tmax[0], Tmax[1]))
            {
                report.AddCell(ProcessMapping.HiddenString(640));
                report.AddCell(Math.Max(Tmin[0], Tmin[1]), UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(Math.Min(Tmax[0], Tmax[1]), UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(WM0, UNIT.Force, ProcessMapping.HiddenString(8));
                report.AddCell(Math.Min(Math.Min(Wmax[0], Wmax[1]), WMmin), UNIT.Force, ProcessMapping.HiddenString(8));
                report.WriteCells();
            }
            else
            {
                report.WriteLine(ProcessMapping.HiddenString(644));
            }
            report.WriteLine('-', 132);

            report.WriteLine();
            // The final verdict takes the worst of all eight stress ratios. The bolt ratio was
            // already handled by the early return.
            double maxRATIO = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    maxRATIO = Math.Max(maxRATIO, RATIO[i, j]);
                }
            }

            report.WriteLine(ProcessMapping.HiddenString(340) + (maxRATIO > 1 ? ProcessMapping.HiddenString(348) : ProcessMapping.HiddenString(344)));
        }


        /// <summary>
        /// Function to perform Flange Analysis using Taylor and RCCM logic.
        /// </summary>
        /// <param name="groups">Post groups.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TaylorForge_RCCM(List<FlangeGroupResult> groups)
        {
            // When ProcessMapping.FindUtils(32) returns true, this returns without writing
            // anything.
            if (ProcessMapping.FindUtils(32))
            {
                return;
            }

            // M is a bolt material property at room temperature. Each non-test group's Eh is the
            // same property at the group's temperature, and the ratio M/Eh moves loads between the
            // group temperature and room temperature throughout this method. Test groups take Eh =
            // M, so their ratio is 1.
            double M = boltMaterial.GetProperty(ProcessMapping.HiddenString(0), roomTemperature);
            // F is the design-pressure end force on DG, and FS is F plus the gasket term.
            // seatingLoad is π·BG·DG·YG. A_BoltsMax starts at the seating load and rises to the
            // largest load found below.
            double F = (Math.PI / 4) * Math.Pow(DG, 2) * designPressure;
            double FS = F + (2 * BG * Math.PI * DG * MG * designPressure);
            double seatingLoad = Math.PI * BG * DG * YG;
            double A_BoltsMax = seatingLoad;

            // Bolts
            foreach (var result in groups)
            {
                // Test groups use plain P and need no temperature rescaling. Their FS raises
                // A_BoltsMax only when changedAfterTest is false; otherwise they are checked on
                // their own further down.
                if (result.PostGroup.Level == 'T')
                {
                    result.Eh = M;
                    result.H = (Math.PI / 4) * Math.Pow(DG, 2) * result.P;
                    result.FS = result.H + (2 * BG * Math.PI * DG * MG * result.P);
                    // For test groups FSo, FSp and FSpo all equal FS, because neither rescaling
                    // nor a slip load applies to them.
                    result.FSo = result.FS;
                    result.FSp = result.FS;
                    result.FSpo = result.FS;

                    if (!changedAfterTest)
                    {
                        if (result.FS > A_BoltsMax)
                        {
                            A_BoltsMax = result.FS;
                        }
                    }
                }
                else
                {
                    // Non-test groups use Pprime for the end force but plain P for the gasket
                    // term.
                    result.Eh = boltMaterial.GetProperty(ProcessMapping.HiddenString(0), result.T);
                    result.H = (Math.PI / 4) * Math.Pow(DG, 2) * result.Pprime;
                    result.FS = result.H + (2 * BG * Math.PI * DG * MG * result.P);
                    // FSo brings FS to room temperature by M/Eh. Example: FS 50000, M 2e11 and Eh
                    // 1.8e11 give FSo ≈ 55556.
                    result.FSo = result.FS * M / result.Eh;
                    if (result.FSo > A_BoltsMax)
                    {
                        A_BoltsMax = result.FSo;
                    }

                    // With a friction factor, a slip load is added: To over the radius DG/2 plus
                    // Fv, all divided by MU, on top of the plain pressure end force. For example,
                    // To 1000, DG 0.1, Fv 2000 and MU 0.2 give 110000. With MU 0, FSp and FSpo are
                    // not set here.
                    if (MU != 0)
                    {
                        double Fv = ((result.To / (DG / 2)) + result.Fv) / MU;
                        result.FSp = (Math.PI / 4) * Math.Pow(DG, 2) * result.P + Fv;
                        result.FSpo = result.FSp * M / result.Eh;
                        if (result.FSpo > A_BoltsMax)
                        {
                            A_BoltsMax = result.FSpo;
                        }
                    }
                }
            }

            // The design bolt area Abm is FS over the design-temperature value. Ab_reqd compares
            // it with AB and seeds MaxRATIO_Bolt. AbCheck tracks the largest required area, which
            // later feeds the averaged bolt load.
            double Sb = boltMaterial.GetProperty(ProcessMapping.HiddenString(352), designTemperature);
            double Abm = FS / Sb;
            double Ab_reqd = Abm / AB;
            double AbCheck = Abm;
            double MaxRATIO_Bolt = Ab_reqd;
            foreach (var result in groups)
            {
                // Each group's bolt limit is 2/3 of one bolt property at the group temperature.
                // For non-test groups it is also capped at twice a second property. Test groups
                // get a required area only when changedAfterTest is true; otherwise Am stays 0.
                result.Sb = (2f / 3) * boltMaterial.GetProperty(ProcessMapping.HiddenString(376), result.T);
                result.Am = 0;
                if (result.PostGroup.Level == 'T')
                {
                    if (changedAfterTest)
                    {
                        result.Am = result.FS / result.Sb;
                    }
                }
                else
                {
                    result.Sb = Math.Min(result.Sb, 2 * boltMaterial.GetProperty(ProcessMapping.HiddenString(352), result.T));
                    // Am is A_BoltsMax brought to the group temperature and divided by the group's
                    // limit. Example: 1e5·1.8e11/2e11/2e8 = 4.5e-4.
                    result.Am = A_BoltsMax * result.Eh / M / result.Sb;
                }

                if (result.Am > AbCheck)
                {
                    AbCheck = result.Am;
                }

                // Ratio_Bolt is Am/AB. MaxRATIO_Bolt starts from the design case, so that case
                // counts as well.
                result.Ratio_Bolt = result.Am / AB;
                if (result.Ratio_Bolt > MaxRATIO_Bolt)
                {
                    MaxRATIO_Bolt = result.Ratio_Bolt;
                }
            }

            double hD, hG, hT, factorF, factorV, hubf, factorE, factorL, factorY, factorZ, factorB1;
            ComputeFlangeFactors(out hD, out hG, out hT, out factorF, out factorV, out hubf, out factorE, out factorL, out factorY, out factorZ, out factorB1);
            // momentFactor is the square root of max(π·BC/NB/(2·DB + TF), 1), so it is never below
            // 1. Example: BC 0.2, NB 8, DB 0.02 and TF 0.03 give 0.0785/0.07 ≈ 1.12, whose root is
            // about 1.06.
            double momentFactor = Math.Sqrt(Math.Max(Math.PI * BC / NB / (2 * DB + TF), 1));

            // In the design case, H_D holds FS, H is the end force on DI, H_G is the gasket part
            // FS − F and H_T is the ring part F − H. M_P sums each part times its arm and scales
            // the total by momentFactor.
            double H_D = FS;
            double H = (Math.PI / 4) * Math.Pow(DI, 2) * designPressure;

            // hydrostatic end force of pressure.
            double H_G = H_D - F;
            double H_T = F - H;
            double M_P = ((H * hD) + (H_G * hG) + (H_T * hT)) * momentFactor;

            // Design stresses.
            double hubFactor = 0, hubPressureStress = 0, radialFactor = 0, tangentialFactor = 0, averageFactor = 0;
            double ST, SH, SR, SA;
            // Without a hub, only tangential stress is computed and the average is half of it.
            if (flangeType != FlangeType.Integral && HL == 0)
            {
                // Flange with no hubs.
                ST = Math.Abs(factorY * M_P / Math.Pow(TF, 2) / DI);
                SH = 0;
                SR = 0;
                SA = ST / 2;
            }
            else
            {
                // Flange with hubs.
                hubFactor = Math.Abs(hubf / factorL / Math.Pow(G1, 2) / factorB1);
                // With a hub, the hub and average stresses also include the membrane term
                // P·DI/(4·G0). Validation ensures G0 is positive on this branch.
                hubPressureStress = designPressure * DI / 4 / G0;
                radialFactor = Math.Abs(((1.33 * TF * factorE) + 1) / factorL / Math.Pow(TF, 2) / DI);
                tangentialFactor = Math.Abs((factorY / Math.Pow(TF, 2) / DI) - (factorZ * radialFactor));
                averageFactor = hubFactor + Math.Max(radialFactor, tangentialFactor);
                SH = Math.Abs(hubFactor * M_P + hubPressureStress);
                SR = radialFactor * M_P;
                ST = tangentialFactor * M_P;
                SA = 0.5 * (averageFactor * M_P + hubPressureStress);
            }

            double S_F = flangeMaterial.GetProperty(ProcessMapping.HiddenString(352), designTemperature);
            // Hub stress may reach 1.5 times the flange value at design temperature, and the other
            // three stresses 1 times. The largest of the four ratios seeds MaxRATIO_Flange.
            double Ratio_SH = SH / 1.5 / S_F;
            double Ratio_SR = SR / S_F;
            double Ratio_ST = ST / S_F;
            double Ratio_SA = SA / S_F;
            double MaxRATIO_Flange = Math.Max(Math.Max(Ratio_SH, Ratio_SR), Math.Max(Ratio_ST, Ratio_SA));
            // The bolt load for the flange check is WS·A_BoltsMax when WS is at least 1, otherwise
            // A_BoltsMax·(1 + AB/AbCheck)/2. For example, AB 0.002 and AbCheck 0.0015 give
            // A_BoltsMax·1.167.
            double boltLoad = WS >= 1 ? A_BoltsMax * WS : A_BoltsMax * (1 + AB / AbCheck) / 2;

            foreach (var result in groups)
            {
                // ShF and SyF are read for every group, including test groups that the next check
                // then skips.
                result.ShF = flangeMaterial.GetProperty(ProcessMapping.HiddenString(352), result.T);
                result.SyF = flangeMaterial.GetProperty(ProcessMapping.HiddenString(376), result.T);

                // Test groups are evaluated only when changedAfterTest is true. Their bolt load is
                // the larger of the seating load and FS, and their end force uses P. A skipped
                // test group keeps its earlier values and is left out of every table.
                if (result.PostGroup.Level == 'T')
                {
                    if (!changedAfterTest)
                    {
                        continue;
                    }

                    result.W = Math.Max(seatingLoad, result.FS);
                    result.HD = (Math.PI / 4) * Math.Pow(DI, 2) * result.P;
                }
                else
                {
                    // Non-test groups bring the bolt load to their own temperature and use Pprime
                    // for the end force. Example: boltLoad 1.2e5 with Eh 1.8e11 and M 2e11 gives W
                    // 1.08e5.
                    result.W = boltLoad * result.Eh / M;
                    result.HD = (Math.PI / 4) * Math.Pow(DI, 2) * result.Pprime;
                }

                // HT is H − HD, where H is the group's end force on DG. MO adds the end force, the
                // gasket part W − H and the ring part, each times its arm.
                result.HT = result.H - result.HD;
                result.MO = ((result.HD * hD) + ((result.W - result.H) * hG) + (result.HT * hT)) * momentFactor;
                // MA is the seating moment W·hG. Both MO and MA are scaled by momentFactor.
                result.MA = result.W * hG * momentFactor;

                if (flangeType != FlangeType.Integral && HL == 0)
                {
                    // Flange with no hubs.
                    result.SHO = 0;
                    result.SRO = 0;
                    result.STO = Math.Abs(factorY * result.MO / Math.Pow(TF, 2) / DI);
                    result.SHA = 0;
                    result.SRA = 0;
                    result.STA = Math.Abs(factorY * result.MA / Math.Pow(TF, 2) / DI);
                }
                else
                {
                    // Flange with hubs.
                    result.BETA = result.P * DI / 4 / G0;
                    // BETA is this group's membrane stress P·DI/(4·G0). It is added only to the
                    // operating hub stress.
                    result.SHO = (hubFactor * result.MO) + result.BETA;
                    result.SRO = radialFactor * result.MO;
                    result.STO = tangentialFactor * result.MO;
                    result.SHA = hubFactor * result.MA;
                    result.SRA = radialFactor * result.MA;
                    result.STA = tangentialFactor * result.MA;
                }

                // Test groups compare hub stresses with 1.35·SyF and the others with 0.9·SyF.
                if (result.PostGroup.Level == 'T')
                {
                    result.Ratio_SHO = result.SHO / (1.35 * result.SyF);
                    result.Ratio_SRO = result.SRO / (0.9 * result.SyF);
                    result.Ratio_STO = result.STO / (0.9 * result.SyF);
                    result.Ratio_SHA = result.SHA / (1.35 * result.SyF);
                    result.Ratio_SRA = result.SRA / (0.9 * result.SyF);
                    result.Ratio_STA = result.STA / (0.9 * result.SyF);
                }
                else
                {
                    // Other levels use one limit for all six stresses: 1.5·ShF, raised to 1.8 for
                    // level C and 2.4 for level D. For example, ShF 1.2e8 at level C gives 2.16e8.
                    double SHlimit = result.PostGroup.Level == 'C' ? 1.8 * result.ShF : (result.PostGroup.Level == 'D' ? 2.4 * result.ShF : 1.5 * result.ShF);
                    result.Ratio_SHO = result.SHO / SHlimit;
                    result.Ratio_SRO = result.SRO / SHlimit;
                    result.Ratio_STO = result.STO / SHlimit;
                    result.Ratio_SHA = result.SHA / SHlimit;
                    result.Ratio_SRA = result.SRA / SHlimit;
                    result.Ratio_STA = result.STA / SHlimit;
                }

                // Any of a group's six ratios can raise MaxRATIO_Flange above the value the design
                // case seeded.
                if (result.Ratio_SHO > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_SHO;
                }

                if (result.Ratio_SRO > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_SRO;
                }

                if (result.Ratio_STO > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_STO;
                }

                if (result.Ratio_SHA > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_SHA;
                }

                if (result.Ratio_SRA > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_SRA;
                }

                if (result.Ratio_STA > MaxRATIO_Flange)
                {
                    MaxRATIO_Flange = result.Ratio_STA;
                }
            }

            // Get min and max bolt torques and loads.
            ComputeTorqueFactors(out double[] tSTUD, out double[] niu);
            // Torque and load extremes are kept separately, the A set for non-test groups and the
            // B set for test groups. The extreme starting values are left unchanged when no group
            // feeds a set, and the printing below checks that for the B set.
            double MaxTmin_A = double.MinValue;
            double MinTmax_A = double.MaxValue;
            double MaxWmin_A = double.MinValue;
            double MinWmax_A = double.MaxValue;

            double MaxTmin_B = double.MinValue;
            double MinTmax_B = double.MaxValue;
            double MaxWmin_B = double.MinValue;
            double MinWmax_B = double.MaxValue;

            foreach (var result in groups)
            {
                if (result.PostGroup.Level == 'T')
                {
                    if (!changedAfterTest)
                    {
                        continue;
                    }

                    // The minimum per-bolt load is W/NB for test groups and A_BoltsMax/NB for the
                    // others, the latter without temperature rescaling.
                    result.Wmin = result.W / NB;
                }
                else
                {
                    result.Wmin = A_BoltsMax / NB;
                }

                // Evaluate Wmm.
                double WM1 = result.Ratio_SHO != 0 ? (result.SHO / result.Ratio_SHO - result.BETA) / hubFactor : double.PositiveInfinity;
                double S_temp = Math.Max(result.Ratio_SRO, result.Ratio_STO);
                if (S_temp != 0)
                {
                    WM1 = Math.Min(WM1, result.MO / S_temp);
                }

                WM1 = WM1 / momentFactor;
                // WM2 turns that allowed moment back into a per-bolt load at room temperature by
                // removing the end and ring parts and dividing by hG. This follows the way WM1 is
                // derived in AnalyzeStandardFlange.
                double WM2 = (result.H + ((WM1 - result.HD * hD - result.HT * hT) / hG)) / NB * M / result.Eh;
                S_temp = Math.Max(result.Ratio_SHA, Math.Max(result.Ratio_SRA, result.Ratio_STA));
                // WM3 does the same for the seating moment, using the worst of the three seating
                // ratios.
                double WM3 = (S_temp != 0 ? result.MA / S_temp : double.PositiveInfinity) / momentFactor / hG / NB * M / result.Eh;

                // Get smallest wmm value.
                result.WmaxFlange = Math.Min(WM2, WM3);
                // WmaxFlange, the flange-based per-bolt limit set just above, is the smaller of
                // WM2 and WM3. The three arrays hold one entry per friction set.
                result.Wmax = new double[2];
                result.Tmin = new double[2];
                result.Tmax = new double[2];
                for (int j = 0; j < 2; j++)
                {
                    // The bolt limit for each friction set uses the group's Sb with the same
                    // tension-torsion root as AnalyzeStandardFlange, brought to room temperature.
                    // Tmax uses the smaller of this limit and WmaxFlange.
                    result.Wmax[j] = result.Sb / Math.Sqrt(Math.Pow(NB / AB, 2) + 4 * Math.Pow(16 * niu[j] * DB / Math.PI / Math.Pow(DP, 3), 2)) * M / result.Eh;
                    result.Tmin[j] = tSTUD[j] * DB * result.Wmin;
                    double temp = Math.Min(result.Wmax[j], result.WmaxFlange);
                    result.Tmax[j] = tSTUD[j] * DB * temp;

                    // Test groups update the B extremes and then continue. That continue ends only
                    // the current friction-set pass, so both sets are still handled.
                    if (result.PostGroup.Level == 'T')
                    {
                        if (result.Tmin[j] > MaxTmin_B)
                        {
                            MaxTmin_B = result.Tmin[j];
                        }

                        if (result.Tmax[j] < MinTmax_B)
                        {
                            MinTmax_B = result.Tmax[j];
                        }

                        if (result.Wmin > MaxWmin_B)
                        {
                            MaxWmin_B = result.Wmin;
                        }

                        if (temp < MinWmax_B)
                        {
                            MinWmax_B = temp;
                        }

                        continue;
                    }

                    if (result.Tmin[j] > MaxTmin_A)
                    {
                        MaxTmin_A = result.Tmin[j];
                    }

                    if (result.Tmax[j] < MinTmax_A)
                    {
                        MinTmax_A = result.Tmax[j];
                    }

                    if (result.Wmin > MaxWmin_A)
                    {
                        MaxWmin_A = result.Wmin;
                    }

                    if (temp < MinWmax_A)
                    {
                        MinWmax_A = temp;
                    }
                }
            }

            // The opening note lines depend on changedAfterTest, which is the flag that sets how
            // test groups were treated above.
            if (changedAfterTest)
            {
                report.WriteLine(ProcessMapping.HiddenString(648));
                report.WriteLine(ProcessMapping.HiddenString(652));
                report.WriteLine(ProcessMapping.HiddenString(656));
                report.WriteLine(ProcessMapping.HiddenString(660));
                report.WriteLine(ProcessMapping.HiddenString(664));
                report.WriteLine(ProcessMapping.HiddenString(668));
            }
            else
            {
                report.WriteLine(ProcessMapping.HiddenString(672));
                report.WriteLine(ProcessMapping.HiddenString(676));
            }

            report.WriteLine();
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(680));
            report.WriteLine();
            // This prints the same property block as AnalyzeStandardFlange, including an HL that
            // ComputeFlangeFactors may have raised.
            WriteFlangeProperties();
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(684));
            report.WriteLine();
            if (flangeType == FlangeType.Integral || HL > 0)
            {
                report.WriteLine(string.Format(ProcessMapping.HiddenString(688), factorF));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(692), factorV));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(696), hubf));
                report.WriteLine(string.Format(ProcessMapping.HiddenString(700), factorL));
            }

            report.WriteLine(string.Format(ProcessMapping.HiddenString(704), factorY));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(708), factorZ));
            if (flangeType == FlangeType.Integral || HL > 0)
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(712), 40, factorB1, UNIT.Length, ProcessMapping.HiddenString(276));
            }

            report.WritePropertyLine(ProcessMapping.HiddenString(716), 40, hD, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(720), 40, hG, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(724), 40, hT, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(728), momentFactor));
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(732));
            report.WriteLine('-', 132);

            report.WriteLine(ProcessMapping.HiddenString(736));
            report.WriteLine(ProcessMapping.HiddenString(296) + qualifierLabel + ProcessMapping.HiddenString(300) + reportLabel + inputLabel + ProcessMapping.HiddenString(628) + mandatoryLabel + ProcessMapping.HiddenString(628) + qualifierLabel + inputLabel + ProcessMapping.HiddenString(740) + inputLabel);
            // The first two rows show the design case, with FS, and the seating case, with
            // seatingLoad, ahead of the group rows.
            report.AddCell(ProcessMapping.HiddenString(744));
            report.AddCell(designPressure, UNIT.Pressure, ProcessMapping.HiddenString(276));
            report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(designTemperature), ProcessMapping.HiddenString(320));
            report.AddCell(50);
            report.AddCell(FS, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteCells();
            report.AddCell(ProcessMapping.HiddenString(748));
            report.AddCell(10);
            report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(roomTemperature), ProcessMapping.HiddenString(320));
            report.AddCell(80);
            report.AddCell(seatingLoad, UNIT.Force, ProcessMapping.HiddenString(8));
            report.WriteCells();

            foreach (var result in groups)
            {
                report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                report.AddCell(result.P, UNIT.Pressure, ProcessMapping.HiddenString(316));
                report.AddCell(model.OutUnits.ConvertTemperatureFromMKS(result.T), ProcessMapping.HiddenString(320));
                if (result.PostGroup.Level == 'T')
                {
                    report.AddCell(50);
                }
                else
                {
                    report.AddCell(result.Fv, UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Fax, UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Mf, UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.To, UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Pprime, UNIT.Pressure, ProcessMapping.HiddenString(276));
                }

                report.AddCell(result.FS, UNIT.Force, ProcessMapping.HiddenString(8));
                if (result.PostGroup.Level == 'T')
                {
                    if (!changedAfterTest)
                    {
                        report.AddCell(20);
                        report.AddCell(result.FS, UNIT.Force, ProcessMapping.HiddenString(8));
                    }
                }
                else
                {
                    report.AddCell(result.FSp, UNIT.Force, ProcessMapping.HiddenString(8));
                    // Non-test rows also show FSp, the ratio M/Eh and the larger of the two
                    // rescaled loads.
                    report.AddCell(M / result.Eh, ProcessMapping.HiddenString(4));
                    report.AddCell(Math.Max(result.FSo, result.FSpo), ProcessMapping.HiddenString(8));
                }

                report.WriteCells();
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(752));
            // A_BoltsMax is the governing bolt load on the room-temperature basis. It is the
            // largest of the seating load, the rescaled non-test loads and, when changedAfterTest
            // is false, the test loads.
            report.WritePropertyLine(ProcessMapping.HiddenString(756), 40, A_BoltsMax, UNIT.Force, ProcessMapping.HiddenString(8));

            // Required bolt area.
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(760));
            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(764));
            report.WriteLine(ProcessMapping.HiddenString(296) + inputLabel + ProcessMapping.HiddenString(388) + descriptionLabel + ProcessMapping.HiddenString(388) + identifierLabel);
            report.AddCell(ProcessMapping.HiddenString(768));
            report.AddCell(FS, UNIT.Force, ProcessMapping.HiddenString(772));
            report.AddCell(Sb, UNIT.Stress, ProcessMapping.HiddenString(392));
            report.AddCell(Abm, UNIT.Area, ProcessMapping.HiddenString(776));
            report.AddCell(Ab_reqd, ProcessMapping.HiddenString(780));
            report.WriteCells();
            foreach (var result in groups)
            {
                // Skipped test groups are left out of this table and the later ones, since their
                // values were not computed.
                if (result.PostGroup.Level != 'T' || changedAfterTest)
                {
                    report.AddCell(string.Format(ProcessMapping.HiddenString(784), result.PostGroup.Number));
                    // The load column shows FS for test groups and the rescaled A_BoltsMax for the
                    // others, matching how Am was derived.
                    report.AddCell(result.PostGroup.Level == 'T' ? result.FS : A_BoltsMax * result.Eh / M, UNIT.Force, ProcessMapping.HiddenString(772));
                    report.AddCell(result.Sb, UNIT.Stress, ProcessMapping.HiddenString(392));
                    report.AddCell(result.Am, UNIT.Area, ProcessMapping.HiddenString(776));
                    report.AddCell(result.Ratio_Bolt, ProcessMapping.HiddenString(780));
                    report.WriteCells();
                }
            }
            report.WriteLine('-', 132);
            // AbCheck is the largest required area across the design case and every evaluated
            // group.
            report.WritePropertyLine(ProcessMapping.HiddenString(788), 40, AbCheck, UNIT.Area, ProcessMapping.HiddenString(472));
            report.WriteLine(ProcessMapping.HiddenString(792));
            report.WriteLine(ProcessMapping.HiddenString(796));
            // A bolt ratio above 1 ends the report here, with no flange stresses, torques or
            // verdict.
            if (MaxRATIO_Bolt > 1)
            {
                report.WriteLine();
                report.WriteLine(ProcessMapping.HiddenString(480));
                return;
            }

            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(800));
            report.WriteLine();
            report.WritePropertyLine(ProcessMapping.HiddenString(804), 40, H_D, UNIT.Force, ProcessMapping.HiddenString(8));
            // The label follows the same WS split that computed boltLoad.
            if (WS < 1)
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(808), 40, boltLoad, UNIT.Force, ProcessMapping.HiddenString(8));
            }
            else
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(812), 40, boltLoad, UNIT.Force, ProcessMapping.HiddenString(8));
            }

            report.WriteLine(ProcessMapping.HiddenString(816));
            report.WriteLine();

            report.WriteLine(ProcessMapping.HiddenString(820));
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(824));
            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(828));
            report.WriteLine(ProcessMapping.HiddenString(832));
            report.WriteLine(ProcessMapping.HiddenString(836) + descriptionLabel + inputLabel + mandatoryLabel + ProcessMapping.HiddenString(840) + descriptionLabel);
            report.AddCell(ProcessMapping.HiddenString(768));
            report.AddCell(S_F, UNIT.Stress, ProcessMapping.HiddenString(316));
            report.AddCell(H_D, UNIT.Force, ProcessMapping.HiddenString(8));
            report.AddCell(M_P, UNIT.Moment, ProcessMapping.HiddenString(8));
            report.AddCell(10);
            report.AddCell(SH, UNIT.Stress, ProcessMapping.HiddenString(844));
            report.AddCell(SR, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.AddCell(ST, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.AddCell(Ratio_SH, ProcessMapping.HiddenString(848));
            report.AddCell(Ratio_SR, ProcessMapping.HiddenString(4));
            report.AddCell(Ratio_ST, ProcessMapping.HiddenString(4));
            report.AddCell(Ratio_SA, ProcessMapping.HiddenString(4));
            report.WriteCells();
            foreach (var result in groups)
            {
                if (result.PostGroup.Level != 'T' || changedAfterTest)
                {
                    report.AddCell(string.Format(ProcessMapping.HiddenString(312), result.PostGroup.Number, result.PostGroup.Level));
                    // Test rows show SyF and other rows ShF, matching the stress each was compared
                    // with. Each stress and ratio column shows the larger of the operating and
                    // seating values.
                    report.AddCell(result.PostGroup.Level == 'T' ? result.SyF : result.ShF, UNIT.Stress, ProcessMapping.HiddenString(844));
                    report.AddCell(result.W, UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.MO, UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.MA, UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(Math.Max(result.SHO, result.SHA), UNIT.Stress, ProcessMapping.HiddenString(844));
                    report.AddCell(Math.Max(result.SRO, result.SRA), UNIT.Stress, ProcessMapping.HiddenString(276));
                    report.AddCell(Math.Max(result.STO, result.STA), UNIT.Stress, ProcessMapping.HiddenString(276));
                    report.AddCell(Math.Max(result.Ratio_SHO, result.Ratio_SHA), ProcessMapping.HiddenString(848));
                    report.AddCell(Math.Max(result.Ratio_SRO, result.Ratio_SRA), ProcessMapping.HiddenString(4));
                    report.AddCell(Math.Max(result.Ratio_STO, result.Ratio_STA), ProcessMapping.HiddenString(4));
                    report.WriteCells();
                }
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(852));
            report.WriteLine();
            report.WriteLine(ProcessMapping.HiddenString(856));
            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(860));
            report.WriteLine(ProcessMapping.HiddenString(864));
            report.WriteLine(ProcessMapping.HiddenString(836) + inputLabel + ProcessMapping.HiddenString(868) + mandatoryLabel + ProcessMapping.HiddenString(872) + inputLabel + ProcessMapping.HiddenString(628) + mandatoryLabel);
            foreach (var result in groups)
            {
                if (result.PostGroup.Level != 'T' || changedAfterTest)
                {
                    report.AddCell(string.Format(ProcessMapping.HiddenString(876), result.PostGroup.Number));
                    report.AddCell(result.Wmin, UNIT.Force, ProcessMapping.HiddenString(772));
                    report.AddCell(result.WmaxFlange, UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Wmax[0], UNIT.Force, ProcessMapping.HiddenString(880));
                    report.AddCell(Math.Min(result.WmaxFlange, result.Wmax[0]), UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Tmin[0], UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Tmax[0], UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Wmax[1], UNIT.Force, ProcessMapping.HiddenString(324));
                    report.AddCell(Math.Min(result.WmaxFlange, result.Wmax[1]), UNIT.Force, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Tmin[1], UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.AddCell(result.Tmax[1], UNIT.Moment, ProcessMapping.HiddenString(8));
                    report.WriteCells();
                }
            }

            report.WriteLine('-', 132);
            report.WriteLine(ProcessMapping.HiddenString(884));
            report.WriteLine(ProcessMapping.HiddenString(888));
            report.WriteLine(ProcessMapping.HiddenString(892));
            report.WriteLine('-', 132);
            // The A range row is printed when its largest minimum torque is strictly below its
            // smallest maximum, unlike the ≤ test in AnalyzeStandardFlange. Otherwise a message is
            // written instead.
            if (MaxTmin_A < MinTmax_A)
            {
                report.WriteLine(ProcessMapping.HiddenString(896));
                report.WriteLine(ProcessMapping.HiddenString(900) + mandatoryLabel + ProcessMapping.HiddenString(628) + inputLabel);
                report.AddCell(ProcessMapping.HiddenString(904));
                report.AddCell(25);
                report.AddCell(MaxTmin_A, UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(MinTmax_A, UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(MaxWmin_A, UNIT.Force, ProcessMapping.HiddenString(8));
                report.AddCell(MinWmax_A, UNIT.Force, ProcessMapping.HiddenString(8));
                report.WriteCells();
            }
            else
            {
                report.WriteLine(ProcessMapping.HiddenString(908));
            }

            // The test-group row appears only if some test group was evaluated, which needs
            // changedAfterTest to be true.
            if (MaxTmin_B != double.MinValue)
            {
                report.AddCell(ProcessMapping.HiddenString(912));
                report.AddCell(13);
                report.AddCell(MaxTmin_B, UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(MinTmax_B, UNIT.Moment, ProcessMapping.HiddenString(8));
                report.AddCell(MaxWmin_B, UNIT.Force, ProcessMapping.HiddenString(8));
                report.AddCell(MinWmax_B, UNIT.Force, ProcessMapping.HiddenString(8));
                report.WriteCells();
            }

            report.WriteLine('-', 132);
            report.WriteLine();
            // The verdict uses only the flange stress ratios, because the bolt ratio was settled
            // by the early return.
            report.WriteLine(ProcessMapping.HiddenString(340) + (MaxRATIO_Flange > 1 ? ProcessMapping.HiddenString(348) : ProcessMapping.HiddenString(344)));
        }

        /// <summary>
        /// Function to evaluate the flange moment arms and flange factors.
        /// </summary>
        /// <param name="hD">Moment arm of the hydrostatic end force.</param>
        /// <param name="hG">Moment arm of the gasket load.</param>
        /// <param name="hT">Moment arm of the pressure force on the flange face.</param>
        /// <param name="factorF">Hub factor F.</param>
        /// <param name="factorV">Hub factor V.</param>
        /// <param name="hubf">Hub stress correction factor f.</param>
        /// <param name="factorE">Factor e.</param>
        /// <param name="factorL">Factor L.</param>
        /// <param name="factorY">Factor Y.</param>
        /// <param name="factorZ">Factor Z.</param>
        /// <param name="factorB1">Factor B1.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ComputeFlangeFactors(out double hD, out double hG, out double hT, out double factorF, out double factorV, out double hubf, out double factorE, out double factorL, out double factorY, out double factorZ, out double factorB1)
        {
            // C# requires every out parameter to be assigned, so the hub outputs start at 0. They
            // stay 0 for unhubbed flanges, where neither caller reads them.
            factorF = 0;
            factorV = 0;
            hubf = 0;
            factorE = 0;
            factorL = 0;
            factorB1 = 0;
            // When ProcessMapping.FindUtils(36) returns true, every output is 0.
            if (ProcessMapping.FindUtils(36))
            {
                hD = 0;
                hG = 0;
                hT = 0;
                factorY = 0;
                factorZ = 0;
                return;
            }

            // hubOffset is the radial distance from the hub's outer surface to the bolt circle.
            // Integral flanges put hD at the middle of the hub wall. hT is midway between the hub
            // and the gasket arm for Integral, the mean of hD and hG for Loose and Optional, and
            // hG for other types. Example: BC 0.2, DI 0.1, G1 0.01 and DG 0.12 give hubOffset
            // 0.04, hD 0.045 and hG 0.04.
            double hubOffset = (BC - DI) / 2 - G1;
            hD = flangeType == FlangeType.Integral ? hubOffset + (0.5 * G1) : (BC - DI) / 2;
            hG = (BC - DG) / 2;
            hT = flangeType == FlangeType.Integral ? (hubOffset + G1 + hG) / 2 : (flangeType == FlangeType.Loose || flangeType == FlangeType.Optional ? (hD + hG) / 2 : hG);

            // K is DF/DI. T, U and Y divide by K − 1, and U, Y and Z by K² − 1, which is why
            // validation requires DF to exceed DI. For example, K 2 gives Z = 5/3.
            double K = DF / DI;
            double factorT = ((Math.Pow(K, 2) * (1 + 8.55246 * Math.Log10(K))) - 1) / (1.0472 + (1.9448 * Math.Pow(K, 2))) / (K - 1);
            double factorU = ((Math.Pow(K, 2) * (1 + 8.55246 * Math.Log10(K))) - 1) / 1.36136 / (Math.Pow(K, 2) - 1) / (K - 1);
            factorY = (1 / (K - 1)) * (0.66845 + (5.7169 * Math.Pow(K, 2) * Math.Log10(K) / (Math.Pow(K, 2) - 1)));
            factorZ = (Math.Pow(K, 2) + 1) / (Math.Pow(K, 2) - 1);

            // Hub factors are computed only when a hub exists. An Integral flange with HL 0 gets
            // 0.001 written into the field, because C in ComputeHubFactors grows with HL⁴ and is
            // used as a divisor.
            if (flangeType == FlangeType.Integral || HL > 0)
            {
                if (HL == 0)
                {
                    HL = 0.001;
                }

                // h0 = sqrt(DI·G0) is the reference length, e.g. 0.0316 for DI 0.1 and G0 0.01.
                // The factor e and L follow from F, V, U and T.
                double h0 = Math.Sqrt(DI * G0);
                ComputeHubFactors(flangeType, HL, h0, G0, G1, out factorF, out factorV, out hubf);
                double d = factorU / factorV * h0 * Math.Pow(G0, 2);
                factorE = factorF / h0;
                factorL = ((TF * factorE) + 1) / factorT + Math.Pow(TF, 3) / d;
                // B1 is DI when DI is at least 20·G1. Otherwise it is DI + G0 when f exceeds 1, or
                // DI + G1.
                factorB1 = DI >= 20 * G1 ? DI : (hubf > 1 ? DI + G0 : DI + G1);
            }
        }


        /// <summary>
        /// Function to evaluate the hub factors.
        /// </summary>
        /// <param name="type">Flange type.</param>
        /// <param name="hubLength">Hub length.</param>
        /// <param name="h0">Hub reference length.</param>
        /// <param name="g0">Hub thickness at small end.</param>
        /// <param name="g1">Hub thickness at large end.</param>
        /// <param name="F">Hub factor F.</param>
        /// <param name="V">Hub factor V.</param>
        /// <param name="f">Hub stress correction factor f.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ComputeHubFactors(FlangeType type, double hubLength, double h0, double g0, double g1, out double F, out double V, out double f)
        {
            // The computation runs only when ProcessMapping.FindUtils(40) returns true. Otherwise
            // F, V and f are all 0.
            if (!ProcessMapping.FindUtils(40))
            {
                F = 0;
                V = 0;
                f = 0;
                return;
            }

            // A is the hub taper g1/g0 − 1, which is 0 for a straight hub. For example, g1 0.02
            // and g0 0.01 give A = 1.
            double A = g1 / g0 - 1;
            double A2 = Math.Pow(A, 2);
            double A3 = Math.Pow(A, 3);
            // C = 43.68·(hubLength/h0)⁴ drives every term below that has C as a divisor.
            double C = 43.68 * Math.Pow(hubLength / h0, 4);

            // c1 to c15 each combine a constant, a multiple of A and, from c4 on, a polynomial in
            // A divided by C.
            double c1 = 0.3333333432674408 + A / 12;
            double c2 = 0.1190476194024086 + 17 * A / 336;
            double c3 = 0.004761904943734407 + A / 360;
            double c4 = 0.03055555559694767 + 59 * A / 5040 + (1 + 3 * A) / C;
            double c5 = 0.011111111380159855 + 5 * A / 1008 - Math.Pow(1 + A, 3) / C;
            double c6 = 0.008333333767950535 + 17 * A / 5040 + 1 / C;
            double c7 = 0.07756132632493973 + 51 * A / 1232 + (8.571428298950195 + 225 * A / 14 + 75 * A2 / 7 + 5 * A3 / 2) / C;
            double c8 = 0.004473304376006126 + 128 * A / 45045 + (0.8571428656578064 + 15 * A / 7 + 12 * A2 / 7 + 5 * A3 / 11) / C;
            double c9 = 0.017625661566853523 + 653 * A / 73920 + (0.5 + 33 * A / 14 + 39 * A2 / 28 + 25 * A3 / 84) / C;
            double c10 = 0.007671957835555077 + 3 * A / 704 - (0.5 + 33 * A / 14 + 81 * A2 / 28 + 13 * A3 / 12) / C;
            double c11 = 0.005125661380589008 + 1763 * A / 665280 + (0.5 + 6 * A / 7 + 15 * A2 / 28 + 5 * A3 / 42) / C;
            double c12 = 0.0003418803389649838 + 71 * A / 300300 + (0.22857142984867096 + 18 * A / 35 + 156 * A2 / 385 + 6 * A3 / 55) / C;
            double c13 = 0.0009151034173555672 + 937 * A / 1663200 + (0.02857142873108387 + 6 * A / 35 + 11 * A2 / 70 + 3 * A3 / 70) / C;
            double c14 = 0.0004737854760605842 + 103 * A / 332640 - (0.02857142873108387 + 6 * A / 35 + 17 * A2 / 70 + A3 / 10) / C;
            double c15 = 0.00028018277953378856 + 97 * A / 554400 + (0.02857142873108387 + 3 * A / 35 + A2 / 14 + 2 * A3 / 105) / C;
            // c16 is the determinant of the symmetric 3×3 matrix with rows (c1, c2, c3), (c2, c7,
            // c8) and (c3, c8, c12). c17 to c25 apply Cramer's rule against it for the three
            // right-hand columns formed from c4–c6, c9–c11 and c13–c15.
            double c16 = c1 * c7 * c12 + c2 * c8 * c3 + c3 * c8 * c2 - (Math.Pow(c3, 2) * c7 + Math.Pow(c8, 2) * c1 + Math.Pow(c2, 2) * c12);
            double c17 = (c4 * c7 * c12 + c2 * c8 * c13 + c3 * c8 * c9 - (c13 * c7 * c3 + Math.Pow(c8, 2) * c4 + c12 * c2 * c9)) / c16;
            double c18 = (c5 * c7 * c12 + c2 * c8 * c14 + c3 * c8 * c10 - (c14 * c7 * c3 + Math.Pow(c8, 2) * c5 + c12 * c2 * c10)) / c16;
            double c19 = (c6 * c7 * c12 + c2 * c8 * c15 + c3 * c8 * c11 - (c15 * c7 * c3 + Math.Pow(c8, 2) * c6 + c12 * c2 * c11)) / c16;
            double c20 = (c1 * c9 * c12 + c4 * c8 * c3 + c3 * c13 * c2 - (Math.Pow(c3, 2) * c9 + c13 * c8 * c1 + c12 * c4 * c2)) / c16;
            double c21 = (c1 * c10 * c12 + c5 * c8 * c3 + c3 * c14 * c2 - (Math.Pow(c3, 2) * c10 + c14 * c8 * c1 + c12 * c5 * c2)) / c16;
            double c22 = (c1 * c11 * c12 + c6 * c8 * c3 + c3 * c15 * c2 - (Math.Pow(c3, 2) * c11 + c15 * c8 * c1 + c12 * c6 * c2)) / c16;
            double c23 = (c1 * c7 * c13 + c2 * c9 * c3 + c4 * c8 * c2 - (c3 * c7 * c4 + c8 * c9 * c1 + Math.Pow(c2, 2) * c13)) / c16;
            double c24 = (c1 * c7 * c14 + c2 * c10 * c3 + c5 * c8 * c2 - (c3 * c7 * c5 + c8 * c10 * c1 + Math.Pow(c2, 2) * c14)) / c16;
            double c25 = (c1 * c7 * c15 + c2 * c11 * c3 + c6 * c8 * c2 - (c3 * c7 * c6 + c8 * c11 * c1 + Math.Pow(c2, 2) * c15)) / c16;
            // c26 to c35 form a further system whose denominator is c33. c36 and c37 are solved
            // from it as ratios over c33.
            double c26 = -Math.Pow(C / 4, 0.25);
            double c27 = c20 - c17 - 0.4166666567325592 - c17 * Math.Pow(C / 4, 0.25);
            double c28 = c22 - c19 - 0.0833333358168602 - c19 * Math.Pow(C / 4, 0.25);
            double c29 = -Math.Pow(C / 4, 0.5);
            double c30 = -Math.Pow(C / 4, 0.75);
            double c31 = 3 * A / 2 + c17 * Math.Pow(C / 4, 0.75);
            double c32 = 0.5 + c19 * Math.Pow(C / 4, 0.75);
            double c33 = 0.5 * c26 * c32 + c28 * c31 * c29 - (0.5 * c30 * c28 + c32 * c27 * c29);
            double c34 = 0.0833333358168602 + c18 - c21 + c18 * Math.Pow(C / 4, 0.25);
            double c35 = -c18 * Math.Pow(C / 4, 0.75);
            double c36 = (c28 * c35 * c29 - c32 * c34 * c29) / c33;
            double c37 = (0.5 * c26 * c35 + c34 * c31 * c29 - (0.5 * c30 * c34 + c35 * c27 * c29)) / c33;
            // e1 to e3 combine the first solutions with c36 and c37. e4 and e5 collect them into
            // the two quantities that give V and F.
            double e1 = c17 * c36 + c18 + c19 * c37;
            double e2 = c20 * c36 + c21 + c22 * c37;
            double e3 = c23 * c36 + c24 + c25 * c37;
            double e4 = 0.25 + c37 / 12 + c36 / 4 - e3 / 5 - 3 * e2 / 2 - e1;
            double e5 = e1 * (0.5 + A / 6) + e2 * (0.25 + 11 * A / 84) + e3 * (0.014285714365541935 + A / 105) - c36 * (0.05833333358168602 + A / 36 + 3 * A / C) - 0.02500000037252903 - A / 72 - c37 * (0.01666666753590107 + A / 120 + 1 / C);

            // Integral flanges take F from e5 and V from e4, with f = c36/(1 + A) but at least 1.
            if (type == FlangeType.Integral)
            {
                F = -e5 / (Math.Pow(C / 2.73, 0.25) * Math.Pow(1 + A, 3) / C);
                V = e4 / (Math.Pow(2.73 / C, 0.25) * Math.Pow(1 + A, 3));
                f = Math.Max(c36 / (1 + A), 1);
            }
            else
            {
                // Other types build F and V from c18, c21 and c24 alone, and f is fixed at 1.
                F = -(c18 * (0.5 + A / 6) + c21 * (0.25 + 11 * A / 84) + c24 * (0.014285714365541935 + A / 105) - (0.02500000037252903 + A / 72)) / (Math.Pow(C / 2.73, 0.25) * Math.Pow(1 + A, 3) / C);
                V = (0.25 - c24 / 5 - 1.5 * c21 - c18) / (Math.Pow(2.73 / C, 0.25) * Math.Pow(1 + A, 3));
                f = 1;
            }
        }

        /// <summary>
        /// Function to evaluate the bolt torque coefficients.
        /// </summary>
        /// <param name="tSTUD">Torque coefficients.</param>
        /// <param name="niu">Thread torque coefficients.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ComputeTorqueFactors(out double[] tSTUD, out double[] niu)
        {
            // The computation runs only when ProcessMapping.FindUtils(44) returns true. Otherwise
            // both arrays are null.
            if (!ProcessMapping.FindUtils(44))
            {
                tSTUD = null;
                niu = null;
                return;
            }

            // Index 0 uses T1 and B1, and index 1 uses T2 and B2, so every caller's two columns
            // follow this order.
            double[] threadFactors = new[] { T1, T2 };
            double[] bearingFactors = new[] { B1, B2 };
            // bearingRadius is (DH + DN)/4, threadRadius is DP/2, secant comes from BE in degrees,
            // and lead is PC/(π·DP). Example: DH 0.022 and DN 0.03 give 0.013, BE 30 gives 1.1547,
            // and PC 0.0025 with DP 0.01838 gives 0.0433.
            double bearingRadius = (DH + DN) / 4;
            double threadRadius = DP / 2;
            double secant = 1 / Math.Cos(BE * Math.PI / 180);
            double lead = PC / Math.PI / DP;

            tSTUD = new double[2];
            niu = new double[2];
            for (int i = 0; i < 2; i++)
            {
                // tSTUD adds the bearing term B·bearingRadius/DB to the thread term, and niu is
                // the thread term alone. With T 0.15, B 0.15, DB 0.02 and the values above, the
                // thread term is 0.4595·0.2165/0.9925 ≈ 0.100, the bearing term 0.0975 and tSTUD ≈
                // 0.198.
                tSTUD[i] = (bearingFactors[i] * bearingRadius / DB) + (threadRadius / DB * (threadFactors[i] * secant + lead) / (1 - threadFactors[i] * lead * secant));
                niu[i] = threadRadius / DB * (threadFactors[i] * secant + lead) / (1 - threadFactors[i] * lead * secant);
            }
        }

        /// <summary>
        /// Writes the flange header lines to the report.
        /// </summary>
        /// <param name="pFlange">Post flange object.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteFlangeHeader(PostFlange pFlange)
        {
            // When ProcessMapping.FindUtils(48) returns true, nothing is written.
            if (ProcessMapping.FindUtils(48))
            {
                return;
            }

            report.WriteTitles();
            report.WriteLine();

            // The node names are joined and padded to 15 characters, and a null label prints as
            // empty.
            string nodes = (((Element)pFlange.Flange).Node1.Name + ProcessMapping.HiddenString(48) + ((Element)pFlange.Flange).Node2.Name).PadRight(15);
            string label = ((Element)pFlange.Flange).Label == null
                               ? ""
                               : ((Element)pFlange.Flange).Label;
            report.WriteLine(ProcessMapping.HiddenString(52) + nodes + ProcessMapping.HiddenString(916) + ((Element)pFlange.Flange).Description.PadRight(10) +
                                    ProcessMapping.HiddenString(64) + label.PadRight(20) + ProcessMapping.HiddenString(24) + pFlange.Title);
            report.WriteLine(ProcessMapping.HiddenString(68));
            report.WriteLine();

            string methodText;
            string attributeText;
            // The method text follows flangeGasket: 1, 2 and 3 each have their own text and every
            // other value shares a fourth, separately for 'A' and 'R'. Other codes only tell 1
            // from the rest. The attribute text follows attribute 0, 1 or other, 'R' also gives 2
            // its own text, and other codes use one fixed text.
            if (testCode == 'A')
            {
                methodText = ProcessMapping.HiddenString(920) + (
                                   flangeGasket == 1 ? ProcessMapping.HiddenString(936) : (flangeGasket == 2 ? ProcessMapping.HiddenString(932) : (flangeGasket == 3 ? ProcessMapping.HiddenString(928) : ProcessMapping.HiddenString(924))));
                attributeText = attribute == 0 ? ProcessMapping.HiddenString(948) : (attribute == 1 ? ProcessMapping.HiddenString(944) : ProcessMapping.HiddenString(940));
            }
            else if (testCode == 'R')
            {
                methodText = ProcessMapping.HiddenString(952) +
                    (flangeGasket == 1 ? ProcessMapping.HiddenString(968) : (flangeGasket == 2 ? ProcessMapping.HiddenString(964) : (flangeGasket == 3 ? ProcessMapping.HiddenString(960) : ProcessMapping.HiddenString(956))));
                attributeText = attribute == 0 ? ProcessMapping.HiddenString(980) : (attribute == 1 ? ProcessMapping.HiddenString(976) : (attribute == 2 ? ProcessMapping.HiddenString(944) : ProcessMapping.HiddenString(972)));
            }
            else
            {
                methodText = ProcessMapping.HiddenString(984) +
                                   (flangeGasket == 1 ? ProcessMapping.HiddenString(992) : ProcessMapping.HiddenString(988));
                attributeText = ProcessMapping.HiddenString(944);
            }

            // Padding keeps the attribute text in a fixed column whatever the length of the method
            // text.
            report.WriteLine(ProcessMapping.HiddenString(996) + methodText.PadRight(36) + ProcessMapping.HiddenString(1000) + attributeText.PadRight(4) + ProcessMapping.HiddenString(1004));
            report.WriteLine();
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Writes the flange properties to the report.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteFlangeProperties()
        {
            // The block is printed only when ProcessMapping.FindUtils(52) returns true.
            if (!ProcessMapping.FindUtils(52))
            {
                return;
            }

            report.WritePropertyLine(ProcessMapping.HiddenString(272), 40, designPressure, UNIT.Pressure, ProcessMapping.HiddenString(276));
            report.WriteTemperatureLine(ProcessMapping.HiddenString(280), 40, designTemperature, ProcessMapping.HiddenString(276));
            report.WriteTemperatureLine(ProcessMapping.HiddenString(1008), 40, roomTemperature, ProcessMapping.HiddenString(276));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1012), flangeType));
            report.WritePropertyLine(ProcessMapping.HiddenString(1016), 40, TF, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1020), 40, DF, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1024), 40, DI, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1028), 40, HL, UNIT.Length, ProcessMapping.HiddenString(276));
            // A hub thickness is printed only when positive, which requires its diameter to have
            // been entered.
            if (G0 > 0)
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(1032), 40, G0, UNIT.Length, ProcessMapping.HiddenString(276));
            }

            if (G1 > 0)
            {
                report.WritePropertyLine(ProcessMapping.HiddenString(1036), 40, G1, UNIT.Length, ProcessMapping.HiddenString(276));
            }

            report.WritePropertyLine(ProcessMapping.HiddenString(288), 40, BC, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1040), NB));
            report.WritePropertyLine(ProcessMapping.HiddenString(284), 40, DG, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1044), 40, BG, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1048), MG));
            report.WritePropertyLine(ProcessMapping.HiddenString(1052), 40, YG, UNIT.Stress, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1056), 40, DB, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(356), 40, AB, UNIT.Area, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1060), 40, DH, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1064), 40, PC, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1068), 40, DP, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WritePropertyLine(ProcessMapping.HiddenString(1072), 40, DN, UNIT.Length, ProcessMapping.HiddenString(276));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1076), BE));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1080), B1));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1084), B2));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1088), T1));
            report.WriteLine(string.Format(ProcessMapping.HiddenString(1092), T2));
            // MU is printed only for 'R'.
            if (testCode == 'R')
            {
                report.WriteLine(string.Format(ProcessMapping.HiddenString(1096), MU));
            }

            // WS is printed only when it is nonzero. An extra line is added when it is below 1,
            // the case where both analyses average the bolt load instead of scaling it.
            if (WS != 0)
            {
                report.WriteLine(string.Format(ProcessMapping.HiddenString(1100), WS));
                if (WS < 1)
                {
                    report.WriteLine(ProcessMapping.HiddenString(1104));
                }
            }
        }

        #endregion
    }
}
