/*
 * Records a tee junction at one node: a branch pipe, two run pipes, a type, a taper flag and
 * several double-valued section dimensions. GetProperties writes the node and pipes as indexes
 * into the model, and SetProperties resolves those indexes against aModel.Nodes and
 * aModel.Elements. The model's nodes and elements must therefore be loaded before a tee is read.
 * Zero dimensions and a false taper flag are left out on write and come back as defaults on read.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    // A class to represent a tee.
    public class Tee : ISerializable, IDuplicatable
    {
        public Node Node;
        /// <summary>
        /// SetProperties casts the referenced elements to Pipe, so each saved index must point at a
        /// Pipe element in aModel.Elements.
        /// </summary>
        public Pipe Branch;
        public Pipe Run1, Run2;

        public TeeType Type;

        /// <summary>
        /// Written only when true; on load the mere presence of the key sets it to true, whatever
        /// value is stored under it.
        /// </summary>
        public bool Taper;

        // the cross section properties.
        public int Nc;      // the number of chords.
        /// <summary>
        /// These dimensions are each written only when nonzero, so a missing key on load reads back
        /// as 0.
        /// </summary>
        public double L1;
        public double TN;
        public double RP;
        public double PD;
        public double R2;
        public double RX;
        public double RE;

        /// <summary>
        /// Unlike the other dimensions, Angle is always written and is read with a required lookup,
        /// so a property set without it throws KeyNotFoundException.
        /// </summary>
        public double Angle;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Tee()
        {
        }


        /// <summary>
        /// Shallow copy
        /// 
        /// <remarks>
        /// MemberwiseClone
        /// 
        ///     <para>https://www.dofactory.com/reference/memberwiseclone</para>
        /// </remarks> 
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            // The clone shares the same Node and Pipe references as this tee.
            return MemberwiseClone();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            // Throws InvalidCastException if other is not a Tee; references are copied as they
            // are, so both tees then point at the same Node and Pipe objects.
            Tee _local = (Tee)other;
            Node = _local.Node;
            Branch = _local.Branch;
            Run1 = _local.Run1;
            Run2 = _local.Run2;
            Type = _local.Type;
            Taper= _local.Taper;
            L1 = _local.L1;
            TN = _local.TN;
            RP = _local.RP;
            PD = _local.PD;
            R2 = _local.R2;
            RX = _local.RX;
            RE = _local.RE;
            Angle = _local.Angle;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public object DeepClone()
        {
            return null;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetProperties(Model aModel)
        {
            // Node, Branch, Run1 and Run2 must all be set here, since each Index is read directly.
            Dictionary<string, object> res = new Dictionary<string, object>
            {
                { "NodeIndex", Node.Index },
                { "BranchIndex", Branch.Index },
                { "Run1Index", Run1.Index },
                { "Run2Index", Run2.Index },
                { "Type", Type},
            };
            if (L1 != 0)
                res.Add("L1", L1);
            if (Taper)
                res.Add("Taper", Taper);
            if (TN != 0)
                res.Add("TN", TN);
            if (RP != 0)
                res.Add("RP", RP);
            if (PD != 0)
                res.Add("PD", PD);
            if (R2 != 0)
                res.Add("R2", R2);
            if (RX != 0)
                res.Add("RX", RX);
            if (RE != 0)
                res.Add("RE", RE);

            res.Add("Angle", Angle);

            return res;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // NodeIndex, BranchIndex, Run1Index, Run2Index and Type are required keys; the indexer
            // throws if any is absent, and an out-of-range index throws from the model lists.
            Node = aModel.Nodes[(int)aProperties["NodeIndex"]];
            Branch = (Pipe)(aModel.Elements[(int)aProperties["BranchIndex"]]);
            Run1 = (Pipe)(aModel.Elements[(int)aProperties["Run1Index"]]);
            Run2 = (Pipe)(aModel.Elements[(int)aProperties["Run2Index"]]);

            Type = (TeeType)aProperties["Type"];


            object focus;
            L1 = aProperties.TryGetValue("L1", out focus) ? (double)focus : 0;
            Taper = aProperties.ContainsKey("Taper");
            TN = aProperties.TryGetValue("TN", out focus) ? (double)focus : 0;
            RP = aProperties.TryGetValue("RP", out focus) ? (double)focus : 0;
            PD = aProperties.TryGetValue("PD", out focus) ? (double)focus : 0;
            R2 = aProperties.TryGetValue("R2", out focus) ? (double)focus : 0;
            RX = aProperties.TryGetValue("RX", out focus) ? (double)focus : 0;
            RE = aProperties.TryGetValue("RE", out focus) ? (double)focus : 0;

            Angle = (double)aProperties["Angle"];
        }
    }
}
