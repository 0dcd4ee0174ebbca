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

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Draw(Workspace.DrawEntitiesParams myParams, Workspace.drawCallback drawCall)
        {
            // Rebuilt on every draw from the camera view normal, so the restraint symbol keeps
            // facing the viewer.
            Plane item = new Plane(m_InsertionPoint, m_Axis, myParams.DrawParams.Viewport.Camera.ViewNormal);
            Align3D item2 = new Align3D(m_SourcePlane, item);
            // Push and pop bracket the alignment so later entities are drawn with the unchanged
            // model-view matrix.
            myParams.Workspace.RenderContext.PushModelView();
            myParams.Workspace.RenderContext.MultMatrixModelView(item2);
            base.Draw(myParams, drawCall);
            myParams.Workspace.RenderContext.PopModelView();
        }
    }
}
