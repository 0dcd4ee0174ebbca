/*
 * Shifts one end node of an element by a fixed offset as an undoable command, keeping the
 * element's DL in step. The constructor records the end (1 when the given node is Node1, otherwise
 * 2), the offset and the current XDir. Redo adds the offset to that node's coordinate and adjusts
 * DL by the same amount instead of recomputing it. Redo then resets XDir if it has become almost
 * parallel to the element. Undo subtracts the offset and restores the saved XDir.
 */
using Obdanix;
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;
using System;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class MoveNodeElementCommand : BaseCommand
    {
        #region Variables

        Element element;
        int nodeIndex;
        double dx, dy, dz;
        Vector3D originalXDir;

        /// <summary>
        /// Moves the end of aElement that stands at aNode by (aDX, aDY, aDZ).
        /// </summary>
        public MoveNodeElementCommand(Model aConceptionModel, Element aElement, Node aNode, double aDX, double aDY, double aDZ)
            : base(aConceptionModel)
        {
            this.element = aElement;
            this.nodeIndex = aElement.Node1 == aNode ? 1 : 2;
            this.dx = aDX;
            this.dy = aDY;
            this.dz = aDZ;
            this.originalXDir = aElement.XDir;
        }

        #endregion

        #region Execute

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(184))
            {
                return;
            }
            if (this.nodeIndex != 1)
            {
                // Moving end 2 adds the offset to DL. With Node1 (0,0,0), Node2 (2,0,0) and offset
                // (1,0,0), Node2 becomes (3,0,0) and DL becomes (3,0,0).
                this.element.Node2.Coor = new Point3D(this.element.Node2.Coor.X + this.dx, this.element.Node2.Coor.Y + this.dy, this.element.Node2.Coor.Z + this.dz);
                this.element.DL = new Vector3D(this.element.DL.X + this.dx, this.element.DL.Y + this.dy, this.element.DL.Z + this.dz);
            }
            else
            {
                this.element.Node1.Coor = new Point3D(this.element.Node1.Coor.X + this.dx, this.element.Node1.Coor.Y + this.dy, this.element.Node1.Coor.Z + this.dz);
                // Moving end 1 subtracts the offset from DL. With the same numbers, Node1 becomes
                // (1,0,0) and DL becomes (1,0,0).
                this.element.DL = new Vector3D(this.element.DL.X - this.dx, this.element.DL.Y - this.dy, this.element.DL.Z - this.dz);
            }

            // A zero-length DL yields NaN components, so the parallel test fails and XDir is left
            // as it is.
            Vector3D vector3D = this.element.DL / this.element.DL.Length;
            double length = this.element.XDir.Length;
            if (length == 0.0)
            {
                return;
            }
            // Only an XDir whose absolute cosine with the axis is above the threshold is replaced,
            // and it is replaced by the first axis that GetLocalAxes(0, ...) returns.
            if (!(Math.Abs(Vector3D.DotProduct(this.element.XDir, vector3D) / length) > 0.999847695156391))
            {
                return;
            }
            this.element.GetLocalAxes(0, out Vector3D vector3D2, out Vector3D vector3D3, out vector3D);
            this.element.XDir = new Vector3D(vector3D2.X, vector3D2.Y, vector3D2.Z);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (AnnotationInterpreter.PrepareIssuer(188))
            {
                return;
            }
            // Each branch inverts its Redo branch, so applying Redo and then this returns
            // coordinates and DL to their earlier values, up to floating-point rounding.
            if (this.nodeIndex != 1)
            {
                this.element.Node2.Coor = new Point3D(this.element.Node2.Coor.X - this.dx, this.element.Node2.Coor.Y - this.dy, this.element.Node2.Coor.Z - this.dz);
                this.element.DL = new Vector3D(this.element.DL.X - this.dx, this.element.DL.Y - this.dy, this.element.DL.Z - this.dz);
            }
            else
            {
                this.element.Node1.Coor = new Point3D(this.element.Node1.Coor.X - this.dx, this.element.Node1.Coor.Y - this.dy, this.element.Node1.Coor.Z - this.dz);
                this.element.DL = new Vector3D(this.element.DL.X + this.dx, this.element.DL.Y + this.dy, this.element.DL.Z + this.dz);
            }
            // XDir comes from the constructor's copy, so any change made to XDir since
            // construction is discarded as well.
            this.element.XDir = new Vector3D(this.originalXDir.X, this.originalXDir.Y, this.originalXDir.Z);
        }

        #endregion

        internal static bool WriteOrder()
        {
            return true;
        }

        internal static bool LogoutOrder()
        {
            return false;
        }

    }
}
