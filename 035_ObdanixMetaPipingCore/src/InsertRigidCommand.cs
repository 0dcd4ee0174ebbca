using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Both overrides only call the base, so this command adds nothing beyond BaseCommand.
    /// </summary>
    public class InsertRigidCommand : BaseCommand
    {
        public override void Redo()
        {
            base.Redo();
        }

        public override void Undo()
        {
            base.Undo();
        }
    }

}
