using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Link between a supported node of a linked piping study (ExternalNode, in study StudyID)
    /// and the one, two or four nodes of this structure that carry that support (NodeList).
    /// InitializeLinkParameters reads the supports of the piping node: the link's local axes are
    /// the pipe's axes there, KStat and KDyn the static and dynamic stiffnesses of the supports in
    /// those axes (translations then rotations), FSpring the hanger loads. The loads the piping
    /// study puts on the support are carried to the structure nodes, with friction in the free
    /// directions along a restrained one.
    /// </summary>
    public class NodeLink : Link, IDuplicatable
    {
        public int StudyID;
        public Node ExternalNode;
        public List<Node> NodeList = new List<Node>();
        public double StaticFriction;
        public double DynamicFriction;
        public Clamp Clamp;

        /// <summary>Local x, y and z of the link (z along the pipe), unit vectors.</summary>
        public Vector3D[] LocalAxes = { new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1) };
        public double[] KStat = new double[6];
        public double[] KDyn = new double[6];
        public double[] FSpring = new double[3];
        /// <summary>Order of the four nodes: the pairs (0, 1) and (2, 3) face each other across the pipe.</summary>
        public int[] NodeIndices = { 0, 1, 2, 3 };
        public bool[] EnabledFrictions = new bool[3];

        public NodeLink()
        {
        }

        public NodeLink(int aStudyID, Node aExternalNode, List<Node> aNodeList, double aStaticFriction, double aDynamicFriction, Clamp aClamp)
        {
            StudyID = aStudyID;
            ExternalNode = aExternalNode;
            NodeList = aNodeList ?? new List<Node>();
            StaticFriction = aStaticFriction;
            DynamicFriction = aDynamicFriction;
            Clamp = aClamp;
        }

        #region IDuplicatable

        public object ShallowClone()
        {
            return MemberwiseClone();
        }

        public object DeepClone()
        {
            NodeLink _local = (NodeLink)MemberwiseClone();
            _local.NodeList = new List<Node>(NodeList);
            _local.LocalAxes = (Vector3D[])LocalAxes.Clone();
            _local.KStat = (double[])KStat.Clone();
            _local.KDyn = (double[])KDyn.Clone();
            _local.FSpring = (double[])FSpring.Clone();
            _local.NodeIndices = (int[])NodeIndices.Clone();
            _local.EnabledFrictions = (bool[])EnabledFrictions.Clone();
            return _local;
        }

        public void ShallowCopy(object other)
        {
            NodeLink _local = (NodeLink)other;
            StudyID = _local.StudyID;
            ExternalNode = _local.ExternalNode;
            NodeList = _local.NodeList;
            StaticFriction = _local.StaticFriction;
            DynamicFriction = _local.DynamicFriction;
            Clamp = _local.Clamp;
            LocalAxes = _local.LocalAxes;
            KStat = _local.KStat;
            KDyn = _local.KDyn;
            FSpring = _local.FSpring;
            NodeIndices = _local.NodeIndices;
            EnabledFrictions = _local.EnabledFrictions;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Reads the supports of the piping node in aLinkedModel. Returns 0 when the link can be
        /// used, a negative code when it cannot (see GetErrorDescription).
        /// </summary>
        public int InitializeLinkParameters(Model aLinkedModel)
        {
            if (aLinkedModel == null)
                return -1;
            Node pipeNode = FindNode(aLinkedModel, ExternalNode);
            if (pipeNode == null)
                return -2;
            List<Restraint> restraints = aLinkedModel.Restraints.Where(r => r.Node == pipeNode).ToList();
            if (restraints.Count == 0)
                return -3;
            Piping piping = (Piping)pipeNode.Elements.Find(e => e is Piping);
            if (piping == null)
                return -4;
            if (NodeList.Count != 1 && NodeList.Count != 2 && NodeList.Count != 4)
                return -5;

            piping.GetLocalAxes(piping.Node1 == pipeNode ? 0 : 1, out Vector3D x, out Vector3D y, out Vector3D z);
            x.Normalize();
            y.Normalize();
            z.Normalize();
            LocalAxes = new[] { x, y, z };
            KStat = new double[6];
            KDyn = new double[6];
            FSpring = new double[3];

            foreach (Restraint restraint in restraints)
            {
                if (restraint is Anchor anchor)
                {
                    aLinkedModel.GetLocalAxesAtRestraint(restraint, out Vector3D a, out Vector3D b, out Vector3D c);
                    AddStiffness(KStat, 0, a, anchor.Kx);
                    AddStiffness(KStat, 0, b, anchor.Ky);
                    AddStiffness(KStat, 0, c, anchor.Kz);
                    AddStiffness(KStat, 3, a, anchor.Krx);
                    AddStiffness(KStat, 3, b, anchor.Kry);
                    AddStiffness(KStat, 3, c, anchor.Krz);
                }
                else if (restraint is MultiRestraint multi)
                {
                    aLinkedModel.GetLocalAxesAtRestraint(restraint, out Vector3D a, out Vector3D b, out Vector3D c);
                    AddStiffness(KStat, 0, a, multi.Kx);
                    AddStiffness(KStat, 0, b, multi.Ky);
                    AddStiffness(KStat, 0, c, multi.Kz);
                    AddStiffness(KStat, 3, a, multi.Krx);
                    AddStiffness(KStat, 3, b, multi.Kry);
                    AddStiffness(KStat, 3, c, multi.Krz);
                }
                else if (restraint is SpringHanger hanger)
                {
                    AddStiffness(KStat, 0, hanger.Direction, hanger.Stiffness);
                    int axis = ClosestAxis(hanger.Direction);
                    Vector3D direction = hanger.Direction;
                    direction.Normalize();
                    FSpring[axis] += hanger.Force * Vector3D.DotProduct(direction, LocalAxes[axis]);
                }
                else if (restraint is LinearRestraint linear)
                {
                    double stiffness = linear.Stiffness != 0.0 ? linear.Stiffness
                        : linear.Type == LinearRestraintType.Rotational ? Model.ANCH_RSTIFF : Model.ANCH_TSTIFF;
                    if (linear.Type == LinearRestraintType.Snubber)
                        AddStiffness(KDyn, 0, linear.Direction, stiffness);
                    else
                        AddStiffness(KStat, linear.Type == LinearRestraintType.Rotational ? 3 : 0, linear.Direction, stiffness);
                }
                else if (restraint is AxialRestraint axial)
                {
                    AddStiffness(KStat, 0, axial.Direction, axial.Stiffness != 0.0 ? axial.Stiffness : Model.ANCH_TSTIFF);
                }
            }

            // Friction acts along a free translation when another translation holds the pipe.
            bool held = KStat[0] != 0.0 || KStat[1] != 0.0 || KStat[2] != 0.0;
            for (int k = 0; k < 3; k++)
                EnabledFrictions[k] = held && KStat[k] == 0.0 && (StaticFriction > 0.0 || DynamicFriction > 0.0);

            if (NodeList.Count == 4)
                SortFourNodes();
            return KStat.Any(k => k != 0.0) || KDyn.Any(k => k != 0.0) ? 0 : -6;
        }

        public string GetErrorDescription(int aError)
        {
            string node = ExternalNode != null ? ExternalNode.Name : "";
            switch (aError)
            {
                case 0: return "";
                case -1: return string.Format("Node link {0}: the linked study {1} is not loaded.", node, StudyID);
                case -2: return string.Format("Node link {0}: the node is not in the linked study {1}.", node, StudyID);
                case -3: return string.Format("Node link {0}: the node has no support in the linked study.", node);
                case -4: return string.Format("Node link {0}: no pipe reaches the node in the linked study.", node);
                case -5: return string.Format("Node link {0}: a link joins 1, 2 or 4 structure nodes, not {1}.", node, NodeList.Count);
                case -6: return string.Format("Node link {0}: the supports of the node hold no direction.", node);
                default: return string.Format("Node link {0}: error {1}.", node, aError);
            }
        }

        /// <summary>
        /// Whether a load of the link reaches node aNode in local direction aDof (0-2 forces,
        /// 3-5 moments): a held or rubbing direction; moments only on a one-node link, as a link on
        /// several nodes turns them into forces.
        /// </summary>
        public bool IsActiveDof(int aNode, int aDof)
        {
            if (aNode < 0 || aNode >= NodeList.Count)
                return false;
            if (aDof < 3)
                return KStat[aDof] != 0.0 || EnabledFrictions[aDof];
            return NodeList.Count == 1 && KStat[aDof] != 0.0;
        }

        public int GetNumberOfActiveDofs()
        {
            int count = 0;
            for (int m = 0; m < NodeList.Count; m++)
                for (int k = 0; k < 6; k++)
                    if (IsActiveDof(m, k))
                        count++;
            return count;
        }

        /// <summary>
        /// Shares a link load (local forces then moments) between the link nodes: forces equally,
        /// moments as forces about the nodes' centre. Returns [node, local direction].
        /// </summary>
        public double[,] TransferLoadToLinkNodes(double[] aLinkLoad)
        {
            int count = NodeList.Count;
            double[,] nodeLoads = new double[count, 6];
            if (count == 0)
                return nodeLoads;
            Vector3D force = new Vector3D(aLinkLoad[0], aLinkLoad[1], aLinkLoad[2]);
            Vector3D moment = new Vector3D(aLinkLoad[3], aLinkLoad[4], aLinkLoad[5]);
            if (count == 1)
            {
                for (int k = 0; k < 6; k++)
                    nodeLoads[0, k] = aLinkLoad[k];
            }
            else
            {
                // Node positions in the local axes, about their centre.
                Point3D centre = new Point3D(NodeList.Average(n => n.Coor.X), NodeList.Average(n => n.Coor.Y), NodeList.Average(n => n.Coor.Z));
                Vector3D[] arms = NodeList.Select(n => ToLocal(n.Coor - centre)).ToArray();
                double sum = arms.Sum(r => r.LengthSquared);
                for (int m = 0; m < count; m++)
                {
                    Vector3D nodeForce = force / count;
                    if (sum > 0.0)
                        nodeForce += Vector3D.CrossProduct(moment, arms[m]) / sum;
                    nodeLoads[m, 0] = nodeForce.X;
                    nodeLoads[m, 1] = nodeForce.Y;
                    nodeLoads[m, 2] = nodeForce.Z;
                }
            }
            for (int m = 0; m < count; m++)
                for (int k = 0; k < 6; k++)
                    if (!IsActiveDof(m, k))
                        nodeLoads[m, k] = 0.0;
            return nodeLoads;
        }

        /// <summary>
        /// The load the piping study puts on this support and the piping node's movement, in the
        /// link axes: six force and moment components, then three displacements. aRestraintForces
        /// and aDisplacements are the study's results for one case (six values a restraint, a
        /// node); in an unsigned case the components are magnitudes.
        /// </summary>
        public void ConvertToLinkLocalAxes(Model aModel, bool aSigned, double[] aRestraintForces, double[] aDisplacements, ref double[] aLinkSolution)
        {
            aLinkSolution = new double[9];
            Node pipeNode = FindNode(aModel, ExternalNode);
            if (pipeNode == null)
                return;
            Vector3D force = new Vector3D(), moment = new Vector3D();
            for (int i = 0; i < aModel.Restraints.Count; i++)
            {
                if (aModel.Restraints[i].Node != pipeNode)
                    continue;
                force += new Vector3D(aRestraintForces[6 * i], aRestraintForces[6 * i + 1], aRestraintForces[6 * i + 2]);
                moment += new Vector3D(aRestraintForces[6 * i + 3], aRestraintForces[6 * i + 4], aRestraintForces[6 * i + 5]);
            }
            Vector3D displacement = new Vector3D(aDisplacements[6 * pipeNode.Index], aDisplacements[6 * pipeNode.Index + 1], aDisplacements[6 * pipeNode.Index + 2]);
            Vector3D[] local = { ToLocal(force), ToLocal(moment), ToLocal(displacement) };
            for (int part = 0; part < 3; part++)
            {
                aLinkSolution[3 * part] = local[part].X;
                aLinkSolution[3 * part + 1] = local[part].Y;
                aLinkSolution[3 * part + 2] = local[part].Z;
            }
            if (!aSigned)
                for (int i = 0; i < 6; i++)
                    aLinkSolution[i] = Math.Abs(aLinkSolution[i]);
        }

        /// <summary>Points ExternalNode at the node of the same name in aModel, the linked piping model.</summary>
        public void UpdateExternalNodeWithCurrentModel(Model aModel)
        {
            if (aModel == null || ExternalNode == null)
                return;
            Node node = FindNode(aModel, ExternalNode);
            if (node != null)
                ExternalNode = node;
        }

        static Node FindNode(Model aModel, Node aNode)
        {
            if (aModel == null || aNode == null)
                return null;
            return aModel.Nodes.Contains(aNode) ? aNode : aModel.Nodes.Find(n => n.Name == aNode.Name);
        }

        Vector3D ToLocal(Vector3D aVector)
        {
            return new Vector3D(Vector3D.DotProduct(aVector, LocalAxes[0]), Vector3D.DotProduct(aVector, LocalAxes[1]), Vector3D.DotProduct(aVector, LocalAxes[2]));
        }

        int ClosestAxis(Vector3D aDirection)
        {
            int best = 0;
            for (int k = 1; k < 3; k++)
                if (Math.Abs(Vector3D.DotProduct(aDirection, LocalAxes[k])) > Math.Abs(Vector3D.DotProduct(aDirection, LocalAxes[best])))
                    best = k;
            return best;
        }

        /// <summary>Adds a support stiffness to the link direction nearest to the support's.</summary>
        void AddStiffness(double[] aStiffness, int aFirst, Vector3D aDirection, double aValue)
        {
            if (aValue == 0.0 || aDirection.LengthSquared == 0.0)
                return;
            aStiffness[aFirst + ClosestAxis(aDirection)] += aValue;
        }

        /// <summary>Orders four nodes so that each pair faces the other across the pipe.</summary>
        void SortFourNodes()
        {
            Point3D centre = new Point3D(NodeList.Average(n => n.Coor.X), NodeList.Average(n => n.Coor.Y), NodeList.Average(n => n.Coor.Z));
            Vector3D[] arms = NodeList.Select(n => ToLocal(n.Coor - centre)).ToArray();
            // The node furthest along x and its opposite form the first pair.
            int first = Enumerable.Range(0, 4).OrderByDescending(i => arms[i].X).First();
            int second = Enumerable.Range(0, 4).Where(i => i != first).OrderBy(i => Vector3D.DotProduct(arms[i], arms[first])).First();
            int[] others = Enumerable.Range(0, 4).Where(i => i != first && i != second).OrderByDescending(i => arms[i].Y).ToArray();
            NodeIndices = new[] { first, second, others[0], others[1] };
        }

        #endregion

        #region I/O

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> properties = base.GetProperties(aModel);
            properties.Add("StudyID", StudyID);
            properties.Add("ExternalNode", ExternalNode != null ? ExternalNode.Name : "");
            properties.Add("NodeList", string.Join(",", NodeList.Select(n => n.Index.ToString(CultureInfo.InvariantCulture))));
            properties.Add("StaticFriction", StaticFriction);
            properties.Add("DynamicFriction", DynamicFriction);
            if (Clamp != null)
                properties.Add("Clamp", Clamp.GetProperties(aModel));
            return properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            object value;
            StudyID = aProperties.TryGetValue("StudyID", out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
            // The node belongs to the linked study: it is found by name in that study when it is
            // already loaded, else when it is (UpdateExternalNodeWithCurrentModel).
            ExternalNode = new Node { Name = aProperties.TryGetValue("ExternalNode", out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : "" };
            if (ModelHelper.linkedModels != null && ModelHelper.currentStudy != null)
                UpdateExternalNodeWithCurrentModel(ModelHelper.getLinkedModelByStudyID(StudyID));
            NodeList = new List<Node>();
            if (aProperties.TryGetValue("NodeList", out value))
            {
                foreach (string index in Convert.ToString(value, CultureInfo.InvariantCulture).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    NodeList.Add(aModel.Nodes[int.Parse(index, CultureInfo.InvariantCulture)]);
            }
            StaticFriction = aProperties.TryGetValue("StaticFriction", out value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0.0;
            DynamicFriction = aProperties.TryGetValue("DynamicFriction", out value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0.0;
            Clamp = null;
            if (aProperties.TryGetValue("Clamp", out value) && value is Dictionary<string, object> clamp)
            {
                Clamp = new Clamp();
                Clamp.SetProperties(clamp, aModel, aVersion);
            }
        }

        public override bool IsValid()
        {
            return ExternalNode != null && NodeList.Count > 0;
        }

        #endregion
    }
}
