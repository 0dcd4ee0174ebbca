/*
 * Holds a pipe-model node: a named point with coordinates, the elements attached to it, and
 * optional joint data. GetProperties and SetProperties turn it into a name-keyed dictionary and
 * back, on top of the base class's source line. Optional values are written only when they differ
 * from their defaults and are read back as those defaults when absent, so a round trip keeps them.
 * ShallowClone and ShallowCopy duplicate a node member by member.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Media.Media3D;
using Newtonsoft.Json.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class Node : PSObject, IIndexed, ISerializable, IDuplicatable
    {
        private int m_Index;
        public int Index
        {
            get
            {
                return this.m_Index;
            }
            set
            {
                this.m_Index = value;
            }
        }
        private string m_Name;
        public string Name
        {
            get
            {
                return this.m_Name;
            }
            set
            {
                this.m_Name = value;
            }
        }
        private Point3D m_Coor;
        /// <summary>
        /// Setting the coordinates also marks them as set; a node never assigned coordinates keeps
        /// IsCoorSet false while Coor reads as the origin.
        /// </summary>
        public Point3D Coor
        {
            get { return this.m_Coor; }
            set
            {
                this.m_Coor = value;
                this.IsCoorSet = true;
            }
        }
        private bool m_IsCoorInput;
        public bool IsCoorInput
        {
            get { return this.m_IsCoorInput; }
            set { this.m_IsCoorInput = value; }
        }
        private bool m_IsCoorSet;
        public bool IsCoorSet
        {
            get { return this.m_IsCoorSet; }
            // Outside code can change the flag only through the Coor setter.
            protected set { this.m_IsCoorSet = value; }
        }
        private bool m_IsGenerated;
        public bool IsGenerated
        {
            get { return this.m_IsGenerated; }
            set { this.m_IsGenerated = value; }
        }
        private JointType m_JointType;
        public JointType JointType
        {
            get { return this.m_JointType; }
            set { this.m_JointType = value; }
        }
        private double m_Mismatch;
        public double Mismatch
        {
            get { return this.m_Mismatch; }
            set { this.m_Mismatch = value; }
        }
        private double m_FilletLength;
        public double FilletLength
        {
            get { return this.m_FilletLength; }
            set { this.m_FilletLength = value; }
        }
        private double m_TMax;
        public double TMax
        {
            get { return this.m_TMax; }
            set { this.m_TMax = value; }
        }
        /// <summary>
        /// Every constructor chains to the parameterless one, so this list is never null after
        /// construction.
        /// </summary>
        public List<Element> Elements;

        public Node()
        {
            Elements = new List<Element>();
        }

        public Node(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// A node at the given coordinates; a model point is a node whose coordinates were input.
        /// The model and the coordinate index of the current values are not kept.
        /// </summary>
        public Node(Model model, double x, double y, double z, bool isModelPoint, int coordinate) : this()
        {
            // Goes through the Coor setter, so IsCoorSet becomes true as well.
            Coor = new Point3D(x, y, z);
            IsCoorInput = isModelPoint;
        }
        public bool IsConstructionNode
        {
            get
            {
                // For example, a new node with an empty Elements list and IsGenerated false counts
                // as a construction node.
                return (this.Elements.Count == 0 && !this.IsGenerated);
            }
        }
        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }
        public void ShallowCopy(object other)
        {
            var node = (Node)other;
            this.Index = node.Index;
            this.Line = node.Line;
            this.Name = node.Name;
            // Assigning through Coor marks this node's coordinates as set even when the other
            // node's were not.
            this.Coor = node.Coor;
            // Only the reference is copied, so both nodes share one list and a change through
            // either shows in both.
            this.Elements = node.Elements;
            this.IsCoorInput = node.IsCoorInput;
            this.JointType = node.JointType;
            this.Mismatch = node.Mismatch;
            this.FilletLength = node.FilletLength;
            this.TMax = node.TMax;
        }
        public object DeepClone()
        {
            return null;
        }
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> dict = null;
            dict = base.GetProperties(aModel);
            dict.Add("Name", Name);
            dict.Add("Coor", Coor);
            // Only true is written; SetProperties treats the mere presence of the key as true.
            if (IsCoorInput)
                dict.Add("IsCoorInput", IsCoorInput);
            // SetProperties restores these same defaults for missing keys, so a Mismatch of 0 is
            // not written and reads back as 0.
            if (JointType != default(JointType))
                dict.Add("JointType", JointType);
            if (Mismatch != 0)
                dict.Add("Mismatch", Mismatch);
            if (FilletLength != 0)
                dict.Add("FilletLength", FilletLength);
            if (TMax != 0)
                dict.Add("TMax", TMax);

            return dict;
        }
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // Name and Coor are required; a missing key makes the indexer throw.
            Name = (string)aProperties["Name"];
            // The stored value must be a string in Point3D's text form, or the cast throws.
            Coor = Point3D.Parse((string)aProperties["Coor"]);
            IsCoorInput = aProperties.ContainsKey("IsCoorInput");
            object dummy;
            // These casts unbox, so each value must be stored with exactly its target type; an int
            // Mismatch, for instance, would throw.
            JointType = aProperties.TryGetValue("JointType", out dummy)
                ? (JointType)dummy
                : default(JointType);
            Mismatch = aProperties.TryGetValue("Mismatch", out dummy) ? (double)dummy : 0;
            FilletLength = aProperties.TryGetValue("FilletLength", out dummy) ? (double)dummy : 0;
            TMax = aProperties.TryGetValue("TMax", out dummy) ? (double)dummy : 0;
        }    
    }
}
