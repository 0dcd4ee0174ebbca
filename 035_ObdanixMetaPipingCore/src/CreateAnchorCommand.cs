using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds every anchor in the list to the model's restraints on redo and removes the same
    /// instances on undo.
    /// </summary>
    public class CreateAnchorCommand : BaseCommand
    {
        private List<Anchor> anchors;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            foreach (Anchor anchor in anchors)
            {
                conceptionModel.Restraints.Add(anchor);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            foreach (Anchor anchor in anchors)
            {
                conceptionModel.Restraints.Remove(anchor);
            }
        }
    }
}
