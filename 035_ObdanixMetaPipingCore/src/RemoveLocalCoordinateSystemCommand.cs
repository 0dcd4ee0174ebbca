/*
 * Removes a local coordinate system from the model on Redo and puts it back on Undo, first
 * reattaching it to the node found at its recorded position.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveLocalCoordinateSystemCommand : BaseCommand
    {
        private DLCS dlcs;

        private Point3D nodePosition;

        public RemoveLocalCoordinateSystemCommand(Model aConceptionModel, DLCS aDLCS)
            : base(aConceptionModel)
        {
            this.dlcs = aDLCS;
            // Point3D is a struct, so the position is fixed now and is not changed by later node
            // moves.
            this.nodePosition = aDLCS.NodeAt.Coor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            this.conceptionModel.DLCSs.Remove(this.dlcs);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            Node node = ModelHelper.FindNode(this.conceptionModel, this.nodePosition.X, this.nodePosition.Y, this.nodePosition.Z, 0.001);
            // If no node is found at the point, or the node found is the same one, NodeAt is left
            // unchanged.
            if (node != null && node != this.dlcs.NodeAt)
                this.dlcs.NodeAt = node;
            this.conceptionModel.DLCSs.Add(this.dlcs);
        }
    }
}
