/*
 * Holds the two end points and the sizes of a stiffener plate as plain numbers and converts them
 * to and from a string-keyed dictionary, writing only non-zero values and reading absent keys back
 * as 0, so a round trip keeps every field.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class StiffenerPlate
    {
        public double X1 = 0;
        public double Y1 = 0;
        public double X2 = 0;
        public double Y2 = 0;
        public double Thickness = 0;
        public double Height = 0;
        public double BottomHeight = 0;
        public double TopLength = 0;

        /// <summary>
        /// All fields are doubles, so the shallow MemberwiseClone gives a fully independent copy.
        /// </summary>
        public StiffenerPlate DeepClone()
        {
            return (StiffenerPlate)MemberwiseClone();
        }

        public Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Zero values are left out; SetProperties turns each missing key back into 0.
            if (X1 != 0)
                result.Add("x1", X1);
            if (Y1 != 0)
                result.Add("y1", Y1);
            if (X2 != 0)
                result.Add("x2", X2);
            if (Y2 != 0)
                result.Add("y2", Y2);
            if (Thickness != 0)
                result.Add("thickness", Thickness);
            if (Height != 0)
                result.Add("height", Height);
            if (BottomHeight != 0)
                result.Add("bottomheight", BottomHeight);
            if (TopLength != 0)
                result.Add("toplength", TopLength);
            return result;
        }

        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // Every field is reassigned, not only the ones present, and each stored object must be
            // a boxed double or the unboxing cast throws InvalidCastException.
            X1 = (aProperties.TryGetValue("x1", out object x1Value)) ? (double)x1Value : 0;
            Y1 = (aProperties.TryGetValue("y1", out object y1Value)) ? (double)y1Value : 0;
            X2 = (aProperties.TryGetValue("x2", out object x2Value)) ? (double)x2Value : 0;
            Y2 = (aProperties.TryGetValue("y2", out object y2Value)) ? (double)y2Value : 0;
            Thickness = (aProperties.TryGetValue("thickness", out object thicknessValue)) ? (double)thicknessValue : 0;
            Height = (aProperties.TryGetValue("height", out object heightValue)) ? (double)heightValue : 0;
            BottomHeight = (aProperties.TryGetValue("bottomheight", out object bottomHeightValue)) ? (double)bottomHeightValue : 0;
            TopLength = (aProperties.TryGetValue("toplength", out object topLengthValue)) ? (double)topLengthValue : 0;
        }
    }
}
