
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Sets the element's label on Redo and restores the stored previous label on Undo.
    /// </summary>
    public class ChangeElementLabelCommand : BaseCommand
    {
        public Element element;
        public string oldLabel;
        public string newLabel;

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
