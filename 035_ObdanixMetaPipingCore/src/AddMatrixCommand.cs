
namespace Obdanix.MetaPiping.Core
{
    public class AddMatrixCommand : BaseCommand
    {
        public Matrix matrix;
        private int index;

        public override void Redo()
        {
            base.Redo();
            // Adds the matrix to the model at index; Undo removes it again at that same index.
            ModelHelper.AddElementToModel(conceptionModel, matrix, index);
        }

        public override void Undo()
        {
            // Undo reverses Redo's order: the matrix is removed before base.Undo runs.
            ModelHelper.RemoveElementFromModel(conceptionModel, matrix, index);
            base.Undo();
        }
    }

}
