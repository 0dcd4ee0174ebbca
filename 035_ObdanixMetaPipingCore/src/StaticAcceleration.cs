/*
 * Holds one acceleration vector for a static load case on a line. Two instances are equivalent
 * when their vectors match under Helper.Compare.Equal, and the vector is stored under a single key
 * that SetProperties requires.
 */
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that represents static load-cases Gravity, Buoyancy, or CentrifugalForces.
    /// </summary>
    public class StaticAcceleration : PSObject, IEquivalent, ISerializable
    {
      public Vector3D Acceleration;
      
      
        public StaticAcceleration() : base(){}

        public StaticAcceleration(int line, Vector3D aAcceleration) : base(line)
        {
            Acceleration = aAcceleration;
        }
    

        public bool IsEquivalent(object other) {
            var otherStaticLoad = (StaticAcceleration)other;
            if (otherStaticLoad == this) return true;
            return 
                Helper.Compare.Equal(otherStaticLoad.Acceleration, Acceleration);
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            properties.Add(AnnotationInterpreter.HiddenString(2388), Acceleration);
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The key must be present, or the indexer throws KeyNotFoundException, and its value
            // must be a string in the form Vector3D.Parse accepts, such as "0,-1,0".
            Acceleration = Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(2388)]);
        }
    }
}
