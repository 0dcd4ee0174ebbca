using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using MetaPiping;
using Obdanix.FEA;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Xunit;

namespace MetaPiping.Tests
{
    // The FEA part's logic under its window: the mesh the mesher writes, read back into shells,
    // and the result choices of the result pages. The window, its pages and configurations are
    // screens (they wait for the selection and drawing controllers of other parts).
    public class FeaTests : TestHost
    {
        public FeaTests() : base("fea")
        {
        }

        // A script (038) finds the FEA plug-in through the host's registry, a template by the
        // extension of its data file, and asks whether an element fits it.
        [Fact]
        public void ScriptFindsTemplateByExtensionAndChecksTheElement()
        {
            MainViewModel host = NewHost();
            host.Initialize();
            IObdanixFEAAnalyzer fea = Assert.Single(host.EnumPluginSupportingInterface<IObdanixFEAAnalyzer>().OfType<IObdanixFEAAnalyzer>());

            object template = fea.GetTemplateByFileExtension(".fmp");

            Assert.IsType<FEAMeshPipeTemplate>(template);
            Assert.True(fea.IsObjectValidForTemplate(template, new Pipe()));
            Assert.False(fea.IsObjectValidForTemplate(template, new Rigid()));
            Assert.Null(fea.GetTemplateByFileExtension(".xyz"));
        }

        // One block of four nodes (millimetres; id 3 given twice, the first kept), then one block
        // of triangles in no group: one good, one on a node the mesh lacks, one with two corners
        // at one place.
        private const string Mesh = @"$coordnodesub
1 5 1 4
2 1 0 5
1
2
3
3
4
0 0 0
1000 0 0
0 2000 0
5 5 5
0 0 0
$end_nodsub
$mesh_elem
1 3 1 3
5 1 2 3
1 1 2 3
2 1 2 9
3 1 4 3
$end_meshsub";

        [Fact]
        public void MeshIsReadBackIntoNodesAndShells()
        {
            string file = Path.Combine(folder, "analysis.msh");
            File.WriteAllText(file, Mesh);
            var mesh = new ShellMesh("analysis");

            mesh.LoadFromMSH(file);

            Assert.Equal(new[] { 1, 2, 3, 4 }, mesh.nodes.Select(n => n.id));
            Assert.Equal(new Point3D(1, 0, 0), mesh.nodes[1].coor);
            Assert.Equal(new Point3D(0, 2, 0), mesh.nodes[2].coor);
            Shell shell = Assert.Single(mesh.shells);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { shell.node1.id, shell.node2.id, shell.node3.id });
            Assert.Null(shell.node4);
        }

        // The mesher writes its numbers with a point, whatever the user's culture: a decimal
        // coordinate reads the same under a culture whose decimal separator is a comma.
        [Fact]
        public void MeshIsReadTheSameUnderACommaCulture()
        {
            string file = Path.Combine(folder, "analysis.msh");
            File.WriteAllText(file, Mesh.Replace("1000 0 0", "1000.5 0 0"));
            var mesh = new ShellMesh("analysis");
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo current = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            try
            {
                mesh.LoadFromMSH(file);
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }

            Assert.Equal(1.0005, mesh.nodes[1].coor.X, 9);
        }

        [Fact]
        public void MissingMeshFileLeavesTheMeshEmpty()
        {
            var mesh = new ShellMesh("analysis");

            mesh.LoadFromMSH(Path.Combine(folder, "none.msh"));

            Assert.Empty(mesh.nodes);
            Assert.Empty(mesh.shells);
        }

        // The second mesh pass of the bend and the anchor plate reads back the geometry file gmsh
        // saved (millimetres, read at 0.001) and looks up its ids. The markers and patterns it reads
        // by are hidden strings of the part, empty here, so no line is taken: the lookups find none.
        [Fact]
        public void SecondMeshPassReadsTheGeometryFileBack()
        {
            string file = Path.Combine(folder, "analysis.geo_unrolled");
            File.WriteAllText(file, "Point(1) = {0, 0, 0, 1.0};\nPoint(2) = {20, 0, 0, 1.0};\nLine(3) = {1, 2};\nPlane Surface(4) = {1};\n");
            var geo = new FEAGeo();

            geo.LoadFromFile(file, 0.001);

            Assert.Empty(geo.points);
            Assert.Equal(-999, geo.FindCurveMaxId());
            Assert.Equal(-999, geo.FindSurfaceMaxId());
        }

        // The host tells every selection observer of a selection change, also when the problems
        // tab never got the FEA group: there is then no button to enable.
        [Fact]
        public void SelectionChangeWithoutTheRibbonButtonDoesNothing()
        {
            MainViewModel host = NewHost();
            host.Initialize();
            FiniteElementAnalysis fea = Assert.Single(host.EnumPluginSupportingInterface<IObdanixSelectionObserver>().OfType<FiniteElementAnalysis>());

            fea.SelectionChanged();
        }

        // The solver's export file names the file the commands were written to: the analysis
        // path with the command file's extension (a hidden string, empty here).
        [Fact]
        public void ExportFileNamesTheCommandFile()
        {
            string file = Path.Combine(folder, "analysis");

            new Exporter().Export(file);

            Assert.Contains("F comm " + Path.ChangeExtension(file, "") + " D 1", File.ReadAllLines(file + ".export"));
        }

        private class Exporter : FEACommonConfiguration
        {
            public Exporter() : base(null, "") { }
            public void Export(string aFilename) => CreateExportFile(aFilename);
        }

        // The result list holds a compression entry only where the analysis gives one, so the
        // iso entries move by one; any other entry shows the groups.
        [Fact]
        public void ResultChoicesMapToPlotModesBothWays()
        {
            foreach (bool compression in new[] { true, false })
            {
                foreach (PlotMode mode in new[] { PlotMode.Displacement, PlotMode.Stress, PlotMode.Strain, PlotMode.IsoDisplacement, PlotMode.IsoStress, PlotMode.IsoStrain })
                {
                    int index = PlotModeHelper.ConvertPlotModeToComboIndex(mode, compression);
                    Assert.Equal(mode, PlotModeHelper.ConvertComboboxToPlotMode(index, compression));
                }
            }
            Assert.Equal(PlotMode.Compression, PlotModeHelper.ConvertComboboxToPlotMode(4, true));
            Assert.Equal(PlotMode.IsoDisplacement, PlotModeHelper.ConvertComboboxToPlotMode(4, false));
            Assert.Equal(PlotMode.Group, PlotModeHelper.ConvertComboboxToPlotMode(0, true));
            Assert.Equal(PlotMode.Group, PlotModeHelper.ConvertComboboxToPlotMode(-1, false));
            Assert.Equal(0, PlotModeHelper.ConvertPlotModeToComboIndex(PlotMode.Mesh, true));
        }
    }
}
