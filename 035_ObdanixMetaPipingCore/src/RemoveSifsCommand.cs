using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveSifsCommand : BaseCommand
    {
        /// <summary>
        /// Removes, as child commands, the SIFs between the two nodes of a removed element and the
        /// node SIFs at the nodes left without elements.
        /// </summary>
        public RemoveSifsCommand(Model aConceptionModel, List<Element> aElements, List<Node> aIsolatedNodes)
            : base(aConceptionModel)
        {
            foreach (UserSIF sif in aConceptionModel.UserSIFs)
            {
                var matcher = new SifElementMatcher { sif = sif };
                if ((sif.NodeAf != null && aElements.Exists(matcher.Matches))
                    || (sif.NodeAf == null && aIsolatedNodes.Contains(sif.NodeAt)))
                {
                    AddChild(new RemoveSifCommand(aConceptionModel, sif));
                }
            }
        }

        private sealed class SifElementMatcher
        {
            public UserSIF sif;

            /// <summary>
            /// Matches an element whose nodes equal the SIF's pair in either direction.
            /// </summary>
            internal bool Matches(Element e)
            {
                return (e.Node1 == sif.NodeAt && e.Node2 == sif.NodeAf)
                    || (e.Node1 == sif.NodeAf && e.Node2 == sif.NodeAt);
            }
        }
    }
}
