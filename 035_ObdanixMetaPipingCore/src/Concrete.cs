/*
 * Describes a concrete member by its strength class, a cracked flag, a thickness and three
 * reinforcement flags, and maps the class to a strength and a modulus through two static tables
 * shared by every instance. GetProperties and SetProperties convert the fields to and from a
 * string-keyed dictionary, writing only values that differ from their defaults and restoring the
 * defaults for absent keys, so a round trip gives back the same state.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class Concrete
    {
        /// <summary>
        /// Strength table read by Strength; each entry is the class number times 1e6, so C30 maps
        /// to 3e+7.
        /// </summary>
        static public Dictionary<ConcreteClass, double> fck = new Dictionary<ConcreteClass, double>()
        {
            { ConcreteClass.C20, 2e+7 },
            { ConcreteClass.C25, 2.5e+7 },
            { ConcreteClass.C30, 3e+7 },
            { ConcreteClass.C35, 3.5e+7 },
            { ConcreteClass.C40, 4e+7 },
            { ConcreteClass.C45, 4.5e+7 },
            { ConcreteClass.C50, 5e+7 },
            { ConcreteClass.C55, 5.5e+7 },
            { ConcreteClass.C60, 6e+7 },
        };

        static public Dictionary<ConcreteClass, double> Ecm = new Dictionary<ConcreteClass, double>()
        {
            { ConcreteClass.C20, 3e+10 },
            { ConcreteClass.C25, 3.1e+10 },
            { ConcreteClass.C30, 3.3e+10 },
            { ConcreteClass.C35, 3.4e+10 },
            { ConcreteClass.C40, 3.5e+10 },
            { ConcreteClass.C45, 3.6e+10 },
            { ConcreteClass.C50, 3.7e+10 },
            { ConcreteClass.C55, 3.8e+10 },
            { ConcreteClass.C60, 3.9e+10 },
        };

        public ConcreteClass Class;
        public bool IsCracked = false;
        public double Thickness = 0;
        public bool DenseReinforcement = false;
        public bool SplittingReinforcement = false;
        public bool EdgeReinforcement = false;

        public double Strength
        {
            get
            {
                // The indexer throws KeyNotFoundException when Class holds a value that is not one
                // of the nine table keys; YoungModulus behaves the same way with Ecm.
                return fck[Class];
            }
        }

        public double YoungModulus
        {
            get
            {
                return Ecm[Class];
            }
        }

        public Concrete DeepClone()
        {
            // Every instance field is a value type, so this shallow copy is independent of the
            // source.
            return (Concrete)MemberwiseClone();
        }

        public Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("class", Class);
            if (IsCracked)
                result.Add("cracked", IsCracked);
            if (Thickness != 0)
                result.Add("thickness", Thickness);
            if (DenseReinforcement)
                result.Add("dense", DenseReinforcement);
            if (SplittingReinforcement)
                result.Add("splitting", SplittingReinforcement);
            if (EdgeReinforcement)
                result.Add("edge", EdgeReinforcement);
            return result;
        }

        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            Class = (aProperties.TryGetValue("class", out object classValue)) ? (ConcreteClass)classValue : 0;
            // Only the presence of the key matters, so a stored false would still set the flag to
            // true; this pairs with GetProperties writing the key only when the flag is true.
            IsCracked = (aProperties.TryGetValue("cracked", out object crackedValue)) ? true : false;
            // The stored object must be a boxed double; a boxed int would make the unboxing cast
            // throw InvalidCastException.
            Thickness = (aProperties.TryGetValue("thickness", out object thicknessValue)) ? (double)thicknessValue : 0;
            DenseReinforcement = (aProperties.TryGetValue("dense", out object denseValue)) ? true : false;
            SplittingReinforcement = (aProperties.TryGetValue("splitting", out object splittingValue)) ? true : false;
            EdgeReinforcement = (aProperties.TryGetValue("edge", out object edgeValue)) ? true : false;
        }
    }
}
