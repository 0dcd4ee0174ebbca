/*
 * Holds material data for one of five specifications chosen through Spec, and answers property,
 * tensile, cyclic, fatigue, creep and rupture queries for it by interpolating static tables or
 * evaluating fitted polynomials. Assigning Spec comes first: it stores the identifier in _Spec and
 * fills the scalar fields, and every later method branches on _Spec, with most of them returning
 * zero for a specification they do not handle. Stress results are scaled up by 1e6 from table
 * units, and stress inputs are divided by 1e6 before a table lookup. Strains are tabulated in
 * percent and divided by 100. Nonlinear inversions share one private Newton-Raphson solver that
 * yields NaN when it gives up, and GetProperties/SetProperties save and restore identity and Spec,
 * so restoring re-runs the setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.Helper;
using Obdanix.Wrappers;
using Interpolation = Obdanix.Helper.Interpolate.Interpolation;
using Extrapolation = Obdanix.Helper.Interpolate.Extrapolation;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Extends Material, whose Poisson, Density, MaxTemperature, RefTemperature,
    /// ThermalExpansionOption, Kelvin, Line, Name and Description members are read or written here;
    /// the only state the lookups depend on is _Spec plus the scalars that the Spec setter fills.
    /// </summary>
    public class RCCMRxMaterial : Material
    {
        public RCCMRxMaterial()
        {
        }

        public RCCMRxMaterial(int line)
            : base(line)
        {
        }

        /// <summary>
        /// Filled only by the Spec setter; CreepTemperature is also the fallback result of
        /// GetCreepTemperature for specifications that have no creep-limit table.
        /// </summary>
        public double CreepTemperature,
            EpsDpf1, EpsDpf3, KDp1, KDp2;

        /// <summary>
        /// Set by the Spec setter; three of the five specifications map to AusteniticSteel, so
        /// SubType alone cannot tell them apart and the lookups compare _Spec instead.
        /// </summary>
        public MaterialType SubType;

        /// <summary>
        /// The five specification identifiers. Every method compares _Spec against these with
        /// string equality, and because they are expression-bodied properties each comparison calls
        /// HiddenString again.
        /// </summary>
        private static string LowAlloySpecId => AnnotationInterpreter.HiddenString(8836);
        private static string AusteniticASpecId => AnnotationInterpreter.HiddenString(8840);
        private static string AusteniticBSpecId => AnnotationInterpreter.HiddenString(2268);
        private static string AusteniticCSpecId => AnnotationInterpreter.HiddenString(8844);
        private static string MartensiticSpecId => AnnotationInterpreter.HiddenString(8848);

        /// <summary>
        /// Property identifiers accepted by GetProperty; YoungModulusId is internal, visible across
        /// the assembly, and is also requested here by the tensile, cyclic and Ke/Kn methods.
        /// </summary>
        internal static string YoungModulusId => AnnotationInterpreter.HiddenString(1284);
        private static string ConductivityId => AnnotationInterpreter.HiddenString(2712);
        private static string DesignStressId => AnnotationInterpreter.HiddenString(3464);
        private static string ExpansionCoefficientId => AnnotationInterpreter.HiddenString(2552);
        private static string ThermalExpansionId => AnnotationInterpreter.HiddenString(2716);
        private static string DiffusivityId => AnnotationInterpreter.HiddenString(2448);
        private static string UltimateStrengthId => AnnotationInterpreter.HiddenString(2344);
        private static string YieldStrengthId => AnnotationInterpreter.HiddenString(2768);

        /// <summary>
        /// Dictionary keys used by GetProperties and SetProperties; both sides must use the same
        /// keys for a saved material to load back.
        /// </summary>
        private static string LineKey => AnnotationInterpreter.HiddenString(4128);
        private static string TypeKey => AnnotationInterpreter.HiddenString(936);
        private static string NameKey => AnnotationInterpreter.HiddenString(920);
        private static string DescriptionKey => AnnotationInterpreter.HiddenString(4244);
        private static string SpecKey => AnnotationInterpreter.HiddenString(8808);

        /// <summary>
        /// Backing field read by every lookup; until Spec is assigned it is null, no branch
        /// matches, and lookups return their zero defaults.
        /// </summary>
        private string _Spec;
        public string Spec
        {
            get => _Spec; set
            {
                _Spec = value;
                // These two are reset on every assignment before the identifier is checked, so
                // even an unrecognised value changes them; RefTemperature is the origin for the
                // ThermalExpansionId result in GetProperty.
                ThermalExpansionOption = 2;
                RefTemperature = 20;
                // Each recognised branch overwrites the same nine scalars, so switching Spec on an
                // existing instance leaves nothing behind from the previous specification.
                if (_Spec == LowAlloySpecId)
                {
                    SubType = MaterialType.LowAlloySteel;
                    Poisson = 0.3;
                    Density = 7760;
                    MaxTemperature = 600;
                    CreepTemperature = 375;
                    KDp1 = 1.85;
                    KDp2 = 1.85;
                    EpsDpf1 = 10E-3;
                    EpsDpf3 = 20E-3;
                }
                else if (_Spec == AusteniticASpecId)
                {
                    SubType = MaterialType.AusteniticSteel;
                    Poisson = 0.3;
                    Density = 7930;
                    MaxTemperature = 675;
                    CreepTemperature = 450;
                    KDp1 = 1.3;
                    KDp2 = 1.3;
                    EpsDpf1 = 10E-3;
                    EpsDpf3 = 20E-3;
                }
                else if (_Spec == AusteniticBSpecId)
                {
                    SubType = MaterialType.AusteniticSteel;
                    Poisson = 0.3;
                    Density = 7930;
                    MaxTemperature = 550;
                    CreepTemperature = 450;
                    KDp1 = 1.3;
                    KDp2 = 1.3;
                    EpsDpf1 = 10E-3;
                    EpsDpf3 = 20E-3;
                }
                else if (_Spec == AusteniticCSpecId)
                {
                    SubType = MaterialType.AusteniticSteel;
                    Poisson = 0.3;
                    Density = 7930;
                    MaxTemperature = 550;
                    CreepTemperature = 425;
                    KDp1 = 1.3;
                    KDp2 = 1.3;
                    EpsDpf1 = 0;
                    EpsDpf3 = 0;
                }
                else if (_Spec == MartensiticSpecId)
                {
                    SubType = MaterialType.MartensiticSteel;
                    Poisson = 0.3;
                    Density = 7700;
                    MaxTemperature = 300;
                    CreepTemperature = 250;
                    KDp1 = 0;
                    KDp2 = 0;
                    EpsDpf1 = 0;
                    EpsDpf3 = 0;
                }
                else
                {
                    // Unrecognised identifier: a modal WPF message box shows a text with the value
                    // appended, the value still stays in _Spec, and the nine scalars keep whatever
                    // they held before, so later lookups fall through to their defaults.
                    System.Windows.MessageBox.Show(AnnotationInterpreter.HiddenString(8852) + value);
                }
            }
        }

        /// <summary>
        /// Static list of the five identifiers in the order the setter tests them;
        /// SupportedSpecDescriptions below holds five entries in the same positions.
        /// </summary>
        public static List<string> SupportedSpecIDs = new List<string>() {
            LowAlloySpecId,
            AusteniticASpecId,
            AusteniticBSpecId,
            AusteniticCSpecId,
            MartensiticSpecId
        };

        public static List<string> SupportedSpecDescriptions = new List<string>()
        {
            AnnotationInterpreter.HiddenString(8856),
            AnnotationInterpreter.HiddenString(8860),
            AnnotationInterpreter.HiddenString(8864),
            AnnotationInterpreter.HiddenString(8868),
            AnnotationInterpreter.HiddenString(8872)
        };

        #region Data
        /// <summary>
        /// Low-alloy diffusivity, 13 points on its own temperature axis; GetProperty interpolates
        /// linearly, holds the end values outside the range and multiplies by 1e-6.
        /// </summary>
        private static double[] LowAlloyDiffusivityTemperatures = new double[]
        {
            20D,50D,100D,150D,200D,250D,300D,350D,400D,450D,500D,550D,600D
        };
        private static double[] LowAlloyDiffusivity = new double[]
        {
            6.8D,6.5D,6.2D,6.0D,5.9D,5.8D,5.7D,5.6D,5.4D,5.2D,4.9D,4.6D,4.2D
        };
        /// <summary>
        /// Shared 13-point temperature axis for the four low-alloy arrays that follow; each of them
        /// must keep the same length and ascending order as this axis.
        /// </summary>
        private static double[] LowAlloyTemperatures = new double[] { 20, 50, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550, 600 };
        private static double[] LowAlloyYieldStrength = new double[] { 400, 390, 375, 367, 362, 359, 355, 349, 338, 320, 292, 254, 203 };
        /// <summary>
        /// Tabulated K of the monotonic curve; GetMonotonicCoefficients multiplies it by 1e6 and by
        /// the factor interpolated on the separate LowAlloyMonotonicTemperatures axis.
        /// </summary>
        private static double[] LowAlloyMonotonicK = new double[] { 486, 475, 460, 450, 442, 434, 426, 416, 403, 385, 361, 329, 288 };
        private static double[] LowAlloyUltimateStrength = new double[] { 580, 559, 536.5, 525, 519, 514, 506, 493, 471, 439, 395, 340, 273 };
        private static double[] LowAlloyDesignStress = new double[] { 193, 193, 193, 193, 192, 190, 187, 183, 174, 163, 146, 126, 101 };
        /// <summary>
        /// Nine-point axis for the monotonic factor and exponent m; it differs from
        /// LowAlloyTemperatures, so K and m are interpolated on different grids.
        /// </summary>
        private static double[] LowAlloyMonotonicTemperatures = new double[] { 20, 200, 300, 400, 450, 500, 525, 550, 600 };
        private static double[] LowAlloyMonotonicFactor = new double[] { 1.0855, 1.088, 1.0985, 1.1085, 1.119, 1.0985, 1.0755, 1.0605, 1.0435 };
        private static double[] LowAlloyMonotonicM = new double[] { 0.0511, 0.0525, 0.0585, 0.064, 0.069, 0.0582, 0.0451, 0.0367, 0.0264 };
        /// <summary>
        /// Cyclic K and m on a seven-point axis; the 375 and 400 entries are identical, so the
        /// cyclic curve does not change between them.
        /// </summary>
        private static double[] LowAlloyCyclicTemperatures = new double[] { 20, 375, 400, 482, 525, 550, 600 };
        private static double[] LowAlloyCyclicK = new double[] { 952.8, 773.1, 773.1, 693.4, 607.5, 587.1, 459.7 };
        private static double[] LowAlloyCyclicM = new double[] { 0.035, 0.0536, 0.0536, 0.0799, 0.0957, 0.0984, 0.0844 };
        /// <summary>
        /// Fatigue grid axes: the 17 cycle counts are the columns and the 7 temperatures below are
        /// the rows of LowAlloyFatigueStrains.
        /// </summary>
        private static double[] LowAlloyFatigueCycles = new double[] { 20, 40, 100, 200, 400, 1000, 2000, 4000, 10000, 20000, 40000, 100000, 200000, 400000, 1e+06, 5e+06, 1e+07 };
        private static double[] LowAlloyFatigueTemperatures = new double[] { 20, 370, 450, 500, 525, 550, 600 };
        /// <summary>
        /// Strains in percent, one row per fatigue temperature; each row decreases with cycles, and
        /// the rows for 370 and 450 are identical.
        /// </summary>
        private static double[,] LowAlloyFatigueStrains = new double[,]
        {
            { 3.57, 2.04, 1.192, 0.91, 0.711, 0.547, 0.469, 0.396, 0.317, 0.268, 0.229, 0.195, 0.176, 0.161, 0.147, 0.128, 0.122 },
            { 3.57, 2.04, 1.08, 0.773, 0.606, 0.48, 0.408, 0.346, 0.278, 0.235, 0.205, 0.176, 0.161, 0.149, 0.136, 0.119, 0.113 },
            { 3.57, 2.04, 1.08, 0.773, 0.606, 0.48, 0.408, 0.346, 0.278, 0.235, 0.205, 0.176, 0.161, 0.149, 0.136, 0.119, 0.113 },
            { 3.3, 1.85, 0.997, 0.727, 0.577, 0.46, 0.39, 0.33, 0.265, 0.225, 0.197, 0.171, 0.156, 0.144, 0.132, 0.116, 0.11 },
            { 3.06, 1.7, 0.932, 0.688, 0.55, 0.442, 0.374, 0.316, 0.254, 0.216, 0.19, 0.165, 0.151, 0.14, 0.128, 0.113, 0.108 },
            { 2.78, 1.53, 0.86, 0.643, 0.519, 0.421, 0.355, 0.3, 0.24, 0.206, 0.181, 0.159, 0.146, 0.135, 0.124, 0.109, 0.104 },
            { 2.1, 1.17, 0.701, 0.543, 0.45, 0.371, 0.312, 0.263, 0.209, 0.182, 0.162, 0.143, 0.132, 0.123, 0.113, 0.101, 0.096 }
        };
        /// <summary>
        /// Rupture grid axes shared by LowAlloySt and LowAlloySr: 11 time columns and 10
        /// temperature rows; the Ge* methods compare these values with the input stress divided by
        /// 1e6.
        /// </summary>
        private static double[] LowAlloyRuptureTimes = new double[] { 1, 10, 30, 100, 300, 1000, 3000, 10000, 30000, 100000, 300000 };
        private static double[] LowAlloyRuptureTemperatures = new double[] { 425, 450, 475, 500, 525, 550, 575, 600, 625, 650 };
        /// <summary>
        /// St grid, 10 rows by 11 columns, read by GeStDuration and GeStStress.
        /// </summary>
        private static double[,] LowAlloySt = new double[,]
        {
            { 296, 288, 284, 280, 276, 268, 249, 229, 212, 195, 180 },
            { 286, 279, 275, 272, 256, 236, 218, 200, 184, 167, 153 },
            { 265, 252, 246, 240, 224, 207, 190, 173, 158, 143, 129 },
            { 244, 226, 218, 210, 195, 179, 165, 149, 134, 120, 107 },
            { 229, 213, 198, 181, 167, 158, 138, 124, 112, 100, 88 },
            { 219, 186, 171, 155, 141, 127, 114, 101, 89, 78, 68 },
            { 192, 160, 145, 130, 117, 103, 92, 79, 69, 58, 49 },
            { 167, 136, 122, 108, 95, 82, 71, 60, 51, 42, 34 },
            { 143, 112, 97, 84, 73, 63, 54, 44, 36, 29, 0 },
            { 112, 80, 69, 58, 49, 41, 35, 29, 24, 0, 0 }
        };
        /// <summary>
        /// Sr grid with the same shape, read by GeSrDuration and GeSrStress; for each temperature
        /// its values lie above those of the St grid.
        /// </summary>
        private static double[,] LowAlloySr = new double[,]
        {
            { 444, 432, 426, 420, 415, 409, 386, 361, 340, 317, 296 },
            { 428, 418, 413, 408, 384, 359, 336, 313, 292, 270, 250 },
            { 398, 378, 369, 360, 337, 312, 290, 267, 247, 226, 207 },
            { 366, 339, 327, 314, 292, 268, 247, 225, 206, 186, 168 },
            { 344, 320, 296, 272, 250, 227, 207, 187, 168, 149, 133 },
            { 328, 278, 256, 232, 211, 190, 171, 151, 134, 116, 101 },
            { 288, 240, 218, 195, 176, 155, 137, 119, 103, 87, 74 },
            { 250, 204, 183, 161, 143, 124, 107, 90, 76, 63, 51 },
            { 214, 170, 150, 130, 113, 95, 81, 66, 54, 43, 34 },
            { 181, 139, 121, 102, 86, 71, 58, 46, 36, 28, 22 }
        };
        /// <summary>
        /// Creep-law coefficients are indexed by temperature plus the inherited Kelvin offset
        /// rather than by the raw input; K and C span many decades and are interpolated LogLinear,
        /// while x, y and n are interpolated Linear.
        /// </summary>
        private static double[] LowAlloyCreepTemperatures = new double[] { 648.15, 673.15, 698.15, 723.15, 748.15, 773.15, 798.15, 823.15, 848.15, 873.15 };
        private static double[] LowAlloyPrimaryCreepK = new double[] { 8.3668e-64, 8.1381e-58, 2.9482e-52, 4.407e-47, 2.9705e-42, 9.7541e-38, 1.6694e-33, 1.5803e-29, 8.7195e-26, 2.9372e-22 };
        private static double[] LowAlloyPrimaryCreepX = new double[] { -2.6568, -2.5301, -2.4115, -2.3011, -2.1982, -2.1019, -2.0116, -1.9268, -1.847, -1.7717 };
        private static double[] LowAlloyPrimaryCreepY = new double[] { 21.9956, 20.0979, 18.3362, 16.6963, 15.166, 13.7347, 12.3931, 11.133, 9.9471, 8.8293 };
        private static double[] LowAlloySecondaryCreepC = new double[] { 1.0619e-35, 1.9863e-33, 2.5542e-31, 2.3475e-29, 1.5948e-27, 8.2475e-26, 3.309e-24, 1.0745e-22, 2.8243e-21, 6.156e-20 };
        private static double[] LowAlloySecondaryCreepN = new double[] { 11.1716, 10.6611, 10.1873, 9.7461, 9.3345, 8.9495, 8.5886, 8.2497, 7.9307, 7.63 };

        /// <summary>
        /// Design stress for A on its own 24-point axis up to 675, longer than the other strength
        /// axes.
        /// </summary>
        private static double[] AusteniticADesignStressTemperatures = new double[] { 20, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525, 550, 575, 600, 625, 650, 675 };
        private static double[] AusteniticADesignStress = new double[] { 147, 147, 141, 135, 130, 125, 121, 118, 115, 112, 109, 107, 105, 103, 101, 99, 98, 97, 96, 95.5, 95, 94, 93.5, 93 };
        /// <summary>
        /// Creep-limit curve for A: durations fall from 1.6e6 at 450 to 1.3 at 650, interpolated
        /// LogLinear by GetCreepDuration and inverted by GetCreepTemperature.
        /// </summary>
        private static double[] AusteniticACreepLimitTemperatures = new double[] { 450, 475, 500, 525, 550, 575, 600, 625, 650 };
        private static double[] AusteniticACreepLimitDurations = new double[] { 1.6e+06, 150000, 17000, 2000, 270, 50, 10.5, 3.5, 1.3 };
        /// <summary>
        /// Seven offset temperatures for the A primary and secondary creep coefficients below.
        /// </summary>
        private static double[] AusteniticACreepTemperatures = new double[] { 723.15, 753.15, 798.15, 823.15, 873.15, 923.15, 973.15 };
        private static double[] AusteniticAPrimaryCreepK = new double[] { 1.3078e-34, 5.4945e-32, 2.0193e-28, 1.3105e-26, 2.695e-23, 2.425e-20, 1.084e-17 };
        private static double[] AusteniticAPrimaryCreepX = new double[] { -2.0717, -1.8398, -1.5247, -1.3645, -1.0716, -0.8105, -0.5762 };
        private static double[] AusteniticAPrimaryCreepY = new double[] { 10.896, 10.33, 9.568, 9.179, 8.468, 7.835, 7.266 };
        private static double[] AusteniticASecondaryCreepC = new double[] { 0, 1.467e-37, 2.249e-32, 9.722e-30, 6.406e-25, 1.269e-20, 9.088e-17 };
        private static double[] AusteniticASecondaryCreepN = new double[] { 0, 12.64, 11.2, 10.47, 9.131, 7.937, 6.866 };
        private static double[] AusteniticARuptureTimes = new double[] { 1, 10, 30, 100, 300, 1000, 3000, 10000, 30000, 100000, 300000 };
        private static double[] AusteniticARuptureTemperatures = new double[] { 450, 475, 500, 525, 550, 575, 600, 625, 650, 675, 700 };
        /// <summary>
        /// 11 by 11 grids on AusteniticARuptureTemperatures rows and AusteniticARuptureTimes
        /// columns.
        /// </summary>
        private static double[,] AusteniticASt = new double[,]
        {
            { 136, 136, 136, 136, 136, 136, 136, 136, 135, 135, 134 },
            { 134, 134, 134, 134, 134, 134, 133, 133, 133, 132, 132 },
            { 132, 132, 132, 132, 132, 132, 131, 131, 130, 129, 128 },
            { 131, 131, 130, 130, 130, 130, 129, 128, 127, 125, 122 },
            { 129, 129, 129, 129, 128, 128, 127, 124, 122, 113, 97 },
            { 128, 128, 128, 127, 126, 125, 122, 118, 107, 90, 77 },
            { 127, 127, 126, 125, 123, 120, 115, 101, 86, 71, 60 },
            { 126, 125, 124, 121, 117, 110, 97, 81, 68, 56, 47 },
            { 125, 123, 120, 114, 106, 94, 79, 65, 54, 44, 37 },
            { 123, 117, 111, 101, 90, 76, 63, 51, 43, 35, 29 },
            { 119, 108, 97, 84, 75, 61, 50, 41, 34, 27, 22 }
        };
        private static double[,] AusteniticASr = new double[,]
        {
            { 398, 398, 398, 398, 398, 398, 398, 398, 398, 366, 330 },
            { 394, 394, 394, 394, 394, 394, 394, 383, 345, 306, 274 },
            { 389, 389, 389, 389, 389, 389, 365, 323, 288, 254, 226 },
            { 373, 364, 360, 355, 351, 346, 308, 271, 240, 210, 185 },
            { 352, 331, 322, 311, 303, 293, 259, 226, 199, 172, 150 },
            { 330, 300, 286, 272, 260, 247, 217, 187, 163, 140, 122 },
            { 308, 270, 253, 236, 222, 207, 180, 155, 134, 114, 98 },
            { 285, 241, 223, 204, 189, 173, 149, 127, 109, 92, 78 },
            { 266, 222, 203, 185, 169, 143, 123, 103, 88, 73, 62 },
            { 242, 194, 175, 156, 141, 118, 101, 84, 71, 58, 49 },
            { 225, 182, 164, 138, 117, 97, 82, 67, 56, 46, 38 }
        };
        /// <summary>
        /// Tensile tables read piecewise above 1 % strain by GetTensileStrain and GetTensileStress:
        /// stress at 1 %, stress at 5 %, elongation as the percent strain reached at the tensile
        /// strength, and that strength, all on 13 temperatures.
        /// </summary>
        private static double[] AusteniticATensileTemperatures = new double[] { 20, 100, 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 700 };
        private static double[] AusteniticAStressAt1Percent = new double[] { 330.6, 259.9, 218, 204.2, 193, 183.8, 176.1, 169.9, 165.2, 161.9, 159.6, 157.7, 154.6 };
        private static double[] AusteniticAStressAt5Percent = new double[] { 425, 368, 320, 305, 293, 287, 283, 285, 283, 284, 281, 277, 267 };
        private static double[] AusteniticAElongation = new double[] { 41, 34, 31, 30, 31, 31, 31, 31, 31, 31, 31, 29, 26 };
        private static double[] AusteniticATensileStrength = new double[] { 880, 715, 641, 622, 622, 618, 612, 604, 590, 567, 533, 476, 355 };
        /// <summary>
        /// Cyclic K and m for A at four temperatures; the 450 and 600 entries are identical.
        /// </summary>
        private static double[] AusteniticACyclicTemperatures = new double[] { 20, 450, 600, 650 };
        private static double[] AusteniticACyclicK = new double[] { 798.3, 722, 722, 679 };
        private static double[] AusteniticACyclicM = new double[] { 0.3387, 0.3025, 0.3025, 0.2365 };
        /// <summary>
        /// Diffusivity table that GetProperty also uses for B and C.
        /// </summary>
        private static double[] AusteniticADiffusivityTemperatures = new double[] { 20, 50, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 700, 750, 800 };
        private static double[] AusteniticADiffusivity = new double[] { 3.81, 3.84, 3.91, 4.02, 4.14, 4.27, 4.4, 4.52, 4.63, 4.72, 4.81, 4.89, 4.98, 5.09, 5.22, 5.39, 5.65 };

        /// <summary>
        /// Ks against ratio R for the austenitic specifications, 30 points running from 1 at R =
        /// 0.5 down to 0.5 at R = 2; GetKs passes ConstantEnds at both ends.
        /// </summary>
        private static double[] KsRatios = new double[] { 0.5, 0.55, 0.6, 0.65, 0.7, 0.75, 0.8, 0.85, 0.9, 0.95, 1, 1.05, 1.1, 1.15, 1.2, 1.25, 1.3, 1.35, 1.4, 1.45, 1.5, 1.55, 1.6, 1.65, 1.7, 1.75, 1.8, 1.85, 1.9, 2 };
        private static double[] KsValues = new double[] { 1, 0.934, 0.891, 0.851, 0.815, 0.781, 0.751, 0.722, 0.697, 0.673, 0.652, 0.633, 0.615, 0.6, 0.586, 0.573, 0.562, 0.552, 0.544, 0.536, 0.53, 0.524, 0.52, 0.516, 0.512, 0.509, 0.507, 0.505, 0.504, 0.5 };
        /// <summary>
        /// Fatigue grid shared by all three austenitic specifications: 20 cycle columns by 6
        /// temperature rows, strains in percent.
        /// </summary>
        private static double[] AusteniticFatigueCycles = new double[] { 10, 20, 40, 100, 200, 400, 1000, 2000, 4000, 10000, 20000, 40000, 100000, 200000, 400000, 1e+06, 5e+06, 1e+07, 5e+07, 1e+08 };
        private static double[] AusteniticFatigueTemperatures = new double[] { 20, 450, 500, 550, 600, 650 };
        private static double[,] AusteniticFatigueStrains = new double[,]
        {
            { 4.291, 2.755, 1.931, 1.331, 1.057, 0.863, 0.698, 0.59, 0.498, 0.399, 0.341, 0.301, 0.267, 0.25, 0.238, 0.225, 0.203, 0.192, 0.169, 0.165 },
            { 2.552, 1.931, 1.485, 1.08, 0.869, 0.715, 0.578, 0.488, 0.412, 0.33, 0.282, 0.249, 0.221, 0.207, 0.197, 0.186, 0.168, 0.159, 0.14, 0.136 },
            { 2.459, 1.841, 1.403, 1.007, 0.805, 0.659, 0.532, 0.449, 0.38, 0.304, 0.26, 0.229, 0.203, 0.19, 0.181, 0.171, 0.154, 0.146, 0.129, 0.125 },
            { 2.361, 1.748, 1.316, 0.933, 0.741, 0.605, 0.487, 0.412, 0.348, 0.278, 0.238, 0.21, 0.186, 0.174, 0.166, 0.157, 0.141, 0.134, 0.118, 0.115 },
            { 2.26, 1.652, 1.231, 0.859, 0.678, 0.552, 0.445, 0.376, 0.317, 0.254, 0.217, 0.192, 0.17, 0.159, 0.151, 0.143, 0.129, 0.122, 0.108, 0.105 },
            { 2.155, 1.553, 1.139, 0.787, 0.618, 0.502, 0.404, 0.342, 0.289, 0.231, 0.198, 0.174, 0.154, 0.145, 0.138, 0.13, 0.117, 0.111, 0.098, 0.095 }
        };

        /// <summary>
        /// 11-point axis for the B yield, monotonic K, ultimate and design stress arrays.
        /// </summary>
        private static double[] AusteniticBTemperatures = new double[] { 20, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550 };
        private static double[] AusteniticBYieldStrength = new double[] { 190, 165, 150, 137, 127, 113, 99, 97, 93, 89, 86 };
        private static double[] AusteniticBMonotonicK = new double[] { 235, 196, 177.5, 159, 147, 135, 126, 120, 115, 110, 106 };
        private static double[] AusteniticBUltimateStrength = new double[] { 480, 430, 410, 390, 385, 380, 380, 380, 370, 360, 350 };
        private static double[] AusteniticBDesignStress = new double[] { 127, 127, 127, 123, 114, 102, 89, 87, 84, 80, 77 };
        /// <summary>
        /// B tensile tables stop at 500, so when the piecewise path is taken GetTensileStrain
        /// returns infinity and GetTensileStress returns 0 above that.
        /// </summary>
        private static double[] AusteniticBTensileTemperatures = new double[] { 20, 100, 200, 300, 400, 500 };
        private static double[] AusteniticBStressAt1Percent = new double[] { 276.8, 231.5, 188.2, 160, 142.3, 130.5 };
        private static double[] AusteniticBStressAt5Percent = new double[] { 367.9, 327, 275.5, 242, 228.1, 222.9 };
        private static double[] AusteniticBElongation = new double[] { 36.5, 31.8, 29.3, 28.4, 28, 28 };
        private static double[] AusteniticBTensileStrength = new double[] { 763, 646, 576, 562, 560, 544 };
        private static double[] AusteniticBCreepLimitTemperatures = new double[] { 450, 475, 500, 525, 550, 575, 600, 625, 650 };
        private static double[] AusteniticBCreepLimitDurations = new double[] { 650000, 60000, 6860, 807, 109, 30, 10.5, 3.5, 1.3 };
        /// <summary>
        /// Only two creep-coefficient points for B, so every B coefficient is a single straight
        /// segment between them, log-straight for K and C.
        /// </summary>
        private static double[] AusteniticBCreepTemperatures = new double[] { 823.15, 873.15 };
        private static double[] AusteniticBPrimaryCreepK = new double[] { 4.095e-23, 1.5127e-22 };
        private static double[] AusteniticBPrimaryCreepX = new double[] { -1.3742, -0.7886 };
        private static double[] AusteniticBPrimaryCreepY = new double[] { 7.874, 8.547 };
        private static double[] AusteniticBSecondaryCreepC = new double[] { 2.6713e-24, 4.5962e-21 };
        private static double[] AusteniticBSecondaryCreepN = new double[] { 8.4, 7.8 };
        private static double[] AusteniticBRuptureTimes = new double[] { 1, 10, 30, 100, 300, 1000, 3000, 10000, 30000, 100000, 300000 };
        /// <summary>
        /// Only three rupture temperatures for B, 550 to 600.
        /// </summary>
        private static double[] AusteniticBRuptureTemperatures = new double[] { 550, 575, 600 };
        private static double[,] AusteniticBSt = new double[,]
        {
            { 101, 101, 101, 101, 101, 100, 99, 98, 95, 90, 83 },
            { 99, 99, 99, 99, 98, 96, 94, 91, 86, 79, 62 },
            { 97, 97, 97, 96, 95, 93, 89, 84, 77, 59, 43 }
        };
        private static double[,] AusteniticBSr = new double[,]
        {
            { 317, 301, 294, 286, 279, 272, 240, 207, 180, 152, 128 },
            { 294, 273, 264, 254, 246, 236, 206, 175, 149, 122, 99 },
            { 271, 246, 235, 224, 214, 204, 175, 145, 120, 94, 71 }
        };
        private static double[] AusteniticBCyclicTemperatures = new double[] { 20, 300, 550, 600 };
        private static double[] AusteniticBCyclicK = new double[] { 711.9, 638.7, 638.7, 628.2 };
        private static double[] AusteniticBCyclicM = new double[] { 0.351, 0.31, 0.31, 0.248 };

        /// <summary>
        /// C has no monotonic K table; GetMonotonicCoefficients derives its K from the yield
        /// strength.
        /// </summary>
        private static double[] AusteniticCTemperatures = new double[] { 20, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550 };
        private static double[] AusteniticCYieldStrength = new double[] { 175, 145, 130, 118, 108, 100, 94, 89, 85, 81, 80 };
        private static double[] AusteniticCUltimateStrength = new double[] { 450, 410, 380, 360, 350, 340, 340, 330, 330, 330, 330 };
        private static double[] AusteniticCDesignStress = new double[] { 116, 116, 116, 106, 97, 90, 85, 80, 76.5, 73, 72 };
        private static double[] AusteniticCRuptureTimes = new double[] { 1, 10, 30, 100, 300, 1000, 3000, 10000, 30000, 100000, 300000 };
        private static double[] AusteniticCRuptureTemperatures = new double[] { 425, 450, 475, 500, 525, 550, 575, 600, 625, 650 };
        private static double[,] AusteniticCSt = new double[,]
        {
            { 120, 120, 120, 120, 120, 120, 120, 120, 120, 120, 120 },
            { 118, 118, 118, 118, 118, 118, 118, 118, 107, 91, 82 },
            { 115, 115, 112, 110, 108, 106, 103, 100, 92, 75, 64 },
            { 112, 111, 105, 101, 99, 95, 90, 85, 75, 60, 50 },
            { 109, 107, 102, 99, 95, 88, 82, 73, 61, 48, 38 },
            { 106, 104, 100, 96, 90, 80, 73, 61, 51, 39, 30 },
            { 103, 100, 97, 91, 81, 72, 0, 0, 0, 0, 0 },
            { 100, 97, 92, 81, 72, 63, 0, 0, 0, 0, 0 },
            { 95, 90, 85, 71, 61, 52, 0, 0, 0, 0, 0 },
            { 90, 81, 71, 63, 52, 41, 0, 0, 0, 0, 0 }
        };
        private static double[,] AusteniticCSr = new double[,]
        {
            { 348, 348, 348, 348, 348, 348, 348, 348, 348, 348, 348 },
            { 344, 344, 344, 333, 310, 298, 272, 260, 243, 225, 207 },
            { 337, 337, 320, 303, 281, 260, 223, 203, 178, 156, 140 },
            { 330, 320, 296, 273, 253, 221, 180, 157, 130, 112, 93 },
            { 314, 285, 270, 244, 222, 183, 145, 122, 101, 83, 65 },
            { 298, 264, 248, 214, 191, 148, 120, 95, 78, 60, 47 },
            { 275, 241, 218, 179, 155, 119, 0, 0, 0, 0, 0 },
            { 249, 220, 177, 141, 116, 95, 0, 0, 0, 0, 0 },
            { 225, 185, 140, 114, 92, 78, 0, 0, 0, 0, 0 },
            { 199, 145, 114, 95, 78, 6, 0, 0, 0, 0, 0 }
        };
        /// <summary>
        /// Two-point cyclic data for C, the same numbers as the first two B entries.
        /// </summary>
        private static double[] AusteniticCCyclicTemperatures = new double[] { 20, 300 };
        private static double[] AusteniticCCyclicK = new double[] { 711.9, 638.7 };
        private static double[] AusteniticCCyclicM = new double[] { 0.351, 0.31 };

        /// <summary>
        /// Martensitic tables on a 10-point axis: the expansion coefficient is scaled by 1e-6 and
        /// Young's modulus by 1e9 in GetProperty.
        /// </summary>
        private static double[] MartensiticTemperatures = new double[] { 20, 50, 100, 150, 200, 250, 300, 350, 400, 450 };
        private static double[] MartensiticExpansionCoefficient = new double[] { 9.42, 9.6, 9.96, 10.2, 10.44, 10.69, 10.95, 11.19, 11.4, 11.59 };
        private static double[] MartensiticYoungModulus = new double[] { 215.4, 213, 209.4, 206, 201.8, 197.5, 193.5, 189, 184.5, 179 };
        /// <summary>
        /// Eight-point axis up to 350 for martensitic conductivity and diffusivity.
        /// </summary>
        private static double[] MartensiticThermalTemperatures = new double[] { 20, 50, 100, 150, 200, 250, 300, 350 };
        private static double[] MartensiticConductivity = new double[] { 22.7, 23.1, 23.9, 24.7, 25.5, 26.3, 27.1, 27.9 };
        private static double[] MartensiticDiffusivity = new double[] { 6.24, 6.19, 6.13, 6.09, 6.04, 5.99, 5.96, 5.9 };
        /// <summary>
        /// Seven-point axis up to 300 for martensitic yield, ultimate and design stress.
        /// </summary>
        private static double[] MartensiticStrengthTemperatures = new double[] { 20, 50, 100, 150, 200, 250, 300 };
        private static double[] MartensiticYieldStrength = new double[] { 700, 680, 660, 640, 620, 600, 580 };
        private static double[] MartensiticUltimateStrength = new double[] { 900, 875, 836, 804, 779, 759, 744 };
        private static double[] MartensiticDesignStress = new double[] { 300, 300, 300, 298, 289, 281, 276 };
        /// <summary>
        /// Single martensitic fatigue curve with no temperature axis, 16 points with strain in
        /// percent.
        /// </summary>
        private static double[] MartensiticFatigueCycles = new double[] { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1e+06 };
        private static double[] MartensiticFatigueStrains = new double[] { 7.662, 5.063, 2.995, 2, 1.362, 0.812, 0.541, 0.367, 0.222, 0.15, 0.1, 0.07, 0.056, 0.047, 0.04, 0.036 };
        /// <summary>
        /// Martensitic cyclic K and m at 20 and 320 only.
        /// </summary>
        private static double[] MartensiticCyclicTemperatures = new double[] { 20, 320 };
        private static double[] MartensiticCyclicK = new double[] { 1555.8, 1387.3 };
        private static double[] MartensiticCyclicM = new double[] { 0.0725, 0.0661 };
        #endregion Data

        /// <summary>
        /// Dispatches first on propID and then on _Spec; each branch either evaluates a polynomial
        /// in temperature or interpolates a table, then scales the result to the caller's units. An
        /// unrecognised propID or specification leaves the 0.0 default.
        /// </summary>
        public override double GetProperty(string propID, double temperature, double duration = 0.0)
        {
            double property = 0.0;
            string spec;

            if (propID == ConductivityId)
            {
                spec = _Spec;
                // Worked example at 100: the low-alloy fit gives 22.97 + 0.873 − 0.0482 = 23.7948,
                // and the three austenitic specifications share 13.98 + 1.502 = 15.482.
                if (spec == LowAlloySpecId)
                    property = 22.97 + 0.00873 * temperature - 4.82E-06 * Math.Pow(temperature, 2);
                else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
                    property = 13.98 + 0.01502 * temperature;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticThermalTemperatures, MartensiticConductivity, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else if (propID == DesignStressId)
            {
                spec = _Spec;
                // At 225 the low-alloy table gives the midpoint of 192 and 190, which is 191,
                // returned as 1.91e8. The strength lookups pass None as their second extrapolation
                // mode, while the thermal lookups pass ConstantEnds for both.
                if (spec == LowAlloySpecId)
                    property = Interpolate.Curve(LowAlloyTemperatures, LowAlloyDesignStress, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticASpecId)
                    property = Interpolate.Curve(AusteniticADesignStressTemperatures, AusteniticADesignStress, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticBSpecId)
                    property = Interpolate.Curve(AusteniticBTemperatures, AusteniticBDesignStress, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticCSpecId)
                    property = Interpolate.Curve(AusteniticCTemperatures, AusteniticCDesignStress, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticStrengthTemperatures, MartensiticDesignStress, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
            }
            else if (propID == YoungModulusId)
            {
                spec = _Spec;
                // At 100 the low-alloy fit gives 215440 − 4280 − 618.5 = 210541.5, times 1e6 =
                // 2.105415e11. The austenitic fit gives 201660 − 8480 = 193180, or 1.9318e11. The
                // martensitic table is scaled by 1e9, so at 100 it gives 209.4e9.
                if (spec == LowAlloySpecId)
                    property = (215440 - 42.8 * temperature - 0.06185 * Math.Pow(temperature, 2)) * 1E+06;
                else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
                    property = (201660 - 84.8 * temperature) * 1E+06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticTemperatures, MartensiticYoungModulus, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+09;
            }
            else if (propID == ExpansionCoefficientId || propID == ThermalExpansionId)
            {
                spec = _Spec;
                // Both identifiers compute the same coefficient; at 100 the low-alloy value is
                // 10.22 + 0.526 − 0.025 = 10.721e-6.
                if (spec == LowAlloySpecId)
                    property = (10.22 + 0.00526 * temperature - 2.5E-06 * Math.Pow(temperature, 2)) * 1E-06;
                else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
                    property = (15.13 + 0.00793 * temperature - 3.33E-06 * Math.Pow(temperature, 2)) * 1E-06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticTemperatures, MartensiticExpansionCoefficient, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E-06;
                // ThermalExpansionId turns the coefficient into expansion from RefTemperature,
                // which is 20 after any Spec assignment; at 100 the low-alloy value becomes
                // 10.721e-6 × 80 = 8.5768e-4.
                if (propID == ThermalExpansionId)
                    property *= temperature - RefTemperature;
            }
            else if (propID == DiffusivityId)
            {
                spec = _Spec;
                // B and C reuse the A diffusivity table.
                if (spec == LowAlloySpecId)
                    property = Interpolate.Curve(LowAlloyDiffusivityTemperatures, LowAlloyDiffusivity, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E-06;
                else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
                    property = Interpolate.Curve(AusteniticADiffusivityTemperatures, AusteniticADiffusivity, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E-06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticThermalTemperatures, MartensiticDiffusivity, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E-06;
            }
            else if (propID == UltimateStrengthId)
            {
                spec = _Spec;
                // Only A uses fifth-order polynomials for ultimate and yield strength, evaluated
                // at any temperature with no range check; the other specifications interpolate
                // tables.
                if (spec == LowAlloySpecId)
                    property = Interpolate.Curve(LowAlloyTemperatures, LowAlloyUltimateStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticASpecId)
                    property = (529.75 - 0.9518 * temperature + 0.0025732 * Math.Pow(temperature, 2) - 2.3316E-06 * Math.Pow(temperature, 3) - 4.3944E-10 * Math.Pow(temperature, 4) + 3.4942E-13 * Math.Pow(temperature, 5)) * 1E+06;
                else if (spec == AusteniticBSpecId)
                    property = Interpolate.Curve(AusteniticBTemperatures, AusteniticBUltimateStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticCSpecId)
                    property = Interpolate.Curve(AusteniticCTemperatures, AusteniticCUltimateStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticStrengthTemperatures, MartensiticUltimateStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
            }
            else if (propID == YieldStrengthId)
            {
                spec = _Spec;
                // GetMonotonicCoefficients multiplies this yield value for A, C and the
                // martensitic specification, so a change here also changes their tensile curves.
                if (spec == LowAlloySpecId)
                    property = Interpolate.Curve(LowAlloyTemperatures, LowAlloyYieldStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticASpecId)
                    property = (225.75 - 0.73683 * temperature + 0.0025036 * Math.Pow(temperature, 2) - 5.4546E-06 * Math.Pow(temperature, 3) + 6.4366E-09 * Math.Pow(temperature, 4) - 3.029E-12 * Math.Pow(temperature, 5)) * 1E+06;
                else if (spec == AusteniticBSpecId)
                    property = Interpolate.Curve(AusteniticBTemperatures, AusteniticBYieldStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == AusteniticCSpecId)
                    property = Interpolate.Curve(AusteniticCTemperatures, AusteniticCYieldStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
                else if (spec == MartensiticSpecId)
                    property = Interpolate.Curve(MartensiticStrengthTemperatures, MartensiticYieldStrength, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E+06;
            }

            return property;
        }

        public override void SetProperty(string propID, double value, double temperature, double duration = 0.0)
        {
        }

        public override void SetProperties(Dictionary<string, double> propDict, double temperature, double duration = 0.0)
        {
        }

        /// <summary>
        /// Gives K, scaled by 1e6, and exponent m of the monotonic law, whose plastic percent
        /// strain is (stress/K)^(1/m) in GetTensileStrain and GetTensileStress; both outputs stay 0
        /// for an unrecognised specification.
        /// </summary>
        public void GetMonotonicCoefficients(double temperature, out double K, out double m)
        {
            K = 0.0;
            m = 0.0;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                // At 20 the factor is 1.0855 and the K table gives 486, so K = 486e6 × 1.0855 =
                // 527.553e6 and m = 0.0511.
                double factor = Interpolate.Curve(LowAlloyMonotonicTemperatures, LowAlloyMonotonicFactor, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false);
                K = Interpolate.Curve(LowAlloyTemperatures, LowAlloyMonotonicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E6 * factor;
                m = Interpolate.Curve(LowAlloyMonotonicTemperatures, LowAlloyMonotonicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false);
            }
            else if (spec == AusteniticASpecId)
            {
                // A and C scale their yield strength by fixed factors, and B scales its own K
                // table by the same 1.198; all three use m = 0.1125.
                K = GetProperty(YieldStrengthId, temperature) * 1.28 * 1.198;
                m = 0.1125;
            }
            else if (spec == AusteniticBSpecId)
            {
                K = Interpolate.Curve(AusteniticBTemperatures, AusteniticBMonotonicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, false) * 1E6 * 1.198;
                m = 0.1125;
            }
            else if (spec == AusteniticCSpecId)
            {
                K = GetProperty(YieldStrengthId, temperature) * 1.25 * 1.198;
                m = 0.1125;
            }
            else if (spec == MartensiticSpecId)
            {
                // Linear blend between 20 and 320, held constant outside. At 170 the factor is
                // 1.063 − 0.005 × 150/300 = 1.0605 and m = 0.0411 − 0.0093 × 150/300 = 0.03645;
                // with yield 632 at 170, K = 670.236e6.
                double coefficents = temperature <= 20 ? 1.063 : temperature >= 320 ? 1.058 : 1.063 + (temperature - 20) * -0.004999999999999893 / 300;
                K = GetProperty(YieldStrengthId, temperature) * coefficents;
                m = temperature <= 20 ? 0.0411 : temperature >= 320 ? 0.0318 : 0.0411 + (temperature - 20) * -0.009299999999999996 / 300;
            }
        }

        /// <summary>
        /// Converts a stress into total strain, or plastic strain only, as a fraction. Every
        /// specification first evaluates the power law in percent. For A and B, once that exceeds
        /// 1.5 or 1.0 percent, the result switches to the piecewise tensile tables, interpolated
        /// between the two table temperatures that bracket the input.
        /// </summary>
        public double GetTensileStrain(double temperature, double stress, bool plasticStrainOnly = false)
        {
            // Stress in table units for the comparisons against the tensile tables.
            double stressMPa = stress * 1e-6;
            string spec = _Spec;
            bool tabulated = spec == AusteniticASpecId || spec == AusteniticBSpecId;
            // Any identifier other than the five returns 0 before touching E or the coefficients.
            if (!tabulated && spec != LowAlloySpecId && spec != AusteniticCSpecId && spec != MartensiticSpecId)
                return 0.0;

            // E and the monotonic coefficients are taken at the input temperature; the piecewise
            // path below also evaluates them at the row temperatures.
            double E = GetProperty(YoungModulusId, temperature);
            GetMonotonicCoefficients(temperature, out double C, out double m);
            // Plastic strain in percent; a stress equal to K gives exactly 1 %.
            double defPercen = Math.Pow((stress / C), (1 / m));

            if (tabulated)
            {
                double limit;
                double[] temperatures, stressAt1, stressAt5, strengths, elongations;
                if (_Spec == AusteniticASpecId)
                {
                    limit = 1.5;
                    temperatures = AusteniticATensileTemperatures;
                    stressAt1 = AusteniticAStressAt1Percent;
                    stressAt5 = AusteniticAStressAt5Percent;
                    strengths = AusteniticATensileStrength;
                    elongations = AusteniticAElongation;
                }
                else
                {
                    limit = 1.0;
                    temperatures = AusteniticBTensileTemperatures;
                    stressAt1 = AusteniticBStressAt1Percent;
                    stressAt5 = AusteniticBStressAt5Percent;
                    strengths = AusteniticBTensileStrength;
                    elongations = AusteniticBElongation;
                }

                if (defPercen > limit)
                {
                    // Above the last table temperature no bracketing row exists, so the strain is
                    // reported as infinite.
                    if (temperature > temperatures[temperatures.Length - 1]) return double.PositiveInfinity;

                    // index is the first table temperature at or above the input; it stays 0 when
                    // the input is below the first entry, and then only that row is used.
                    int index = 0;
                    for (int i = 0; i < temperatures.Length; i++)
                    {
                        if (temperature <= temperatures[i])
                        {
                            index = i;
                            break;
                        }
                    }

                    double[] strains = new double[2];
                    // s = 1 fills the row at index and s = 0 the row below it; at index 0 the
                    // lower row would be −1, so the loop stops after one row.
                    for (int s = 1; s >= 0; s--)
                    {
                        int t = index + s - 1;
                        if (t < 0) break;
                        // A stress above the tensile strength of either bracketing row gives
                        // infinite strain.
                        if (stressMPa > strengths[t]) return double.PositiveInfinity;
                        // Up to the 1 % stress the row's own power law is used, with both terms in
                        // percent because stress/E is multiplied by 100.
                        if (stressMPa <= stressAt1[t])
                        {
                            double Et = GetProperty(YoungModulusId, temperatures[t]);
                            GetMonotonicCoefficients(temperatures[t], out double Ct, out double mt);
                            strains[s] = 100 * stress / Et + Math.Pow(stress / Ct, 1 / mt);
                        }
                        else if (stressMPa <= stressAt5[t])
                        {
                            // Linear from 1 % at stressAt1 to 5 % at stressAt5. For A at 225 with
                            // 300 in table units, the 250 row gives 1 + 95.8 × 4 / 100.8 = 4.8016
                            // and the 200 row gives 1 + 82 × 4 / 102 = 4.2157.
                            strains[s] = 1 + (stressMPa - stressAt1[t]) * 4 / (stressAt5[t] - stressAt1[t]);
                        }
                        else
                        {
                            // Linear from 5 % at stressAt5 up to the elongation value at the
                            // tensile strength.
                            strains[s] = 5 + (stressMPa - stressAt5[t]) * (elongations[t] - 5) / (strengths[t] - stressAt5[t]);
                        }
                    }

                    double totalPercent = strains[1];
                    if (index > 0)
                    {
                        // Linear in temperature between the two rows: the example above gives
                        // 4.2157 + 0.5859 × 25/50 = 4.5087 %, returned as 0.045087.
                        totalPercent = strains[0] + (strains[1] - strains[0]) * (temperature - temperatures[index - 1]) / (temperatures[index] - temperatures[index - 1]);
                    }
                    // The plastic-only result subtracts the elastic strain with E at the input
                    // temperature.
                    return plasticStrainOnly ? totalPercent * 0.01 - stress / E : totalPercent * 0.01;
                }
            }

            // Power-law path: the percent value becomes a fraction, and stress/E is added for the
            // total strain.
            if (plasticStrainOnly)
            {
                return defPercen * 0.01;
            }
            else
            {
                return defPercen * 0.01 + stress / E;
            }
        }

        /// <summary>
        /// Inverse of GetTensileStrain. Above 1 % strain, A and B read the piecewise tensile tables
        /// directly. Otherwise, and for the low-alloy, C and martensitic specifications, the power
        /// law plus elastic strain is solved for stress by Newton-Raphson.
        /// </summary>
        public double GetTensileStress(double temperature, double strain)
        {
            double strainPercent = strain * 100;
            string spec = _Spec;
            if (spec == AusteniticASpecId || spec == AusteniticBSpecId)
            {
                double[] temperatures, stressAt1, stressAt5, strengths, elongations;
                if (_Spec == AusteniticASpecId)
                {
                    temperatures = AusteniticATensileTemperatures;
                    stressAt1 = AusteniticAStressAt1Percent;
                    stressAt5 = AusteniticAStressAt5Percent;
                    strengths = AusteniticATensileStrength;
                    elongations = AusteniticAElongation;
                }
                else
                {
                    temperatures = AusteniticBTensileTemperatures;
                    stressAt1 = AusteniticBStressAt1Percent;
                    stressAt5 = AusteniticBStressAt5Percent;
                    strengths = AusteniticBTensileStrength;
                    elongations = AusteniticBElongation;
                }

                // At or below 1 % the tabulated specifications fall through to the solver below.
                if (strainPercent > 1)
                {
                    int index = -1;
                    for (int i = 0; i < temperatures.Length; i++)
                    {
                        if (temperature <= temperatures[i])
                        {
                            index = i;
                            break;
                        }
                    }
                    // Above the last table temperature this returns 0, whereas GetTensileStrain
                    // returns infinity.
                    if (index == -1) return 0.0;

                    double[] stresses = new double[2];
                    for (int s = 1; s >= 0; s--)
                    {
                        int t = index + s - 1;
                        if (t < 0) break;
                        // A strain beyond either row's elongation also returns 0.
                        if (strainPercent > elongations[t]) return 0.0;
                        if (strainPercent <= 5)
                        {
                            // Example for A at 20 (index 0, single row) with strain 0.03: 330.6 +
                            // 2 × 94.4 / 4 = 377.8, returned as 3.778e8.
                            stresses[s] = stressAt1[t] + (strainPercent - 1) * (stressAt5[t] - stressAt1[t]) / 4;
                        }
                        else
                        {
                            stresses[s] = stressAt5[t] + (strainPercent - 5) * (strengths[t] - stressAt5[t]) / (elongations[t] - 5);
                        }
                    }

                    double stress = stresses[1];
                    if (index > 0)
                    {
                        // Same temperature interpolation between the two rows as in
                        // GetTensileStrain.
                        stress = stresses[0] + (stresses[1] - stresses[0]) * (temperature - temperatures[index - 1]) / (temperatures[index] - temperatures[index - 1]);
                    }
                    return stress * 1E6;
                }
            }
            else if (spec != LowAlloySpecId && spec != AusteniticCSpecId && spec != MartensiticSpecId)
            {
                // Unrecognised specification; the low-alloy, C and martensitic specifications skip
                // this and reach the solver.
                return 0.0;
            }

            double E = GetProperty(YoungModulusId, temperature);
            GetMonotonicCoefficients(temperature, out double K, out double m);
            // Km = K^(−1/m), so 0.01·Km·x^(1/m) = 0.01·(x/K)^(1/m), the plastic strain as a
            // fraction.
            double Km = Math.Pow(K, -1 / m);
            Func<double, double> evaluator = (x) => x / E + 0.01 * Km * Math.Pow(x, 1 / m) - strain;
            Func<double, double> derivative = (x) => 1 / E + 0.01 * Km * Math.Pow(x, 1 / m - 1) / m;
            // The starting guess is the stress whose plastic part alone equals the strain. The
            // tolerance 1e-6 applies to the strain residual, and NaN comes back if the solver
            // gives up.
            return NewtonRaphson(evaluator, derivative, K * Math.Pow(strainPercent, m), 1e-06);
        }

        #region Fatigue
        /// <summary>
        /// Cyclic counterpart of GetMonotonicCoefficients: K, scaled by 1e6, and m are interpolated
        /// linearly with ConstantEnds at both ends; both are 0 for an unrecognised specification.
        /// </summary>
        public void GetCyclicCoefficients(double temperature, out double K, out double m)
        {
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                K = Interpolate.Curve(LowAlloyCyclicTemperatures, LowAlloyCyclicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+06;
                m = Interpolate.Curve(LowAlloyCyclicTemperatures, LowAlloyCyclicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else if (spec == AusteniticASpecId)
            {
                K = Interpolate.Curve(AusteniticACyclicTemperatures, AusteniticACyclicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+06;
                m = Interpolate.Curve(AusteniticACyclicTemperatures, AusteniticACyclicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else if (spec == AusteniticBSpecId)
            {
                K = Interpolate.Curve(AusteniticBCyclicTemperatures, AusteniticBCyclicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+06;
                m = Interpolate.Curve(AusteniticBCyclicTemperatures, AusteniticBCyclicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else if (spec == AusteniticCSpecId)
            {
                K = Interpolate.Curve(AusteniticCCyclicTemperatures, AusteniticCCyclicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+06;
                m = Interpolate.Curve(AusteniticCCyclicTemperatures, AusteniticCCyclicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else if (spec == MartensiticSpecId)
            {
                K = Interpolate.Curve(MartensiticCyclicTemperatures, MartensiticCyclicK, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false) * 1E+06;
                m = Interpolate.Curve(MartensiticCyclicTemperatures, MartensiticCyclicM, temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }
            else
            {
                K = 0;
                m = 0;
            }
        }

        /// <summary>
        /// Solves a·x + 0.01·(x/C)^(1/m) = strain for stress x, where a = 2(1+Poisson)/(3E) takes
        /// the place of 1/E; with Poisson 0.3, a = 0.8667/E.
        /// </summary>
        public double GetCyclicStress(double temperature, double strain)
        {
            double a, C;
            double m, Km;
            GetCyclicCoefficients(temperature, out C, out m);
            double E = GetProperty(YoungModulusId, temperature);
            a = 2 * (1 + Poisson) / (3 * E);
            Km = Math.Pow(C, -1 / m);
            Func<double, double> evaluator = (x) => a * x + 0.01 * Km * Math.Pow(x, 1 / m) - strain;
            Func<double, double> derivative = (x) => a + 0.01 * Km * Math.Pow(x, 1 / m - 1) / m;
            // The guess is the stress whose plastic part alone gives the strain, as in
            // GetTensileStress.
            double guess = C * Math.Pow(100 * strain, m);
            return NewtonRaphson(evaluator, derivative, guess, 1e-06);
        }

        /// <summary>
        /// Returns 1 for sn up to 1e6. Above that it finds x with x·(a·x + d·x^r) = sn·(a·sn),
        /// setting the product of stress and cyclic strain equal to the product at the linear value
        /// sn. It returns the cyclic strain at x divided by a·sn.
        /// </summary>
        public double GetKe(double temperature, double sn)
        {
            if (sn <= 1000000.0)
            {
                return 1.0;
            }

            double E = GetProperty(YoungModulusId, temperature);
            GetCyclicCoefficients(temperature, out double b, out double c);
            double a = 2 * (1 + Poisson) / (3 * E);
            // eps1 is the strain that the linear term alone gives at sn.
            double eps1 = a * sn;
            double r = 1 / c;
            // d·x^r equals 0.01·(x/b)^(1/c), the plastic part of the cyclic curve with b as K and
            // c as m.
            double d = 0.01 * Math.Pow(b, -r);
            Func<double, double> evaluator = (x) => a * Math.Pow(x, 2) + d * Math.Pow(x, 1 + r) - sn * eps1;
            Func<double, double> derivative = (x) => 2 * a * x + d * (1 + r) * Math.Pow(x, r);
            // Starts from sn itself; the tolerance 1000 is on the residual, which is of the order
            // of sn·eps1, and a failed solve carries NaN into the ratio.
            double root = NewtonRaphson(evaluator, derivative, sn, 1000);
            return (a * root + d * Math.Pow(root, r)) / eps1;
        }

        /// <summary>
        /// Returns 1 for sp up to 1e6. Otherwise it solves x + a·x^r = 1 starting from 1; with a
        /// positive, the root lies between 0 and 1. The result then moves from 1 at root = 1 to
        /// 3(1−ν)/(1+ν) at root = 0, which is 2.1/1.3 ≈ 1.615 for Poisson 0.3.
        /// </summary>
        public double GetKn(double temperature, double sp)
        {
            if (sp <= 1000000.0)
            {
                return 1.0;
            }

            double E = GetProperty(YoungModulusId, temperature);
            GetCyclicCoefficients(temperature, out double K, out double m);
            double r = 1 / m;
            double d = E / (200 * (1 - Poisson) * Math.Pow(K, r));
            // With every tabulated m below 1, r − 1 is positive, so a grows with sp and pushes the
            // root toward 0 and the result toward its upper value.
            double a = d * Math.Pow(sp, r - 1);
            Func<double, double> evaluator = (x) => x + a * Math.Pow(x, r) - 1;
            Func<double, double> derivative = (x) => 1 + a * r * Math.Pow(x, r - 1);
            double root = NewtonRaphson(evaluator, derivative, 1, 0.001);
            return (3 * (1 - Poisson) + (4 * Poisson - 2) * root) / (1 + Poisson);
        }

        /// <summary>
        /// Combines two values V and W for the low-alloy, A and B specifications. With both nonzero
        /// the result reduces to the larger plus the smaller divided by B = 3/7, so V = 0.2 and W =
        /// 0.1 give 0.2 + 0.2333 = 0.4333. If either is zero the other is returned, which agrees
        /// with the same formula; other specifications give 0.
        /// </summary>
        public double FatigueCreepCheck(double V, double W)
        {
            double B;
            string spec = _Spec;
            if (spec == LowAlloySpecId || spec == AusteniticASpecId || spec == AusteniticBSpecId)
            {
                B = 0.4285714285714286;
                if (V != 0)
                {
                    if (W != 0)
                    {
                        if (V >= W)
                        {
                            // V / (B / (W/V + B)) = V·(W/V + B)/B = V + W/B.
                            return V / (B / ((W / V) + B));
                        }
                        else
                        {
                            return W / (B / ((V / W) + B));
                        }
                    }
                    else
                    {
                        return V;
                    }
                }
                else
                {
                    return W;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Inverts the fatigue grid: for a strain given as a fraction and a temperature it finds
        /// the cycle count using the Logarithmic and LogLinear modes of Interpolate. All austenitic
        /// specifications share one grid, and the martensitic curve ignores temperature.
        /// </summary>
        public double GetFatigueCycles(double temperature, double strain, bool extrapolate)
        {
            // With extrapolate the long_extrapolation mode is LastSlopes, otherwise ConstantEnds;
            // GetFatigueStrain uses None in that case instead.
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.ConstantEnds;
            double strainPercent = strain * 100;
            double cycles;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                cycles = Interpolate.InversePlane(LowAlloyFatigueCycles, LowAlloyFatigueTemperatures, LowAlloyFatigueStrains, temperature, strainPercent, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            }
            else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
            {
                cycles = Interpolate.InversePlane(AusteniticFatigueCycles, AusteniticFatigueTemperatures, AusteniticFatigueStrains, temperature, strainPercent, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            }
            else if (spec == MartensiticSpecId)
            {
                cycles = Interpolate.InverseCurve(MartensiticFatigueCycles, MartensiticFatigueStrains, strainPercent, Interpolation.Logarithmic, Extrapolation.None, long_extrapolation);
            }
            else
            {
                return 0.0;
            }

            // A zero result from the inversion is reported as 1 cycle.
            if (cycles == 0.0) return 1.0;
            return cycles;
        }

        /// <summary>
        /// Forward lookup from cycles and temperature to strain; the tabulated percent is divided
        /// by 100, and without extrapolate the long_extrapolation slot is None.
        /// </summary>
        public double GetFatigueStrain(double temperature, double nbCycles, bool extrapolate)
        {
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.None;
            double strain;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                strain = Interpolate.Plane(LowAlloyFatigueCycles, LowAlloyFatigueTemperatures, LowAlloyFatigueStrains, nbCycles, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            }
            else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
            {
                strain = Interpolate.Plane(AusteniticFatigueCycles, AusteniticFatigueTemperatures, AusteniticFatigueStrains, nbCycles, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            }
            else if (spec == MartensiticSpecId)
            {
                strain = Interpolate.Curve(MartensiticFatigueCycles, MartensiticFatigueStrains, nbCycles, Interpolation.Logarithmic, Extrapolation.ConstantEnds, long_extrapolation, false);
            }
            else
            {
                return 0.0;
            }
            return strain / 100;
        }

        #endregion Fatigue

        /// <summary>
        /// Coefficients of the primary rate law K·ε^x·σ^y used by GetCreepStrain and
        /// GetCreepStrainRate. The raw input is range-checked (375–600 low alloy, 450–700 A,
        /// 450–600 B) and then offset by Kelvin for the lookup. Outside the range, and for C or
        /// martensitic, all three outputs stay 0.
        /// </summary>
        public void GetPrimaryCreepCoefficients(double temperature, out double K, out double x, out double y)
        {
            K = 0;
            x = 0;
            y = 0;
            double _temperature = temperature + Kelvin;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                if (temperature < 375 || temperature > 600) return;
                // K spans many decades, so it is interpolated LogLinear, while x and y are
                // interpolated Linear.
                K = Interpolate.Curve(LowAlloyCreepTemperatures, LowAlloyPrimaryCreepK, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                x = Interpolate.Curve(LowAlloyCreepTemperatures, LowAlloyPrimaryCreepX, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                y = Interpolate.Curve(LowAlloyCreepTemperatures, LowAlloyPrimaryCreepY, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
            }
            else if (spec == AusteniticASpecId)
            {
                if (temperature < 450 || temperature > 700) return;
                K = Interpolate.Curve(AusteniticACreepTemperatures, AusteniticAPrimaryCreepK, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                x = Interpolate.Curve(AusteniticACreepTemperatures, AusteniticAPrimaryCreepX, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                y = Interpolate.Curve(AusteniticACreepTemperatures, AusteniticAPrimaryCreepY, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
            }
            else if (spec == AusteniticBSpecId)
            {
                if (temperature < 450 || temperature > 600) return;
                K = Interpolate.Curve(AusteniticBCreepTemperatures, AusteniticBPrimaryCreepK, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                x = Interpolate.Curve(AusteniticBCreepTemperatures, AusteniticBPrimaryCreepX, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                y = Interpolate.Curve(AusteniticBCreepTemperatures, AusteniticBPrimaryCreepY, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
            }
        }

        /// <summary>
        /// Coefficients of the secondary rate law C·σ^n. The low-alloy branch has no range check
        /// here, A and B give zeros below 480, and C, martensitic or unrecognised specifications
        /// give zeros.
        /// </summary>
        public void GetSecondaryCreepCoefficients(double temperature, out double C, out double n)
        {
            double _temperature = temperature + Kelvin;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                C = Interpolate.Curve(LowAlloyCreepTemperatures, LowAlloySecondaryCreepC, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                n = Interpolate.Curve(LowAlloyCreepTemperatures, LowAlloySecondaryCreepN, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
            }
            else if (spec == AusteniticASpecId)
            {
                if (temperature < 480)
                {
                    C = 0;
                    n = 0;
                }
                else
                {
                    C = Interpolate.Curve(AusteniticACreepTemperatures, AusteniticASecondaryCreepC, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                    n = Interpolate.Curve(AusteniticACreepTemperatures, AusteniticASecondaryCreepN, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                }
            }
            else if (spec == AusteniticBSpecId)
            {
                if (temperature < 480)
                {
                    C = 0;
                    n = 0;
                }
                else
                {
                    C = Interpolate.Curve(AusteniticBCreepTemperatures, AusteniticBSecondaryCreepC, _temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                    n = Interpolate.Curve(AusteniticBCreepTemperatures, AusteniticBSecondaryCreepN, _temperature, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.None, true);
                }
            }
            else
            {
                C = 0;
                n = 0;
            }
        }

        /// <summary>
        /// Integrates the primary law to ε = b·t^c·σ^d up to the transition time where the primary
        /// rate falls to the secondary rate, then adds strain linearly at the secondary rate; the
        /// percent result is converted to a fraction.
        /// </summary>
        public double GetCreepStrain(double temperature, double duration, double stress)
        {
            string spec = _Spec;
            if (spec != LowAlloySpecId && spec != AusteniticASpecId && spec != AusteniticBSpecId) return 0.0;

            double stressMPa = stress * 1e-6;
            if (_Spec == LowAlloySpecId)
            {
                // Below the creep range there is no creep strain, and above it the strain is
                // reported as infinite; the same limits apply to A and B below.
                if (temperature < 375) return 0.0;
                if (temperature > 600) return double.PositiveInfinity;
            }
            else if (_Spec == AusteniticASpecId)
            {
                if (temperature < 450) return 0.0;
                if (temperature > 700) return double.PositiveInfinity;
            }
            else if (_Spec == AusteniticBSpecId)
            {
                if (temperature < 450) return 0.0;
                if (temperature > 600) return double.PositiveInfinity;
            }

            GetPrimaryCreepCoefficients(temperature, out double K, out double x, out double y);
            // From dε/dt = K·ε^x·σ^y, integration gives ε^(1−x) = K(1−x)·σ^y·t, so b =
            // (K(1−x))^(1/(1−x)), c = 1/(1−x) and d = y/(1−x); with x = −2, c = 1/3 and b =
            // (3K)^(1/3).
            double b = Math.Pow(K * (1 - x), 1 / (1 - x));
            double c = 1 / (1 - x);
            double d = y / (1 - x);

            double C, n, transition;
            // A and B below 480 have no secondary stage, so the transition is set to
            // double.MaxValue and only the primary formula applies.
            if ((_Spec == AusteniticASpecId || _Spec == AusteniticBSpecId) && temperature < 480)
            {
                transition = double.MaxValue;
                C = 0;
                n = 0;
            }
            else
            {
                GetSecondaryCreepCoefficients(temperature, out C, out n);
                // Setting the primary rate b·c·t^(c−1)·σ^d equal to C·σ^n gives t =
                // (C/(bc))^(1/(c−1))·σ^((n−d)/(c−1)).
                double p = (n - d) / (c - 1);
                transition = Math.Pow(C / (b * c), 1 / (c - 1)) * Math.Pow(stressMPa, p);
            }

            // The primary strain stops growing at the transition time, and the secondary part
            // covers the remaining duration.
            double strain = b * Math.Pow(Math.Min(duration, transition), c) * Math.Pow(stressMPa, d);
            if (duration > transition)
            {
                strain += C * Math.Pow(stressMPa, n) * (duration - transition);
            }
            return strain * 0.01;
        }

        /// <summary>
        /// Returns the larger of the primary rate at the current strain and the secondary rate,
        /// both converted from percent by 0.01, with the same specification and range rules as
        /// GetCreepStrain.
        /// </summary>
        public double GetCreepStrainRate(double temperature, double duration, double stress, double strain)
        {
            string spec = _Spec;
            if (spec != LowAlloySpecId && spec != AusteniticASpecId && spec != AusteniticBSpecId) return 0.0;

            if (_Spec == LowAlloySpecId)
            {
                if (temperature < 375) return 0.0;
                if (temperature > 600) return double.PositiveInfinity;
            }
            else if (_Spec == AusteniticASpecId)
            {
                if (temperature < 450) return 0.0;
                if (temperature > 700) return double.PositiveInfinity;
            }
            else
            {
                if (temperature < 450) return 0.0;
                if (temperature > 600) return double.PositiveInfinity;
            }

            // At zero duration the rate is reported as 1.
            if (duration == 0) return 1.0;

            double stressMPa = stress * 1e-6;
            double strainPercent = strain * 100;
            GetPrimaryCreepCoefficients(temperature, out double K, out double x, out double y);
            // The primary rate is capped at 1; with x negative, a zero strain would make ε^x
            // infinite, and the cap turns that into 1.
            double primaryRate = Math.Min(K * Math.Pow(strainPercent, x) * Math.Pow(stressMPa, y) * 0.01, 1);

            // A and B below 480 have only the primary rate.
            if ((_Spec == AusteniticASpecId || _Spec == AusteniticBSpecId) && temperature < 480)
            {
                return primaryRate;
            }

            GetSecondaryCreepCoefficients(temperature, out double C, out double n);
            double secondaryRate = C * Math.Pow(stressMPa, n) * 0.01;
            return Math.Max(primaryRate, secondaryRate);
        }

        /// <summary>
        /// Inverts the Sr rupture grid: it finds the time at which the tabulated value at this
        /// temperature matches the input stress divided by 1e6. Martensitic and unrecognised
        /// specifications return 0.
        /// </summary>
        public double GeSrDuration(double temperature, double stress, bool extrapolate)
        {
            double duration = 0.0;
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.ConstantEnds;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
                duration = Interpolate.InversePlane(LowAlloyRuptureTimes, LowAlloyRuptureTemperatures, LowAlloySr, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticASpecId)
                duration = Interpolate.InversePlane(AusteniticARuptureTimes, AusteniticARuptureTemperatures, AusteniticASr, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticBSpecId)
                duration = Interpolate.InversePlane(AusteniticBRuptureTimes, AusteniticBRuptureTemperatures, AusteniticBSr, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticCSpecId)
                duration = Interpolate.InversePlane(AusteniticCRuptureTimes, AusteniticCRuptureTemperatures, AusteniticCSr, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            return duration;
        }

        /// <summary>
        /// Forward Sr lookup by duration and temperature, scaled back by 1e6; when not
        /// extrapolating it passes None where GeSrDuration passes ConstantEnds.
        /// </summary>
        public double GeSrStress(double temperature, double duration, bool extrapolate)
        {
            double stress = 0.0;
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.None;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
                stress = Interpolate.Plane(LowAlloyRuptureTimes, LowAlloyRuptureTemperatures, LowAlloySr, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticASpecId)
                stress = Interpolate.Plane(AusteniticARuptureTimes, AusteniticARuptureTemperatures, AusteniticASr, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticBSpecId)
                stress = Interpolate.Plane(AusteniticBRuptureTimes, AusteniticBRuptureTemperatures, AusteniticBSr, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticCSpecId)
                stress = Interpolate.Plane(AusteniticCRuptureTimes, AusteniticCRuptureTemperatures, AusteniticCSr, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            return stress * 1e6;
        }

        /// <summary>
        /// The same inversion as GeSrDuration, on the St grids.
        /// </summary>
        public double GeStDuration(double temperature, double stress, bool extrapolate)
        {
            double duration = 0.0;
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.ConstantEnds;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
                duration = Interpolate.InversePlane(LowAlloyRuptureTimes, LowAlloyRuptureTemperatures, LowAlloySt, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticASpecId)
                duration = Interpolate.InversePlane(AusteniticARuptureTimes, AusteniticARuptureTemperatures, AusteniticASt, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticBSpecId)
                duration = Interpolate.InversePlane(AusteniticBRuptureTimes, AusteniticBRuptureTemperatures, AusteniticBSt, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticCSpecId)
                duration = Interpolate.InversePlane(AusteniticCRuptureTimes, AusteniticCRuptureTemperatures, AusteniticCSt, temperature, stress * 1e-6, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.None, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            return duration;
        }

        /// <summary>
        /// Forward St lookup, mirroring GeSrStress on the St grids.
        /// </summary>
        public double GeStStress(double temperature, double duration, bool extrapolate)
        {
            double stress = 0.0;
            Extrapolation long_extrapolation = extrapolate ? Extrapolation.LastSlopes : Extrapolation.None;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
                stress = Interpolate.Plane(LowAlloyRuptureTimes, LowAlloyRuptureTemperatures, LowAlloySt, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticASpecId)
                stress = Interpolate.Plane(AusteniticARuptureTimes, AusteniticARuptureTemperatures, AusteniticASt, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticBSpecId)
                stress = Interpolate.Plane(AusteniticBRuptureTimes, AusteniticBRuptureTemperatures, AusteniticBSt, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            else if (spec == AusteniticCSpecId)
                stress = Interpolate.Plane(AusteniticCRuptureTimes, AusteniticCRuptureTemperatures, AusteniticCSt, duration, temperature, Interpolation.Logarithmic, Interpolation.LogLinear, Extrapolation.ConstantEnds, long_extrapolation, Extrapolation.ConstantEnds, Extrapolation.None);
            return stress * 1e6;
        }

        /// <summary>
        /// Creep-limit duration for A and B, interpolated LogLinear over temperature; 0 for the
        /// other specifications.
        /// </summary>
        public double GetCreepDuration(double temperature)
        {
            double duration = 0.0;
            string spec = _Spec;
            if (spec == AusteniticASpecId)
            {
                duration = Interpolate.Curve(AusteniticACreepLimitTemperatures, AusteniticACreepLimitDurations, temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, false);
            }
            else if (spec == AusteniticBSpecId)
            {
                duration = Interpolate.Curve(AusteniticBCreepLimitTemperatures, AusteniticBCreepLimitDurations, temperature, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.None, false);
            }

            return duration;
        }

        /// <summary>
        /// Inverse of GetCreepDuration for A and B. Other specifications return the fixed
        /// CreepTemperature set by Spec: 375 for low alloy, 425 for C and 250 for martensitic.
        /// </summary>
        public double GetCreepTemperature(double duration)
        {
            string spec = _Spec;
            if (spec == AusteniticASpecId)
            {
                return Interpolate.InverseCurve(AusteniticACreepLimitTemperatures, AusteniticACreepLimitDurations, duration, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds);
            }
            if (spec == AusteniticBSpecId)
            {
                return Interpolate.InverseCurve(AusteniticBCreepLimitTemperatures, AusteniticBCreepLimitDurations, duration, Interpolation.LogLinear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds);
            }
            return CreepTemperature;
        }

        /// <summary>
        /// For low alloy, a base value comes from R: 0.8 up to R = 0.4, linear down to 0.5 at R =
        /// 1, then 0.5. That base is blended in temperature from its value at 375 to 0.5 at 550;
        /// for example R = 0.7 gives base 0.65, and at 462.5 Ks = 0.65 − 0.15 × 87.5/175 = 0.575.
        /// Austenitic specifications interpolate on R only, and others give 0.
        /// </summary>
        public double GetKs(double temperature, double R)
        {
            double Ks = 0.0, _delta, _ks1;
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                _delta = 0.5;
                if (R <= 0.4)
                {
                    _ks1 = 0.8;
                }
                else
                {
                    _ks1 = R < 1 ? 0.8 + (R - 0.4) * -0.30000000000000004 / 0.6 : 0.5;
                }
                Ks = temperature >= 550 ? _delta : temperature <= 375 ? _ks1 : _ks1 + ((temperature - 375) * (_delta - _ks1) / 175);
            }
            else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
            {
                Ks = Interpolate.Curve(KsRatios, KsValues, R, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false);
            }

            return Ks;
        }

        /// <summary>
        /// Piecewise in SR with three ranges per family, and the middle formula nearly meets the
        /// outer ones at the breaks. For low alloy, SR = 1 gives 1.1 − 1.15/4 = 0.8125, and SR = 4
        /// gives 0.98/4^0.72 ≈ 0.361 against 0.364 from the middle formula. Martensitic and
        /// unrecognised specifications give 0.
        /// </summary>
        public double GetEfficiency(double SR)
        {
            string spec = _Spec;
            if (spec == LowAlloySpecId)
            {
                if (SR <= 0.45)
                {
                    return 1;
                }
                else if (SR < 4)
                {
                    return 1.1 - 1.15 * Math.Pow(SR, 2) / Math.Pow(1 + SR, 2);
                }
                else
                {
                    return 0.98 / Math.Pow(SR, 0.72);
                }
            }
            else if (spec == AusteniticASpecId || spec == AusteniticBSpecId || spec == AusteniticCSpecId)
            {
                // Austenitic example: SR = 1 gives 1.093 − 0.926/4 = 0.8615, and at SR = 4 the
                // outer formula gives 0.5 against 0.50036 from the middle one.
                if (SR <= 0.46)
                {
                    return 1;
                }
                else if (SR < 4)
                {
                    return 1.093D - 0.926D * Math.Pow(SR, 2) / Math.Pow(1 + SR, 2);
                }
                else
                {
                    return 1 / Math.Sqrt(SR);
                }
            }
            return 0;
        }

        /// <summary>
        /// Newton iteration from the starting x, stopping when |f| ≤ tolerance; a start that
        /// already satisfies the tolerance is returned unchanged. More than 100 updates yields NaN.
        /// </summary>
        private double NewtonRaphson(Func<double, double> evaluator, Func<double, double> derivative, double x, double tolerance)
        {
            int i = 0;
            double f = evaluator(x);

            while (Math.Abs(f) > tolerance)
            {
                i++;
                if (i > 100) return Double.NaN; // DIVERGENCIA
                double fp = derivative(x);
                // Guard before dividing: a step f/fp that would overflow returns NaN; this also
                // catches fp = 0 with f nonzero, since double.MaxValue × 0 is 0.
                if (Math.Abs(f) > double.MaxValue * Math.Abs(fp)) return Double.NaN; // DIVERGENCIA
                x = x - f / fp;
                f = evaluator(x);
            }
            return x;
        }

        /// <summary>
        /// GetProperty has conductivity, expansion and diffusivity branches for each of the five
        /// specifications.
        /// </summary>
        public override bool DefinedThermalProperties() => true;

        /// <summary>
        /// Saves identity and Spec only; the scalar fields are not stored because assigning Spec on
        /// load regenerates them. Line is left out when it is −1.
        /// </summary>
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var properties = new Dictionary<string, object>();
            if (Line != -1) properties.Add(LineKey, Line);
            properties.Add(TypeKey, GetType().Name);
            properties.Add(NameKey, Name);
            properties.Add(DescriptionKey, Description);
            properties.Add(SpecKey, Spec);
            return properties;
        }
        /// <summary>
        /// Line is optional and defaults to −1, and its cast requires a boxed int. Name,
        /// Description and Spec are read through the indexer, which throws KeyNotFoundException
        /// when a key is absent. Spec goes through its setter, so SubType and the scalars are
        /// rebuilt, and an unrecognised value brings up the message box.
        /// </summary>
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {

            Line = aProperties.TryGetValue(LineKey, out object line) ? (int)line : -1;
            Name = (string)aProperties[NameKey];
            Description = (string)aProperties[DescriptionKey];
            Spec = (string)aProperties[SpecKey];
        }
    }
}
