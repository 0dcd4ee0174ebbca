using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Revision;
using Xunit;

namespace MetaPiping.Tests
{
    // The Review part's tables write into WPF data grids that can't be created here; this is the
    // row rule of the node-link table that the grid shows.
    public class RevisionTests
    {
        [Fact]
        public void ANodeLinkRowShowsItsFirstFourConnectedNodes()
        {
            // Filled as the node-link table fills it: the row is created, then each node is added.
            NodeLinkBased row = new NodeLinkBased();
            foreach (string name in new[] { "10", "20" })
                row.ConnectedNodes.Add(new Node(name));
            Assert.Equal(new[] { "10", "20", "", "" }, new[] { row.Node1, row.Node2, row.Node3, row.Node4 });

            foreach (string name in new[] { "30", "40", "50" })
                row.ConnectedNodes.Add(new Node(name));
            Assert.Equal(new[] { "10", "20", "30", "40" }, new[] { row.Node1, row.Node2, row.Node3, row.Node4 });
        }
    }
}
