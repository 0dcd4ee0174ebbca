/*
 * Holds a set of named double values attached to one node, optionally paired with a second node,
 * plus a body flag. GetProperties stores the nodes as model indexes and adds the map itself;
 * SetProperties resolves those indexes against aModel.Nodes and copies each stored entry into
 * SIFs. The copy constructor duplicates the map, so a copy can be edited without touching the
 * source.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class UserSIF : PSObject, ISerializable
    {
        public UserSIF()
        {
        }

        /// <summary>A copy of another SIF: same nodes, kind and values.</summary>
        public UserSIF(UserSIF other)
            : base(other.Line)
        {
            // Nodes are shared by reference with other, while a non-null map is copied into a new
            // Dictionary so later edits to one do not show in the other; a null map stays null.
            nodeAt = other.nodeAt;
            nodeAf = other.nodeAf;
            isBodySIF = other.isBodySIF;
            sifs = other.sifs != null ? new Dictionary<string, double>(other.sifs) : null;
        }

        private Node nodeAt;
        public Node NodeAt
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return nodeAt; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { nodeAt = value; }
        }
        private Node nodeAf;
        /// <summary>
        /// Optional second node; GetProperties writes its index only when it is set.
        /// </summary>
        public Node NodeAf
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return nodeAf; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { nodeAf = value; }
        }
        private bool isBodySIF;
        public bool IsBodySIF
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return isBodySIF; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { isBodySIF = value; }
        }
        private Dictionary<string, double> sifs;
        public Dictionary<string, double> SIFs
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return sifs; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { sifs = value; }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> res = base.GetProperties(aModel);
            // NodeAt must be set before saving, since its Index is read with no null check.
            res.Add("NodeIndex", NodeAt.Index);
            if (NodeAf != null)
            {
                res.Add("NodeAfIndex", NodeAf.Index);
            }
            res.Add("isBodySIF", IsBodySIF);
            // The dictionary itself is added, not a copy, so the returned properties share it with
            // this object.
            res.Add("SIFs", SIFs);
            return res;


        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        { 
            base.SetProperties(aProperties, aModel, aVersion);
            // NodeIndex, isBodySIF and SIFs are required keys; NodeAfIndex is optional, and when
            // it is absent NodeAf keeps its current value.
            NodeAt = aModel.Nodes[(int)aProperties["NodeIndex"]];
            object focus;
            if (aProperties.TryGetValue("NodeAfIndex", out focus))
                NodeAf = aModel.Nodes[(int)focus];
            IsBodySIF = (bool)aProperties["isBodySIF"];

            // The stored map is read as string-to-object entries, each value is unboxed to double
            // and written into the existing SIFs dictionary by key, so entries already in SIFs but
            // absent from the file are kept.
            foreach (var dict in (Dictionary<string, object>)aProperties["SIFs"])
            {
                SIFs[dict.Key] = (double)dict.Value;
            }

    
        }
    }
}
