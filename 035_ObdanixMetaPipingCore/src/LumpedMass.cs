/*
 * Holds a mass attached to a model node and converts it to and from a property dictionary, on top
 * of the base object's own properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class LumpedMass : PSObject, ISerializable
    {
        public Node Node { get; set; }
        public double Mass { get; set; }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var properties = base.GetProperties(aModel);

            properties.Add("Node", Node.Index);
            properties.Add("Mass", Mass);

            return properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // The stored index is used to look up the node in aModel.Nodes, so it must match that
            // node's position in the list.
            Node = aModel.Nodes[(int)aProperties["Node"]];
            Mass = (double)aProperties["Mass"];
        }
    }
}
