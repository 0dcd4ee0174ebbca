/*
 * Reattaches one end of an element to a different node as an undoable command. The constructor
 * records the end (1 when the given node is Node1, otherwise 2), the replacement node and the
 * element's XDir. Redo swaps that end with the stored node and updates both nodes' Elements lists,
 * so the field then holds the node just detached. Redo can also recompute DL, renames a bend's
 * Node3, and resets XDir when it lies almost along the element.
 */
using Obdanix;
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeNodeElementCommand : BaseCommand
    {
        #region Variables

        Element element;
        int nodeIndex;
        Node targetNode;
        bool updateLength;
        Vector3D originalXDir;

        /// <summary>
        /// Moves the end of aElement that stands at aNode to aNewNode; DL follows when aUpdateLength.
        /// </summary>
        public ChangeNodeElementCommand(Model aConceptionModel, Element aElement, Node aNode, Node aNewNode, bool aUpdateLength)
            : base(aConceptionModel)
        {
            this.element = aElement;
            // Any node other than Node1 selects end 2, including one attached to neither end.
            this.nodeIndex = aElement.Node1 == aNode ? 1 : 2;
            this.targetNode = aNewNode;
            this.updateLength = aUpdateLength;
            this.originalXDir = aElement.XDir;
        }

        #endregion

        #region Execute

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(180))
            {
                return;
            }
            // The new node gains the element first; after the swap targetNode holds the detached
            // node, which then drops it. For example, with element A→B, end 2 and target C: C
            // gains the element, Node2 becomes C, targetNode becomes B, and B loses the element.
            this.targetNode.Elements.Add(this.element);
            if (this.nodeIndex != 1)
            {
                Node previousNode = this.element.Node2;
                this.element.Node2 = this.targetNode;
                this.targetNode = previousNode;
            }
            else
            {
                Node previousNode = this.element.Node1;
                this.element.Node1 = this.targetNode;
                this.targetNode = previousNode;
            }
            this.targetNode.Elements.Remove(this.element);

            if (this.updateLength)
            {
                // DL is rebuilt from the end coordinates only when requested; otherwise the old
                // vector stays.
                this.element.DL = this.element.Node2.Coor - this.element.Node1.Coor;
            }

            Bend bend = this.element as Bend;
            if (bend != null)
            {
                bend.Node3.Name = bend.Node1.Name + AnnotationInterpreter.HiddenString(16) + bend.Node2.Name;
            }

            Vector3D dL = this.element.DL;
            // A zero DL gives NaN components, so the parallel test below fails and XDir is kept.
            Vector3D vector3D = dL / dL.Length;

            double length = this.element.XDir.Length;
            if (length == 0.0)
            {
                return;
            }
            // XDir is replaced only when the absolute cosine between it and the axis exceeds the
            // threshold.
            if (!(Math.Abs(Vector3D.DotProduct(this.element.XDir, vector3D) / length) > 0.999847695156391))
            {
                return;
            }
            this.element.GetLocalAxes(0, out Vector3D vLoc, out Vector3D vDyn, out vector3D);
            this.element.XDir = new Vector3D(vLoc.X, vLoc.Y, vLoc.Z);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // The swap in Redo left the previous node in targetNode, so a second Redo reverses the
            // first; the saved XDir then overrides whatever Redo computed.
            this.Redo();
            this.element.XDir = new Vector3D(this.originalXDir.X, this.originalXDir.Y, this.originalXDir.Z);
        }

        #endregion

        internal static bool PatchOrder()
        {
            return true;
        }

        internal static bool ComputeOrder()
        {
            return false;
        }
    }

}
