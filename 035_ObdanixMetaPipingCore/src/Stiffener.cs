/*
 * Holds the dimensions of a stiffener (web and flange plate thicknesses, bevel lengths and
 * heights) plus a list of StiffenerPlate entries, and converts them to and from a string-keyed
 * property dictionary. GetProperties writes only non-default values, and SetProperties reads them
 * back, resetting any missing key to its default, so a round trip gives the same values. Plates
 * are serialized by delegating to each StiffenerPlate's own GetProperties/SetProperties, passing
 * the model and version through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core {

    public class Stiffener
    {
        /// <summary>
        /// Unknown is the default and is treated as "not set": GetProperties omits it, and
        /// SetProperties restores it when the key is absent.
        /// </summary>
        public StiffenerConfiguration Configuration = StiffenerConfiguration.Unknown;
        public double Height;
        public double WeldHeight;
        public double WebThickness;
        public double WebPositiveXBottomLength;
        public double WebNegativeXBottomLength;
        public double WebPositiveXTopLength;
        public double WebNegativeXTopLength;
        public double WebBottomHeight; // This is the height of the web bevels from the top of the outer diameter in positive Z. For vertical/inverted configurations, this height represents the height of the web bevel from the top of the outer diameter when the web is tilted towards positive X local, it will be different from the height when the web is tilted towards negative X local
        public double FlangeThickness;
        public double FlangePositiveYBottomLength;
        public double FlangeNegativeYBottomLength;
        public double FlangePositiveYTopLength;
        public double FlangeNegativeYTopLength;
        public double FlangeBottomHeight; // This is the height of the flange bevels from the top of the outer diameter in positive Z. The height of the bottom bevel is the space from the top of the lower plate to the top of the (top) outer diameter
        /// <summary>
        /// Starts as an empty list rather than null, so Count, Clear and Select can be used without
        /// a null check.
        /// </summary>
        public List<StiffenerPlate> StiffenerPlates = new List<StiffenerPlate>();

        public Stiffener DeepClone()
        {
            // MemberwiseClone copies every double and the configuration, but would share the plate
            // list with the original.
            Stiffener clone = (Stiffener)this.MemberwiseClone();
            // A new list is built so that adding or removing plates on the clone leaves the
            // original's list untouched.
            clone.StiffenerPlates = new List<StiffenerPlate>(this.StiffenerPlates);
            return clone;
        }

        public Dictionary<string, object> GetProperties(Model aModel)
        {
            // Zero and Unknown act as "absent": a field left at its default produces no key, so
            // the dictionary only carries values that were set.
            var properties = new Dictionary<string, object>();
            if (Configuration != StiffenerConfiguration.Unknown) properties.Add(ParserConstants.StiffConfig, Configuration);
            if (Height != 0.0) properties.Add(ParserConstants.Height, Height);
            if (WeldHeight != 0.0) properties.Add(ParserConstants.StiffTypeWeldHeight, WeldHeight);
            if (WebThickness != 0.0) properties.Add(ParserConstants.WebThickness, WebThickness);
            if (WebPositiveXBottomLength != 0.0) properties.Add(ParserConstants.WebPositiveXBottomLength, WebPositiveXBottomLength);
            if (WebNegativeXBottomLength != 0.0) properties.Add(ParserConstants.WebNegativeXBottomLength, WebNegativeXBottomLength);
            if (WebPositiveXTopLength != 0.0) properties.Add(ParserConstants.WebPositiveXTopLength, WebPositiveXTopLength);
            if (WebNegativeXTopLength != 0.0) properties.Add(ParserConstants.WebNegativeXTopLength, WebNegativeXTopLength);
            if (WebBottomHeight != 0.0) properties.Add(ParserConstants.WebBottomHeight, WebBottomHeight);
            if (FlangeThickness != 0.0) properties.Add(ParserConstants.FlangeThickness, FlangeThickness);
            if (FlangePositiveYBottomLength != 0.0) properties.Add(ParserConstants.FlangePositiveYBottomLength, FlangePositiveYBottomLength);
            if (FlangeNegativeYBottomLength != 0.0) properties.Add(ParserConstants.FlangeNegativeYBottomLength, FlangeNegativeYBottomLength);
            if (FlangePositiveYTopLength != 0.0) properties.Add(ParserConstants.FlangePositiveYTopLength, FlangePositiveYTopLength);
            if (FlangeNegativeYTopLength != 0.0) properties.Add(ParserConstants.FlangeNegativeYTopLength, FlangeNegativeYTopLength);
            if (FlangeBottomHeight != 0.0) properties.Add(ParserConstants.FlangeBottomHeight, FlangeBottomHeight);
            // Plates are written as a list of nested property dictionaries, one per plate in list
            // order, and only when at least one plate exists.
            if (StiffenerPlates.Count > 0) properties.Add(ParserConstants.StiffenerArray,
                StiffenerPlates.Select(plate => plate.GetProperties(aModel)).ToList());
            return properties;
        }

        /// <summary>
        /// Every field is overwritten, so a missing key resets that field to 0.0 or Unknown instead
        /// of keeping its previous value. Values are unboxed with direct casts, so a stored value
        /// of another numeric type (for example a boxed int) throws InvalidCastException.
        /// </summary>
        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            object val;

            Configuration = aProperties.TryGetValue(ParserConstants.StiffConfig, out val) ? (StiffenerConfiguration)val : StiffenerConfiguration.Unknown;

            // A single Thickness key serves as the fallback for both web and flange thickness.
            // Example: Thickness = 10 and WebThickness = 8 give a web of 8 and a flange of 10.
            // With neither key present, both become 0.0.
            double thickness = 0.0;
            if (aProperties.TryGetValue(ParserConstants.Thickness, out val))
            {
                thickness = (double)val;
                WebThickness  = thickness;
                FlangeThickness  = thickness;
            }

            Height = aProperties.TryGetValue(ParserConstants.Height, out val) ? (double)val : 0.0;
            WeldHeight = aProperties.TryGetValue(ParserConstants.StiffTypeWeldHeight, out val) ? (double)val : 0.0;
            WebThickness = aProperties.TryGetValue(ParserConstants.WebThickness, out val) ? (double)val : thickness;
            WebPositiveXBottomLength = aProperties.TryGetValue(ParserConstants.WebPositiveXBottomLength, out val) ? (double)val : 0.0;
            WebNegativeXBottomLength = aProperties.TryGetValue(ParserConstants.WebNegativeXBottomLength, out val) ? (double)val : 0.0;
            WebPositiveXTopLength = aProperties.TryGetValue(ParserConstants.WebPositiveXTopLength, out val) ? (double)val : 0.0;
            WebNegativeXTopLength = aProperties.TryGetValue(ParserConstants.WebNegativeXTopLength, out val) ? (double)val : 0.0;
            WebBottomHeight = aProperties.TryGetValue(ParserConstants.WebBottomHeight, out val) ? (double)val : 0.0;
            FlangeThickness = aProperties.TryGetValue(ParserConstants.FlangeThickness, out val) ? (double)val : thickness;
            FlangePositiveYBottomLength = aProperties.TryGetValue(ParserConstants.FlangePositiveYBottomLength, out val) ? (double)val : 0.0;
            FlangeNegativeYBottomLength = aProperties.TryGetValue(ParserConstants.FlangeNegativeYBottomLength, out val) ? (double)val : 0.0;
            FlangePositiveYTopLength = aProperties.TryGetValue(ParserConstants.FlangePositiveYTopLength, out val) ? (double)val : 0.0;
            FlangeNegativeYTopLength = aProperties.TryGetValue(ParserConstants.FlangeNegativeYTopLength, out val) ? (double)val : 0.0;
            FlangeBottomHeight = aProperties.TryGetValue(ParserConstants.FlangeBottomHeight, out val) ? (double)val : 0.0;

            // Cleared first so that plates from an earlier load never mix with the new ones; if
            // the array key is absent, the list stays empty.
            StiffenerPlates.Clear();
            if (aProperties.TryGetValue(ParserConstants.StiffenerArray, out val))
            {
                // The array must be a List<object> whose items are Dictionary<string, object>, the
                // same shape GetProperties produces. Any other shape makes the cast throw.
                foreach(Dictionary<string, object> plateProperties in (List<object>)val)
                {
                    var plate = new StiffenerPlate();
                    plate.SetProperties(plateProperties, aModel, aVersion);
                    StiffenerPlates.Add(plate);
                }
            }
        }

        // When configuration = vertical, bottom height is same for all plates. Returns 0.0 if this stiffener does not have any plates.
        public double GetCommonPlatesBottomHeight() => StiffenerPlates.Count <= 0 ? 0.0 : StiffenerPlates[0].BottomHeight;
    }

}
