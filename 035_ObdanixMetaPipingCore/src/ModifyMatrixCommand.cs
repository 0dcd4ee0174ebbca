
namespace Obdanix.MetaPiping.Core
{
    public class ModifyMatrixCommand : BaseCommand
    {
        private Matrix matrix;
        private Matrix modifiedMatrix;

        public override void Redo()
        {
            base.Redo();
            // Swapping contents works both ways, so the same call serves Redo and Undo; each call
            // toggles the state.
            ModelHelper.SwapContents<Matrix>(matrix, modifiedMatrix);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Matrix>(matrix, modifiedMatrix);
            base.Undo();
        }
    }

}
