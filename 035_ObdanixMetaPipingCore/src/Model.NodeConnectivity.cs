/*
 * Builds and checks the node network of a piping model. It links elements to their nodes,
 * renumbers nodes, elements and restraints by list position, and collects the restrained nodes in
 * index order. Node coordinates are passed along ranges of elements: each element places one end
 * from the other plus its DL vector, and places any intermediary nodes from Node1 plus their
 * offset. FindRangeDirection picks the direction of that pass from where the range touches the
 * header. SetNodeCoordinates is the one place where coordinates are written and conflicts are
 * reported through AddMessage. Its overwrite rule depends on the element counts that
 * SetNodeConnectivity builds, so connectivity must be set before placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core 
{
   public partial class Model
   {
      #region Defining methods
      
      /// <summary>
      /// Each element is added to its nodes' element lists without clearing them first, so a second
      /// call adds every element twice. SetNodeCoordinates relies on these counts.
      /// </summary>
      public void SetNodeConnectivity()
      {
         // Both end nodes and each intermediary node of a compound element get the element. A
         // node's Elements.Count is therefore the number of elements meeting there, so an end
         // shared by two pipes ends with a count of 2.
         foreach (var element in Elements)
         {
            element.Node1.Elements.Add(element);
            element.Node2.Elements.Add(element);

            if (element is ICompoundElement compoundElement)
            {
                foreach (var node in compoundElement.IntermediaryNodes)
                {
                  node.Elements.Add(element);
                }
            }
         }
      }

      public void ReindexNodesAndElements()
      {
         // Index values follow the current list order, so this must run again after any insert or
         // removal. CreateRestrainedNodeList sorts by Node.Index and would otherwise use stale
         // numbers.
         for (int i = 0; i < Nodes.Count; i++)
         {
            Nodes[i].Index = i;
         }
         for (int i = 0; i < Elements.Count; i++)
         {
            Elements[i].Index = i;
         }
         for (int i = 0; i < Restraints.Count; i++)
         {
            Restraints[i].Index = i;
         }
      }

      public void CreateRestrainedNodeList()
      {
         // The list is rebuilt from scratch on each call, so nodes of restraints that were removed
         // do not stay in it.
         RestrainedNodes.Clear();

         foreach (var res in Restraints)
         {
            // Several restraints on the same node add that node only once.
            if (!RestrainedNodes.Contains(res.Node))
            {
               RestrainedNodes.Add(res.Node);
            }
         }
         // The sort gives node-list order. For example, restraints on nodes with Index 7, 2 and 7
         // yield [2, 7].
         RestrainedNodes.Sort(delegate (Node x, Node y) { return x.Index.CompareTo(y.Index); });
      }
        
        private Node GetOrAddNode(int line, string name)
        {
            NodeNameMatcher matcher;

            matcher = new NodeNameMatcher();
            matcher.name = name;
            // Takes the first node that the matcher accepts for this name, by a linear search over
            // all nodes.
            Node node = Nodes.FirstOrDefault(matcher.HasName); 
            // An unknown name creates a node that records the line where it first appeared. Later
            // lookups of that name return the same instance.
            if (node == null)
            {
                node = new Node() { Name = matcher.name, Line = line };
                Nodes.Add(node);
            }

            return node;
        }

        private void ReadJointData(
           Node node,
           FreCard card,
           Material material)
        {
            JointType jointType;
            int jointCode;
            int jointPrecodeNumber;

            // The joint type is decoded only while it is still None, so the first card that sets
            // it wins. Without a material nothing is decoded.
            if (node.JointType == JointType.None && material != null)
            {
                jointType = JointType.None;
                jointCode = card.GetInteger(AnnotationInterpreter.HiddenString(3380), 0);
                jointPrecodeNumber = card.GetInteger(AnnotationInterpreter.HiddenString(2724), 0);

                if (material.Type == MaterialType.Composite)
                {
                    // Composite: precodes 65 to 68 map to joint types 101 to 104, so 66 gives 102.
                    if (jointPrecodeNumber >= 65 && jointPrecodeNumber <= 68)
                    {
                        jointType = (JointType)(jointPrecodeNumber - 65 + 101);
                    }
                }
                else if (material.Type == MaterialType.HDPE)
                {
                    // HDPE: precodes 1 to 4 map to joint types 201 to 204.
                    if (jointPrecodeNumber >= 1 && jointPrecodeNumber <= 4)
                    {
                        jointType = (JointType)(jointPrecodeNumber + 200);
                    }
                }
                else if (jointCode == 0)
                {
                    // Other materials with joint code 0: precodes 1 to 9 except 7 map to 11 to 19,
                    // skipping 17. For example, 3 gives 13.
                    if (jointPrecodeNumber >= 1 && jointPrecodeNumber <= 9 && jointPrecodeNumber != 7)
                    {
                        jointType = (JointType)(jointPrecodeNumber + 10);
                    }
                }
                else if (jointCode >= 1 && jointCode <= 6 && jointCode != 5)
                {
                    // A joint code from 1 to 6, except 5, is used as the joint type directly. Any
                    // other combination leaves None, which is still written back.
                    jointType = (JointType)jointCode;
                }

                node.JointType = jointType;
            }

            // Mismatch, fillet length and TMax are each read only while they are zero, so a value
            // set from an earlier card is kept. GetReal gets 0.0 as its default and is passed
            // m_DiameterFactor.
            if (node.Mismatch == 0)
            {
                node.Mismatch = card.GetReal(AnnotationInterpreter.HiddenString(3384), 0.0, m_DiameterFactor, false);
            }

            if (node.FilletLength == 0)
            {
                node.FilletLength = card.GetReal(AnnotationInterpreter.HiddenString(3388), 0.0, m_DiameterFactor, false);
            }

            if (node.TMax == 0)
            {
                node.TMax = card.GetReal(AnnotationInterpreter.HiddenString(2680), 0.0, m_DiameterFactor, false);
            }
        }

        private void PlaceRangeNodes(
           Tuple<int, int> rangePipe,
           bool headingFlowToRange)
        {
            int headerLowIndex = rangePipe.Item1;
            int headerHighIndex = rangePipe.Item2;

            // Forward placement must run from low to high, because each element places its Node2
            // from its Node1, which the previous element has just set. Backward placement runs
            // from high to low for the mirror reason. For range 3..5 forward, element 3's Node1
            // must already hold coordinates.
            if (headingFlowToRange)
            {
                for (int i = headerLowIndex; i <= headerHighIndex; i++)
                {
                    PlaceElementNodes(Elements[i], true);
                }
            }
            else
            {
                for (int i = headerHighIndex; i >= headerLowIndex; i--)
                {
                    PlaceElementNodes(Elements[i], false);
                }
            }
        }

        private void PlaceElementNodes(
          Element _element,
          bool _headingFlowToRange)
        {
            if (_headingFlowToRange)
            {
                // Forward: Node2 = Node1 + DL. For example, Node1 at (0,0,0) with DL (1,0,0) puts
                // Node2 at (1,0,0).
                SetNodeCoordinates(_element.Node2, _element.Node1.Coor + _element.DL);
            }
            else
            {
                // Backward: Node1 = Node2 - DL, so this element's start becomes the end for the
                // next lower element.
                SetNodeCoordinates(_element.Node1, _element.Node2.Coor - _element.DL);
            }

            if (_element is ICompoundElement element)
            {
                // Intermediary nodes are placed from Node1. Forward placement expects Node1 to be
                // set already, and backward placement has just set it.
                foreach (var node in element.IntermediaryNodes)
                {
                    SetNodeCoordinates(node, _element.Node1.Coor + element.Offset(node));
                }
            }
        }

        private bool FindRangeDirection(
         Tuple<int, int> rangeHeader,
         Tuple<int, int> rangePipe,
         ref bool headingFlowToRange)
        {
            var elementHeader = Elements[rangeHeader.Item1];
            var elementPipe = Elements[rangeHeader.Item2];
            // Possible contact points are the range's first start node, its last end node and,
            // when the last element is compound, that element's intermediary nodes.
            var allPipeNodes = new List<Node>
            {
                Elements[rangePipe.Item1].Node1,
                Elements[rangePipe.Item2].Node2
            };

            if (Elements[rangePipe.Item2] is ICompoundElement element)
            {
                allPipeNodes.AddRange(element.IntermediaryNodes);
            }

            // If the header element starts on the pipe range, placement runs forward.
            if (allPipeNodes.Contains(elementHeader.Node1))
            {
                headingFlowToRange = true;
                return true;
            }
            else if (allPipeNodes.Contains(elementPipe.Node2))
            {
                // Otherwise, if the element taken at rangeHeader.Item2 ends on the pipe range,
                // placement runs backward.
                headingFlowToRange = false;
                return true;
            }

            // As a last check, the header-side compound element may touch the pipe range at one of
            // its intermediary nodes.
            if (elementPipe is ICompoundElement compoundElement)
            {
                var commonNodes =
              allPipeNodes.Intersect(compoundElement.IntermediaryNodes);
                if (commonNodes.Any())
                {
                    headingFlowToRange = false;
                    var commonNode = commonNodes.First();
                    var commonNodeOffset = 
                 ((ICompoundElement)elementPipe).Offset(commonNode);
                    // Node2 is found by subtracting the common node's offset to get where Node1
                    // would be, then adding DL. For example, a common node at (5,0,0) with offset
                    // (2,0,0) and DL (4,0,0) gives (7,0,0).
                    SetNodeCoordinates(
                 elementPipe.Node2,
                 commonNode.Coor - commonNodeOffset + elementPipe.DL);
                    return true;
                }
            }
            // No contact was found, so headingFlowToRange is left as it was passed in.
            return false;
        }

        private bool SetNodeCoordinates(
        Node node,
        Point3D point)
        {
            bool correctNode = true;

            // A node without coordinates simply takes the point, and the call succeeds.
            if (!node.IsCoorSet)
            {
                node.Coor = point;
                return correctNode;
            }

            double deltaX = Math.Abs(point.X - node.Coor.X);
            double deltaY = Math.Abs(point.Y - node.Coor.Y);
            double deltaZ = Math.Abs(point.Z - node.Coor.Z);

            // The 0.005 limit is tighter than 0.0762, so outOfPrecision is true whenever
            // outOfTolerance is. A difference of 0.01 on one axis only warns, while 0.1 is an
            // error.
            bool outOfTolerance = deltaX > 0.0762 || deltaY > 0.0762 || deltaZ > 0.0762;
            bool outOfPrecision = deltaX > 0.005 || deltaY > 0.005 || deltaZ > 0.005;

            if (outOfTolerance || outOfPrecision)
            {
                var text = string.Concat(new string[]
                {
                    AnnotationInterpreter.HiddenString(3392),
                    node.Name,
                    AnnotationInterpreter.HiddenString(3396),
                    string.Format(AnnotationInterpreter.HiddenString(3400), point.X - node.Coor.X),
                    AnnotationInterpreter.HiddenString(3404),
                    string.Format(AnnotationInterpreter.HiddenString(3400), point.Y - node.Coor.Y),
                    AnnotationInterpreter.HiddenString(3408),
                    string.Format(AnnotationInterpreter.HiddenString(3400), point.Z - node.Coor.Z)
                });
                // 'e' is used beyond 0.0762 and 'w' between 0.005 and 0.0762. The reported
                // differences are signed, the new value minus the existing one.
                AddMessage(text, outOfTolerance ? 'e' : 'w', -1);
                // Only an error makes the call return false; after a warning the node still counts
                // as correct.
                correctNode = !outOfTolerance;
            }

            // A node referenced by exactly one element is moved to the new point even after a
            // conflict message. Nodes with more elements keep their first coordinates.
            if (node.Elements.Count == 1)
            {
                node.Coor = point;
            }

            return correctNode;
        }
        
        private CoordinateSystem ParseCoordinateSystem(char _coordinateSystemKey)
        {
            // Keys not listed here, including a lowercase 'l', fall back to Global, the same
            // result as '0'.
            var coordinateSystem = CoordinateSystem.Global;

            if (_coordinateSystemKey == '0')
            {
                coordinateSystem = CoordinateSystem.Global;
            }
            else if (_coordinateSystemKey == '1')
            {
                coordinateSystem = CoordinateSystem.LocalToConnectedElement;
            }
            else if (_coordinateSystemKey == '2')
            {
                coordinateSystem = CoordinateSystem.LocalToPrecedingElement;
            }
            else if (_coordinateSystemKey == '3')
            {
                coordinateSystem = CoordinateSystem.LocalToFollowingElement;
            }
            else if (_coordinateSystemKey == 'L')
            {
                coordinateSystem = CoordinateSystem.Local;
            }

            return coordinateSystem;
        }

        private void DecodeCombinationCode(
         char _combinationCode,
         out int _modalCombination,
         out int _levelCombination,
         out int _combinationOrder)
        {
            // Each code gives a fixed triple of modal combination, level combination and order,
            // and letters match in either case. '4', '7', 'D' and any unknown character all give
            // zeros. For example, '6' gives 1, 1, 1 and 'E' gives 7, 1, 2.
            switch (_combinationCode)
            {
                case '0':
                    _modalCombination = 1;
                    _levelCombination = 0;
                    _combinationOrder = 0;
                    break;
                case '1':
                    _modalCombination = 1;
                    _levelCombination = 1;
                    _combinationOrder = 0;
                    break;
                case '2':
                    _modalCombination = 1;
                    _levelCombination = 5;
                    _combinationOrder = 0;
                    break;
                case '3':
                    _modalCombination = 4;
                    _levelCombination = 1;
                    _combinationOrder = 0;
                    break;
                case '4':
                case '7':
                    _modalCombination = 0;
                    _levelCombination = 0;
                    _combinationOrder = 0;
                    break;
                case '5':
                    _modalCombination = 1;
                    _levelCombination = 0;
                    _combinationOrder = 1;
                    break;
                case '6':
                    _modalCombination = 1;
                    _levelCombination = 1;
                    _combinationOrder = 1;
                    break;
                case '8':
                    _modalCombination = 3;
                    _levelCombination = 0;
                    _combinationOrder = 0;
                    break;
                case '9':
                    _modalCombination = 3;
                    _levelCombination = 1;
                    _combinationOrder = 0;
                    break;
                case 'C':
                case 'c':
                    _modalCombination = 7;
                    _levelCombination = 2;
                    _combinationOrder = 0;
                    break;
                case 'D':
                case 'd':
                    _modalCombination = 0;
                    _levelCombination = 0;
                    _combinationOrder = 0;
                    break;
                case 'E':
                case 'e':
                    _modalCombination = 7;
                    _levelCombination = 1;
                    _combinationOrder = 2;
                    break;
                case 'F':
                case 'f':
                    _modalCombination = 7;
                    _levelCombination = 0;
                    _combinationOrder = 2;
                    break;
                default:
                    _modalCombination = 0;
                    _levelCombination = 0;
                    _combinationOrder = 0;
                    break;
            }
        }
        #endregion
    }
}
