/*
 * Stores a node reference and two vectors, X and Z, and serializes them on top of what the base
 * class writes.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class DLCS : PSObject, ISerializable
    {
        #region constructor/s
        public DLCS() { }
        public DLCS(int line) : base(line) { }
        #endregion
        #region member variables
        #endregion

        #region properties
        public Node NodeAt { get; set; }
        public Vector3D X { get; set; }
        public Vector3D Z { get; set; }
        #endregion

        #region public functions
        #endregion

        #region serialization
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> aProperties = base.GetProperties(aModel);
            // The node goes in as its index, so NodeAt must be set; X and Z go in as Vector3D
            // objects.
            aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(992), NodeAt.Index);
            aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(912), X);
            aProperties.Add(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(996), Z);
            return aProperties;
        }
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // The base reads its part first.
            base.SetProperties(aProperties, aModel, aVersion);
            // The node is looked up by index in aModel.Nodes, so the nodes must be loaded before
            // this runs. All three keys are read with the indexer, so a missing key throws
            // KeyNotFoundException.
            NodeAt = aModel.Nodes[(int)aProperties[Obdanix.Wrappers.AnnotationInterpreter.HiddenString(992)]];
            // X and Z must arrive as strings that Vector3D.Parse accepts, not as the Vector3D
            // objects that GetProperties adds.
            X = Vector3D.Parse((string)aProperties[Obdanix.Wrappers.AnnotationInterpreter.HiddenString(912)]);
            Z = Vector3D.Parse((string)aProperties[Obdanix.Wrappers.AnnotationInterpreter.HiddenString(996)]);
        }

        #endregion
        #region internal functions
        #endregion
    }
}
