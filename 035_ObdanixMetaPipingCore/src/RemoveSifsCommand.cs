using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveSifsCommand : BaseCommand
    {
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
