/*
 * Splits a pipe into two pipes joined at a new node, as an undoable command. The constructor
 * builds the new node and the second pipe and finds the tee at the far end, without touching the
 * model. Redo inserts them, shortens the original pipe and hands the far node, the tee slot and
 * the loads to the second pipe. Undo reverses this using the positions saved by the last Redo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;



namespace Obdanix.MetaPiping.Core
{
    public class CutCommand : BaseCommand
    {
        /// <summary>
        /// Cuts aPipe in two at aDistance from its first node; the new node is named aName (a new
        /// node name when empty) and the second part takes the pipe's place in a tee at its far end.
        /// </summary>
        public CutCommand(Model aConceptionModel, Pipe aPipe, double aDistance, string aName)
            : base(aConceptionModel)
        {
            m_OriginalPipe = aPipe;
            PipeAtNode = aPipe;
            // DL is normalized so aDistance is a length along the pipe: with Node1 at (0,0,0), DL
            // (10,0,0) and aDistance 4, the new node sits at (4,0,0) and the second pipe's DL is
            // (6,0,0).
            Vector3D direction = aPipe.DL;
            direction.Normalize();
            newNode = new Node(string.IsNullOrEmpty(aName) ? ModelHelper.CreateNodeName() : aName) { Coor = aPipe.Node1.Coor + direction * aDistance };
            m_NewPipe = (Pipe)aPipe.ShallowClone();
            m_NewPipe.Node1 = newNode;
            m_NewPipe.DL = aPipe.Node2.Coor - newNode.Coor;
            // Both parts are registered on the new node here, so Redo only has to fix the far
            // node's element list.
            newNode.Elements.Add(aPipe);
            newNode.Elements.Add(m_NewPipe);
            m_Tee = ModelHelper.TeeAtPipeNode(aConceptionModel, aPipe, aPipe.Node2, out m_TeeMemberIndex);
        }

        #region Properties
        public Pipe PipeAtNode { get; protected set; }
        #endregion

        #region Methods

        public override void Redo()
        {
            if(!AnnotationInterpreter.PrepareIssuer(132))
            {
                return;
            }
            // Positions are taken again on every Redo so that each new item is inserted just after
            // the original; Undo removes the element at this saved index.
            m_ElementIndex = conceptionModel.Elements.IndexOf(m_OriginalPipe) + 1;
            m_NodeIndex = conceptionModel.Nodes.IndexOf(m_OriginalPipe.Node1)+1;
            conceptionModel.Nodes.Insert(m_NodeIndex, newNode);
            conceptionModel.Elements.Insert(m_ElementIndex, m_NewPipe);
            // The far node's list is switched before Node2 is reassigned, because afterwards the
            // original no longer refers to that node.
            m_OriginalPipe.Node2.Elements.Remove(m_OriginalPipe);
            m_OriginalPipe.Node2.Elements.Add( m_NewPipe);
            m_OriginalPipe.Node2 = newNode;
            m_OriginalPipe.DL = newNode.Coor - m_OriginalPipe.Node1.Coor;
            if(m_Tee != null)
            {
                ModelHelper.SetTeeMember(m_Tee, m_NewPipe, m_TeeMemberIndex);
            }
            ModelHelper.CopyElementloads(conceptionModel, m_OriginalPipe, m_NewPipe, false);
            ModelHelper.NodeNameAdded(conceptionModel, newNode.Name);
        }

        public override void Undo()
        {
            if(!AnnotationInterpreter.PrepareIssuer(136))
            {
                return;
            }
            conceptionModel.Nodes.Remove(newNode);
            conceptionModel.Elements.RemoveAt(m_ElementIndex);
            m_OriginalPipe.Node2 = m_NewPipe.Node2;
            m_OriginalPipe.Node2.Elements.Remove(m_NewPipe);
            m_OriginalPipe.Node2.Elements.Add(m_OriginalPipe);
            m_OriginalPipe.DL = m_OriginalPipe.Node2.Coor - m_OriginalPipe.Node1.Coor;
            if(m_Tee != null)
            {
                ModelHelper.SetTeeMember(m_Tee, m_OriginalPipe, m_TeeMemberIndex);
            }
            ModelHelper.RemoveElementloads(conceptionModel, m_NewPipe, false);
            ModelHelper.NodeNameRemoved(conceptionModel, newNode.Name);
        }

        #endregion
        public Node newNode;
        private Pipe m_OriginalPipe;
        private Pipe m_NewPipe;
        private Tee m_Tee;
        private int m_TeeMemberIndex;
        private int m_ElementIndex;
        private int m_NodeIndex;
    }
}
