
namespace Obdanix.MetaPiping.Core
{
    public class ModifyRigidCommand : BaseCommand
    {
        private Rigid rigid;
        private Rigid modifiedRigid;

        public override void Redo()
        {
            base.Redo();

            // Swapping contents works both ways, so the same call serves Redo and Undo; each call
            // toggles the state.
            ModelHelper.SwapContents<Rigid>(rigid, modifiedRigid);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Rigid>(rigid, modifiedRigid);

            base.Undo();
        }
    }

}
