/*
 * Changes the X and Z axes of a local coordinate system as an undoable step, keeping the axes it
 * had when the command was built. Redo sets the new pair and Undo sets the old pair.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyLocalCoordinateSystemCommand : BaseCommand
    {
        private DLCS dlcs;

        private Vector3D oldX;

        private Vector3D oldZ;

        private Vector3D newX;

        private Vector3D newZ;

        public ModifyLocalCoordinateSystemCommand(Model aConceptionModel, DLCS aDLCS, Vector3D aX, Vector3D aZ)
            : base(aConceptionModel)
        {
            this.dlcs = aDLCS;
            // Vector3D is a struct, so these are copies; later changes to the system do not alter
            // what Undo restores.
            this.oldX = aDLCS.X;
            this.oldZ = aDLCS.Z;
            this.newX = aX;
            this.newZ = aZ;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            this.dlcs.X = this.newX;
            this.dlcs.Z = this.newZ;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            this.dlcs.X = this.oldX;
            this.dlcs.Z = this.oldZ;
        }
    }
}
