/*
 * Collects one RemoveLumpedMassCommand child for each listed node that carries a lumped mass. Redo
 * runs them in list order and Undo runs them in reverse.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveLumpedMassesCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RemoveLumpedMassesCommand(Model aConceptionModel, List<Node> aNodeList)
                  : base(aConceptionModel)
        {
            foreach (Node node in aNodeList)
            {
                // Only the first mass on a node is removed, and a node listed twice gets two
                // children for the same mass.
                LumpedMass lumpedMass = aConceptionModel.LumpedMasses.Find(x => x.Node == node);
                if (lumpedMass != null)
                {
                    this.AddChild(new RemoveLumpedMassCommand(this.conceptionModel, lumpedMass));
                }
            }
        }
    }
}
