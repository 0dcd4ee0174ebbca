/*
 * Describes an imposed translation and rotation at a restraint, with a local flag. It serializes
 * them through the base class's property dictionary in a sparse way: Local is written only when
 * true, and each vector only when its length is non-zero. IsEquivalent compares all three fields,
 * with the vectors going through Helper.Compare.Equal.
 */
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that describes node restraints that have non-zero defined translation or rotation..
    /// </summary>
    public class RestraintMovement : PSObject, IEquivalent, ISerializable
    {
      public Vector3D Translation;
      public Vector3D Rotation;
      public bool Local;

      public RestraintMovement() : base(){}

      /// <summary>
      /// Leaves both vectors at (0,0,0) and Local false, the same state a fresh instance keeps
      /// after SetProperties reads a dictionary with none of the optional keys.
      /// </summary>
      public RestraintMovement(int line) : base(line){}
      public RestraintMovement(int line, Vector3D aTranslation, Vector3D aRotation, bool aLocal) : base(line)
      {
          Translation = aTranslation;
          Rotation = aRotation;
          Local = aLocal;
      }
      
      public bool IsEquivalent(object other) {
          var otherRestraint = (RestraintMovement)other;
          if (otherRestraint == this) return true;
          return 
              Helper.Compare.Equal(otherRestraint.Translation, Translation) &&
              Helper.Compare.Equal(otherRestraint.Rotation, Rotation) &&
              otherRestraint.Local == Local;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            if (Local) properties.Add(AnnotationInterpreter.HiddenString(8456), Local);
            if (Translation.Length != 0) properties.Add(AnnotationInterpreter.HiddenString(1396), Translation);
            if (Rotation.Length != 0) properties.Add(AnnotationInterpreter.HiddenString(2784), Rotation);
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // Local is true only if its key exists. For example, Rotation (0,0.1,0) with a zero
            // Translation writes just the rotation entry, and reading that back parses only
            // Rotation.
            Local = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(8456));
            if (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1396), out var translation))
                Translation = Vector3D.Parse((string)translation);
            if (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2784), out var rotation))
                Rotation = Vector3D.Parse((string)rotation);
        }
    }
}
