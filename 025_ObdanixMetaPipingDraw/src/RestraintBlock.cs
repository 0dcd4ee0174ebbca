/*
 * A block reference that draws a restraint symbol at the restraint's node and turns it towards the
 * viewer. Unlike ElementBlock, the caller supplies the axis and the normal, and every entity is
 * drawn once, aligned from the source plane to the plane through the axis and the camera view
 * normal.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Draw
{
    public class RestraintBlock : devDept.Eyeshot.Entities.BlockReference
    {
        private Point3D m_InsertionPoint;
        private Vector3D m_Axis;
        private Vector3D m_Normal;
        private Plane m_SourcePlane;

        public RestraintBlock(string aBlockName, Obdanix.MetaPiping.Core.Restraint aRestraint, Vector3D aBlockAxis, Vector3D aAlignmentAxis)
            : base(aBlockName)
        {
            // The symbol is drawn about its block axis with the alignment axis as its normal;
            // Draw turns that plane about the axis towards the camera.
            m_InsertionPoint = new Point3D(aRestraint.Node.Coor.X, aRestraint.Node.Coor.Y, aRestraint.Node.Coor.Z);
            // The vectors are stored as given, with no normalization and no parallel check.
            m_Axis = aBlockAxis;
            m_Normal = aAlignmentAxis;
            m_SourcePlane = new Plane(m_InsertionPoint, m_Axis, m_Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Draw(Workspace.DrawEntitiesParams myParams, Workspace.drawCallback drawCall)
        {
            // Rebuilt on each draw from the current camera, so the symbol turns with the view
            // about its block axis.
            Plane item = new Plane(m_InsertionPoint, m_Axis, myParams.DrawParams.Viewport.Camera.ViewNormal);
            Align3D item2 = new Align3D(m_SourcePlane, item);
            // The matrix applies only inside this push and pop, so later entities are not
            // affected.
            myParams.Workspace.RenderContext.PushModelView();
            myParams.Workspace.RenderContext.MultMatrixModelView(item2);
            base.Draw(myParams, drawCall);
            myParams.Workspace.RenderContext.PopModelView();
        }
    }
}
