/*
 * Classifies and navigates the pipe network around nodes, and keeps two static lookup tables. The
 * network is a graph: each Element joins Node1 and Node2, Bends and Valves have extra nodes, and
 * each Node lists its Elements. The traversal methods walk this graph to find the next node or
 * element, or to collect every node reachable from a starting element. The tee methods decide
 * whether a node with two or three pipes forms a tee, and assign run and branch roles and local
 * axes. The static dictionaries keep their contents across calls until the matching Clear method
 * empties them.
 */
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Wrappers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A collection of helper functions for the Model class and for simple
    /// string parsing and interpretation.
    /// </summary>
    public static partial class ModelHelper
    {
        /// <summary>
        /// Returns the Node on the other end of aElement from aInitialNode,
        /// using aInitialNode to know which way to look.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Node FindOppositeNodeForDirection(Node aInitialNode, Element aElement)
        {

            // A Bend always yields its Node3, whichever end aInitialNode is, so direction is taken
            // from the bend's extra node rather than from its far end.
            if (aElement is Bend)
            {
                return ((Bend)aElement).Node3;
            }

            // For other elements the node that is not aInitialNode is returned; if aInitialNode is
            // neither end, the comparison fails and Node1 comes back.
            return (aElement.Node1 == aInitialNode) ? aElement.Node2 : aElement.Node1;
        }

        /// <summary>
        /// Like FindOppositeNodeForDirection, but it looks one element further: when the far node's
        /// next element is a Bend, that Bend's Node3 is returned in place of the far node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Node FindOppositeNodeForDirection2(Node aInitialNode, Element aElement)
        {
            Node tempFoundNode = null;

            //Diving into bend.
            if (aElement is Bend)
            {
                return ((Bend)aElement).Node3;
            }

            tempFoundNode = (aElement.Node1 == aInitialNode) ? aElement.Node2 : aElement.Node1;

            //Looking into the next element
            Element _NextElement = FindOppositeElement(tempFoundNode, aElement);
            // With no element past the far node (an open end), the far node itself is the answer.
            if (_NextElement is null)
            {
                return tempFoundNode;
            }

            Bend _bend = _NextElement as Bend;
            if (!(_bend is null))
            {
                return _bend.Node3;
            }

            return tempFoundNode;
        }

        /// <summary>
        /// Walks outward from aNode past aElement, skipping elements that carry no pipe size, and
        /// returns the first element that does, or null when the walk reaches an open end. A Beam
        /// counts as sized only when its Diameter is nonzero; Rigid, Spring and Matrix elements are
        /// always passed through. Each skip recurses from the skipped element's far end, so a chain
        /// such as rigid, zero-diameter beam, pipe returns the pipe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element FindOppositeElementForSize(Node aNode, Element aElement)
        {
            Element _OppositeElement = FindOppositeElement(aNode, aElement);

            if (!(_OppositeElement is null))
            {
                if (_OppositeElement is Beam)
                {
                    Beam _BeamElement = _OppositeElement as Beam;
                    // The exact comparison with 0.0 means only a diameter stored as exactly zero
                    // is skipped.
                    if (_BeamElement.Diameter == 0.0)
                    {
                        if (_OppositeElement.Node1 == aNode)
                        {
                            return FindOppositeElementForSize(_OppositeElement.Node2, _OppositeElement);
                        }
                        else
                        {
                            return FindOppositeElementForSize(_OppositeElement.Node1, _OppositeElement);
                        }
                    }
                    else
                    {
                        return _OppositeElement;
                    }


                }
                else if (_OppositeElement is Rigid || _OppositeElement is Spring || _OppositeElement is Matrix)
                {
                    // The recursion continues from whichever end of the skipped element is not
                    // aNode.
                    if (_OppositeElement.Node1 == aNode)
                    {
                        return FindOppositeElementForSize(_OppositeElement.Node2, _OppositeElement);
                    }
                    else
                    {
                        return FindOppositeElementForSize(_OppositeElement.Node1, _OppositeElement);
                    }
                }
                else
                {
                    return _OppositeElement;
                }
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Given a list of Node objects (aNodeList), this function tries to
        /// fill it with the values of the nodes that are immediately connected
        /// to aInitialElement.
        /// </summary>
        /// <param name="aInitialNode">A node that aInitialElement is attached to.</param>
        /// <param name="aInitialElement">An element that connects to aInitialNode and
        /// continues the piping. Usually this is the first element of a pipe; for it to
        /// be a node must be defined with a particular starting point.</param>
        /// <param name="aNodeList">This function will fill the list of Nodes with the
        /// definition of the Node List in the TubeStress2015 commands.</param>
        /// <returns>True if the algorithm was successful, false if there's evidence of
        /// a loop that would lead to an infinite range of nodes. The reason why we take
        /// aControlNode is that when that node is reached, true is returned.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool FillNextNodes(Node aInitialNode, Element aInitialElement, List<Node> aNodeList, Node aControlNode)
        {
            // Becomes false once aControlNode is reached; after that, no further recursive calls
            // are started, and the false value is passed back up through every caller.
            bool _Recusion = true;

            // Only the far end of aInitialElement is examined; aInitialNode itself is never added
            // by this call.
            Node o = (aInitialElement.Node1 == aInitialNode) ? aInitialElement.Node2 : aInitialElement.Node1;

            // Nodes already in the list are not expanded again, which keeps the recursion finite
            // on looped networks; IndexOf is a linear search, so cost grows with the square of the
            // node count.
            if (aNodeList.IndexOf(o) == -1)
            {
                // Reaching aControlNode stops the walk without adding it, so the list ends just
                // before that node.
                if (o == aControlNode)
                {
                    _Recusion = false;
                }
                else
                {
                    aNodeList.Add(o);

                    // Each element at the new node except the one just arrived through is followed
                    // in turn. For example, at a tee node reached through the branch, both run
                    // pipes are explored, unless the first one reached aControlNode.
                    foreach (Element _Element in o.Elements)
                    {
                        if ((_Recusion) && (_Element != aInitialElement))
                            _Recusion = ModelHelper.FillNextNodes(o, _Element, aNodeList, aControlNode);
                    }
                }
            }


            // A Bend's Node3 and a Valve's PB and PC nodes are handled the same way as the far
            // end. They are still added to the list when an earlier branch already returned false;
            // only their onward recursion is skipped then.
            Bend _Bend = aInitialElement as Bend;
            if (_Bend != null)
            {
                o = _Bend.Node3;

                if (o != null)
                {
                    if (aNodeList.IndexOf(o) == -1)
                    {
                        if (o == aControlNode)
                        {
                            _Recusion = false;
                        }
                        else
                        {
                            aNodeList.Add(o);

                            foreach (Element _Element in o.Elements)
                            {
                                if ((_Recusion) && (_Element != aInitialElement))
                                    _Recusion = ModelHelper.FillNextNodes(o, _Element, aNodeList, aControlNode);
                            }
                        }
                    }
                }
            }
            else
            {
                // Valve handling runs only when the element is not a Bend; any other element type
                // contributes only its far end.
                Valve _Valve = aInitialElement as Valve;
                if (_Valve != null)
                {
                    o = _Valve.PB;
                    if (o != null)
                    {

                        if (aNodeList.IndexOf(o) == -1)
                        {
                            if (o == aControlNode)
                            {
                                _Recusion = false;
                            }
                            else
                            {
                                aNodeList.Add(o);

                                foreach (Element _Element in o.Elements)
                                {
                                    if ((_Recusion) && (_Element != aInitialElement))
                                        _Recusion = ModelHelper.FillNextNodes(o, _Element, aNodeList, aControlNode);
                                }
                            }
                        }

                    }

                    o = _Valve.PC;
                    if (o != null)
                    {

                        if (aNodeList.IndexOf(o) == -1)
                        {
                            if (o == aControlNode)
                            {
                                _Recusion = false;
                            }
                            else
                            {
                                aNodeList.Add(o);

                                foreach (Element _Element in o.Elements)
                                {
                                    if ((_Recusion) && (_Element != aInitialElement))
                                        _Recusion = ModelHelper.FillNextNodes(o, _Element, aNodeList, aControlNode);
                                }
                            }
                        }

                    }

                }
            }

            // True means aControlNode was never met anywhere in this subtree.
            return _Recusion;
        }

        /// <summary>
        /// Returns an element, searching by the names of its end nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element FindElementByNodeNames(Model aModel, string aNode1Name, string aNode2Name)
        {
            // List.Find returns the first element the matcher's JoinsNodes predicate accepts, or
            // null when none does.
            NodeNamesMatcher matcher = new NodeNamesMatcher();
            matcher.aNode1Name = aNode1Name;
            matcher.aNode2Name = aNode2Name;

            return aModel.Elements.Find(matcher.JoinsNodes);
        }

        /// <summary>
        /// Re-sets the dictionary that identifies the drawn elements with their
        /// unique GUID names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearElementUniqueNames()
        {
            m_ElementUniqueNames.Clear();
        }

        /// <summary>
        /// Returns a GUID string that corresponds to the FrameworkElement object given, by searching
        /// in the dictionary that contains the relations. If the FrameworkElement is not in the dictionary,
        /// it calls Guid.NewGUID() and creates a new "association unique GUID" - "FrameworkElement" pair.
        /// </summary>
        /// <param name="aObject">A WPF FrameworkElement object, from Windows.Controls that has been
        /// painted on a Canvas object.</param>
        /// <returns>A GUID string that uniquely identifies the FrameworkElement object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetElementUniqueName(object aObject)
        {
            // The first request for an object creates its GUID; later requests return the same
            // string until ClearElementUniqueNames runs. Keys are looked up with the dictionary's
            // key comparison.
            if (!m_ElementUniqueNames.ContainsKey(aObject))
                m_ElementUniqueNames.Add(aObject, Guid.NewGuid().ToString());

            return m_ElementUniqueNames[aObject];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearEntityMap()
        {
            m_EntityMap.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddObjectsToEntityMap(object aKeyObject, object aValueObject)
        {
            // For a key already present, the first stored value is kept and the new value is
            // silently ignored.
            if (!m_EntityMap.ContainsKey(aKeyObject))
                m_EntityMap.Add(aKeyObject, aValueObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetValueFromEntityMap(object aKeyObject)
        {
            // Only Restraint, Element and NodeLink keys are looked up; any other key, and a null
            // key (which matches no type pattern), returns null even if AddObjectsToEntityMap
            // stored it.
            switch (aKeyObject)
            {
                case Restraint _:
                case Element _:
                case NodeLink _:
                    {
                        if (m_EntityMap.ContainsKey(aKeyObject))
                        {
                            return m_EntityMap[aKeyObject];
                        }
                        break;
                    }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTeeLocalAxes(Tee aTee)
        {
            Vector3D _vRun;
            Vector3D _vBranch;

            // NonStandard tees keep whatever axes they already have.
            if (aTee.Type == TeeType.NonStandard)
                return;

            _vRun = new Vector3D(aTee.Run1.DL.X, aTee.Run1.DL.Y, aTee.Run1.DL.Z);
            _vRun.Normalize();

            _vBranch = new Vector3D(aTee.Branch.DL.X, aTee.Branch.DL.Y, aTee.Branch.DL.Z);
            _vBranch.Normalize();

            // Both run pipes take the branch direction as their local X, and the branch takes the
            // Run1 direction, so each member's X axis lies across its own centreline.
            aTee.Run1.XDir = _vBranch;
            aTee.Run2.XDir = _vBranch;
            aTee.Branch.XDir = _vRun;

        }

        #region Revista digital

        /// <summary>
        /// Tells if the given node has a lumped mass, a DLCS, a restraint or a
        /// node load of any static case attached to it.
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aNode"></param>
        /// <returns>True if any information is attached to the node.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeContainsAttachedInformation(Model aModel, Node aNode)
        {
            bool returnValue = false;

            // The checks run from cheapest to broadest: lumped masses, DLCS entries, restraints,
            // then node loads in every static case. Any single hit is enough to return true.
            if (FindLumpMassWithNode(aModel, aNode) != null)
                return true;


            if (FindDLCSWithNode(aModel, aNode) != null)
                return true;

            foreach (Restraint _Restraint in aModel.Restraints)
            {
                if (_Restraint.Node == aNode)
                {
                    returnValue = true;
                    break;
                }
            }

            if (!returnValue)
            {
                foreach (StaticCase _StaticCase in aModel.StaticCases)
                {
                    if (_StaticCase.NodeLoads != null)
                    {
                        // Static cases whose NodeLoads is null are skipped rather than treated as
                        // having loads.
                        if (_StaticCase.NodeLoads.TryGetValue(aNode, out var aNodeLoad))
                        {
                            returnValue = true;
                            break;

                        }
                    }
                }
            }
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LumpedMass FindLumpMassWithNode(Model aModel, Node aNode)
        {
            LumpedMassAtNodeMatcher matcher = new LumpedMassAtNodeMatcher();
            matcher.aNode = aNode;
            return aModel.LumpedMasses.Find(matcher.IsAtNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DLCS FindDLCSWithNode(Model aModel, Node aNode)
        {
            DLCSAtNodeMatcher matcher = new DLCSAtNodeMatcher();
            matcher.aNode = aNode;
            return aModel.DLCSs.Find(matcher.IsAtNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateAngle(Element aPipe1, Element aPipe2, bool aDistantElement = false)
        {
            double _Result;
            // The pipes count as connected when pipe2 ends where pipe1 starts, or pipe1 ends where
            // pipe2 starts. aDistantElement forces this to true for pipes that do not share a
            // node.
            bool _IsConnected = (aPipe1.Node1 == aPipe2.Node2);

            if (_IsConnected)
            {
            }
            else
            {
                if (aDistantElement)
                {
                    _IsConnected = true;
                }
                else
                {
                    _IsConnected = (aPipe1.Node2 == aPipe2.Node1);
                }
            }

            _Result = Geometry.GetVectorsAngle(aPipe1.DL.X, aPipe1.DL.Y, aPipe1.DL.Z, aPipe2.DL.X, aPipe2.DL.Y, aPipe2.DL.Z);

            // Pipes that meet head to head or tail to tail have DL vectors pointing opposite ways,
            // so the result is taken as PI minus the raw angle. This makes a straight pair give 0
            // in both orientations, matching a head-to-tail pair.
            if (!_IsConnected)
            {
                _Result = Math.PI - _Result;
            }

            return _Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Tee TeeAtPipeNode(Model aModel, Pipe aPipe, Node aNode, out int position)
        {
            Tee returnValue;

            if (aModel.Tees.TryGetValue(aNode, out returnValue) == true)
            {
                // Position is 1 for Run1 and 2 for Run2. Any other pipe, including one that is not
                // a member at all, gets 3; 0 means the node has no tee. SetTeeMember accepts the
                // same numbers.
                position = (returnValue.Run1 == aPipe) ? 1 : (returnValue.Run2 == aPipe) ? 2 : 3;
                return returnValue;
            }

            position = 0;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTeeMember(Tee aTee, Pipe aPipe, int aPosition)
        {
            // Positions other than 1 to 3, such as the 0 from TeeAtPipeNode, change nothing.
            switch (aPosition)
            {
                case 1:
                    aTee.Run1 = aPipe;
                    break;
                case 2:
                    aTee.Run2 = aPipe;
                    break;
                case 3:
                    aTee.Branch = aPipe;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetTeeMembers(List<Pipe> pipes, out int irun1, out int irun2, out int ibranch, out double angle)
        {
            #region The pipes lay on axis X, Y or Z.

            // Expects exactly three pipes. The collinear pair becomes the run and the third pipe
            // the branch; if no pair qualifies, all indices stay -1.
            Vector3D[] vectorpipes = new Vector3D[3]
            {
                    pipes[0].DL,
                    pipes[1].DL,
                    pipes[2].DL
            };

            vectorpipes[0].Normalize();
            vectorpipes[1].Normalize();
            vectorpipes[2].Normalize();

            // Absolute dot products make a pair collinear whether the pipes point the same way or
            // opposite ways.
            double dot12 = Math.Abs(Vector3D.DotProduct(vectorpipes[0], vectorpipes[1]));
            double dot13 = Math.Abs(Vector3D.DotProduct(vectorpipes[0], vectorpipes[2]));
            double dot23 = Math.Abs(Vector3D.DotProduct(vectorpipes[1], vectorpipes[2]));

            ibranch = -1;
            irun1 = -1;
            irun2 = -1;
            angle = 0.0;
            // Pairs are tested in the order 1-2, 1-3, 2-3, and the first pair at or above the
            // 0.99863 threshold becomes the run. The larger of the branch's two dot products with
            // the run pipes is kept for the angle.
            if (dot12 >= 0.99863)
            {
                ibranch = 2;
                irun1 = 0;
                irun2 = 1;

                if (dot13 > dot23)
                {
                    angle = dot13;
                }
                else
                {
                    angle = dot23;
                }
            }
            else
            {
                if (dot13 >= 0.99863)
                {
                    ibranch = 1;
                    irun1 = 0;
                    irun2 = 2;

                    if (dot12 > dot23)
                    {
                        angle = dot12;
                    }
                    else
                    {
                        angle = dot23;
                    }
                }
                else
                {
                    if (dot23 >= 0.99863)
                    {
                        ibranch = 0;
                        irun1 = 1;
                        irun2 = 2;

                        if (dot12 > dot13)
                        {
                            angle = dot12;
                        }
                        else
                        {
                            angle = dot13;
                        }
                    }
                }
            }

            // The angle is the branch's deviation from the run line, from 0 to PI/2. A
            // perpendicular branch has dot 0, giving acos(0) = PI/2; a 45-degree branch has about
            // 0.707, giving PI/4. When no run pair was found, angle is still 0.0, so the result is
            // PI/2.
            angle = Math.Acos(angle);

            #endregion
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NodeTeeStatus GetNodeTeeStatus(Model aModel, Node aNode, out Tee tee)
        {
            NodeTeeStatus _NodeTeeStatus = NodeTeeStatus.Other;
            List<Element> _NodeElement;
            Pipe _aPipe1 = null;
            Pipe _aPipe2 = null;
            double alpha;
            tee = null;

            // A tee already registered in aModel.Tees for this node wins, and it is returned
            // through the out parameter.
            if (aModel.Tees.TryGetValue(aNode, out tee))
            {
                return NodeTeeStatus.Tee;
            }

            // This count still includes Release elements; they are filtered out only in the next
            // step.
            if (aNode.Elements.Count < 2)
            {
                return _NodeTeeStatus;
            }

            // Release elements are ignored when sorting the node. Four or more remaining elements
            // fall through to Other with tee left null.
            _NodeElement = aNode.Elements.Where(nE => !(nE is Release)).ToList();

            if (_NodeElement.Count == 2)
            {
                _aPipe1 = _NodeElement[0] as Pipe;
                _aPipe2 = _NodeElement[1] as Pipe;

                if (_aPipe1 == null || _aPipe2 == null)
                {
                    return _NodeTeeStatus;
                }

                // The Tee built here is only returned through the out parameter; it is not added
                // to aModel.Tees.
                tee = new Tee();
                #region Runs(...)
                tee.Node = aNode;
                tee.Run1 = _aPipe1;
                tee.Run2 = _aPipe2;
                #endregion

                alpha = CalculateAngle(_aPipe1, _aPipe2, false);

                // Two pipes are regular only when their diameters differ by at most 0.0001 and
                // CalculateAngle gives no more than 3 degrees. Otherwise the status is
                // TwoPipesNonRegular.
                if (Math.Abs(_aPipe1.Diameter - _aPipe2.Diameter) > 0.0001 ||
                    Geometry.RadianToDegree(alpha) > 3)
                {
                    _NodeTeeStatus = NodeTeeStatus.TwoPipesNonRegular;
                }
                else
                {
                    _NodeTeeStatus = NodeTeeStatus.TwoPipesRegular;
                }
            }
            else if (_NodeElement.Count == 3)
            {
                //A piping node with 3 elements has the potential to be a tee, no sure.

                if (_NodeElement.All(_PipingElement => _PipingElement.GetType() == typeof(Pipe)))
                {
                    // This block is reached only when all three elements are exactly of type Pipe;
                    // subclasses fail the GetType test and leave the status as Other.
                    int irun1 = 0, irun2 = 0, ibranch = 0;
                    double angle;

                    tee = new Tee();
                    tee.Node = aNode;
                    List<Pipe> _Pipes = _NodeElement.Cast<Pipe>().ToList();
                    GetTeeMembers(_Pipes, out irun1, out irun2, out ibranch, out angle);

                    #region Runs(...)
                    // With no collinear pair, pipes keep their list order as Run1, Run2 and
                    // Branch, and Angle is left unset.
                    if (ibranch == -1)
                    {
                        tee.Run1 = _Pipes[0];
                        tee.Run2 = _Pipes[1];
                        tee.Branch = _Pipes[2];
                        _NodeTeeStatus = NodeTeeStatus.ThreePipesNonRegular;
                    }
                    else
                    {
                        tee.Run1 = _Pipes[irun1];
                        tee.Run2 = _Pipes[irun2];
                        tee.Branch = _Pipes[ibranch];
                        tee.Angle = angle;
                        _NodeTeeStatus = NodeTeeStatus.ThreePipesRegular;
                    }
                    #endregion
                }
            }

            return _NodeTeeStatus;
        }
        #endregion
    }
}
