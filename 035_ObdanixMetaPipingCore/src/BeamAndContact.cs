/*
 * Defines two model elements, a beam and a contact, that derive from Element and can be
 * duplicated, written to property dictionaries with short keys, and read back from them.
 * GetProperties adds only values that differ from a default, and it stores sections and linked
 * beams as indexes into the model's lists. SetProperties reverses this and restores any left-out
 * value to the same default. Beam-to-beam links are read in a separate SetConnectivityProperties
 * pass, which indexes aModel.Elements, so the linked beams must already be in that list when it
 * runs. A zero-length contact builds its local axes from its stored Z direction.
 */
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A beam element whose size comes from its section. Its end links, offsets and joints are
    /// carried alongside the inherited Element data.
    /// </summary>
    public class Beam : Element, IDuplicatable
    {
        BeamSection m_Section;
        public BeamSection Section
        {

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_Section;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_Section = value;
            }
        }
        /// <summary>
        /// Buckling factors for each axis. They start at 0 on a new instance, but the persistence
        /// code treats 1.0 as the value to leave out and to restore.
        /// </summary>
        public double BucklingX;
        public double BucklingY;
        public double BucklingZ;
        public LTBModel LTBmodel;
        public BeamExtremity Extremity1;
        public BeamExtremity Extremity2;
        /// <summary>
        /// Neighbouring beams at each end. They are saved as indexes into aModel.Elements and
        /// restored only by SetConnectivityProperties, not by SetProperties.
        /// </summary>
        public Beam Extremity1Beam;
        public Beam Extremity2Beam;
        public double Offset1;
        public double Offset2;
        /// <summary>
        /// Optional joints at each end. When set, their materials count in UseMaterial, and their
        /// own property dictionaries are nested under the Joint1 and Joint2 keys.
        /// </summary>
        public Joint Joint1;
        public Joint Joint2;
        public bool IsCable;

        public Beam()
        {
        }

        /// <summary>
        /// Passes 0 as the base diameter because Diameter is overridden to read Section.H, so the
        /// section sets the beam's size. The mass model and mass go into inherited fields.
        /// </summary>
        public Beam(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, BeamSection section, MassModel massModel, double mass)
            : base(line, node1, node2, dl, material, x, 0)
        {
            Section = section;
            this.massModel = massModel;
            this.mass = mass;
        }
        double m_E;
        public double E
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {

                return m_E;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_E = value;
            }
        }
        int m_NbDivisions;
        public int NbDivisions { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NbDivisions; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NbDivisions = value; } }
        public override double Diameter
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Reads the section height, so Section must be set before Diameter is read; a null
                // Section throws NullReferenceException here.
                return Section.H;
            }
        }
        public override string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return "1874 Beam";
            }
        }

        public override string Properties
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Builds three parts: node 1 name and coordinates, node 2 name and coordinates,
                // and DL.Length. The parts are joined by the text from
                // AnnotationInterpreter.HiddenString(1008), and values are printed with an m
                // suffix.
                return string.Format("Node 1: {0}; x = {1} m, y = {2} m, z = {3} m", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format("Node 2: {0}; x = {1} m, y = {2} m, z = {3} m", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format("Length: {0} m", DL.Length);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            // MemberwiseClone copies each field as is, so the clone shares Section, the joints,
            // the linked beams and the nodes with the original rather than duplicating them.
            return MemberwiseClone();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            // The base call copies the Element fields first. The cast throws InvalidCastException
            // when other is not a Beam, and reference fields end up shared, as with ShallowClone.
            base.ShallowCopy(other);
            Beam beam = (Beam)other;
            Section = beam.Section;
            BucklingX = beam.BucklingX;
            BucklingY = beam.BucklingY;
            BucklingZ = beam.BucklingZ;
            LTBmodel = beam.LTBmodel;
            Extremity1 = beam.Extremity1;
            Extremity2 = beam.Extremity2;
            Extremity1Beam = beam.Extremity1Beam;
            Extremity2Beam = beam.Extremity2Beam;
            Offset1 = beam.Offset1;
            Offset2 = beam.Offset2;
            Joint1 = beam.Joint1;
            Joint2 = beam.Joint2;
            IsCable = beam.IsCable;
            E = beam.E;
            NbDivisions = beam.NbDivisions;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var result = base.GetProperties(aModel);
            // The section is saved as its position in aModel.Sections, and SetProperties looks it
            // up by that same position, so the section list must be in the same order when read as
            // when written.
            result.Add("section", aModel.Sections.IndexOf(Section));

            if (E != 0)
                result.Add("E", E);
            // Only counts above 1 are written, so 0 or a negative count is also left out and comes
            // back as 1; for example, NbDivisions 0 is saved as nothing and read back as 1.
            if (NbDivisions > 1)
                result.Add("nbDivision", NbDivisions);
            if (BucklingX != 1)
                result.Add("bucklingX", BucklingX);
            if (BucklingY != 1)
                result.Add("bucklingY", BucklingY);
            if (BucklingZ != 1)
                result.Add("bucklingZ", BucklingZ);
            if (LTBmodel != LTBModel.None)
                result.Add("LTBmodel", LTBmodel);
            if (Extremity1 != BeamExtremity.None)
                result.Add("extremity1", Extremity1);
            // IndexOf gives -1 when the beam is not in aModel.Elements. SetConnectivityProperties
            // turns any negative index back into null.
            if (Extremity1Beam != null)
                result.Add("ext1Beam", aModel.Elements.IndexOf(Extremity1Beam));
            if (Extremity2 != BeamExtremity.None)
                result.Add("extremity2", Extremity2);
            if (Extremity2Beam != null)
                result.Add("ext2Beam", aModel.Elements.IndexOf(Extremity2Beam));
            if (Offset1 != 0)
                result.Add("offset1", Offset1);
            if (Offset2 != 0)
                result.Add("offset2", Offset2);
            // The joint writes its own nested dictionary. On reading, SetProperties expects a
            // "Type" entry in it to choose which class to create.
            if (Joint1 != null)
                result.Add("Joint1", Joint1.GetProperties(aModel));
            if (Joint2 != null)
                result.Add("Joint2", Joint2.GetProperties(aModel));
            if (IsCable)
                result.Add("IsCable", IsCable);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The section is the one value with no default: a missing "section" key throws
            // KeyNotFoundException. The unboxing casts below need the exact boxed type, so a boxed
            // int under a double key throws InvalidCastException.
            Section = (BeamSection)aModel.Sections[(int)aProperties["section"]];
            object val;
            // Each default below matches the value that GetProperties leaves out, so a value equal
            // to its default is written as nothing and read back unchanged: E 0, one division,
            // buckling factors 1.0, and the first member of each enum (LTBModel.None,
            // BeamExtremity.None).
            E = aProperties.TryGetValue("E", out val) ? (double)val : default;
            NbDivisions = aProperties.TryGetValue("nbDivision", out val) ? (int)val : 1;
            BucklingX = aProperties.TryGetValue("bucklingX", out val) ? (double)val : 1.0;
            BucklingY = aProperties.TryGetValue("bucklingY", out val) ? (double)val : 1.0;
            BucklingZ = aProperties.TryGetValue("bucklingZ", out val) ? (double)val : 1.0;
            LTBmodel = aProperties.TryGetValue("LTBmodel", out val) ? (LTBModel)val : default;
            Extremity1 = aProperties.TryGetValue("extremity1", out val) ? (BeamExtremity)val : default;
            Extremity2 = aProperties.TryGetValue("extremity2", out val) ? (BeamExtremity)val : default;
            Offset1 = aProperties.TryGetValue("offset1", out val) ? (double)val : default;
            Offset2 = aProperties.TryGetValue("offset2", out val) ? (double)val : default;
            // The "Type" string is prefixed with the Obdanix.MetaPiping.Core namespace, resolved
            // with Type.GetType and created through its parameterless constructor. The new joint
            // then fills itself from the same nested dictionary.
            if (aProperties.TryGetValue("Joint1", out val))
            {
                var jointArgs = ((Dictionary<string, object>)val);
                var jointType = (string)jointArgs["Type"];
                var typeToActivate = Type.GetType("Obdanix.MetaPiping.Core." + jointType);
                Joint1 = Activator.CreateInstance(typeToActivate) as Joint;
                Joint1.SetProperties(jointArgs, aModel, aVersion);
            }
            // There is no else branch for either joint, so when a key is absent Joint1 or Joint2
            // keeps whatever value it held before this call rather than being reset to null.
            if (aProperties.TryGetValue("Joint2", out val))
            {
                var joint2Args = ((Dictionary<string, object>)val);
                var joint2Type = (string)joint2Args["Type"];
                var typeToActivate = Type.GetType("Obdanix.MetaPiping.Core." + joint2Type);
                Joint2 = Activator.CreateInstance(typeToActivate) as Joint;
                Joint2.SetProperties(joint2Args, aModel, aVersion);
            }
            IsCable = aProperties.TryGetValue("IsCable", out val) ? (bool)val : default;
        }

        /// <summary>
        /// Sets the connectivity model properties from the dictionary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetConnectivityProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            object val;
            // A missing key or a negative index gives null; otherwise the element at that index is
            // cast to Beam. For example, ext1Beam 4 gives aModel.Elements[4], and -1 gives null. A
            // non-Beam element there throws InvalidCastException.
            Extremity1Beam = aProperties.TryGetValue("ext1Beam", out val) ? (int)val > -1 ? (Beam)aModel.Elements[(int)val] : null : null;
            Extremity2Beam = aProperties.TryGetValue("ext2Beam", out val) ? (int)val > -1 ? (Beam)aModel.Elements[(int)val] : null : null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool UseMaterial(Material aMaterial)
        {
            // The beam's own material is checked first, and each joint is checked only while no
            // match has been found yet.
            var useMat = Material == aMaterial;
            if (!useMat && Joint1 != null)
            {
                // A bolted joint matches on its plate or bolt material, and a welded joint on its
                // weld material. Any other Joint type adds no match.
                if (Joint1 is BoltedJoint joint1)
                    useMat = joint1.PlateMaterial == aMaterial || joint1.Bolt.Material == aMaterial;
                else if (Joint1 is WeldedJoint joint1w)
                    useMat = joint1w.WeldMaterial == aMaterial;
            }
            if (!useMat && Joint2 != null)
            {
                if (Joint2 is BoltedJoint joint2)
                    useMat = joint2.PlateMaterial == aMaterial || joint2.Bolt.Material == aMaterial;
                else if (Joint2 is WeldedJoint welded2)
                    useMat = welded2.WeldMaterial == aMaterial;
            }
            return useMat;
        }
        /// <summary>
        /// Gets the beams attached to the extremity node that are not colinears 
        /// to this The list will not contain this beam if attached.
        /// </summary>
        /// <param name="aExtremityNode"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Beam> GetAdjacentBeams(Node aExtremityNode)
        {
            // Results follow the order of aExtremityNode.Elements, leaving out this beam, non-beam
            // elements and beams that ModelHelper.AreElementsColinear reports as colinear. Both
            // index methods below rely on this order.
            List<Beam> result = new List<Beam>();
            foreach (var element in aExtremityNode.Elements)
                if (element != this && element is Beam beam)
                    if (!ModelHelper.AreElementsColinear(this, beam))
                        result.Add(beam);
            return result;
        }
        /// <summary>
        /// Gets the beam attached to this one at the given extremity directly
        /// using its index in the adjacent beams of the extremity node.
        /// </summary>
        /// <param name="aExtremityNode"></param>
        /// <param name="aIndex">Start with 1</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Beam GetAdjacentBeamByIndex(Node aExtremityNode, int aIndex)
        {
            // Indexes start at 1. Zero, negative or too-large indexes give null; with adjacent
            // beams [A, B], index 2 gives B and index 3 gives null.
            if (aIndex > 0)
            {
                var adjacentBeams = GetAdjacentBeams(aExtremityNode);
                if (aIndex <= adjacentBeams.Count)
                    return adjacentBeams[aIndex - 1];
            }
            return null;
        }
        /// <summary>
        /// Gets the index (start with 1) of the AdjacentElements
        /// at the extremity node of the specified beam.
        /// </summary>
        /// <param name="aExtremityNode"></param>
        /// <param name="aAdjacentBeam"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetAdjacentBeamIndex(Node aExtremityNode, Beam aAdjacentBeam)
        {
            var adjacent = GetAdjacentBeams(aExtremityNode);
            // A beam that is not adjacent gives IndexOf -1 and so returns 0. Otherwise the result
            // undoes GetAdjacentBeamByIndex while the node's elements stay unchanged; B in [A, B]
            // returns 2.
            return adjacent.IndexOf(aAdjacentBeam) + 1;
        }
    }
    /// <summary>
    /// A contact element that holds a gap, a stiffness, Mu and a Z direction. All four are written
    /// only when non-zero.
    /// </summary>
    public class Contact : Element, IDuplicatable
    {
        double m_Gap;
        public double Gap
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {

                return m_Gap;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_Gap = value;
            }
        }
        double m_Stiffness;
        public double Stiffness
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {

                return m_Stiffness;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {

                m_Stiffness = value;
            }
        }
        double m_Mu;
        public double Mu
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {

                return m_Mu;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {

                m_Mu = value;
            }
        }
        /// <summary>
        /// Used only by GetLocalAxes, when the contact has zero length.
        /// </summary>
        Vector3D m_ZDir;
        public Vector3D ZDir
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {

                return m_ZDir;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {

                m_ZDir = value;
            }
        }
        public override string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return "Contact";
            }
        }

        public override string Properties
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Format("Node 1: {0}; x = {1} m, y = {2} m, z = {3} m", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format("Node 2: {0}; x = {1} m, y = {2} m, z = {3} m", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) + AnnotationInterpreter.HiddenString(1008) + string.Format("Length: {0} m", DL.Length);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void GetLocalAxes(int end, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            Vector3D dl = DL;
            // Takes this branch only when DL is exactly zero, meaning coincident nodes, and then
            // ignores end.
            if (dl.X == 0 && dl.Y == 0 && dl.Z == 0)
            {
                // With ZDir (0,0,1) and XDir (1,0,0): y = (0,0,1)×(1,0,0) = (0,1,0), z = (0,0,1),
                // and x = y×z = (1,0,0). ZDir must be non-zero and not parallel to XDir, otherwise
                // this cross product is a zero vector before Normalize.
                y = Vector3D.CrossProduct(ZDir, XDir);
                y.Normalize();
                z = ZDir;
                z.Normalize();
                // Needs no normalizing: y is perpendicular to ZDir by construction, and both y and
                // z are unit vectors, so their cross product has unit length.
                x = Vector3D.CrossProduct(y, z);
            }
            else
                base.GetLocalAxes(end, out x, out y, out z);
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Contact()
        {
        }
        /// <summary>
        /// Unlike Beam, the contact's diameter is passed through to the base element unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Contact(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, double diameter)
            : base(line, node1, node2, dl, material, x, diameter)
        { }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            // Shares nodes and other references with the original. ZDir is a Vector3D struct, so
            // the clone holds its own copy of it.
            return MemberwiseClone();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            base.ShallowCopy(other);
            // The cast throws InvalidCastException when other is not a Contact. The base call
            // copies the Element fields first.
            Contact b = (Contact)other;
            Gap = b.Gap;
            Stiffness = b.Stiffness;
            Mu = b.Mu;
            ZDir = b.ZDir;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var result = base.GetProperties(aModel);
            if (Gap != 0)
                result.Add("gap", Gap);
            if (Stiffness != 0)
                result.Add("stiffness", Stiffness);
            if (Mu != 0)
                result.Add("mu", Mu);
            // A zero vector is left out, and SetProperties turns a missing key back into new
            // Vector3D(), the zero vector.
            if (ZDir.Length != 0)
                result.Add("zDirection", ZDir);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            object val;
            Gap = aProperties.TryGetValue("gap", out val) ? (double)val : default;
            Stiffness = aProperties.TryGetValue("stiffness", out val) ? (double)val : default;
            Mu = aProperties.TryGetValue("mu", out val) ? (double)val : default;
            // Expects the stored value to be a string that Vector3D.Parse accepts, such as
            // "0,0,1"; any other boxed type fails the string cast.
            ZDir = aProperties.TryGetValue("zDirection", out val) ? Vector3D.Parse((string)val) : new Vector3D();
        }
    }
}
