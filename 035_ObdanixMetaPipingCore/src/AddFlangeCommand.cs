
namespace Obdanix.MetaPiping.Core
{
    public class AddFlangeCommand : BaseCommand
    {
        private Flange flange;
        private int index;

        public override void Redo()
        {
            base.Redo();
            // Adds the flange to the model at index; Undo removes it again at that same index.
            ModelHelper.AddElementToModel(conceptionModel, flange, index);
        }

        public override void Undo()
        {
            // Undo reverses Redo's order: the flange is removed before base.Undo runs.
            ModelHelper.RemoveElementFromModel(conceptionModel, flange, index);
            base.Undo();
        }
    }

}
