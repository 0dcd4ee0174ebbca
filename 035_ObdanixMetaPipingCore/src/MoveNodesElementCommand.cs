/*
 * Places both end nodes of an element at given absolute coordinates as an undoable command. The
 * constructor captures the current and requested coordinates of both nodes, plus the XDir. Redo
 * writes the new coordinates and Undo the old ones, and each then calls UpdateGeometry.
 * UpdateGeometry recomputes DL from the coordinates and, for a Valve, repositions its PB and PC
 * points. Afterwards Redo resets XDir if it has become almost parallel to the element, while Undo
 * restores the captured XDir.
 */
using Obdanix;
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;
using System;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class MoveNodesElementCommand : BaseCommand
    {
        #region Variables
        Element element;
        Point3D oldNode1Coor, newNode1Coor, oldNode2Coor, newNode2Coor;
        Vector3D originalXDir;

        public MoveNodesElementCommand(Model aConceptionModel, Element aElement, Point3D aNewNode1Coor, Point3D aNewNode2Coor)
            : base(aConceptionModel)
        {
            this.element = aElement;
            // The old coordinates are taken at construction, so Undo returns to the positions at
            // that moment.
            this.oldNode1Coor = aElement.Node1.Coor;
            this.oldNode2Coor = aElement.Node2.Coor;
            this.newNode1Coor = aNewNode1Coor;
            this.newNode2Coor = aNewNode2Coor;
            this.originalXDir = aElement.XDir;
        }


        #endregion

        #region Execute

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(196))
            {
                return;
            }
            this.element.Node1.Coor = this.newNode1Coor;
            this.element.Node2.Coor = this.newNode2Coor;
            this.UpdateGeometry();

            // If both nodes share one point, DL is zero and the division gives NaN. The parallel
            // test below then fails, leaving XDir unchanged.
            Vector3D vector3D = this.element.DL / this.element.DL.Length;
            double length = this.element.XDir.Length;
            if (length == 0.0)
            {
                return;
            }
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
            this.element.Node1.Coor = this.oldNode1Coor;
            this.element.Node2.Coor = this.oldNode2Coor;
            this.UpdateGeometry();
            this.element.XDir = new Vector3D(this.originalXDir.X, this.originalXDir.Y, this.originalXDir.Z);
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateGeometry()
        {
            if (!AnnotationInterpreter.PrepareIssuer(200))
            {
                return;
            }
            // DL is rebuilt from the two coordinates rather than shifted by an offset, so earlier
            // drift in DL is dropped.
            this.element.DL = this.element.Node2.Coor - this.element.Node1.Coor;

            Valve valve = this.element as Valve;
            if (valve == null)
            {
                return;
            }
            // PB goes to the midpoint of the two ends: Node1 (0,0,0) and Node2 (4,0,0) put it at
            // (2,0,0).
            double x = (valve.Node1.Coor.X + valve.Node2.Coor.X) / 2.0;
            double y = (valve.Node1.Coor.Y + valve.Node2.Coor.Y) / 2.0;
            double z = (valve.Node1.Coor.Z + valve.Node2.Coor.Z) / 2.0;
            if (valve.PB != null)
            {
                valve.PB.Coor = new Point3D(x, y, z);
            }
            if (valve.PC != null)
            {
                // PC sits at that midpoint plus BL, so with BL (0,1,0) it lands at (2,1,0). Either
                // point is skipped when null.
                valve.PC.Coor = new Point3D(x + valve.BL.X, y + valve.BL.Y, z + valve.BL.Z);
            }
        }
        internal static bool ReflectOrder()
        {
            return true;
        }

        internal static bool ManageOrder()
        {
            return false;
        }

    }
}
