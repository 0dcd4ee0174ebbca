using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
  /// <summary>
  /// Merge two elements. 
  /// </summary>
  /// <remarks>
  /// Require the kept and the removed element to share one node
  /// </remarks>
  public class MergeCommand : BaseCommand
  {
    private Element m_KeptElement;
    private Element m_RemovedElement;
    private Node m_MergeNode;
    private Node m_BendNode;
    private Node m_OldKeptBendNode;
    private Node m_OldRemovedBendNode;
    private Tee m_Tee;
    private int m_TeeMember;
    private int m_RemovedElementIndex;
    private List<Restraint> m_Restraints;
    private Joint m_OldJoint;
    private Dictionary<Beam, int> m_ConnectedBeams;
    private Vector3D m_OldDL;
    private double m_OldAngle;

    /// <summary>
    /// Merges the two elements at aNode: the first is kept and reaches the far node of the second,
    /// which leaves the model with aNode (a child command removes the node).
    /// </summary>
    public MergeCommand(Model aConceptionModel, Node aNode)
      : base(aConceptionModel)
    {
      m_MergeNode = aNode;
      m_KeptElement = aNode.Elements[0];
      m_RemovedElement = aNode.Elements[1];
      m_RemovedElementIndex = aConceptionModel.Elements.IndexOf(m_RemovedElement);
      Node farNode = m_RemovedElement.Node1 == aNode ? m_RemovedElement.Node2 : m_RemovedElement.Node1;
      if (m_RemovedElement is Pipe removedPipe)
      {
        m_Tee = ModelHelper.TeeAtPipeNode(aConceptionModel, removedPipe, farNode, out m_TeeMember);
      }
      m_Restraints = aConceptionModel.Restraints.FindAll(IsAttachedToRemovedElementNode2);
      if (m_RemovedElement is Beam removedBeam)
      {
        m_ConnectedBeams = new Dictionary<Beam, int>();
        foreach (Beam beam in aConceptionModel.Elements.OfType<Beam>())
        {
          if (beam == m_KeptElement)
            continue;
          if (beam.Extremity1Beam == removedBeam)
            m_ConnectedBeams[beam] = 1;
          else if (beam.Extremity2Beam == removedBeam)
            m_ConnectedBeams[beam] = 2;
        }
      }
      AddChild(new RemoveEmptyNodeCommand(aConceptionModel, new List<Node> { aNode }));
    }



    public override void Redo()
    {
      if (Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(168))
      {
        return;
      }

      base.Redo();

      // remove the removed element from the model
      conceptionModel.Elements.RemoveAt(m_RemovedElementIndex);

      // move the far node of the removed element to the kept element
      Node farNode = m_RemovedElement.Node1 == m_MergeNode ? m_RemovedElement.Node2 : m_RemovedElement.Node1;
      farNode.Elements.Remove(m_RemovedElement);
      farNode.Elements.Add(m_KeptElement);

      Beam keptBeam = m_KeptElement as Beam;
      if (keptBeam != null)
      {
        Beam removedBeam = m_RemovedElement as Beam;
        if (removedBeam != null)
        {
          // copy the joint and offset attributes from the removed element
          // so that the joint information on the kept beam is
          // the same as on the removed element
          if (keptBeam.Node1 == m_MergeNode)
          {
            m_OldJoint = keptBeam.Joint1;
            if (removedBeam.Node1 == m_MergeNode)
            {
              keptBeam.Extremity1 = removedBeam.Extremity2;
              keptBeam.Extremity1Beam = removedBeam.Extremity2Beam;
              keptBeam.Joint1 = removedBeam.Joint2;
              keptBeam.Offset1 = removedBeam.Offset2;
            }
            else
            {
              keptBeam.Extremity1 = removedBeam.Extremity1;
              keptBeam.Extremity1Beam = removedBeam.Extremity1Beam;
              keptBeam.Joint1 = removedBeam.Joint1;
              keptBeam.Offset1 = removedBeam.Offset1;
            }
          }
          else
          {
            m_OldJoint = keptBeam.Joint2;
            if (removedBeam.Node1 == m_MergeNode)
            {
              keptBeam.Extremity2 = removedBeam.Extremity2;
              keptBeam.Extremity2Beam = removedBeam.Extremity2Beam;
              keptBeam.Joint2 = removedBeam.Joint2;
              keptBeam.Offset2 = removedBeam.Offset2;
            }
            else
            {
              keptBeam.Extremity2 = removedBeam.Extremity1;
              keptBeam.Extremity2Beam = removedBeam.Extremity1Beam;
              keptBeam.Joint2 = removedBeam.Joint1;
              keptBeam.Offset2 = removedBeam.Offset1;
            }
          }

          // Each entry records which end (1 or 2) of another beam pointed at the removed beam;
          // those ends now point at the kept beam.
          if (m_ConnectedBeams != null)
          {
            foreach (KeyValuePair<Beam, int> connected in m_ConnectedBeams)
            {
              if (connected.Value == 1)
              {
                connected.Key.Extremity1Beam = keptBeam;
              }
              else
              {
                connected.Key.Extremity2Beam = keptBeam;
              }
            }
          }
        }
      }

      Bend keptBend = m_KeptElement as Bend;
      if (keptBend != null)
      {
        Bend removedBend = m_RemovedElement as Bend;
        if (removedBend != null)
        {
          Node keptNode;
          Node newNode;

          // The removed bend's far-side vector is taken in the kept bend's direction: a removed
          // bend entered at Node2 has its DL1 negated, so both sides point away from the corner
          // consistently.
          if (keptBend.Node2 == m_MergeNode)
          {
            m_OldDL = keptBend.DL2;
            keptNode = keptBend.Node1;
            newNode = removedBend.Node1 == m_MergeNode ? removedBend.Node2 : removedBend.Node1;
            keptBend.DL2 = removedBend.Node1 == m_MergeNode ? removedBend.DL2 : -removedBend.DL1;
          }
          else
          {
            m_OldDL = keptBend.DL1;
            keptNode = keptBend.Node2;
            newNode = removedBend.Node1 == m_MergeNode ? removedBend.Node2 : removedBend.Node1;
            keptBend.DL1 = removedBend.Node1 == m_MergeNode ? -removedBend.DL2 : removedBend.DL1;
          }

          // angle
          m_OldAngle = keptBend.Angle;
          // The angles are summed, so the combined bend must stay below 180 degrees for the
          // tangent below to stay finite and positive.
          keptBend.Angle += removedBend.Angle;

          // adjust both sides of the bend to the new angle
          double tangentLength = keptBend.Radius * Math.Tan(keptBend.Angle / 2d);

          Vector3D dl1 = keptBend.DL1;
          dl1.Normalize();
          dl1 *= tangentLength;
          keptBend.DL1 = dl1;

          Vector3D dl2 = keptBend.DL2;
          dl2.Normalize();
          dl2 *= tangentLength;
          keptBend.DL2 = dl2;

          // find the coordinate of fillet intersection
          Point3D intersection = keptBend.Node2 == m_MergeNode
            ? Obdanix.Helper.Geometry.IntersectionCoplanarLines(keptNode.Coor, keptBend.DL1, newNode.Coor, keptBend.DL2)
            : Obdanix.Helper.Geometry.IntersectionCoplanarLines(newNode.Coor, keptBend.DL1, keptNode.Coor, keptBend.DL2);
          // create a node at the intersection of two sides of bend
          m_BendNode = new Node(keptNode.Name + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(16) + newNode.Name)
          {
            Coor = intersection,

            IsCoorInput = false,

            JointType = JointType.None,

            Elements = new List<Element>()
          };

          m_OldKeptBendNode = keptBend.Node3;
          m_OldRemovedBendNode = removedBend.Node3;
          // Both old corner nodes are dropped; they are kept in fields so Undo can add them back.
          conceptionModel.Nodes.Remove(keptBend.Node3);
          conceptionModel.Nodes.Remove(removedBend.Node3);

          // insert the stub node to the model
          keptBend.Node3 = m_BendNode;
          conceptionModel.Nodes.Add(m_BendNode);
        }
      }

      // The end is reattached only after the bend code, which still tests the kept element's ends
      // against the merge node.
      if (m_KeptElement.Node1 == m_MergeNode)
      {
        m_KeptElement.Node1 = farNode;
      }
      else
      {
        m_KeptElement.Node2 = farNode;
      }
      // DL is recomputed from the new end coordinates, so it spans the whole merged length.
      m_KeptElement.DL = m_KeptElement.Node2.Coor - m_KeptElement.Node1.Coor;

      if (m_Tee != null && m_KeptElement is Pipe)
      {
        ModelHelper.SetTeeMember(m_Tee, m_KeptElement as Pipe, m_TeeMember); // Update Tee references - m_Tee now refers to the kept element
      }

      // The merge node is no longer referenced, so its name is released.
      ModelHelper.NodeNameRemoved(conceptionModel, m_MergeNode.Name);

      // attach the restraints of the removed element to the kept element
      foreach (Restraint restraint in m_Restraints)
      {
        restraint.AttachedElement = m_KeptElement;
      }
    }


    public override void Undo()
    {
      // This guard is the reverse of the one in Redo: here Undo continues only when the call
      // returns true.
      if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(172))
      {
        return;
      }

      // put the removed element back at its place
      conceptionModel.Elements.Insert(m_RemovedElementIndex, m_RemovedElement);

      // The far node is found the same way as in Redo, because the removed element's own nodes
      // were never changed.
      Node farNode = m_RemovedElement.Node1 == m_MergeNode ? m_RemovedElement.Node2 : m_RemovedElement.Node1;
      farNode.Elements.Remove(m_KeptElement);
      farNode.Elements.Add(m_RemovedElement);

      // The kept element is tested against the far node here, since Redo moved its merge-node end
      // onto the far node.
      if (m_KeptElement.Node1 == farNode)
      {
        m_KeptElement.Node1 = m_MergeNode;
      }
      else
      {
        m_KeptElement.Node2 = m_MergeNode;
      }

      // remove the stub node from the model
      if (m_BendNode != null)
      {
        conceptionModel.Nodes.Remove(m_BendNode);
      }

      Bend keptBend = m_KeptElement as Bend;
      if (keptBend != null)
      {
        Bend removedBend = m_RemovedElement as Bend;
        if (removedBend != null)
        {
          if (keptBend.Node2 == m_MergeNode)
          {
            // The side vector saved in Redo is restored on the same side, then the angle is
            // restored and both sides are rescaled to the old tangent length.
            keptBend.DL2 = m_OldDL;
          }
          else
          {
            keptBend.DL1 = m_OldDL;
          }
          keptBend.Angle = m_OldAngle;

          // adjust both sides of the bend to the restored angle
          double tangentLength = keptBend.Radius * Math.Tan(keptBend.Angle / 2d);

          Vector3D dl1 = keptBend.DL1;
          dl1.Normalize();
          dl1 *= tangentLength;
          keptBend.DL1 = dl1;

          Vector3D dl2 = keptBend.DL2;
          dl2.Normalize();
          dl2 *= tangentLength;
          keptBend.DL2 = dl2;

          // add the nodes removed by merge
          keptBend.Node3 = m_OldKeptBendNode;
          conceptionModel.Nodes.Add(m_OldKeptBendNode);
          conceptionModel.Nodes.Add(m_OldRemovedBendNode);
        }
      }

      Beam keptBeam = m_KeptElement as Beam;
      if (keptBeam != null)
      {
        Beam removedBeam = m_RemovedElement as Beam;
        if (removedBeam != null)
        {
          // restore the old joint and Offset
          if (keptBeam.Node1 == m_MergeNode)
          {
            // The kept beam's merged end is reset to no extremity, no link and zero offset, and
            // only the joint is restored from the saved value.
            keptBeam.Extremity1 = BeamExtremity.None;
            keptBeam.Extremity1Beam = null;
            keptBeam.Joint1 = m_OldJoint;
            keptBeam.Offset1 = 0;
          }
          else
          {
            keptBeam.Extremity2 = BeamExtremity.None;
            keptBeam.Extremity2Beam = null;
            keptBeam.Joint2 = m_OldJoint;
            keptBeam.Offset2 = 0;
          }

          if (m_ConnectedBeams != null)
          {
            foreach (KeyValuePair<Beam, int> connected in m_ConnectedBeams)
            {
              if (connected.Value == 1)
              {
                connected.Key.Extremity1Beam = removedBeam;
              }
              else
              {
                connected.Key.Extremity2Beam = removedBeam;
              }
            }
          }
        }
      }

      m_KeptElement.DL = m_KeptElement.Node2.Coor - m_KeptElement.Node1.Coor;

      // if there is a tee involved, update the tee reference
      if (m_Tee != null && m_RemovedElement is Pipe)
      {
        ModelHelper.SetTeeMember(m_Tee, m_RemovedElement as Pipe, m_TeeMember); // Update Tee references - m_Tee refers to the removed element again
      }

      ModelHelper.NodeNameAdded(conceptionModel, m_MergeNode.Name);

      // attach the restraints back to the removed element
      foreach (Restraint restraint in m_Restraints)
      {
        restraint.AttachedElement = m_RemovedElement;
      }

      // The base undo runs last, the reverse of Redo, where it runs first.
      base.Undo();
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool IsAttachedToRemovedElementNode2(Restraint restraint) => restraint.Node == m_RemovedElement.Node2 && restraint.AttachedElement == m_RemovedElement;
  }
}
