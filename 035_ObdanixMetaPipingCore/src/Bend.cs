/*
 * Models a pipe bend as a Piping element whose shape is set by two tangent vectors, DL1 from Node1
 * to the tangent tip and DL2 from the tip to Node2. The Miter flag chooses the wall: a smooth bend
 * uses Section.BendThickness and a diameter shrunk to match, while a miter keeps the straight
 * section's values. GetProperties and SetProperties round-trip the bend through a string-keyed
 * dictionary. Optional values are left out when they hold their default, and SetProperties
 * restores those defaults when the keys are absent, so the two methods must keep matching keys and
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class Bend : Piping, IDuplicatable
    {
        private bool m_Miter;
        private Vector3D m_DL1;
        private Vector3D m_DL2;

        /// <summary>
        /// Not set by either constructor; GetProperties reads Node3.Index, so it must be assigned
        /// before saving, and SetProperties resolves it by index in aModel.Nodes.
        /// </summary>
        public Node Node3 { get; set; }

        public double Radius { get; set; }

        public double Angle { get; set; }

        /// <summary>
        /// Saved only when above 1 and read back as 1 when absent, so a stored 0 or 1 both reload
        /// as 1.
        /// </summary>
        public int NbDivisions { get; set; }

        public double Spacing { get; set; }

        public int NbFlanges { get; set; }

        public double UserFlex { get; set; }

        public override double Mass
        {
            get
            {
                // For a smooth bend with its own wall, LinearMass is scaled by π·(InsideDiameter +
                // BendThickness)·BendThickness / Section.A; e.g. InsideDiameter 100 and
                // BendThickness 5 give π·105·5 ≈ 1649.3 over A. A miter, or equal thicknesses,
                // keeps LinearMass unchanged.
                if (!Miter)
                    if (this.Section.BendThickness != this.Section.Thickness)
                        return this.Section.LinearMass * Math.PI * (this.Section.InsideDiameter + this.Section.BendThickness) * this.Section.BendThickness / this.Section.A;
                return this.Section.LinearMass;
            }
        }

        public override MassModel MassModel
        {
            get { return MassModel.Linear; }
        }

        public override double ThicknessFactor
        {
            get { return 1.0; }
        }

        public override double EffectiveDiameter
        {
            get
            {
                // Shrinks the outside by twice the thickness difference so the inside diameter
                // stays that of the section; e.g. D 114.3, Thickness 6, BendThickness 5 gives
                // 112.3.
                if (!Miter)
                    return this.Section.Diameter - 2.0 * (this.Section.Thickness - this.Section.BendThickness);
                return this.Section.Diameter;
            }
        }

        public override double EffectiveThickness
        {
            get
            {
                if (!Miter)
                    return this.Section.BendThickness;
                else return this.Section.Thickness;
            }
        }

        /// <summary>
        /// Forwards to Diameter, so it follows the same miter rule.
        /// </summary>
        public override double OutsideDiameter { get => Diameter; }

        public override double Thickness
        {
            get
            {
                if (!Miter)
                    return this.Section.BendThickness;
                else return this.Section.Thickness;
            }
        }

        public override double Diameter
        {
            get
            {
                // Same formula as EffectiveDiameter; the two must change together.
                if (!Miter)
                    return this.Section.Diameter - 2.0 * (this.Section.Thickness - this.Section.BendThickness);
                return this.Section.Diameter;
            }
        }

        public bool Miter
        {
            get { return m_Miter; }
            set { m_Miter = value; }
        }

        public Vector3D DL1
        {
            get { return m_DL1; }
            set { m_DL1 = value; }
        }

        public Vector3D DL2
        {
            get { return m_DL2; }
            set { m_DL2 = value; }
        }

        /// <summary>
        /// Builds the frame at one end: end 0 uses DL1 and any other value uses DL2 as the unit z
        /// axis along the pipe. DL1 and DL2 must be nonzero and not parallel for the frame to be
        /// defined.
        /// </summary>
        public override void GetLocalAxes(int end, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            if (end == 0)
                z = DL1 / DL1.Length;
            else z = DL2 / DL2.Length;
            // y is the normal to the bend plane, so it is the same at both ends.
            y = Vector3D.CrossProduct(DL1, DL2);
            y.Normalize();
            // y × z completes a right-handed frame with x lying in the bend plane, at right angles
            // to the tangent.
            x = Vector3D.CrossProduct(y, z);
        }

        public override string Description
        {
            get { return Miter == false ? AnnotationInterpreter.HiddenString(1120) : AnnotationInterpreter.HiddenString(1124); }
        }

        public override string Properties
        {
            // The length shown is the product Radius * Angle, and the diameter is the section's
            // nominal Section.Diameter, not the reduced bend Diameter.
            get { return String.Format(AnnotationInterpreter.HiddenString(1004), Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1012), Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1016), Radius * Angle) + AnnotationInterpreter.HiddenString(1008) + String.Format(AnnotationInterpreter.HiddenString(1020), Section.Diameter); }
        }

        public Bend()
        {
        }

        /// <summary>
        /// A bend from node1 to node2 whose tangents meet at node1 + dl1 (the tip); node2 is at
        /// the tip + dl2.
        /// </summary>
        public Bend(int line, Node node1, Node node2, bool miter, Vector3D dl1, Vector3D dl2, Material material, double radius, double angle, PipeSection section)
            : base(line, node1, node2, dl1 + dl2, material, new Vector3D(), section)
        {
            // The base receives dl1 + dl2 as the Node1-to-Node2 vector; e.g. dl1 (1,0,0) and dl2
            // (0,1,0) give (1,1,0). Node3, NbDivisions, Spacing, NbFlanges and UserFlex keep their
            // defaults.
            Miter = miter;
            DL1 = dl1;
            DL2 = dl2;
            Radius = radius;
            Angle = angle;
        }

        public object ShallowClone() => this.MemberwiseClone();
        public void ShallowCopy(object other)
        {
            Bend src = (Bend)other;
            // Base fields are copied first, then the bend's own values.
            base.ShallowCopy(other);
            Miter = src.Miter;
            DL1 = src.DL1;
            DL2 = src.DL2;
            Radius = src.Radius;
            Angle = src.Angle;
            Node3 = src.Node3;
            NbDivisions = src.NbDivisions;
            Spacing = src.Spacing;
            NbFlanges = src.NbFlanges;
            UserFlex = src.UserFlex;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var properties = base.GetProperties(aModel);
            // Only the key's presence matters: SetProperties sets Miter from ContainsKey and never
            // reads the stored value.
            if (Miter)
                properties.Add(AnnotationInterpreter.HiddenString(1124), Miter);

            properties.Add(AnnotationInterpreter.HiddenString(1128), DL1);
            properties.Add(AnnotationInterpreter.HiddenString(1132), DL2);
            properties.Add(AnnotationInterpreter.HiddenString(1136), Node3.Index);
            properties.Add(AnnotationInterpreter.HiddenString(1140), Radius);
            properties.Add(AnnotationInterpreter.HiddenString(1144), Angle);
            if (NbDivisions > 1)
                properties.Add(AnnotationInterpreter.HiddenString(1112), NbDivisions);
            // Spacing is written only for a miter with a nonzero value, matching the read side,
            // which looks for it only when mitered.
            if (Miter && Spacing != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1148), Spacing);
            if (NbFlanges != 0)
                properties.Add(AnnotationInterpreter.HiddenString(1152), NbFlanges);
            if (UserFlex != 0.0)
                properties.Add(AnnotationInterpreter.HiddenString(1156), UserFlex);
            return properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            Miter = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(1124));
            // DL1 and DL2 are expected here as strings for Vector3D.Parse.
            DL1 = Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(1128)]);
            DL2 = Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(1132)]);
            // aModel.Nodes must already be filled, since the stored index is resolved here.
            Node3 = aModel.Nodes[(int)aProperties[AnnotationInterpreter.HiddenString(1136)]];
            Radius = (double)aProperties[AnnotationInterpreter.HiddenString(1140)];
            Angle = (double)aProperties[AnnotationInterpreter.HiddenString(1144)];
            object value;
            NbDivisions = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1112), out value) ? (int)value : 1;
            // For a smooth bend Spacing is not touched and keeps whatever value the object already
            // had.
            if (Miter)
                Spacing = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1148), out value) ? (double)value : 0.0;
            NbFlanges = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1152), out value) ? (int)value : 0;
            UserFlex = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1156), out value) ? (double)value : 0.0;
        }
    }
}
