/*
 * Models an abstract piping element that spans two nodes and holds its span vector, material,
 * optional orientation hint, label, layer and optional diameter and mass data. Local axes come
 * from the span vector and orientation hint, build a rotation matrix, and that matrix turns a
 * subclass's local stiffness matrix into global coordinates. GetProperties and SetProperties
 * flatten the element into a dictionary and rebuild it against a Model. Nodes, material and layer
 * are stored as indexes into the model's lists, so those lists must be filled before SetProperties
 * runs. Optional values are written only when set and get defaults back when absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Runtime.Serialization;


namespace Obdanix.MetaPiping.Core
{
    public abstract partial class Element : PSObject, IDescriptive, IIndexed, ISerializable
    {
        #region member declarations
        private int m_Index;
        private Node m_Node1;
        private Node m_Node2;
        /// <summary>
        /// Span vector of the element. GetLocalAxes divides by its length, so a zero-length DL
        /// gives NaN axes.
        /// </summary>
        private Vector3D m_DL;
        private Material m_Material;
        /// <summary>
        /// Null means not set, and GetProperties then leaves the key out.
        /// </summary>
        private double? m_RoomTemperature;
        /// <summary>
        /// Optional hint for the local x axis. A zero-length vector means none, and GetLocalAxes
        /// falls back to a global reference.
        /// </summary>
        private Vector3D m_XDir;
        private string m_Label;
        private Layer m_Layer;
        private Color m_DefaultColor;

        // Optional properties
        protected double diameter;
        protected double mass;
        protected MassModel massModel;
        #endregion

        #region Properties

        public int Index { get { return m_Index; } set { m_Index = value; } }

        public Node Node1 { get { return m_Node1; } set { m_Node1 = value; } }

        public Node Node2 { get { return m_Node2; } set { m_Node2 = value; } }

        public Vector3D DL { get { return m_DL; } set { m_DL = value; } }

        public Material Material { get { return m_Material; } set { m_Material = value; } }

        public double? RoomTemperature { get { return m_RoomTemperature; } set { m_RoomTemperature = value; } }

        public Vector3D XDir { get { return m_XDir; } set { m_XDir = value; } }

        public string Label { get { return m_Label; } set { m_Label = value; } }

        public Layer Layer { get { return m_Layer; } set { m_Layer = value; } }

        public Color DefaultColor { get { return m_DefaultColor; } set { m_DefaultColor = value; } }

        public virtual double Diameter
        {
            get { return diameter; }
            set { diameter = value; }
        }

        public virtual double Mass
        {
            get { return mass; }
            set { mass = value; }
        }

        public virtual MassModel MassModel { get { return massModel; } set { massModel = value; } }

        public virtual string Description { get { return "Abstract Element"; } }

        /// <summary>
        /// Reads both nodes' names and coordinates, so Node1 and Node2 must be non-null.
        /// </summary>
        public virtual string Properties
        {
            get
            {
                return string.Format("Node1: {0} ({1:0.000}, {2:0.000}, {3:0.000})", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + ", "
                    + string.Format("Node2: {0} ({1:0.000}, {2:0.000}, {3:0.000})", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + ", "
                    + string.Format("Length: {0:0.000}", DL.Length) + ", "
                    + string.Format("Diameter: {0:0.0}", Diameter);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Example with no XDir: DL=(0,0,5) gives z=(0,0,1) and x=Y×z=(1,0,0), then y=z×x=(0,1,0).
        /// A vertical DL=(0,3,0) gives z=(0,1,0), x=(1,0,0) and y=(0,0,-1).
        /// </summary>
        public virtual void GetLocalAxes(int end, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            z = DL / DL.Length;
            double lenX = XDir.Length;
            if (lenX != 0)
            {
                // Because z is a unit vector, this is the absolute cosine between XDir and the
                // axis. For XDir=(1,0,1) and z=(0,0,1) it is 1/√2≈0.707, so the hint is used.
                double dotX = Math.Abs(Vector3D.DotProduct(XDir, z) / lenX);
                if (!(dotX > 0.999847695156391))    // XDir is usable unless it is (nearly) parallel to the element axis
                {
                    // y is normal to both the axis and the hint. x=y×z then projects the hint into
                    // the plane normal to z. Because y and z are orthogonal unit vectors, x needs
                    // no normalising.
                    y = Vector3D.CrossProduct(z, XDir);
                    y.Normalize();
                    x = Vector3D.CrossProduct(y, z);
                    return;
                }
            }

            // Y×z is zero only when z lies along global Y, that is when its X and Z are both zero.
            // That case takes global X instead.
            if (z.X != 0 || z.Z != 0)
            {
                x = Vector3D.CrossProduct(new Vector3D(0, 1, 0), z);
                x.Normalize();
            }
            else
            { x = new Vector3D(1, 0, 0); }
            // z×x completes a right-handed set. x and z are orthogonal unit vectors here, so y is
            // unit length too.
            y = Vector3D.CrossProduct(z, x);
        }

        public SquareMatrix GetRotationMatrix(int end)
        {
            Vector3D x, y, z; // x, y, z is local directional cosines
            GetLocalAxes(end, out x, out y, out z);
            return SquareMatrix.RotationMatrix(new Vector(x), new Vector(y), new Vector(z));
        }

        public virtual SquareMatrix GetLocalStiffnessMatrix(OperatingCondition oper = null, double duration = 0,
            PipingCode code = null)
        {
            MessageBox.Show("Not yet implemented");
            return null;
        }

        /// <summary>
        /// Uses the axes at end 1 to rotate the local matrix into global coordinates.
        /// </summary>
        public SquareMatrix GetGlobalStiffnessMatrix(OperatingCondition oper = null, double duration = 0,
            PipingCode code = null)
        {
            var rot = GetRotationMatrix(1);
            return GetLocalStiffnessMatrix(oper, duration, code).RotateToGlobal(rot);
        }
        #endregion

        #region ICloneable Members

        public object DeepClone()
        {
            return null;
        }

        #endregion

        public Element() { }

        /// <summary>
        /// RoomTemperature, Label and Layer stay null and mass stays zero until set or loaded.
        /// </summary>
        public Element(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, double diameter)
            : base(line)
        {
            m_Node1 = node1;
            m_Node2 = node2;
            m_DL = dl;
            m_Material = material;
            m_XDir = x;
            this.diameter = diameter;
        }

        // Performs a shallow copy, i.e., objects that are references are not copied (except for Line)
        public void ShallowCopy(object other)
        {
            // Throws InvalidCastException if other is not an Element.
            var eOther = (Element)other;

            this.Line = eOther.Line;
            this.m_Index = eOther.m_Index;
            this.m_Node1 = eOther.m_Node1;
            this.m_Node2 = eOther.m_Node2;
            this.m_DL = eOther.m_DL;
            this.m_Material = eOther.m_Material;
            this.m_RoomTemperature = eOther.m_RoomTemperature;
            this.m_XDir = eOther.m_XDir;
            this.m_Label = eOther.m_Label;
            this.m_Layer = eOther.m_Layer;

            // Optional Stuff
            this.diameter = eOther.diameter;
            this.mass = eOther.mass;
            this.massModel = eOther.massModel;
        }

        #region PSObject Overrides

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var properties = new Dictionary<string, object>();
            properties = base.GetProperties(aModel);
            // Records the concrete subclass name.
            properties.Add("Type", GetType().Name);
            // Nodes are stored by their Index property, while material and layer are stored by
            // their position in the model's lists.
            properties.Add("Node1", this.Node1.Index);
            properties.Add("Node2", this.Node2.Index);
            // SetProperties expects DL and XDir back as strings that Vector3D.Parse can read.
            properties.Add("DL", this.DL);
            if (this.Material != null)
                properties.Add("MaterialIndex", aModel.Materials.IndexOf(this.Material));
            if (this.RoomTemperature != null)
                properties.Add("RoomTemperature", this.RoomTemperature);
            if (this.XDir.Length != 0)
                properties.Add("XDir", this.XDir);
            if (!string.IsNullOrEmpty(this.Label))
                properties.Add("Label", this.Label);
            if (this.Layer != null)
                properties.Add("LayerIndex", aModel.Layers.IndexOf(this.Layer));

            // Zero values are left out, and SetProperties restores zero when a key is missing, so
            // a round trip keeps them.
            if (diameter != 0) properties.Add("Diameter", diameter);
            if (mass != 0) properties.Add("Mass", mass);
            if (massModel != 0) properties.Add("MassModel", massModel);

            return properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // The stored node Index is used as a position in aModel.Nodes, so it must match the
            // node's place in that list.
            this.Node1 = aModel.Nodes[(int)aProperties["Node1"]];
            this.Node2 = aModel.Nodes[(int)aProperties["Node2"]];
            this.m_DL = Vector3D.Parse((string)aProperties["DL"]);

            object obj;
            // Every optional field is reset to its default when its key is absent, so values from
            // an earlier state do not linger.
            this.Material = aProperties.TryGetValue("MaterialIndex", out obj) ? aModel.Materials[(int)obj] : null;
            this.RoomTemperature = null;
            if (aProperties.TryGetValue("RoomTemperature", out obj))
            { this.RoomTemperature = (double)obj; }
            this.m_XDir = aProperties.TryGetValue("XDir", out obj)
                ? Vector3D.Parse((string)obj)
                : new Vector3D();
            this.m_Label = aProperties.TryGetValue("Label", out obj) ? (string)obj : null;
            // A missing LayerIndex falls back to the first layer, so aModel.Layers must not be
            // empty.
            this.Layer =
                       aProperties.TryGetValue("LayerIndex", out obj) ? aModel.Layers[(int)obj] : aModel.Layers[0];

            // Optional properties
            diameter = aProperties.TryGetValue("Diameter", out obj) ? (double)obj : 0.0;
            mass = aProperties.TryGetValue("Mass", out obj) ? (double)obj : 0.0;
            massModel = (MassModel)(aProperties.TryGetValue("MassModel", out obj) ? (MassModel)obj : 0);

        }
        #endregion

        /// <summary>
        /// Compares with ==, which is reference equality unless Material overloads the operator.
        /// Subclasses may override this to check other materials they use.
        /// </summary>
        public virtual bool UseMaterial(Material aMaterial)
        {
            return this.Material == aMaterial;
        }
    }
}
