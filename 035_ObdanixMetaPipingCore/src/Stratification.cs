/*
 * Collects the parameters of a stratification load case: a type, Alpha, three pairs of scalars and
 * a vector. IsEquivalent compares every field. GetProperties always writes Type and Alpha and
 * writes each of the six pair values only when it is non-zero. SetProperties reads those six back
 * with 0 for any missing key, so zero values survive the round trip without being stored.
 */
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that represents stratification load-cases
    /// </summary>
    public class Stratification : PSObject, IEquivalent, ISerializable
    {
      public StratificationType Type;
      public double Alpha;
      public double T1, T2;
      public double V1, V2;
      public double Gu, Gv;
      public Vector3D V;
      
    
        public Stratification() : base(){}
        public Stratification(int line) : base(line){}
        

        /// <summary>
        /// The cast throws for an object of another type; Type is compared exactly and the other
        /// fields through Helper.Compare.Equal, stopping at the first mismatch.
        /// </summary>
        public bool IsEquivalent(object other) {
            var otherStratification = (Stratification)other;
            if (otherStratification == this) return true;
            return otherStratification.Type == Type &&
                  Helper.Compare.Equal(otherStratification.Alpha, Alpha) && 
                  Helper.Compare.Equal(otherStratification.T1, T1) && 
                  Helper.Compare.Equal(otherStratification.T2, T2) && 
                  Helper.Compare.Equal(otherStratification.V1, V1) && 
                  Helper.Compare.Equal(otherStratification.V2, V2) && 
                  Helper.Compare.Equal(otherStratification.Gu, Gu) && 
                  Helper.Compare.Equal(otherStratification.Gv, Gv) &&
                  Helper.Compare.Equal(otherStratification.V, V);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            properties.Add(AnnotationInterpreter.HiddenString(1192), Type);
            properties.Add(AnnotationInterpreter.HiddenString(8464), Alpha);
            // Skipping zeros keeps the dictionary short: with T1 = 0 and T2 = 35.5, only T2 gets
            // an entry.
            if (T1 != 0)  properties.Add(AnnotationInterpreter.HiddenString(2636), T1); 
            if (T2 != 0)  properties.Add(AnnotationInterpreter.HiddenString(2640), T2); 
            if (V1 != 0)  properties.Add(AnnotationInterpreter.HiddenString(2644), V1);
            if (V2 != 0)  properties.Add(AnnotationInterpreter.HiddenString(2648), V2); 
            if (Gu != 0)  properties.Add(AnnotationInterpreter.HiddenString(4412), Gu); 
            if (Gv != 0)  properties.Add(AnnotationInterpreter.HiddenString(8468), Gv); 
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
                base.SetProperties(aProperties, aModel, aVersion);
                // Type and Alpha are required: a missing key makes the indexer throw
                // KeyNotFoundException, and Alpha's value must be a boxed double for the cast to
                // succeed.
                Type = (StratificationType)aProperties[AnnotationInterpreter.HiddenString(1192)];
                Alpha = (double)aProperties[AnnotationInterpreter.HiddenString(8464)];
                // Each optional value falls back to 0 when absent, so the T1 = 0, T2 = 35.5
                // example reads back as the same pair.
                T1 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2636), out var t1) ? (double)t1:0;
                T2 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2640), out var t2) ? (double)t2:0;
                V1 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2644), out var v1) ? (double)v1:0;
                V2 = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2648), out var v2) ? (double)v2:0;
                Gu = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(4412), out var gu) ? (double)gu:0;
                Gv = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8468), out var gv) ? (double)gv:0;
        }

    }
}
