
/*
 * Sets a new label on one element on Redo and puts the old one back on Undo.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ChangeElementLabelCommand : BaseCommand
    {
        public Element element;
        public string oldLabel;
        public string newLabel;

        public ChangeElementLabelCommand(Model aConceptionModel, Element aElement, string aNewLabel)
            : base(aConceptionModel)
        {
            element = aElement;
            // The old label is taken when the command is built, so Undo restores that value.
            oldLabel = aElement.Label;
            newLabel = aNewLabel;
        }

        public override void Redo()
        {
            element.Label = newLabel;
        }

        public override void Undo()
        {
            element.Label = oldLabel;
        }
    }

}
