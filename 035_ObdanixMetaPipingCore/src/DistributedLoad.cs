/*
 * Pairs a load type with a 3D load vector on a line, compares instances on both, and round-trips
 * both through the base class's property dictionary. GetProperties writes the type and the vector
 * under two keys, and SetProperties reads them back.
 */
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that represents Weight loads
    /// </summary>
    public class DistributedLoad : PSObject, IEquivalent, ISerializable
    {
      
      public DistributedLoadType Type;
      public Vector3D Load;
      public DistributedLoad() : base(){}
      public DistributedLoad(int line, DistributedLoadType aType, Vector3D aLoad) : base(line)
      {
          Type = aType;
          Load = aLoad;
      }
      
      /// <summary>
      /// Type must match exactly, while the vector goes through Helper.Compare.Equal; the same
      /// reference returns true at once.
      /// </summary>
      public bool IsEquivalent(object other) {
            var otherDistributed = (DistributedLoad)other;
            if (otherDistributed == this) return true;
            return 
                otherDistributed.Type == Type && Helper.Compare.Equal(otherDistributed.Load, Load);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            properties.Add(AnnotationInterpreter.HiddenString(1192), Type);
            properties.Add(AnnotationInterpreter.HiddenString(2392), Load);
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            Type = (DistributedLoadType)aProperties[AnnotationInterpreter.HiddenString(1192)];
            // The load entry is read as a string and parsed with Vector3D.Parse, so "0,0,-9.81"
            // gives (0, 0, -9.81).
            Load = Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(2392)]);
        }
    }
}
