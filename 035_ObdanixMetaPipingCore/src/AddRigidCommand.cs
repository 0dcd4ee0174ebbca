
namespace Obdanix.MetaPiping.Core
{
    public class AddRigidCommand : BaseCommand
    {
        public Rigid rigid;
        private int index;

        public override void Redo()
        {
            base.Redo();

            // Adds the rigid to the model at index; Undo removes it again at that same index.
            ModelHelper.AddElementToModel(conceptionModel, rigid, index);
        }

        public override void Undo()
        {
            // Undo reverses Redo's order: the rigid is removed before base.Undo runs.
            ModelHelper.RemoveElementFromModel(conceptionModel, rigid, index);

            base.Undo();
        }
    }

}
