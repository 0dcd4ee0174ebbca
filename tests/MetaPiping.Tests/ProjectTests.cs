using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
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
        private readonly string _workingDirectory = Directory.GetCurrentDirectory();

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
            // Renaming and deleting studies move the working directory into the project.
            Directory.SetCurrentDirectory(_workingDirectory);
            Directory.Delete(_dir, true);
        }

        // The study view model as the Repository plug-in makes it, without a host: on a started host
        // every study change also reaches the plug-ins' ribbon buttons (WPF controls, which can't be
        // made here).
        private static ProjectViewModel StudyViewModel() => new ProjectViewModel(null);

        [Fact]
        public void StudiesAreCreatedRenamedAndDeletedOnDisk()
        {
            string project = Path.Combine(_dir, "Plant");
            ProjectViewModel studies = StudyViewModel();
            studies.CreateNewProject(project, new Point(0, 0), "", "Line1", ObdanixModule.Piping);
            studies.AddEmptyStudy(new Point(0, 0), ObdanixModule.Piping, "Line2");
            Assert.Equal("Line2", studies.GetCurrentStudyName());
            Assert.True(Directory.Exists(Path.Combine(project, "Line1")));
            File.WriteAllText(Path.Combine(project, "Line2", "Line2.meta_l"), "{}");

            studies.RenameCurrentStudy("Line3");

            Assert.False(Directory.Exists(Path.Combine(project, "Line2")));
            Assert.True(File.Exists(Path.Combine(project, "Line3", "Line3.meta_l")));
            Assert.Equal(new[] { "Line1", "Line3" }, studies.GetStudies().Select(s => s.StudyName));

            studies.DeleteCurrentStudy();

            Assert.False(Directory.Exists(Path.Combine(project, "Line3")));
            Assert.Equal("Line1", studies.GetCurrentStudyName());
            // The last study of a project is kept.
            studies.DeleteCurrentStudy();
            Assert.Equal("Line1", Assert.Single(studies.GetStudies()).StudyName);

            // The project file holds the studies and the id counter; ids are not reused.
            ProjectViewModel reopened = StudyViewModel();
            reopened.OpenProject(project);
            Assert.Equal(1, Assert.Single(reopened.GetStudies()).Id);
            reopened.AddEmptyStudy(new Point(0, 0), ObdanixModule.Piping, "Line4");
            Assert.Equal(3, reopened.GetStudy("Line4").Id);
        }

        [Fact]
        public void StudiesWithoutAnIdGetFreshOnesWhenTheProjectIsRead()
        {
            string project = Path.Combine(_dir, "Old");
            Directory.CreateDirectory(project);
            ProjectModel model = new ProjectModel { ProjectDirectory = project, MaxStudyId = 4 };
            model.ProjectStudies.Add(new StudyModel(ObdanixModule.Piping) { StudyName = "A", Id = 0 });
            model.ProjectStudies.Add(new StudyModel(ObdanixModule.Piping) { StudyName = "B", Id = 2 });
            string file = Path.Combine(_dir, "old.json");
            File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(model));

            ProjectViewModel studies = new ProjectViewModel(null);
            Assert.True(studies.LoadFromFile(file));

            Assert.Equal(new[] { 5, 2 }, studies.GetStudies().Select(s => s.Id));
            Assert.Equal("B", studies.GetStudy(2).StudyName);
        }

        [Fact]
        public void AMissingProjectFileIsWrittenEmpty()
        {
            string file = Path.Combine(_dir, "none.json");
            ProjectViewModel studies = new ProjectViewModel(null);

            Assert.False(studies.LoadFromFile(file));

            Assert.True(File.Exists(file));
            Assert.Empty(studies.GetStudies());
        }

        [Fact]
        public void AMissingProjectFileAfterAnotherProjectIsWrittenEmpty()
        {
            string project = Path.Combine(_dir, "Plant");
            ProjectViewModel studies = StudyViewModel();
            studies.CreateNewProject(project, new Point(0, 0), "", "Line1", ObdanixModule.Piping);
            string file = Path.Combine(_dir, "none.json");

            Assert.False(studies.LoadFromFile(file));

            Assert.Empty(studies.GetStudies());
            Assert.DoesNotContain("Line1", File.ReadAllText(file));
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
        public void AnEmptyGraphFileLoadsAsAnEmptyGraph()
        {
            string file = Path.Combine(_dir, "graphViewModel.json");
            File.WriteAllText(file, "");
            GraphViewModel graph = new GraphViewModel();
            Assert.True(graph.LoadFromFile(file));
            Assert.Empty(graph.graphModel.GraphNodes);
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
