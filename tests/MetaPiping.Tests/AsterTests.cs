using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;
using MetaPiping;
using Obdanix.Aster.Core;
using Obdanix.Aster.MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Xunit;

namespace MetaPiping.Tests
{
    // The Aster solver plug-in as the host registry creates it, and the Aster core under it: the
    // command builder, the analysis model, the supported codes. The solver's keywords are hidden
    // strings (empty here), so the command files keep only their layout.
    public class AsterTests : TestHost
    {
        public AsterTests() : base("aster")
        {
        }

        private static string Output(AsterCommand command)
        {
            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                command.Output(writer);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void HostHandsTheSolverToAnalysisAndValidation()
        {
            MainViewModel host = NewHost();
            host.Initialize();

            IObdanixSolver solver = Assert.Single(host.EnumPluginSupportingInterface<IObdanixSolver>().OfType<AsterController>());
            Assert.Contains(host.EnumPluginSupportingInterface<IObdanixSolverValidation>(), p => ReferenceEquals(p, solver));
            Assert.Null(solver.Solution);
        }

        [Fact]
        public void SupportedCodesFollowTheEditionTables()
        {
            var aster = new AsterController();

            Assert.True(aster.SupportPipingCode('1', 23));
            Assert.True(aster.SupportPipingCode('1', 28));
            Assert.False(aster.SupportPipingCode('1', 29));
            Assert.False(aster.SupportPipingCode('X', 1));
            Assert.Equal(new[] { 1, 2, 3, 4 }, aster.GetSupportedStructureCodeEditions('F'));
            Assert.False(aster.SupportStructureCode('F', 5));
            Assert.Null(aster.GetSupportedPipingCodeEditions('X'));
            Assert.Equal(new[] { 1 }, aster.GetSupportedAnchorCodeEditions('E'));
            Assert.Empty(aster.GetSupportedAnchorCodeEditions('A'));
        }

        // Results are reloaded only when a results file newer than the study's input stands in
        // the study folder; an empty folder gives no solution.
        [Fact]
        public void NoResultsToReloadGiveNoSolution()
        {
            var aster = new AsterController();
            string study = Path.Combine(folder, "Pump1");
            Directory.CreateDirectory(study);

            Assert.False(aster.LoadSolution(new Model(), study));
            Assert.Null(aster.Solution);
        }

        // A command named ABC with the result AB, one plain field and a group of two field sets:
        // every set closes at the group's indent (name, result and group widths plus their
        // separators), the group and the command close after.
        [Fact]
        public void CommandLinesFollowTheKeywordTree()
        {
            var command = new AsterCommand("ABC", "AB", "");
            command.AddField("F", "1");
            command.Add_Ffield("GRP");
            command.Add_FfieldField("K", "2");
            command.Add_FfieldFieldSet();
            command.Add_FfieldField("L", "3");

            string[] lines = Output(command).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            string indent = new string(' ', "AB".Length + "ABC".Length + 4);
            string groupIndent = indent + new string(' ', "GRP".Length + 4);
            Assert.Equal(new[] { groupIndent, groupIndent, groupIndent, indent, "" }, lines);
        }

        // A group with no field set writes nothing, and a command without a result is indented by
        // its name alone.
        [Fact]
        public void EmptyGroupWritesNothing()
        {
            var command = new AsterCommand("ABC", "", "  ");
            command.Add_Ffield("GRP");

            Assert.Equal("  " + new string(' ', 4) + Environment.NewLine, Output(command));
        }

        // The analysis model of a study: the design model's nodes and elements, in lists of its
        // own, so the design model is left as it was.
        [Fact]
        public void AnalysisModelIsBuiltFromTheDesignModel()
        {
            Model model = new Model();
            model.Layers.Add(new Layer());
            model.Nodes.Add(new Node("10") { Coor = new Point3D(0, 0, 0) });
            model.Nodes.Add(new Node("20") { Coor = new Point3D(2, 0, 0) });
            model.Elements.Add(new Rigid { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0), XDir = new Vector3D(0, 1, 0) });
            model.ReindexNodesAndElements();
            ModelHelper.InitializeNodeIndex(model);

            var solver = new AsterSolver("", model, Path.Combine(folder, "study.xml"), "", false);

            Assert.Equal(0, solver.BuildAnalysisModel());
            Model analysis = solver.GetAnalysisModel();
            Assert.NotSame(model, analysis);
            Assert.Same(model, solver.GetDesignModel());
            Assert.Equal(new[] { "10", "20" }, analysis.Nodes.Select(n => n.Name).Take(2));
            Assert.Contains(analysis.Elements, e => e is Rigid);
            Assert.Single(model.Elements);
        }
    }
}
