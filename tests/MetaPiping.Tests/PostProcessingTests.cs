using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.PostProcessing;
using Xunit;

namespace MetaPiping.Tests
{
    // The post-processing definition (032): the TRIFLEX POST.R import and the definition file,
    // on a definition made as the brick's Edit button makes it.
    public class PostProcessingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "post-" + Guid.NewGuid());

        public PostProcessingTests()
        {
            LicenseManager.Validate(typeof(MainWindow));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PostRImportReadsTheTitleAndGroupsAndListsBadCards()
        {
            string file = Path.Combine(folder, "POST.R");
            File.WriteAllLines(file, new[]
            {
                "* comment",
                "FTIL Flange study",
                "FGS",
                "FGST MN=0",
                "FGST MN=3 C1=2 F1=1.5",
                "END*",
                "FGST MN=4 C1=2"
            });
            PostModel post = new PostModel(new Model());
            List<string> errors = new List<string>();

            Assert.True(post.ImportPOSTR(file, errors));

            Assert.Equal("Flange study", post.Title);
            PostGroup group = Assert.Single(post.Groups);
            Assert.Equal(2, group.Groups[0]);
            Assert.Equal(1.5, group.Multipliers[0]);
            Assert.Equal(GroupCombinationMethod.Multiply, group.Method);
            Assert.Equal(2, errors.Count);
        }

        [Fact]
        public void PostRImportListsContinuationAndGroupCardsWithNothingBeforeThem()
        {
            string file = Path.Combine(folder, "POST.R");
            File.WriteAllLines(file, new[]
            {
                "FPRM MN=1",
                "GSET",
                "FGST MN=3 C1=2"
            });
            PostModel post = new PostModel(new Model());
            List<string> errors = new List<string>();

            Assert.True(post.ImportPOSTR(file, errors));

            Assert.Single(post.Groups);
            Assert.Equal(2, errors.Count);
        }

        // The flange check reads the allowed pressure off a rating curve, as the definition
        // dialog stores it (temperature, pressure).
        [Fact]
        public void RatingCurveIsInterpolatedAndHeldAtItsEnds()
        {
            RatingCurve curve = new RatingCurve();
            curve.Values.Add(20, 1.0e7);
            curve.Values.Add(200, 0.8e7);

            Assert.Equal(0.9e7, curve.GetRatedPressure(110), 6);
            Assert.Equal(1.0e7, curve.GetRatedPressure(-10));
            Assert.Equal(0.8e7, curve.GetRatedPressure(500));
            Assert.True(double.IsNaN(new RatingCurve().GetRatedPressure(100)));
        }

        // The solver's results of two cases at node 20: x displacements of 1 mm and -3 mm.
        private class TwoCaseSolution : SolutionStub
        {
            public Model Model;
            public override Model GetAnalysisModel() => Model;
            public override void GetDisplacements(int caseNumber, int loadset, ref double[] displacements)
            {
                Array.Clear(displacements, 0, displacements.Length);
                displacements[6 * Model.Nodes[1].Index] = caseNumber == 1 ? 0.001 : -0.003;
            }
        }

        [Fact]
        public void PostAnalysisCombinesTheGroupsAndWritesTheReport()
        {
            Model model = new Model();
            model.Nodes.Add(new Node("10"));
            model.Nodes.Add(new Node("20"));
            ModelHelper.InitializeNodeIndex(model);
            model.StaticCases.Add(new StaticCase(-1, 1, "Weight", '1'));
            model.StaticCases.Add(new StaticCase(-1, 2, "Seismic", '1') { IsDynamic = true });
            PostModel post = new PostModel(model);
            post.Nodes.Add(new PostNode { Node = model.Nodes[1] });
            // Group 101 doubles the static case 1; group 102 adds the dynamic (unsigned) case 2 to it.
            PostGroup doubled = new PostGroup { Number = 101, Method = GroupCombinationMethod.Algebraic };
            doubled.Groups[0] = 1;
            doubled.Multipliers[0] = 2;
            PostGroup mixed = new PostGroup { Number = 102, Method = GroupCombinationMethod.Algebraic };
            mixed.Groups[0] = 101;
            mixed.Groups[1] = 2;
            post.Groups.Add(doubled);
            post.Groups.Add(mixed);
            string report = Path.Combine(folder, "P1.txt");

            Assert.True(new PostAnalysis().Calculate(post, new Solution(null, new TwoCaseSolution { Model = model }), report));

            Assert.Equal(GroupType.Signed, doubled.Type);
            Assert.Equal(GroupType.Range, mixed.Type);
            Assert.True(mixed.IsDynamic);
            Assert.True(File.Exists(report));
        }

        [Fact]
        public void PostRImportOfAMissingFileFails()
        {
            List<string> errors = new List<string>();
            Assert.False(new PostModel(new Model()).ImportPOSTR(Path.Combine(folder, "none.R"), errors));
            Assert.Single(errors);
        }

        [Fact]
        public void DefinitionSavedIsLoadedBack()
        {
            PostModel post = new PostModel(new Model());
            post.Name = "P1";
            post.Title = "Flanges";
            post.FlangeCode = 'A';
            post.FlangeMethod = 2;
            string file = Path.Combine(folder, "P1.post");

            post.SaveToFile(file);
            PostModel loaded = new PostModel(new Model());
            loaded.LoadFromFile(file);

            Assert.Equal("P1", loaded.Name);
            Assert.Equal("Flanges", loaded.Title);
            Assert.Equal('A', loaded.FlangeCode);
            Assert.Equal(2, loaded.FlangeMethod);
        }
    }
}
