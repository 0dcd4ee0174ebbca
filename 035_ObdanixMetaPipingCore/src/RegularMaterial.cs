/*
 * Holds a material's property table, keyed by temperature in a sorted list whose rows map property
 * IDs to numbers, plus an optional fatigue curve and the FC integer. GetProperty reads the table
 * by linear interpolation between the rows around the requested temperature, and handles the
 * expansion coefficients through ThermalExpansionOption and RefTemperature from the base class.
 * SetProperty and SetProperties fill the table, and the Model-based GetProperties and
 * SetProperties turn it into flat rows and back. Equal, EqualProperties and EqualFatigueCurve
 * compare two materials with a 1e-09 tolerance, and DeepClone copies the collections so a clone
 * can be edited on its own.
 */
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public class RegularMaterial : Material
    {
        public RegularMaterial()
        {
        }

        public RegularMaterial(int line)
            : base(line)
        {
        }

        /// <summary>
        /// Rows are sorted ascending by temperature, and GetProperty relies on that order to find
        /// the rows on either side of a temperature.
        /// </summary>
        SortedList<double, Dictionary<string, double>> _properties = new SortedList<double, Dictionary<string, double>>();
        public SortedList<double, Dictionary<string, double>> Properties
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return _properties; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { _properties = value; }
        }

		/// <summary>
		/// Null means the material has no curve, and saving, comparing and cloning all check for
		/// that.
		/// </summary>
		SortedList<double, double> _fatigueCurve;
		public SortedList<double, double> FatigueCurve
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return _fatigueCurve; }
			[MethodImpl(MethodImplOptions.NoInlining)] set { _fatigueCurve = value; }
		}

		/// <summary>
		/// Saved only when nonzero, and reset to 0 when it is missing on load.
		/// </summary>
		public int FC;

		public int NbTemperatures
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return Properties.Count; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetPropertyTemperature(int i)
        {
            // Index 0 is the lowest temperature, and an index outside 0..NbTemperatures-1 throws.
            return Properties.Keys[i];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, double> GetPropertyDictionary(int i)
        {
            return Properties.Values[i];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperty(string propID, double value, double temperature, double duration = 0)
        {
            // A nonzero duration only shows a message, and the value is still stored in the
            // temperature table below.
            if (duration != 0)
                MessageBox.Show("Temperature dependent properties array cannot be set for creep curves");

            Dictionary<string, double> propDict;
            // A temperature not yet in the table gets a new empty row, so several properties set
            // at one temperature share that row.
            if (!Properties.TryGetValue(temperature, out propDict))
            {
                propDict = new Dictionary<string, double>();
                Properties[temperature] = propDict;
            }
            // An existing property ID shows a message, but the next line still overwrites it.
            if (propDict.ContainsKey(propID))
                MessageBox.Show("Properties cannot initialized since it is not recognized");
            propDict[propID] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, double> propDict, double temperature, double duration = 0)
        {
            // The caller's dictionary itself becomes the row, not a copy, and after the message it
            // replaces any row already at this temperature.
            if (Properties.ContainsKey(temperature))
                MessageBox.Show("Temperature Rates already defined");
            Properties[temperature] = propDict;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedList<double, Dictionary<string, double>> GetProperties()
        {
            return Properties;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override double GetProperty(string propID, double temperature, double duration = 0)
        {
            string propertyID = propID;
            // AlphaA is read from the AlphaM column, and with ThermalExpansionOption 0 it has no
            // value.
            if (propID == "AlphaA")
            {
                if (ThermalExpansionOption == 0)
                    return double.NaN;
                propertyID = "AlphaM";
            }

            // With option 1, requested AlphaM values become v * (t - RefTemperature) before
            // interpolation, but AlphaA values do not, because propID still holds AlphaA.
            bool meanCoefficient = propID == "AlphaM" && ThermalExpansionOption == 1;
            double t1 = double.NaN, t2 = double.NaN;
            double v1 = 0, v2 = 0;
            for (int i = 0; i < Properties.Count; i++)
            {
                double t = Properties.Keys[i];
                double v;
                // Rows without the property are skipped, and so are zero values of any property
                // except AlphaM, so neither acts as an interpolation point.
                if (!Properties.Values[i].TryGetValue(propertyID, out v))
                    continue;
                if (v == 0 && propertyID != "AlphaM")
                    continue;
                if (meanCoefficient)
                    v *= t - RefTemperature;
                // The last row at or below the temperature ends up in t1/v1, and the first row
                // above it goes into t2/v2 and ends the scan.
                if (t <= temperature)
                {
                    t1 = t;
                    v1 = v;
                }
                else
                {
                    t2 = t;
                    v2 = v;
                    break;
                }
            }

            // Outside the table the nearest end value is used, and with no usable row the result
            // is NaN. For example, rows 100 -> 10 and 200 -> 20 give 15 at 150, 10 at 50 and 20 at
            // 250.
            double propertyValue;
            if (double.IsNaN(t1))
            {
                if (double.IsNaN(t2))
                    return double.NaN;
                propertyValue = v2;
            }
            else if (double.IsNaN(t2))
                propertyValue = v1;
            else
                propertyValue = v1 + (v2 - v1) * (temperature - t1) / (t2 - t1);

            // With option 2 the interpolated AlphaM is scaled after interpolation, so 15 at 150
            // with RefTemperature 20 gives 15 * 130 = 1950.
            if (propID == "AlphaM" && ThermalExpansionOption == 2)
                propertyValue *= temperature - RefTemperature;
            return propertyValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DefinedThermalProperties()
        {
            // Returns true as soon as any row holds a nonzero Elongation, and an empty table
            // returns false.
            for (int i = 0; i < Properties.Count; i++)
            {
                if (Properties.Values[i].TryGetValue("Elongation", out var v))
                {
                    if (v != 0)
                        return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> savedProperties = base.GetProperties(aModel);

            // Each row is flattened into one dictionary, with its temperature stored under
            // Temperature next to the property values.
            List<Dictionary<string, double>> rows = new List<Dictionary<string, double>>();
            for (int i = 0; i < Properties.Count; i++)
            {
                Dictionary<string, double> row = new Dictionary<string, double>();
                row["Temperature"] = Properties.Keys[i];
                foreach (KeyValuePair<string, double> kvp in Properties.Values[i])
                    row[kvp.Key] = kvp.Value;
                rows.Add(row);
            }
            savedProperties.Add("Values", rows);
			// FatigueCurve and FC are written only when set, which matches the defaults that
			// loading applies when the entries are missing.
			if (FatigueCurve != null)
                savedProperties.Add("FatigueCurve", FatigueCurve);
			if (FC != 0)
                savedProperties.Add("FC", FC);
			return savedProperties;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
			base.SetProperties(aProperties, aModel, aVersion);

            // Loading replaces the whole table. The Values entry must be a list of dictionaries
            // holding boxed doubles, or the casts throw.
            Properties.Clear();
            foreach (Dictionary<string, object> row in (List<object>)aProperties["Values"])
            {
                double temperature = 0.0;
                Dictionary<string, double> propDict = new Dictionary<string, double>();
                foreach (KeyValuePair<string, object> pair in row)
                {
                    if (pair.Key == "Temperature")
                        temperature = (double)pair.Value;
                    else
                        propDict[pair.Key] = (double)pair.Value;
                }
                // Add throws when two rows carry the same temperature, and a row without
                // Temperature is stored at 0.0.
                Properties.Add(temperature, propDict);
            }
			// The curve is reset first, so a loaded material without a curve keeps none from
			// before.
			FatigueCurve = null;
			if (aProperties.TryGetValue("FatigueCurve", out var value))
            {
				FatigueCurve = new SortedList<double, double>();
				foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)value)
                {
                    // Curve keys arrive as strings and are parsed back to doubles. A key that does
                    // not parse becomes 0, and a repeated key makes Add throw.
                    double.TryParse(pair.Key, out var peak);
                    FatigueCurve.Add(peak, (double)pair.Value);
				}
			}
			FC = aProperties.TryGetValue("FC", out var fc) ? (int)fc : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearProperties()
        {
            // Only the temperature table is cleared, and FatigueCurve and FC stay as they are.
            Properties.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(RegularMaterial aOther)
        {
            // Doubles are compared through Compare.Equal with a 1e-09 tolerance, and the strings,
            // Type and the option are compared exactly.
            if (Name != aOther.Name
            || Description != aOther.Description
            || Type != aOther.Type
            || !Compare.Equal(Density, aOther.Density, 1e-09)
            || ThermalExpansionOption != aOther.ThermalExpansionOption
            || !Compare.Equal(RefTemperature, aOther.RefTemperature, 1e-09)
            || !Compare.Equal(MaxTemperature, aOther.MaxTemperature, 1e-09)
            || !Compare.Equal(Poisson, aOther.Poisson, 1e-09)
            || !EqualProperties(aOther)
            || !EqualFatigueCurve(aOther))
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EqualProperties(RegularMaterial aOther)
        {
            // Rows are compared by position, which pairs equal temperatures because both lists are
            // sorted. Each pair of rows must hold the same property IDs with values within 1e-09.
            if (Properties.Count != aOther.Properties.Count)
                return false;

            double p1, p2;
            Dictionary<string, double> propDict1, propDict2;

            for (int i = 0; i < Properties.Count; i++)
            {
                p1 = Properties.Keys[i];
                p2 = aOther.Properties.Keys[i];
                if (!Compare.Equal(p1, p2, 1e-09))
                    return false;

                propDict1 = Properties.Values[i];
                propDict2 = aOther.Properties.Values[i];
                if (propDict1.Count != propDict2.Count)
                    return false;

                foreach (KeyValuePair<string, double> kvp in propDict1)
                {
                    if (!propDict2.TryGetValue(kvp.Key, out var v2))
                        return false;

                    if (!Compare.Equal(kvp.Value, v2, 1e-09))
                        return false;
                }
            }
            return true;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool EqualFatigueCurve(RegularMaterial aOther)
		{
			// Two null curves are equal, and a null curve against a non-null one is not. Otherwise
			// keys and values are compared pair by pair by position.
			if (FatigueCurve != null && aOther.FatigueCurve != null)
            {
				if (FatigueCurve.Count != aOther.FatigueCurve.Count)
					return false;

				for (int i = 0; i < FatigueCurve.Count; i++)
				{
					double p1 = FatigueCurve.Keys[i];
					double p2 = aOther.FatigueCurve.Keys[i];
					if (!Compare.Equal(p1, p2, 1e-09))
						return false;

					p1 = FatigueCurve.Values[i];
					p2 = aOther.FatigueCurve.Values[i];
					if (!Compare.Equal(p1, p2, 1e-09))
						return false;
                }
			}
            else if (FatigueCurve != aOther.FatigueCurve)
				return false;

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public RegularMaterial DeepClone()
        {
            // MemberwiseClone copies the fields, then the Properties rows and FatigueCurve are
            // copied into new collections.
            RegularMaterial clone = (RegularMaterial)MemberwiseClone();
            // The inner dictionaries are new, so editing the clone's rows leaves this material's
            // rows untouched, whereas MemberwiseClone alone would share them.
            clone._properties = new SortedList<double, Dictionary<string, double>>();
            foreach (KeyValuePair<double, Dictionary<string, double>> row in Properties)
                clone._properties.Add(row.Key, new Dictionary<string, double>(row.Value));
            if (FatigueCurve != null)
                clone._fatigueCurve = new SortedList<double, double>(FatigueCurve);
            return clone;
        }
    }
}
