/*
 * A block reference that places an element's symbol at the element's first node and turns it
 * towards the viewer. The constructor builds a source plane from the element axis, which runs from
 * the first node to the second, and from a normal at right angles to that axis. Drawing takes two
 * passes over the shared block. Entities whose EntityData equals a stored tag are drawn without a
 * transform. All other entities are then drawn after an Align3D from the source plane to the plane
 * through the axis and the camera view normal. Afterwards, every entity is made visible again.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Draw.Descriptors;

namespace Obdanix.MetaPiping.Draw
{
    public class ElementBlock : BlockReference
    {
        private Point3D m_InsertionPoint;
        private Vector3D m_Axis;
        private Vector3D m_Normal;
        private Plane m_SourcePlane;

        public ElementBlock(string aBlockName, Obdanix.MetaPiping.Core.Element aElement, Vector3D aUpwards)
            : base(aBlockName)
        {
            // The symbol lies in the plane of the element axis and its side vector, facing
            // upwards; Draw turns that plane about the axis towards the camera.
            m_InsertionPoint = new Point3D(aElement.Node1.Coor.X, aElement.Node1.Coor.Y, aElement.Node1.Coor.Z);
            m_Axis = new Vector3D(aElement.Node2.Coor.X - aElement.Node1.Coor.X, aElement.Node2.Coor.Y - aElement.Node1.Coor.Y, aElement.Node2.Coor.Z - aElement.Node1.Coor.Z);
            m_Axis.Normalize();
            Vector3D side = Vector3D.Cross(aUpwards, m_Axis);
            // If aUpwards is parallel to the axis, the cross product is near zero. For upwards
            // (0,0,1) and axis (0,0,1), the fallback uses X, which gives side (0,1,0) and normal
            // (−1,0,0).
            if (side.Length < 0.001)
                side = Vector3D.Cross(aUpwards, Vector3D.AxisX);
            m_Normal = Vector3D.Cross(m_Axis, side);
            m_Normal.Normalize();
            m_SourcePlane = new Plane(m_InsertionPoint, m_Axis, m_Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Draw(Workspace.DrawEntitiesParams myParams, Workspace.drawCallback drawCall)
        {
            // Target plane keeps the element axis but takes the camera view normal, so the symbol
            // rotates about its axis to face the viewer in each frame.
            Plane item = new Plane(m_InsertionPoint, m_Axis, myParams.DrawParams.Viewport.Camera.ViewNormal);
            Align3D item2 = new Align3D(m_SourcePlane, item);
            Block item3 = myParams.Workspace.Blocks[base.BlockName];
            // If no block has this name, nothing is drawn.
            if (item3 == null)
            {
                return;
            }
            foreach (Entity entity in item3.Entities)
            {
                // First pass: only tagged entities stay visible and are drawn in place, without
                // the camera alignment.
                entity.Visible = ((string)entity.EntityData == TokenizerProcessDescriptor.HiddenString(180));
            }
            base.Draw(myParams, drawCall);
            foreach (Entity entity in item3.Entities)
            {
                entity.Visible = ((string)entity.EntityData != TokenizerProcessDescriptor.HiddenString(180));
            }
            // Push and Pop keep the alignment matrix from affecting anything drawn after this
            // reference.
            myParams.Workspace.RenderContext.PushModelView();
            myParams.Workspace.RenderContext.MultMatrixModelView(item2);
            base.Draw(myParams, drawCall);
            myParams.Workspace.RenderContext.PopModelView();
            // The block's entities are shared, so both passes change their visibility, and this
            // loop sets every entity visible again after drawing.
            foreach (Entity entity in item3.Entities)
            {
                entity.Visible = true;
            }
        }
    }
}
