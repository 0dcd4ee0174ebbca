/*
 * Groups one removal child for each listed node that has a local coordinate system and skips nodes
 * without one. Redo and Undo are the inherited runs over the children.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveLocalCoordinateSystemsCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RemoveLocalCoordinateSystemsCommand(Model aConceptionModel, List<Node> aNodeList)
                  : base(aConceptionModel)
        {
            foreach (Node node in aNodeList)
            {
                // Find returns only the first system on the node.
                DLCS dlcs = aConceptionModel.DLCSs.Find(x => x.NodeAt == node);
                if (dlcs != null)
                {
                    this.AddChild(new RemoveLocalCoordinateSystemCommand(this.conceptionModel, dlcs));
                }
            }
        }
    }
}
