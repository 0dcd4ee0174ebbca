/*
 * Holds the data common to every restraint: the node it sits on, an optional attached element,
 * coordinate system, level, label, layer and colour. GetProperties turns these into a dictionary
 * that stores node, element and layer as indexes into the model. SetProperties resolves those
 * indexes back, so the model's nodes, elements and layers must be loaded before any restraint.
 * Optional entries are written only when set and are given defaults on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public abstract class Restraint : PSObject, IDescriptive, IIndexed, ISerializable
    {
        public int Index { get; set; }

        public Node Node { get; set; }

        public string Level { get; set; }

        public Element AttachedElement { get; set; }

        public CoordinateSystem LCS { get; set; }

        public string Label { get; set; }

        public Layer Layer { get; set; }

        public virtual string Description { get { return "Restraint_Description"; } }

        public virtual string Properties { get { return string.Format("Restraint_Properties_Node", this.Node.Name, this.Node.Coor.X, this.Node.Coor.Y, this.Node.Coor.Z); } }

        public System.Drawing.Color DefaultColor { get; set; }

        public Restraint()
        {
        }

        public Restraint(int line, Node node, CoordinateSystem lcs, string level)
            : base(line)
        {
            Node = node;
            LCS = lcs;
            Level = level;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var rtn = base.GetProperties(aModel);

            // Records the runtime type name, such as LinearRestraint, under this key.
            rtn.Add("Restraint_Description", this.GetType().Name);

            rtn.Add("Node", this.Node.Index);

            if (!string.IsNullOrEmpty(this.Level))
                rtn.Add("Level", this.Level);

            if (this.AttachedElement != null)
                rtn.Add("AttachedElement", this.AttachedElement.Index);

            // LCS is written only when it differs from the enum's zero value; on load a missing
            // entry becomes CoordinateSystem.Global.
            if(this.LCS != 0)
                rtn.Add("LCS", this.LCS);

            if (!string.IsNullOrEmpty(this.Label))
                rtn.Add("Label", this.Label);

            if (this.Layer != null)
                rtn.Add("Layer", aModel.Layers.IndexOf(this.Layer));

            return rtn;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Node is required: a missing key throws, and the index must be valid in aModel.Nodes.
            this.Node = aModel.Nodes[(int)aProperties["Node"]];

            object xResult;

            // A missing Level becomes an empty string, while a missing Label below becomes null.
            this.Level = aProperties.TryGetValue("Level", out xResult) ? (string)xResult : "";

            this.AttachedElement = aProperties.TryGetValue("AttachedElement", out xResult) ? aModel.Elements[(int)xResult] : null;

            this.LCS = aProperties.TryGetValue("LCS", out xResult) ? (CoordinateSystem)xResult : CoordinateSystem.Global;

            this.Label = aProperties.TryGetValue("Label", out var xResult2) ? (string)xResult2 : null;
            
            // A missing Layer falls back to the first layer, so the model needs at least one.
            this.Layer = aProperties.TryGetValue("Layer", out var xResult3) ? aModel.Layers[(int)xResult3] : aModel.Layers[0];
        }

        public void
            ShallowCopy(
                object other
            )
        {
            // Assigns each field directly without making new objects; Index is not copied.
            var xOther = ((Restraint)other);

            this.Node = xOther.Node;

            this.Level = xOther.Level;

            this.AttachedElement = xOther.AttachedElement;

            this.LCS = xOther.LCS;

            this.Label = xOther.Label;

            this.Layer = xOther.Layer;

            this.DefaultColor = xOther.DefaultColor;
        }

        public object ShallowClone()
        {
            // MemberwiseClone copies every field, Index included, into a new object of the same
            // runtime type.
            return MemberwiseClone();
        }

        public object DeepClone()
        {
            return null;
        }
    }
}
