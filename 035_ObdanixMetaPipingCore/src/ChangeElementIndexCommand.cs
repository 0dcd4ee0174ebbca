/*
 * Moves one element to a new position in the model's element list, and back on Undo.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeElementIndexCommand : BaseCommand
    {
        public Element element;
        public int oldIndex;
        public int newIndex;

        public ChangeElementIndexCommand(Model aConceptionModel, Element aElement, int aNewIndex)
            : base(aConceptionModel)
        {
            element = aElement;
            newIndex = aNewIndex;
        }

        public override void Redo()
        {
            // The old position is read when Redo runs, not in the constructor. newIndex counts
            // positions after the removal: for [A,B,C,D], moving B to 3 gives [A,C,D,B], and Undo
            // reinserts B at 1.
            oldIndex = conceptionModel.Elements.IndexOf(element);
            conceptionModel.Elements.Remove(element);
            conceptionModel.Elements.Insert(newIndex, element);
        }

        public override void Undo()
        {
            conceptionModel.Elements.Remove(element);
            conceptionModel.Elements.Insert(oldIndex, element);
        }
    }

}
