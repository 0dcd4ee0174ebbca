using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Helper class for connection types, hiding the multilanguage nature sitting in AsScript. 
    /// </summary>
    public static class ConnectionHelper
    {
        #region List of text methods

        /// <summary>
        /// Get all the connection types that make sense, depending on the material family. 
        /// </summary>
        /// <param name="Application">Required so it can grab the translations, but can be null for the active user language</param>
        /// <param name="aMaterialFamily">The selected material type</param>
        /// <param name="aAllPossibilities">Allows the full list to be returned irrespective of material</param>
        /// <returns>List of connection types</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetConnectionTypeTexts(IObdanixApplication Application, MaterialFamily aMaterialFamily, bool aAllPossibilities = false)
        {
            // Stays null when PrepareIssuer(1712) returns true, so callers can get null here
            // rather than an empty list.
            List<string> texts = null;
            if (!AnnotationInterpreter.PrepareIssuer(1712))
            {
                texts = new List<string>();
                // A family with no case here, such as one not listed, yields an empty list rather
                // than null.
                switch (aMaterialFamily)
                {
                    case MaterialFamily.Steel:
                    case MaterialFamily.RCCMRx:
                        // The full list is a superset of the restricted one below, so it answers
                        // "could this type ever be valid" for the steel families rather than
                        // "should it be offered".
                        if (aAllPossibilities)
                        {
                            texts.Add(GetConnectionTypeString(Application, JointType.None));
                            texts.Add(GetConnectionTypeString(Application, JointType.ButtWeldFlush));
                            texts.Add(GetConnectionTypeString(Application, JointType.ButtWeldAsWelded));
                            texts.Add(GetConnectionTypeString(Application, JointType.FilletWeld));
                            texts.Add(GetConnectionTypeString(Application, JointType.CappedEnd));
                            texts.Add(GetConnectionTypeString(Application, JointType.FullFilletWeld));
                            texts.Add(GetConnectionTypeString(Application, JointType.TaperedFlush));
                            texts.Add(GetConnectionTypeString(Application, JointType.TaperedAsWelded));
                            texts.Add(GetConnectionTypeString(Application, JointType.Threaded));
                            texts.Add(GetConnectionTypeString(Application, JointType.Brazed));
                            texts.Add(GetConnectionTypeString(Application, JointType.OneThirdSlopeFlush));
                            texts.Add(GetConnectionTypeString(Application, JointType.OneThirdSlopeAsWelded));
                            texts.Add(GetConnectionTypeString(Application, JointType.LapFlange));
                            texts.Add(GetConnectionTypeString(Application, JointType.DoubleWeldSlipOnFlange));
                            texts.Add(GetConnectionTypeString(Application, JointType.SingleWeldSlipOnFlange));
                            break;
                        }
                        // This shorter list is what steel and RCCMRx offer by default; CappedEnd,
                        // the tapered, one-third slope and flange types only appear when
                        // aAllPossibilities is set.
                        texts.Add(GetConnectionTypeString(Application, JointType.None));
                        texts.Add(GetConnectionTypeString(Application, JointType.ButtWeldFlush));
                        texts.Add(GetConnectionTypeString(Application, JointType.ButtWeldAsWelded));
                        texts.Add(GetConnectionTypeString(Application, JointType.FilletWeld));
                        texts.Add(GetConnectionTypeString(Application, JointType.FullFilletWeld));
                        texts.Add(GetConnectionTypeString(Application, JointType.Threaded));
                        texts.Add(GetConnectionTypeString(Application, JointType.Brazed));
                        break;
                    // For the composite and HDPE families aAllPossibilities has no effect, so
                    // their full and default lists are the same.
                    case MaterialFamily.Composite:
                        texts.Add(GetConnectionTypeString(Application, JointType.None));
                        texts.Add(GetConnectionTypeString(Application, JointType.AdhesiveBonded));
                        texts.Add(GetConnectionTypeString(Application, JointType.AdhesiveBondedWithOverlay));
                        texts.Add(GetConnectionTypeString(Application, JointType.GasketWithOverlay));
                        texts.Add(GetConnectionTypeString(Application, JointType.ButtAndStrap));
                        break;
                    case MaterialFamily.HDPE:
                        texts.Add(GetConnectionTypeString(Application, JointType.None));
                        texts.Add(GetConnectionTypeString(Application, JointType.ConcentricFabricatedReducer));
                        texts.Add(GetConnectionTypeString(Application, JointType.ThrustCollar));
                        texts.Add(GetConnectionTypeString(Application, JointType.ElectrofusionCoupling));
                        texts.Add(GetConnectionTypeString(Application, JointType.HDPEBoltedFlange));
                        break;
                }
            }
            return texts;
        }

        /// <summary>
        /// The display string for a given connection type.
        /// This table takes the base english and returns the correct language string 
        /// </summary>
        /// <param name="Application">Application context for multilanugage:</param>
        /// <param name="aType">Connection type of interest</param>
        /// <returns>String to display</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetConnectionTypeString(IObdanixApplication Application, JointType aType)
        {
            string text = null;
            // When this returns true the method gives null for every joint type, which
            // GetConnectionTypeFromString then compares against aValue.
            if (AnnotationInterpreter.PrepareIssuer(1716))
            {
                return text;
            }
            // Default text is the same as for None, so an enum value with no case below still gets
            // a display string instead of null.
            text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6780));
            switch (aType)
            {
                case JointType.None:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6780));
                    break;
                case JointType.ButtWeldFlush:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6784));
                    break;
                case JointType.ButtWeldAsWelded:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6788));
                    break;
                case JointType.FilletWeld:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6792));
                    break;
                case JointType.CappedEnd:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6796));
                    break;
                case JointType.FullFilletWeld:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6800));
                    break;
                case JointType.TaperedFlush:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6804));
                    break;
                case JointType.TaperedAsWelded:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6808));
                    break;
                case JointType.Threaded:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6812));
                    break;
                case JointType.Brazed:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6816));
                    break;
                case JointType.OneThirdSlopeFlush:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6820));
                    break;
                case JointType.OneThirdSlopeAsWelded:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6824));
                    break;
                case JointType.LapFlange:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6828));
                    break;
                case JointType.DoubleWeldSlipOnFlange:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6832));
                    break;
                case JointType.SingleWeldSlipOnFlange:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6836));
                    break;
                case JointType.AdhesiveBonded:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6840));
                    break;
                case JointType.AdhesiveBondedWithOverlay:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6844));
                    break;
                case JointType.GasketWithOverlay:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6848));
                    break;
                case JointType.ButtAndStrap:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6852));
                    break;
                case JointType.ConcentricFabricatedReducer:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6856));
                    break;
                case JointType.ThrustCollar:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6860));
                    break;
                case JointType.ElectrofusionCoupling:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6864));
                    break;
                case JointType.HDPEBoltedFlange:
                    text = Application.GetTranslated(AnnotationInterpreter.HiddenString(6868));
                    break;
            }
            return text;
        }

        /// <summary>
        /// Take the display string, and return the corresponding joint type. 
        /// </summary>
        /// <param name="Application">Application context for the language</param>
        /// <param name="aValue">String to convert to a joint type</param>
        /// <returns>Corresponding joint type, or None if not recognised</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JointType GetConnectionTypeFromString(IObdanixApplication Application, string aValue)
        {
            // Walks every enum value in declaration order and returns the first whose translated
            // text matches exactly, so two types translating to the same text resolve to the
            // earlier one.
            JointType[] values = (JointType[])Enum.GetValues(typeof(JointType));
            for (int index = 0; index < values.Length; index++)
            {
                JointType value = values[index];
                // The match is ordinal and case sensitive against the current translation, so text
                // saved under another language falls through to None.
                if (GetConnectionTypeString(Application, value) == aValue)
                {
                    return value;
                }
            }
            // An unrecognised string and the None text both give None, so the caller cannot tell
            // them apart.
            return JointType.None;
        }
        #endregion

        #region lookup tables

        /// <summary>
        /// Validation check for a connection type
        /// </summary>
        /// <param name="Application">App to use multilanguage during the list look up</param>
        /// <param name="aJointType">Connection type to check</param>
        /// <param name="aMaterialFamily">Material family</param>
        /// <returns>If compatible</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConnectionTypeCompatible(IObdanixApplication Application, JointType aJointType, MaterialFamily aMaterialFamily)
        {
            // Compatibility is decided by comparing display text rather than enum values, so it
            // depends on every joint type having a distinct translation.
            string text = GetConnectionTypeString(Application, aJointType);
            // The full list is requested so that types only offered under aAllPossibilities still
            // count as compatible; a null list here throws on Contains.
            var texts = GetConnectionTypeTexts(Application, aMaterialFamily, true);
            return texts.Contains(text);
        }

        /// <summary>
        /// Get the index of a given connection type. 
        /// </summary>
        /// <param name="aJointType">Connection type</param>
        /// <returns>Index of that joint type</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetConnectionTypeIndex(JointType aJointType)
        {
            // Position in the enum declaration order, not the numeric value; for example the third
            // declared member gives 2 even if its value is 10. Returns -1 only if aJointType is
            // not a defined member.
            return Array.IndexOf(Enum.GetValues(aJointType.GetType()), aJointType);
        }

        /// <summary>
        /// DIrect access to the number of connection types
        /// </summary>
        /// <returns>Count of JointType enum</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetConnectionTypeCount()
        {
            var values = (JointType[])Enum.GetValues(typeof(JointType));
            // Includes None, so it is one more than the number of real joint types.
            return values.Length;
        }
        #endregion

        #region Rule checks

        /// <summary>
        /// Validation check: Mismatched nominals are not always reasonable... for instance, for a flat fronted weld.
        /// </summary>
        /// <param name="aJointType">Joint type for checking</param>
        /// <param name="aMaterialFamily">Material family for checking</param>
        /// <returns>True if the tmax/tmin combination is allowed, which means they want the button to show</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMismatchEnabled(JointType aJointType, MaterialFamily aMaterialFamily)
        {
            // Only as-welded and capped-end types allow differing thicknesses; the flush variants
            // of the same joints are excluded.
            switch (aMaterialFamily)
            {
                case MaterialFamily.Steel:
                case MaterialFamily.RCCMRx:
                    return aJointType == JointType.ButtWeldAsWelded
                        || aJointType == JointType.CappedEnd
                        || aJointType == JointType.TaperedAsWelded
                        || aJointType == JointType.OneThirdSlopeAsWelded;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selective enabling/disabling logic. 
        /// </summary>
        /// <param name="aJointType">Joint type of interest</param>
        /// <param name="aMaterialType">Material of interest</param>
        /// <returns>If that combination lets us display the mismatch handles or button</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMismatchEnabled(JointType aJointType, MaterialType aMaterialType)
        {
            // Keep this material list in step with the MaterialFamily overload above, which treats
            // the same steel grades as the Steel family.
            switch (aMaterialType)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.LowAlloySteel:
                case MaterialType.MartensiticSteel:
                case MaterialType.AusteniticSteel:
                case MaterialType.NickelChromeSteel:
                case MaterialType.NickelCopperSteel:
                case MaterialType.RCCMRx:
                    return aJointType == JointType.ButtWeldAsWelded
                        || aJointType == JointType.CappedEnd
                        || aJointType == JointType.TaperedAsWelded
                        || aJointType == JointType.OneThirdSlopeAsWelded;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selective enabling/disabling logic for the fillet table
        /// </summary>
        /// <param name="aJointType">Joint type of interest</param>
        /// <param name="aMaterialFamily">Material family to test against</param>
        /// <returns>Validation check</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFilletEnabled(JointType aJointType, MaterialFamily aMaterialFamily)
        {
            // Only the two fillet weld types qualify, and only for steel families; composite and
            // HDPE never show the fillet table.
            switch (aMaterialFamily)
            {
                case MaterialFamily.Steel:
                case MaterialFamily.RCCMRx:
                    return aJointType == JointType.FilletWeld || aJointType == JointType.FullFilletWeld;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selective enabling/disabling logic for the fillet table
        /// </summary>
        /// <param name="aJointType">Joint type of interest</param>
        /// <param name="aMaterialType">Material type to test against</param>
        /// <returns>Validation result</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFilletEnabled(JointType aJointType, MaterialType aMaterialType)
        {
            switch (aMaterialType)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.LowAlloySteel:
                case MaterialType.MartensiticSteel:
                case MaterialType.AusteniticSteel:
                case MaterialType.NickelChromeSteel:
                case MaterialType.NickelCopperSteel:
                case MaterialType.RCCMRx:
                    return aJointType == JointType.FilletWeld || aJointType == JointType.FullFilletWeld;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tmax nominal is allowed for a minority of connection types
        /// </summary>
        /// <param name="aJointType">Joint type of interest</param>
        /// <param name="aMaterialFamily">Family of material to test against</param>
        /// <returns>validation method</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTMaxEnabled(JointType aJointType, MaterialFamily aMaterialFamily)
        {
            // HDPE is allowed here through ThrustCollar, unlike the mismatch and fillet checks,
            // which are steel-only.
            switch (aMaterialFamily)
            {
                case MaterialFamily.Steel:
                case MaterialFamily.RCCMRx:
                    return aJointType == JointType.OneThirdSlopeFlush || aJointType == JointType.OneThirdSlopeAsWelded;
                case MaterialFamily.HDPE:
                    return aJointType == JointType.ThrustCollar;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tmax nominal is allowed for a minority of connection types
        /// </summary>
        /// <param name="aJointType">Joint type of interest</param>
        /// <param name="aMaterialType">Family of material to test against</param>
        /// <returns>Validation method</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTMaxEnabled(JointType aJointType, MaterialType aMaterialType)
        {
            // Must agree with the MaterialFamily overload: the steel grades map to the one-third
            // slope types and HDPE to ThrustCollar.
            switch (aMaterialType)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.LowAlloySteel:
                case MaterialType.MartensiticSteel:
                case MaterialType.AusteniticSteel:
                case MaterialType.NickelChromeSteel:
                case MaterialType.NickelCopperSteel:
                case MaterialType.RCCMRx:
                    return aJointType == JointType.OneThirdSlopeFlush || aJointType == JointType.OneThirdSlopeAsWelded;
                case MaterialType.HDPE:
                    return aJointType == JointType.ThrustCollar;
                default:
                    return false;
            }
        }
        #endregion
        internal static bool LogoutResolver() { return true; }
        internal static bool ReflectResolver() { return false; }
    }
}
