using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// The units of one unit system and the conversions between them and the MKS values the model
    /// stores (metre, kilogram, second, newton, pascal, radian, degree Celsius).
    /// Metric shows lengths in m, diameters and displacements in mm, forces in kN and stresses in
    /// MPa; USA shows feet, inches, kips and ksi; USA2 the same with pounds-force and psi; MKS and
    /// Custom show the stored values as they are. GetUnitMultiplier is the MKS value of one shown
    /// unit, so shown = MKS / multiplier (temperatures also take their offset).
    /// </summary>
    public class Units
    {
        const double IN = 0.0254, FT = 0.3048, LB = 0.45359237, LBF = 4.4482216152605, KIP = 1000.0 * LBF;
        const double PSI = 6894.7572931684, KSI = 1000.0 * PSI, DEG = Math.PI / 180.0, F = 5.0 / 9.0;
        const double BTU_H = 0.29307107017222;

        /// <summary>Label and multiplier of each quantity in Metric, USA and USA2.</summary>
        static readonly Dictionary<UNIT, (string, double, string, double, string, double)> Table =
            new Dictionary<UNIT, (string, double, string, double, string, double)>
        {
            { UNIT.Length, ("m", 1.0, "ft", FT, "ft", FT) },
            { UNIT.Diameter, ("mm", 0.001, "in", IN, "in", IN) },
            { UNIT.Area, ("cm²", 1e-4, "in²", IN * IN, "in²", IN * IN) },
            { UNIT.Inertia, ("cm⁴", 1e-8, "in⁴", Math.Pow(IN, 4), "in⁴", Math.Pow(IN, 4)) },
            { UNIT.Angle, ("°", DEG, "°", DEG, "°", DEG) },
            { UNIT.Displacement, ("mm", 0.001, "in", IN, "in", IN) },
            { UNIT.Rotation, ("°", DEG, "°", DEG, "°", DEG) },
            { UNIT.Mass, ("kg", 1.0, "lb", LB, "lb", LB) },
            { UNIT.LinearMass, ("kg/m", 1.0, "lb/ft", LB / FT, "lb/ft", LB / FT) },
            { UNIT.Density, ("kg/m³", 1.0, "lb/ft³", LB / (FT * FT * FT), "lb/ft³", LB / (FT * FT * FT)) },
            { UNIT.RotationInertia, ("kg.m²", 1.0, "lb.ft²", LB * FT * FT, "lb.ft²", LB * FT * FT) },
            { UNIT.Force, ("kN", 1000.0, "kip", KIP, "lbf", LBF) },
            { UNIT.Moment, ("kN.m", 1000.0, "kip.ft", KIP * FT, "lbf.ft", LBF * FT) },
            { UNIT.LinearForce, ("kN/m", 1000.0, "kip/ft", KIP / FT, "lbf/ft", LBF / FT) },
            { UNIT.SurficialForce, ("kN/m²", 1000.0, "kip/ft²", KIP / (FT * FT), "lbf/ft²", LBF / (FT * FT)) },
            { UNIT.Pressure, ("bar", 1e5, "psi", PSI, "psi", PSI) },
            { UNIT.Stress, ("MPa", 1e6, "ksi", KSI, "psi", PSI) },
            { UNIT.YoungModulus, ("MPa", 1e6, "ksi", KSI, "psi", PSI) },
            { UNIT.TranslationStiffness, ("kN/mm", 1e6, "kip/in", KIP / IN, "lbf/in", LBF / IN) },
            { UNIT.RotationStiffness, ("kN.m/rad", 1000.0, "kip.ft/rad", KIP * FT, "lbf.ft/rad", LBF * FT) },
            { UNIT.TranRotStiffness, ("kN/rad", 1000.0, "kip/rad", KIP, "lbf/rad", LBF) },
            { UNIT.Temperature, ("°C", 1.0, "°F", F, "°F", F) },
            { UNIT.TemperatureGradient, ("°C/m", 1.0, "°F/ft", F / FT, "°F/ft", F / FT) },
            { UNIT.LinearThermalExpansion, ("mm/m", 0.001, "in/100ft", IN / (100.0 * FT), "in/100ft", IN / (100.0 * FT)) },
            { UNIT.ThermalExpansionCoefficient, ("1/°C", 1.0, "1/°F", 1.0 / F, "1/°F", 1.0 / F) },
            { UNIT.Acceleration, ("m/s²", 1.0, "ft/s²", FT, "ft/s²", FT) },
            { UNIT.Time, ("s", 1.0, "s", 1.0, "s", 1.0) },
            { UNIT.FlowRate, ("kg/s", 1.0, "lb/s", LB, "lb/s", LB) },
            { UNIT.FilmCoefficient, ("W/m².°C", 1.0, "BTU/h.ft².°F", BTU_H / (FT * FT * F), "BTU/h.ft².°F", BTU_H / (FT * FT * F)) },
            { UNIT.ThermalConductivity, ("W/m.°C", 1.0, "BTU/h.ft.°F", BTU_H / (FT * F), "BTU/h.ft.°F", BTU_H / (FT * F)) },
            { UNIT.ThermalDiffusivity, ("m²/s", 1.0, "ft²/h", FT * FT / 3600.0, "ft²/h", FT * FT / 3600.0) },
            { UNIT.SectionArea, ("cm²", 1e-4, "in²", IN * IN, "in²", IN * IN) },
            { UNIT.SectionInertia, ("cm⁴", 1e-8, "in⁴", Math.Pow(IN, 4), "in⁴", Math.Pow(IN, 4)) },
            { UNIT.SectionModulus, ("cm³", 1e-6, "in³", Math.Pow(IN, 3), "in³", Math.Pow(IN, 3)) },
            { UNIT.SectionWarping, ("cm⁶", 1e-12, "in⁶", Math.Pow(IN, 6), "in⁶", Math.Pow(IN, 6)) },
            { UNIT.TranslationFlexibility, ("mm/kN", 1e-6, "in/kip", IN / KIP, "in/lbf", IN / LBF) },
            { UNIT.LinearFrictionForce, ("kN/m", 1000.0, "kip/ft", KIP / FT, "lbf/ft", LBF / FT) },
            { UNIT.Duration, ("h", 3600.0, "h", 3600.0, "h", 3600.0) },
            { UNIT.RDisplacement, ("mm", 0.001, "in", IN, "in", IN) },
            { UNIT.RRotation, ("°", DEG, "°", DEG, "°", DEG) },
            { UNIT.RAcceleration, ("m/s²", 1.0, "ft/s²", FT, "ft/s²", FT) },
            { UNIT.RForce, ("kN", 1000.0, "kip", KIP, "lbf", LBF) },
            { UNIT.RMoment, ("kN.m", 1000.0, "kip.ft", KIP * FT, "lbf.ft", LBF * FT) },
            { UNIT.RStress, ("MPa", 1e6, "ksi", KSI, "psi", PSI) },
            { UNIT.RMass, ("kg", 1.0, "lb", LB, "lb", LB) },
            { UNIT.RStrain, ("", 1.0, "", 1.0, "", 1.0) },
            { UNIT.Dimensionless, ("", 1.0, "", 1.0, "", 1.0) }
        };

        /// <summary>Labels of the stored (MKS) units, shown by the MKS and Custom systems.</summary>
        static readonly Dictionary<UNIT, string> MksLabels = new Dictionary<UNIT, string>
        {
            { UNIT.Length, "m" }, { UNIT.Diameter, "m" }, { UNIT.Area, "m²" }, { UNIT.Inertia, "m⁴" },
            { UNIT.Angle, "rad" }, { UNIT.Displacement, "m" }, { UNIT.Rotation, "rad" }, { UNIT.Mass, "kg" },
            { UNIT.LinearMass, "kg/m" }, { UNIT.Density, "kg/m³" }, { UNIT.RotationInertia, "kg.m²" },
            { UNIT.Force, "N" }, { UNIT.Moment, "N.m" }, { UNIT.LinearForce, "N/m" }, { UNIT.SurficialForce, "N/m²" },
            { UNIT.Pressure, "Pa" }, { UNIT.Stress, "Pa" }, { UNIT.YoungModulus, "Pa" },
            { UNIT.TranslationStiffness, "N/m" }, { UNIT.RotationStiffness, "N.m/rad" }, { UNIT.TranRotStiffness, "N/rad" },
            { UNIT.Temperature, "°C" }, { UNIT.TemperatureGradient, "°C/m" }, { UNIT.LinearThermalExpansion, "m/m" },
            { UNIT.ThermalExpansionCoefficient, "1/°C" }, { UNIT.Acceleration, "m/s²" }, { UNIT.Time, "s" },
            { UNIT.FlowRate, "kg/s" }, { UNIT.FilmCoefficient, "W/m².°C" }, { UNIT.ThermalConductivity, "W/m.°C" },
            { UNIT.ThermalDiffusivity, "m²/s" }, { UNIT.SectionArea, "m²" }, { UNIT.SectionInertia, "m⁴" },
            { UNIT.SectionModulus, "m³" }, { UNIT.SectionWarping, "m⁶" }, { UNIT.TranslationFlexibility, "m/N" },
            { UNIT.LinearFrictionForce, "N/m" }, { UNIT.Duration, "s" }, { UNIT.RDisplacement, "m" },
            { UNIT.RRotation, "rad" }, { UNIT.RAcceleration, "m/s²" }, { UNIT.RForce, "N" }, { UNIT.RMoment, "N.m" },
            { UNIT.RStress, "Pa" }, { UNIT.RMass, "kg" }
        };

        public UNITSYSTEM UnitSystem;

        public Units(UNITSYSTEM aUnitSystem)
        {
            UnitSystem = aUnitSystem;
        }

        bool IsFahrenheit => UnitSystem == UNITSYSTEM.USA || UnitSystem == UNITSYSTEM.USA2;

        /// <summary>MKS value of one shown unit of aUnit; 1 for a quantity shown as stored.</summary>
        public double GetUnitMultiplier(UNIT aUnit)
        {
            if (!Table.TryGetValue(Canonical(aUnit), out var entry))
                return 1.0;
            switch (UnitSystem)
            {
                case UNITSYSTEM.Metric: return entry.Item2;
                case UNITSYSTEM.USA: return entry.Item4;
                case UNITSYSTEM.USA2: return entry.Item6;
                default: return 1.0;
            }
        }

        public string GetUnitLabel(UNIT aUnit)
        {
            string label;
            switch (UnitSystem)
            {
                case UNITSYSTEM.Metric:
                case UNITSYSTEM.USA:
                case UNITSYSTEM.USA2:
                    if (!Table.TryGetValue(Canonical(aUnit), out var entry))
                        return "";
                    return UnitSystem == UNITSYSTEM.Metric ? entry.Item1 : UnitSystem == UNITSYSTEM.USA ? entry.Item3 : entry.Item5;
                default:
                    return MksLabels.TryGetValue(Canonical(aUnit), out label) ? label : "";
            }
        }

        /// <summary>The unit label padded to aWidth characters, for report column titles.</summary>
        public string GetUnitLabel(UNIT aUnit, int aWidth)
        {
            return GetUnitLabel(aUnit).PadRight(aWidth);
        }

        /// <summary>
        /// The quantity of the table that aUnit names: itself, or the member of the same name
        /// written in other letter case or with underscores (LENGTH, LINEAR_MASS).
        /// </summary>
        static UNIT Canonical(UNIT aUnit)
        {
            if (Table.ContainsKey(aUnit))
                return aUnit;
            string name = (Enum.GetName(typeof(UNIT), aUnit) ?? "").Replace("_", "");
            foreach (UNIT unit in Table.Keys)
            {
                if (string.Equals(unit.ToString(), name, StringComparison.OrdinalIgnoreCase))
                    return unit;
            }
            return aUnit;
        }

        public double ConvertFromMKS(UNIT aUnit, double aValue)
        {
            if (Canonical(aUnit) == UNIT.Temperature)
                return ConvertTemperatureFromMKS(aValue);
            return aValue / GetUnitMultiplier(aUnit);
        }

        public double ConvertToMKS(UNIT aUnit, double aValue)
        {
            if (Canonical(aUnit) == UNIT.Temperature)
                return ConvertTemperatureToMKS(aValue);
            return aValue * GetUnitMultiplier(aUnit);
        }

        /// <summary>Converts a typed value; text that is not a number counts as 0.</summary>
        public double ConvertToMKS(UNIT aUnit, string aText)
        {
            return ConvertToMKS(aUnit, ParseValue(aText));
        }

        /// <summary>
        /// The shown value as text, rounded to aDigits decimals (at most 15), followed by the unit
        /// label when aWithLabel is set.
        /// </summary>
        public string ConvertFromMKSToString(UNIT aUnit, double aValue, int aDigits = 20, bool aWithLabel = false)
        {
            string text = FormatValue(ConvertFromMKS(aUnit, aValue), aDigits);
            return aWithLabel ? text + " " + GetUnitLabel(aUnit) : text;
        }

        public double ConvertTemperatureFromMKS(double aCelsius)
        {
            return IsFahrenheit ? aCelsius * 9.0 / 5.0 + 32.0 : aCelsius;
        }

        public double ConvertTemperatureToMKS(double aTemperature)
        {
            return IsFahrenheit ? (aTemperature - 32.0) * 5.0 / 9.0 : aTemperature;
        }

        public double ConvertTemperatureToMKS(string aText)
        {
            return ConvertTemperatureToMKS(ParseValue(aText));
        }

        public string ConvertTemperatureFromMKSToString(double aCelsius, int aDigits = 20)
        {
            return FormatValue(ConvertTemperatureFromMKS(aCelsius), aDigits);
        }

        /// <summary>Converts a value given in aFromUnits into this unit system.</summary>
        public double ConvertFrom(Units aFromUnits, UNIT aUnit, double aValue)
        {
            return ConvertFromMKS(aUnit, aFromUnits.ConvertToMKS(aUnit, aValue));
        }

        /// <summary>Converts a temperature given in aFromUnits into this unit system.</summary>
        public double ConvertTemperatureFrom(Units aFromUnits, double aTemperature)
        {
            return ConvertTemperatureFromMKS(aFromUnits.ConvertTemperatureToMKS(aTemperature));
        }

        /// <summary>Factor that turns a value in aFromUnits into this unit system.</summary>
        public double GetConversionFactorFrom(Units aFromUnits, UNIT aUnit)
        {
            return aFromUnits.GetUnitMultiplier(aUnit) / GetUnitMultiplier(aUnit);
        }

        static double ParseValue(string aText)
        {
            if (string.IsNullOrWhiteSpace(aText))
                return 0.0;
            string text = aText.Trim();
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value)
                || double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return 0.0;
        }

        static string FormatValue(double aValue, int aDigits)
        {
            double rounded = Math.Round(aValue, Math.Max(0, Math.Min(aDigits, 15)));
            return rounded.ToString("0.###############", CultureInfo.CurrentCulture);
        }
    }
}
