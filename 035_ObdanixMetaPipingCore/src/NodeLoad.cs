/*
 * Holds a force vector, a moment vector and a local flag for a point, and compares instances on
 * all three. It writes them to the base class's property dictionary sparsely: only a true flag and
 * non-zero vectors get an entry. SetProperties treats a missing entry as unset.
 */
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;


namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that represents load forces and moments applied to a specific point in a system.
    /// </summary>
    public class NodeLoad : PSObject, IEquivalent, ISerializable
    {
      
      public Vector3D Force;
      public Vector3D Moment;
      public bool Local;
      
      public NodeLoad() : base(){}
      
      
        public NodeLoad(int line) : base(line){}
      

        public bool IsEquivalent(object other) {
          var otherNodeLoad = (NodeLoad)other;
            if (otherNodeLoad == this) return true;
            return 
                Helper.Compare.Equal(otherNodeLoad.Force, Force) &&
                Helper.Compare.Equal(otherNodeLoad.Moment, Moment) &&
                otherNodeLoad.Local == Local;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            if (Local) properties.Add(AnnotationInterpreter.HiddenString(8456), Local);
            // A zero-length vector is skipped, so Force (0,0,0) leaves no entry; on reading, a
            // missing key keeps the field at its current value, which is zero for a new instance.
            if (Force.Length != 0) properties.Add(AnnotationInterpreter.HiddenString(2392), Force);
            if (Moment.Length != 0) properties.Add(AnnotationInterpreter.HiddenString(8460), Moment);
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // Only the presence of the key matters here, not its stored value, matching
            // GetProperties, which adds it only when Local is true.
            Local = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(8456));
            if (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2392), out var force))
                Force = Vector3D.Parse((string)force);
            if (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8460), out var torque))
                Moment = Vector3D.Parse((string)torque);
        }
    }
}
