/*
 * Gives material properties for a pipe material, looked up by property ID, a temperature in
 * Celsius and an optional duration. GetProperty converts the temperature to Fahrenheit once, then,
 * depending on Spec, either evaluates a closed-form expression (scaled by 1e6) or interpolates in
 * one of the static tables, whose psi values are multiplied by 6894.7572931684 to give Pa. GetSA
 * uses a separate table picked by cycle count. EX and Spec are the only instance state; they
 * round-trip through GetProperties and SetProperties and are copied by DeepClone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    public class HDPEMaterial : Material
    {
        const string MainCategory = "Main";
        HDPESpec m_Spec;
        [Category(MainCategory)]
        [DisplayName("Specification")]
        public HDPESpec Spec { get => m_Spec; set => m_Spec = value; }

        double m_EX;
        [Category(MainCategory)]
        [DisplayName("EX Correction Factor")]
        public double EX { get => m_EX; set => m_EX = value; }

        public static List<HDPESpec> SupportedSpecIDs = new List<HDPESpec>
        {
            HDPESpec.ISO, HDPESpec.ASTM, HDPESpec.ASME, HDPESpec.EDF1, HDPESpec.EDF2, HDPESpec.EDF3
        };

        public static List<string> SupportedSpecDescriptions = new List<string>
        {
            "ISO Standard", "Plexco", "Vyncolene", "EDF RCC-M", "EDF ETC-C", "EDF ETC-C WP2"
        };

        /// <summary>
        /// 9 by 9 psi table read through Interpolate.Plane in the default YoungModulus branch, with
        /// _WrapperMap as the axis matched against the Fahrenheit value and structMap as the axis
        /// matched against duration.
        /// </summary>
        static double[,] _StateMap = new double[,]
        {
            { 82000, 76300, 67200, 59900, 52500, 47600, 41000, 35300, 18000},
            { 78000, 72500, 64000, 56900, 49900, 45200, 39000, 33500, 17200},
            { 65000, 60500, 53300, 47500, 41600, 37700, 32500, 28000, 14200},
            { 60000, 55800, 49200, 43800, 38400, 34800, 30000, 25800, 13200},
            { 55000, 51200, 45100, 40200, 35200, 31900, 27500, 23700, 12100},
            { 46000, 42800, 37700, 33600, 29400, 26700, 23000, 19800, 10100},
            { 40000, 37200, 32800, 29200, 25600, 23200, 20000, 17200,  8800},
            { 34000, 31600, 27900, 24800, 21800, 19700, 17000, 14600,     0},
            { 29000, 27000, 23800, 21200, 18600, 16800, 14500, 12500,     0}
        };
        static double[] _WrapperMap = new double[] { 73, 80, 90, 100, 110, 120, 130, 140, 176 };
        static double[] structMap = new double[]
        { 0.5, 1, 10, 24, 100, 1000, 8760,  87600,  438000 };

        /// <summary>
        /// m_ObjectMap against the Fahrenheit axis _IdentifierMap gives the short-duration creep
        /// value in psi for every spec except EDF3.
        /// </summary>
        static double[] m_ObjectMap = new double[]
        { 1200, 940, 770, 630, 400 };

        static double[] _IdentifierMap = new double[]
        { 70.0, 100.0, 120.0, 140.0, 176.0 };

        /// <summary>
        /// For EDF3, _SchemaMap against the Celsius axis _AdvisorMap gives the short-duration creep
        /// value, which is then multiplied by 1e6.
        /// </summary>
        static double[] _SchemaMap = new double[] { 10.0, 8.2, 6.8, 5.2, 4.3, 2.7 };

        static double[] _AdvisorMap = new double[] { 0, 20, 38, 49, 60, 80 };
        /// <summary>
        /// 69 psi values, one per whole degree Fahrenheit, used by the ASTM and ASME creep branch;
        /// index 0 covers 73 °F and below, index 68 covers above 140 °F.
        /// </summary>
        static double[] _ValueMap = new double[]
          { 800.0, 795.0, 790.0, 785.0, 780.0, 775.0, 770.0, 765.0, 760.0, 755.0, 751.0,
            746.0, 741.0, 736.0, 731.0, 726.0, 722.0, 717.0, 712.0, 708.0, 703.0, 698.0,
            694.0, 689.0, 684.0, 680.0, 675.0, 670.0, 666.0, 661.0, 657.0, 652.0, 648.0,
            643.0, 639.0, 634.0, 630.0, 626.0, 621.0, 617.0, 612.0, 608.0, 604.0, 599.0,
            595.0, 591.0, 587.0, 582.0, 578.0, 574.0, 570.0, 565.0, 561.0, 557.0, 553.0,
            549.0, 545.0, 540.0, 536.0, 532.0, 528.0, 524.0, 520.0, 516.0, 512.0, 508.0,
            504.0, 500.0, 341.0 };

        /// <summary>
        /// Six rows picked by cycle count in GetSA and eight columns spanning 70 to 140 °F in
        /// 10-degree steps, in psi.
        /// </summary>
        static double[,] composerMap = new double[,]
        {
            { 3930, 3770, 3610, 3440, 3280, 3110, 2930, 2760 },
            { 2600, 2500, 2400, 2300, 2190, 2084, 1980, 1860 },
            { 2200, 2120, 2040, 1950, 1870, 1780, 1690, 1590 },
            { 1950, 1880, 1800, 1730, 1650, 1580, 1500, 1420 },
            { 1830, 1770, 1700, 1630, 1540, 1470, 1400, 1320 },
            { 1720, 1660, 1600, 1530, 1470, 1400, 1330, 1260 },
        };

        public override void SetProperty(string propID, double value, double temperature, double duration = 0.0)
        {

        }

        public override void SetProperties(Dictionary<string, double> propDict, double temperature, double duration = 0.0)
        {

        }

        public override double GetProperty(string propID, double temperature, double duration = 0.0)
        {
            double dT, result = 0, long_term, Xc, alpha, fraction, factor;
            // Every table branch is indexed in Fahrenheit, while the formula branches use the
            // Celsius input directly.
            double fahrenheit = temperature * 9 / 5 + 32;
            switch (propID)
            {
                case ModelExtenders.YoungModulus:
                    switch (Spec)
                    {
                        case HDPESpec.EDF1:
                            {
                                // Temperature is floored at 10 before Kelvin is added.
                                dT = System.Math.Max(temperature, 10) + Kelvin;
                                long_term = 873.5407 / dT;
                                // Below this duration the log reduction is skipped; above it, the
                                // duration in the log is floored at 0.5.
                                if (duration >= 0.0833333358168602)
                                    long_term -= 0.2263 + 0.0714 * System.Math.Log10(System.Math.Max(duration, 0.5));
                                result = System.Math.Pow(10, long_term) * 1e6;
                                break;
                            }
                        case HDPESpec.EDF2:
                        case HDPESpec.EDF3:
                            {
                                // Linear in temperature below 0 and quadratic from 0 upward; both
                                // forms give 1 at exactly 0, so alpha is continuous there.
                                alpha = (temperature < 0) ? 1 - 0.02 * temperature : 1 - 0.0186 * temperature + 0.000108 * System.Math.Pow(temperature, 2);
                                if (duration < 0.5)
                                    result = 1440 * alpha * 1e6;
                                else
                                    result = 856 * alpha * System.Math.Pow(duration, -0.0741) * 1e6;
                                break;
                            }
                        default:
                            {
                                // Reached by ISO, ASTM, ASME and any spec not listed above.
                                result = Interpolate.Plane(_WrapperMap, structMap, _StateMap, fahrenheit, duration);
                                // Convert from psi to Pa
                                result *= 6894.7572931684;
                                break;
                            }
                    }
                    return result;
                case ModelExtenders.CreepModulus:
                    {
                        // Short durations bypass the per-spec switch and return a temperature-only
                        // curve value.
                        if (duration < 0.0833333358168602)
                        {
                            if (Spec == HDPESpec.EDF3)
                                result = Interpolate.Curve(_AdvisorMap, _SchemaMap, temperature) * 1e6;
                            else
                                // Convert from psi to Pa
                                result = Interpolate.Curve(_IdentifierMap, m_ObjectMap, fahrenheit) * 6894.7572931684;
                            return result;
                        }

                        switch (Spec)
                        {
                            case HDPESpec.EDF1:
                            case HDPESpec.EDF2:
                            case HDPESpec.EDF3:
                            case HDPESpec.ISO:
                                {
                                    // Divisor: ISO 1.25, EDF3 1.725, EDF1 and EDF2 2.
                                    fraction = (Spec == HDPESpec.ISO) ? 1.25 : (Spec == HDPESpec.EDF3) ? 1.725 : 2;
                                    dT = System.Math.Max(temperature, 10) + Kelvin;
                                    // Duration is floored at 10, so the log term never adds more
                                    // than -0.0217.
                                    Xc = -0.9872 + 618.5103 / dT - 0.0217 * System.Math.Log10(System.Math.Max(duration, 10));
                                    result = System.Math.Pow(10, Xc) * 1e6 / fraction;
                                    break;
                                }
                            case HDPESpec.ASTM:
                            case HDPESpec.ASME:
                                {
                                    factor = (Spec == HDPESpec.ASME) ? 1 : 1.26;
                                    // ASTM results are scaled by 1.26 over ASME. Example at 100.4
                                    // °F: i = 28, extrapolation 0.4, result = 670 - 0.4 × (670 -
                                    // 666) = 668.4 psi.
                                    if (fahrenheit <= 73)
                                        result = _ValueMap[0];
                                    else if (fahrenheit > 140)
                                        result = _ValueMap[68];
                                    else
                                    {
                                        // i runs from 1 (just above 73 °F) to 68 (at 140 °F), so i
                                        // - 1 and i stay inside the 69 entries.
                                        int i = (int)fahrenheit - 72;
                                        double extrapolation = fahrenheit - (int)fahrenheit;
                                        result = _ValueMap[i - 1] - extrapolation * (_ValueMap[i - 1] - _ValueMap[i]);
                                    }

                                    // Convert from psi to Pa
                                    result *= 6894.7572931684 * factor;
                                    break;
                                }
                        }
                        // A Spec not named in the switch leaves result at 0.
                        return result;
                    }
                case ModelExtenders.ThermalConductivity:
                    {
                        return EX;
                    }
                case ModelExtenders.HDPEWeldingFactor:
                    {
                        // Scales EX by the temperature's offset from RefTemperature, giving 0 at
                        // the reference temperature.
                        return EX * (temperature - RefTemperature);
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        /// <summary>
        /// Returns a value in Pa from composerMap: nbCycles selects the row through the thresholds
        /// 1000, 10000, 25000, 50000 and 75000 (upper bounds inclusive), and temperature is
        /// linearly interpolated between columns.
        /// </summary>
        public double GetSA(double temperature, int nbCycles)
        {
            double fahrenheit = temperature * 9 / 5 + 32;

            int index;
            double result;
            if (nbCycles <= 1000)
            {
                index = 0;
            }
            else if (nbCycles <= 10000)
            {
                index = 1;
            }
            else if (nbCycles <= 25000)
            {
                index = 2;
            }
            else if (nbCycles <= 50000)
            {
                index = 3;
            }
            else if (nbCycles <= 75000)
            {
                index = 4;
            }
            else
            {
                index = 5;
            }

            if (fahrenheit <= 70)
            {
                result = composerMap[index, 0];
            }
            else if (fahrenheit < 140)
            {
                // Example at 30 °C (86 °F) with 20000 cycles: row 2, j = 1, extrapolation 6,
                // result = 2120 + 6 × (2040 - 2120) / 10 = 2072 psi.
                int j = (int)(fahrenheit / 10) - 7;
                double extrapolation = fahrenheit % 10;
                result = composerMap[index, j] + extrapolation * (composerMap[index, j + 1] - composerMap[index, j]) / 10.0;
            }
            else
            {
                result = composerMap[index, 7];
            }

            return result * 6894.7572931684;
        }


        public override bool DefinedThermalProperties()
        {
            return false;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // Dictionary.Add throws if the base dictionary already holds an "EX" or "Spec" key.
            var dic = base.GetProperties(aModel);
            dic.Add(nameof(EX), EX);
            dic.Add(nameof(Spec), Spec);
            return dic;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The dictionary must hold both keys, with EX boxed as a double and Spec as an
            // HDPESpec; otherwise the lookup or the unboxing cast throws.
            EX = (double)aProperties[nameof(EX)];
            Spec = (HDPESpec)aProperties[nameof(Spec)];
        }

        public HDPEMaterial() : base()
        {
        }

        public HDPEMaterial(int line) : base(line)
        {
        }

        public HDPEMaterial DeepClone()
        {
            // MemberwiseClone copies fields shallowly, so any reference-typed fields inherited
            // from Material are shared with the original.
            return (HDPEMaterial)this.MemberwiseClone();
        }

    }
}
