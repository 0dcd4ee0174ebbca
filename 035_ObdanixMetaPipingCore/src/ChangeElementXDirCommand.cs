/*
 * Replaces one element's X direction on Redo and restores the earlier vector on Undo.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeElementXDirCommand : BaseCommand
    {
        public Element element;
        public Vector3D oldDirX;
        public Vector3D newDirX;

        public ChangeElementXDirCommand(Model aConceptionModel, Element aElement, Vector3D aNewDirX)
            : base(aConceptionModel)
        {
            element = aElement;
            // Vector3D is a struct, so this keeps a copy of the direction as it was at
            // construction.
            oldDirX = aElement.XDir;
            newDirX = aNewDirX;
        }

        public override void Redo()
        {
            element.XDir = newDirX;
        }

        public override void Undo()
        {
            element.XDir = oldDirX;
        }
    }

}
