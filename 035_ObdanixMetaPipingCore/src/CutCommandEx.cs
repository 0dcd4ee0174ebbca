/*
 * Splits a pipe, beam or bend into two elements joined at a new node, as an undoable command. The
 * constructor computes the cut point (along the arc for a bend) and builds the second part, plus
 * two new tip nodes for a bend. It also records what is tied to the far node and must move to the
 * second part; the model itself changes only in Redo. Undo restores each change from fields saved
 * by the constructor and the last Redo.
 */
using Obdanix.Helper;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class CutCommandEx : BaseCommand
    {
        /// <summary>
        /// Cuts aElement at aDistance from aNode (one of its ends; along the arc for a bend) with a new
        /// node named aName (a new node name when empty). The second part takes the element's place at
        /// its far node: tee, restraints and beam ends attached there, the SIF spanning the element
        /// (copied onto the second part), the element's body SIF and the reverse SIF (shortened to the
        /// new node). The cut point is the same whether or not aIntersection is set.
        /// </summary>
        public CutCommandEx(Model aConceptionModel, Element aElement, Node aNode, double aDistance, string aName, bool aIntersection)
            : base(aConceptionModel)
        {
            m_OriginalElement = aElement;
            ElementAtNode = aElement;
            Node node1 = aElement.Node1;
            Node node2 = aElement.Node2;
            Point3D cut;
            Bend bend = aElement as Bend;
            if (bend != null)
            {
                m_OriginalNode3 = bend.Node3;
                m_OriginalAngle = bend.Angle;
                m_BendPoint = ModelHelper.CalculateBendCenter(bend);
                // The cross product of the start tangent and the vector from node1 to the bend
                // center gives the axis normal to the bend plane, about which node1 is rotated
                // onto the cut.
                m_BendDirection = Vector3D.CrossProduct(bend.DL1, m_BendPoint - node1.Coor);
                m_BendDirection.Normalize();
                // Arc length over radius gives the angle from node1 in radians: for radius 2,
                // angle π/2 and aDistance 1, this is 0.5 rad when measured from node1, or π/2 −
                // 0.5 ≈ 1.07 rad when measured from node2.
                m_NewAngle = aNode == node1 ? aDistance / bend.Radius : bend.Angle - aDistance / bend.Radius;
                // The angle is handed to RotateAroundAxis in degrees; node1 is turned about the
                // bend center by it so that it lands on the arc.
                Geometry.RotateAroundAxis(node1.Coor.X, node1.Coor.Y, node1.Coor.Z, m_BendPoint.X, m_BendPoint.Y, m_BendPoint.Z,
                                          m_BendDirection.X, m_BendDirection.Y, m_BendDirection.Z, Geometry.RadianToDegree(m_NewAngle), out double x, out double y, out double z);
                cut = new Point3D(x, y, z);
            }
            else
            {
                Vector3D direction = aElement.DL;
                direction.Normalize();
                // The distance is taken from whichever end aNode is: with node1 (0,0,0), node2
                // (10,0,0) and aDistance 3 from node2, the cut is (7,0,0).
                cut = aNode == node1 ? node1.Coor + direction * aDistance : node2.Coor - direction * aDistance;
            }
            newNode = new Node(string.IsNullOrEmpty(aName) ? ModelHelper.CreateNodeName() : aName) { Coor = cut };
            m_NewElement = (Element)((IDuplicatable)aElement).ShallowClone();
            m_NewElement.Node1 = newNode;
            // The second part spans from the cut to node2; Undo later reads its Node2 to find the
            // far node again.
            m_NewElement.DL = node2.Coor - cut;
            newNode.Elements.Add(aElement);
            newNode.Elements.Add(m_NewElement);
            if (bend != null)
            {
                // The tips of the two parts, where the tangents at their ends meet.
                double secondAngle = m_OriginalAngle - m_NewAngle;
                Vector3D tangent1 = ModelHelper.CalculateBendPointDL(m_BendPoint, node1.Coor, m_BendDirection);
                tangent1.Normalize();
                Vector3D tangentCut = ModelHelper.CalculateBendPointDL(m_BendPoint, cut, m_BendDirection);
                tangentCut.Normalize();
                Vector3D tangent2 = ModelHelper.CalculateBendPointDL(m_BendPoint, node2.Coor, m_BendDirection);
                tangent2.Normalize();
                // A tip lies R·tan(θ/2) from each tangent point along the tangent: for radius 2
                // and a second part of π/2, this is 2·tan(π/4) = 2.
                double offset2 = bend.Radius * Math.Tan(secondAngle / 2.0);
                m_NewBendNodes = new List<Node>
                {
                    new Node(node1.Name + AnnotationInterpreter.HiddenString(16) + newNode.Name) { Coor = node1.Coor + tangent1 * bend.Radius * Math.Tan(m_NewAngle / 2.0), JointType = JointType.None },
                    new Node(newNode.Name + AnnotationInterpreter.HiddenString(16) + node2.Name) { Coor = cut + tangentCut * offset2, JointType = JointType.None },
                };
                // Both legs of the second part have the tip-offset length, its DL is their sum and
                // its Node3 is the second tip; the first part's geometry changes only in Redo.
                Bend secondBend = (Bend)m_NewElement;
                secondBend.DL1 = tangentCut * offset2;
                secondBend.DL2 = tangent2 * offset2;
                secondBend.DL = secondBend.DL1 + secondBend.DL2;
                secondBend.Node3 = m_NewBendNodes[1];
                secondBend.Angle = secondAngle;
            }
            if (aElement is Beam beam)
            {
                // Records each beam at the far node whose end 1 or end 2 links to the cut beam,
                // and which end it is, so that Redo can relink it to the second part and Undo can
                // link it back.
                m_AttachedBeams = new Dictionary<Beam, int>();
                foreach (Beam other in node2.Elements.OfType<Beam>())
                {
                    if (other.Extremity1Beam == beam)
                        m_AttachedBeams[other] = 1;
                    else if (other.Extremity2Beam == beam)
                        m_AttachedBeams[other] = 2;
                }
                Beam secondBeam = (Beam)m_NewElement;
                // The second part now starts at the new node, so the start-end settings it copied
                // from the original are cleared.
                secondBeam.Extremity1 = BeamExtremity.None;
                secondBeam.Extremity1Beam = null;
                secondBeam.Joint1 = null;
                secondBeam.Offset1 = 0;
            }
            m_Restraints = aConceptionModel.Restraints.FindAll(IsRestraintAtCutNode);
            if (aElement is Pipe pipe)
                m_Tee = ModelHelper.TeeAtPipeNode(aConceptionModel, pipe, node2, out m_TeeMemberIndex);
            // Three SIFs are looked up: a non-body SIF from node1 to node2, a body SIF on the same
            // pair, and any SIF from node2 back to node1. Find yields the first match or null.
            m_SifAtNode = aConceptionModel.UserSIFs.Find(s => !s.IsBodySIF && s.NodeAt == node1 && s.NodeAf == node2);
            m_EndSif = aConceptionModel.UserSIFs.Find(s => s.IsBodySIF && s.NodeAt == node1 && s.NodeAf == node2);
            m_StartSif = aConceptionModel.UserSIFs.Find(s => s.NodeAt == node2 && s.NodeAf == node1);
        }

       
        public Element ElementAtNode { get;protected set; }
        public override void Redo()
        {
            if (AnnotationInterpreter.PrepareIssuer(120))
            {
                return;
            }
            m_ElementIndex = conceptionModel.Elements.IndexOf(m_OriginalElement) + 1;
            m_NodeIndex = conceptionModel.Nodes.IndexOf(m_OriginalElement.Node1) + 1;
            conceptionModel.Nodes.Insert(m_NodeIndex, newNode);
            conceptionModel.Elements.Insert(m_ElementIndex, m_NewElement);
            // The far node's element list is switched to the second part before Node2 is
            // reassigned, because afterwards the original no longer refers to that node.
            m_OriginalElement.Node2.Elements.Remove(m_OriginalElement);
            m_OriginalElement.Node2.Elements.Add(m_NewElement);
            m_OriginalElement.Node2 = newNode;
            m_OriginalElement.DL = newNode.Coor - m_OriginalElement.Node1.Coor;

            Beam beamAtNode = m_OriginalElement as Beam;
            if(beamAtNode != null)
            {
                // The original beam now ends at the new node, so its end-2 link settings are
                // cleared; Undo copies them back from the second part, which kept them.
                beamAtNode.Extremity2 = BeamExtremity.None;
                beamAtNode.Extremity2Beam = null;
                beamAtNode.Joint2 = null;
                beamAtNode.Offset2 = 0;
                if (m_AttachedBeams != null)
                {
                    foreach (var pair in m_AttachedBeams)
                    {
                        Beam nodekey = pair.Key;
                        if(pair.Value ==1)
                        {
                            nodekey.Extremity1Beam = (Beam)m_NewElement;
                        }
                        else
                        {
                            nodekey.Extremity2Beam = (Beam)m_NewElement;
                        }
                        
                    }
                }
            }
            else
            {
                Bend bendAtNode2 = m_OriginalElement as Bend;
                if (bendAtNode2 != null)
                {
                    // The original tip is dropped and the two new tips are placed around the new
                    // node: inserting the first at m_NodeIndex pushes the new node one slot later,
                    // so the second, at m_NodeIndex + 2, follows it.
                    conceptionModel.Nodes.Remove(m_OriginalNode3);
                    conceptionModel.Nodes.Insert(m_NodeIndex, m_NewBendNodes[0]);
                    conceptionModel.Nodes.Insert(m_NodeIndex + 2, m_NewBendNodes[1]);
                    Vector3D dl2 = ModelHelper.CalculateBendPointDL(m_BendPoint, newNode.Coor, m_BendDirection);
                    // The first part is shortened to m_NewAngle: both legs are rescaled to
                    // R·tan(m_NewAngle/2), with DL1 keeping its direction and DL2 following the
                    // tangent at the new node.
                    double m_OffsetDL = bendAtNode2.Radius * Math.Tan(m_NewAngle / 2.0);
                    Vector3D dl1 = bendAtNode2.DL1;
                    dl1.Normalize();
                    dl2.Normalize();
                    bendAtNode2.DL1 = dl1 * m_OffsetDL;
                    bendAtNode2.DL2 = dl2 * m_OffsetDL;
                    bendAtNode2.DL = (dl1 + dl2) * m_OffsetDL;
                    bendAtNode2.Node3 = m_NewBendNodes[0];
                    bendAtNode2.Angle = m_NewAngle;
                }
            }

            foreach (var item in m_Restraints)
            {
                item.AttachedElement = m_NewElement;
            }

            if(m_Tee != null && m_NewElement is Pipe)
            {
                ModelHelper.SetTeeMember(m_Tee, (Pipe)m_NewElement, m_TeeMemberIndex);
            }
            ModelHelper.CopyElementloads(conceptionModel, m_OriginalElement, m_NewElement, false);
            ModelHelper.NodeNameAdded(conceptionModel, newNode.Name);

            // The spanning SIF is shortened to end at the new node, and a copy covers the second
            // part from the new node to the far node.
            if (m_SifAtNode != null)
            {
                m_SifAtNode.NodeAf = newNode;
                m_CopiedSif = new UserSIF(m_SifAtNode);
                m_CopiedSif.NodeAt = newNode;
                m_CopiedSif.NodeAf = m_NewElement.Node2;
                conceptionModel.UserSIFs.Add(m_CopiedSif);
            }
            if (m_EndSif != null)
            {
                m_EndSif.NodeAf = newNode;
            }
            if (m_StartSif != null)
            {
                m_StartSif.NodeAf = newNode;
            }
        }
        public override void Undo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(124))
            {
                return;
            }
            conceptionModel.Nodes.Remove(newNode);
            conceptionModel.Elements.RemoveAt(m_ElementIndex);
            // Node2 is restored first from the second part, so the later steps (bend tangent, SIF
            // ends) use the original far node.
            m_OriginalElement.Node2 = m_NewElement.Node2;
            m_OriginalElement.Node2.Elements.Remove(m_NewElement);
            m_OriginalElement.Node2.Elements.Add(m_OriginalElement);
            m_OriginalElement.DL = m_OriginalElement.Node2.Coor - m_OriginalElement.Node1.Coor;

            Beam beamAtNode2 = m_OriginalElement as Beam;
            if (beamAtNode2!= null)
            {
                beamAtNode2.Extremity2 = ((Beam)m_NewElement).Extremity2;
                beamAtNode2.Extremity2Beam = ((Beam)m_NewElement).Extremity2Beam;
                beamAtNode2.Joint2 = ((Beam)m_NewElement).Joint2;
                beamAtNode2.Offset2 = ((Beam)m_NewElement).Offset2;

                if (m_AttachedBeams != null)
                {

                    foreach (var pair in m_AttachedBeams)
                    {
                        Beam nodekey = pair.Key;
                        if(pair.Value ==1)
                        {
                            nodekey.Extremity1Beam = beamAtNode2;
                        }
                        else
                        {
                            nodekey.Extremity2Beam = beamAtNode2;
                        }
                        

                    }
                    
                }
            }
            else
            {
                Bend bendAtNode = m_OriginalElement as Bend;
                if (bendAtNode != null)
                {
                    // The original tip is reinserted at m_NodeIndex, and the legs are rescaled to
                    // R·tan(original angle/2), with DL2 following the tangent at the restored far
                    // node.
                    conceptionModel.Nodes.Remove(m_NewBendNodes[0]);
                    conceptionModel.Nodes.Remove(m_NewBendNodes[1]);
                    conceptionModel.Nodes.Insert(m_NodeIndex, m_OriginalNode3);
                    Vector3D dl2 = ModelHelper.CalculateBendPointDL(m_BendPoint, m_OriginalElement.Node2.Coor, m_BendDirection);
                    double m_OffsetDL = bendAtNode.Radius *Math.Tan(m_OriginalAngle / 2.0);
                    Vector3D dl1 = bendAtNode.DL1;
                    dl1.Normalize();
                    dl2.Normalize();
                    bendAtNode.DL1 = dl1 * m_OffsetDL;
                    bendAtNode.DL2 = dl2 * m_OffsetDL;
                    bendAtNode.DL = (dl1 + dl2) * m_OffsetDL;
                    bendAtNode.Node3 = m_OriginalNode3;
                    bendAtNode.Angle = m_OriginalAngle;
                }
            }

            foreach (Restraint item in m_Restraints)
            {
                item.AttachedElement = m_OriginalElement;
            }

            if (m_Tee != null && m_OriginalElement is Pipe)
            {
                ModelHelper.SetTeeMember(m_Tee, (Pipe)m_OriginalElement, m_TeeMemberIndex);
            }
            ModelHelper.RemoveElementloads(conceptionModel, m_NewElement, false);
            ModelHelper.NodeNameRemoved(conceptionModel, newNode.Name);

            // The copy exists only after a Redo that found a spanning SIF; the spanning and body
            // SIFs return to the far node and the reverse SIF to node1.
            if (m_SifAtNode != null && m_CopiedSif != null)
            {
                m_SifAtNode.NodeAf = m_OriginalElement.Node2;
                conceptionModel.UserSIFs.Remove(m_CopiedSif);
            }
            if (m_EndSif != null)
            {
                m_EndSif.NodeAf = m_OriginalElement.Node2;
            }
            if (m_StartSif != null)
            {
                m_StartSif.NodeAf = m_OriginalElement.Node1;
            }
        }
        private Element m_OriginalElement; // use for undo
        private Element m_NewElement; // use for, e.g. undo in case of line's cut at init/end Node
        public Node newNode;
        /// <summary>
        /// Matches restraints that sit at the element's far node and are attached to this element;
        /// it reads m_OriginalElement, so it is only called after the constructor has set that
        /// field.
        /// </summary>
        private bool IsRestraintAtCutNode(Restraint restraint)
        {
            return restraint.Node == m_OriginalElement.Node2 && restraint.AttachedElement == m_OriginalElement;
        }
        private UserSIF m_SifAtNode;
        private UserSIF m_CopiedSif;
        private UserSIF m_EndSif;
        private UserSIF m_StartSif;
        private Tee m_Tee;
        private int m_TeeMemberIndex;
        private int m_ElementIndex;
        private int m_NodeIndex;
        private Dictionary<Beam, int> m_AttachedBeams;
        private List<Restraint> m_Restraints;
        private Vector3D m_BendDirection;
        private Point3D m_BendPoint;
        private double m_OriginalAngle;
        private Node m_OriginalNode3;
        /// <summary>
        /// The two new tip nodes: [0] for the first part, [1] for the second.
        /// </summary>
        private List<Node> m_NewBendNodes;
        private double m_NewAngle;
    }
}
