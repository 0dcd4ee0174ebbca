/*
 * Holds a clamp's four force values and four per-level factors. It copies them between a key-value
 * dictionary and between unit systems, and computes load ratios from them. Serialization writes
 * only values that differ from the constructor defaults. SetProperties puts those same defaults
 * back for absent keys, so a round trip restores every property. CheckFixedClamp divides a
 * friction-based demand by 2 * Fa. CheckGuidedClamp measures a scaled load against an envelope
 * through (0, Fa), (Fbm, Fam) and (Fb, 0).
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class Clamp
    {
        #region member variables
        #endregion

        #region constructors
        // The defaults that SetProperties restores for absent keys: no name, no forces, factors 1.
        public Clamp()
        {
            Name = "";
            LevelBFactor = 1;
            LevelCFactor = 1;
            LevelDFactor = 1;
            LevelTFactor = 1;
        }

        /// <summary>
        /// Copies all nine properties; they are doubles and a string, so the copy shares no mutable
        /// state with aOther.
        /// </summary>
        public Clamp(Clamp aOther)
        {
            Name = aOther.Name;
            Fa = aOther.Fa;
            Fam = aOther.Fam;
            Fbm = aOther.Fbm;
            Fb = aOther.Fb;
            LevelBFactor = aOther.LevelBFactor;
            LevelCFactor = aOther.LevelCFactor;
            LevelDFactor = aOther.LevelDFactor;
            LevelTFactor = aOther.LevelTFactor;
        }
        #endregion
        #region properties
        public string Name { get; set; }
        public double Fa { get; set; }
        public double Fam { get; set; }
        public double Fbm { get; set; }
        public double Fb { get; set; }
        public double LevelBFactor { get; set; }
        public double LevelCFactor { get; set; }
        public double LevelDFactor { get; set; }
        public double LevelTFactor { get; set; }        
        #endregion
        #region public functions
        /// <summary>
        /// Only an exact zero Fb makes the clamp fixed.
        /// </summary>
        public bool IsFixedClamp() { return Fb == 0; }
        public void GetFaFbGraphPoints(out double aFa, out double aFam, out double aFbm, out double aFb)
        {
            aFa = Fa;
            aFam = Fam;
            aFbm = Fbm;
            aFb = Fb;
        }
        public double GetFs(string aLevel)
        {
            return Fa;
        }
        #endregion
        #region Serialization
        /// <summary>
        /// A key is added only when its value differs from the default (empty name, zero force,
        /// factor 1), so a default clamp yields an empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> aProperties = new Dictionary<string, object>();
            if (Name != "")
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(920), Name);
            if (Fa != 0)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(960), Fa);
            if (Fam != 0)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(964), Fam);
            if (Fbm != 0)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(968), Fbm);
            if (Fb != 0)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(972), Fb);
            if(LevelBFactor != 1)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(976), LevelBFactor);
            if (LevelCFactor != 1)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(980), LevelCFactor);
            if (LevelDFactor != 1)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(984), LevelDFactor);
            if (LevelTFactor != 1)
                aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(988), LevelTFactor);
            return aProperties;
        }
        /// <summary>
        /// Each absent key resets its property to the default, so no stale value survives a partial
        /// dictionary. Present values are unboxed directly: they must be boxed doubles (a string
        /// for the name), and a boxed int throws InvalidCastException.
        /// </summary>
        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            object aObject;
            Name = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(920), out aObject) ? (string)aObject : "";
            Fa = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(960), out aObject) ? (double)aObject : 0;
            Fam = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(964), out aObject) ? (double)aObject : 0;
            Fbm = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(968), out aObject) ? (double)aObject : 0;
            Fb = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(972), out aObject) ? (double)aObject : 0;
            LevelBFactor = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(976), out aObject) ? (double)aObject : 1;
            LevelCFactor = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(980), out aObject) ? (double)aObject : 1;
            LevelDFactor = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(984), out aObject) ? (double)aObject : 1;
            LevelTFactor = aProperties.TryGetValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(988), out aObject) ? (double)aObject : 1;
        }
        #endregion
        #region units
        /// <summary>
        /// Only the four forces are converted; the name and level factors stay as they are, and
        /// calling it twice converts twice.
        /// </summary>
        public void ConvertToMKS(UNITSYSTEM aUserUnits)
        {
            Units aUnits = new Units(aUserUnits);
            Fa = aUnits.ConvertToMKS(UNIT.Force, Fa);
            Fam = aUnits.ConvertToMKS(UNIT.Force, Fam);
            Fbm = aUnits.ConvertToMKS(UNIT.Force, Fbm);
            Fb = aUnits.ConvertToMKS(UNIT.Force, Fb);
        }
        public void ConvertFromMKS(UNITSYSTEM aUserUnits)
        {
            Units aUnits = new Units(aUserUnits);
            Fa = aUnits.ConvertFromMKS(UNIT.Force, Fa);
            Fam = aUnits.ConvertFromMKS(UNIT.Force, Fam);
            Fbm = aUnits.ConvertFromMKS(UNIT.Force, Fbm);
            Fb = aUnits.ConvertFromMKS(UNIT.Force, Fb);
        }
        #endregion
        #region calc
        /// <summary>
        /// When mu is zero or negative the result is infinite. Otherwise the resultant of fb and fc
        /// is divided by mu, a positive fa is added, and the sum is divided by 2 * Fa. Example: fb
        /// = 3, fc = 4, mu = 0.5 gives 10; fa = 2 makes 12; Fa = 6 gives 1.
        /// </summary>
        public double CheckFixedClamp(double fa, double fb, double fc, double mu)
        {
            double aGap;
            if (mu <= 0) return double.PositiveInfinity;
            aGap = Math.Sqrt(fb * fb + fc * fc) / mu;
            if (fa > 0)
                aGap += fa;
            return aGap / (2 * Fa);
        }
        public double CheckGuidedClamp(double fa, double fb, char level)
        {
            double aFsxy;
            // An unrecognized level character leaves the loads unscaled.
            if (level == 'B')
                aFsxy = LevelBFactor;
            else if (level == 'C')
                aFsxy = LevelCFactor;
            else if (level == 'D')
                aFsxy = LevelDFactor;
            else if (level == 'T')
                aFsxy = LevelTFactor;
            else
                aFsxy = 1.0;
            // A zero or negative fa counts as no axial load; fb's sign is dropped.
            double aTMFa = fa > 0 ? fa / aFsxy : 0;
            double aFXTM = Math.Abs(fb) / aFsxy;

            // A scaled axial load of at most 1 rates only the lateral load against Fb; a scaled
            // lateral load of at most 1 rates only the axial load against Fa.
            if (aTMFa <= 1)
                return aFXTM / Fb;
            if (aFXTM <= 1)
                return aTMFa / Fa;

            // Line one, aTMFa * x - aFXTM * y = 0, is the ray from the origin through the load
            // point (x lateral, y axial).
            double aA1 = aTMFa;
            double aB1 = -aFXTM;
            double aC1 = 0;
            double aA2, aB2, aC2;
            // The load's slope is compared with the corner (Fbm, Fam) to pick the crossed segment:
            // (0, Fa) to (Fbm, Fam), or (Fbm, Fam) to (Fb, 0).
            if (aTMFa / aFXTM >= Fam / Fbm)
            {
                aA2 = Fam - Fa;
                aB2 = -Fbm;
                aC2 = Fa * Fbm;
            }
            else
            {
                aA2 = Fam;
                aB2 = Fb - Fbm;
                aC2 = -Fb * Fam;
            }
            // Cramer's rule gives the crossing point. Example: Fa = 10, Fam = 8, Fbm = 6, Fb = 12,
            // axial 4, lateral 3: the slopes 4/3 and 8/6 tie, so the first segment is used. The
            // denominator is -30, X = 6, Y = 8.
            double aX = (aB1 * aC2 - aB2 * aC1) / (aA1 * aB2 - aA2 * aB1);
            double aY = (aC1 * aA2 - aC2 * aA1) / (aA1 * aB2 - aA2 * aB1);
            // This is the load's distance from the origin over the envelope's along the same ray;
            // in the example, sqrt(25 / 100) = 0.5.
            return Math.Sqrt((aTMFa * aTMFa + aFXTM * aFXTM) / (aX * aX + aY * aY));
        }
        #endregion
    }
}
