using System;
using System.IO;
using System.Text;
using Obdanix.MetaPiping.Project;
using Xunit;

namespace MetaPiping.Tests
{
    /// <summary>
    /// The Repository's workflow graph persistence and its FRE conversion, as the workflow page and
    /// the study view model use them.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ProjectTests_" + Guid.NewGuid().ToString("N"));

        static ProjectTests()
        {
            // The FRE files are Windows-1252; .NET Framework has the code page built in.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ProjectTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void WorkflowGraphIsSavedAndLoadedWithItsBricksConnectionsAndView()
        {
            string file = Path.Combine(_dir, "graphViewModel.json");
            GraphViewModel graph = new GraphViewModel();
            graph.AddGraphNode("conception", "conception", 10, 100);
            GraphNodeModel fileNode = graph.AddGraphNode("file1", "file", 360, 100);
            fileNode.NodeDatas.Add(@"C:\models\pump.fre");
            fileNode.NodeDatas.Add("*.fre");
            graph.AddGraphConnection("file1", "out", "conception", "input_meta_c");
            graph.graphModel.zoom = 0.5;
            graph.graphModel.positionX = 12;
            graph.SaveToFile(file);

            GraphViewModel loaded = new GraphViewModel();
            Assert.True(loaded.LoadFromFile(file));
            Assert.Equal(2, loaded.graphModel.GraphNodes.Count);
            Assert.Equal(new[] { @"C:\models\pump.fre", "*.fre" }, loaded.graphModel.GraphNodes[1].NodeDatas);
            Assert.NotNull(loaded.FindGraphConnection("file1", "out", "conception", "input_meta_c"));
            Assert.Equal(0.5, loaded.graphModel.zoom);
            Assert.Equal(12, loaded.graphModel.positionX);
            loaded.GetGraphNodePosition("file1", out double x, out double y);
            Assert.Equal((360d, 100d), (x, y));
        }

        [Fact]
        public void LoadingDropsConnectionsOfABrickToItself()
        {
            string file = Path.Combine(_dir, "graphViewModel.json");
            GraphViewModel graph = new GraphViewModel();
            graph.AddGraphNode("py", "py", 0, 0);
            graph.AddGraphConnection("py", "output0", "py", "input_meta_c");
            Assert.Single(graph.graphModel.GraphConnections);
            graph.SaveToFile(file);

            GraphViewModel loaded = new GraphViewModel();
            loaded.LoadFromFile(file);
            Assert.Empty(loaded.graphModel.GraphConnections);
        }

        [Fact]
        public void AMissingGraphFileGivesAnEmptyGraphWrittenInItsPlace()
        {
            string file = Path.Combine(_dir, "graphViewModel.json");
            GraphViewModel graph = new GraphViewModel();
            Assert.False(graph.LoadFromFile(file));
            Assert.Empty(graph.graphModel.GraphNodes);
            Assert.True(File.Exists(file));

            // A graph whose folder is missing is not written.
            string lost = Path.Combine(_dir, "no such study", "graphViewModel.json");
            graph.SaveToFile(lost);
            Assert.False(File.Exists(lost));
        }

        [Fact]
        public void ConnectionsAndBricksAreEditedOneAtATime()
        {
            GraphViewModel graph = new GraphViewModel();
            graph.AddGraphNode("file1", "file", 0, 0);
            graph.AddGraphNode("file1", "file", 50, 50);
            graph.AddGraphConnection("file1", "out", "conception", "input_meta_c");
            graph.AddGraphConnection("file1", "out", "conception", "input_meta_c");
            graph.AddGraphConnection("file2", "out", "conception", "input_meta_c");
            Assert.Equal(2, graph.graphModel.GraphConnections.Count);

            // By target only, the first connection ending there goes.
            graph.DeleteGraphConnection("conception", "input_meta_c");
            Assert.Equal("file2", Assert.Single(graph.graphModel.GraphConnections).SourceNodeName);
            // A connection named by the wrong control stays.
            graph.DeleteGraphConnection("file2", "in", "conception", "input_meta_c");
            Assert.Single(graph.graphModel.GraphConnections);

            graph.DeleteGraphNode("file1");
            Assert.Equal(50, Assert.Single(graph.graphModel.GraphNodes).NodeX);
            graph.GetGraphNodePosition("unknown", out double x, out double y);
            Assert.Equal((100d, 100d), (x, y));
        }

        [Fact]
        public void FreConversionKeepsTheLinesAndTheirCodePage()
        {
            string fre = Path.Combine(_dir, "pump.fre");
            string merged = Path.Combine(_dir, "merged.fre");
            Encoding cp1252 = Encoding.GetEncoding("Windows-1252");
            File.WriteAllLines(fre, new[] { "IDEN CODE=B PLANT='Usine é'", "NODE 10", "NODE 20" }, cp1252);

            FreConverter.Convert(fre, merged);

            // No include line: the file comes out byte for byte.
            Assert.Equal(File.ReadAllBytes(fre), File.ReadAllBytes(merged));
        }

        [Fact]
        public void FrePropertiesAreReadFromTheIdentificationCards()
        {
            string fre = Path.Combine(_dir, "pump.fre");
            File.WriteAllLines(fre, new[]
            {
                "IDEN CODE=E SYS_UNITS=1 Z-AXIS=true PLANT='North plant' ENGINEER='J. Doe'",
                "INFO TITLE=x",
                "NODE 10",
            });

            FreConverter.GetFreProperties(fre, out char code, out int edition, out int units, out int gravity, out string plant, out string engineer);

            Assert.Equal('E', code);
            // Code E without an edition card counts as edition 1.
            Assert.Equal(1, edition);
            Assert.Equal(1, units);
            Assert.Equal(1, gravity);
            Assert.Equal("North plant", plant);
            Assert.Equal("J. Doe", engineer);

            // Without a Z-AXIS entry, units other than 0 mean Y vertical.
            File.WriteAllLines(fre, new[] { "IDEN CODE=B SYS_UNITS=1" });
            FreConverter.GetFreProperties(fre, out code, out edition, out units, out gravity, out plant, out engineer);
            Assert.Equal((0, 0), (edition, gravity));
        }
    }
}
