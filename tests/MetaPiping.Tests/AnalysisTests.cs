using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using MetaPiping;
using Obdanix.MetaPiping.Analysis;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Xunit;

namespace MetaPiping.Tests
{
    // The Analysis plug-in's view model (014) on a solver's solution: the list of modes and cases
    // the result table and the 3D colouring are chosen from.
    public class AnalysisTests
    {
        public AnalysisTests()
        {
            LicenseManager.Validate(typeof(MainWindow));
        }

        // A solution of two modes and two static cases.
        private class TwoCaseSolution : SolutionStub
        {
            public List<LoadCase> Cases;
            public override List<double> GetFrequencies() => new List<double> { 2.5, 7.125 };
            public override List<LoadCase> GetLoadCases() => Cases;
            public override int GetNumberOfLoadsets(int caseNumber, ResultType type) => 1;
        }

        // A solver whose current solution is the one given.
        private class SolvedSolver : IObdanixSolver
        {
            public IMechanicalSolution Solution { get; set; }
            public string GetSolverName() => "Test solver";
            public void DisposeSolution() { }
            public bool IsCompatible(ObdanixModule aModule) => true;
            public BitmapImage GetLogo() => throw new NotSupportedException();
            public IMechanicalSolution GetSolution(Model aModel, string aStudyDirectory) => throw new NotSupportedException();
            public bool LoadSolution(Model aModel, string aStudyDirectory) => throw new NotSupportedException();
            public bool Run(Model aModel, string aStudyDirectory, string aTHFFilename = "") => throw new NotSupportedException();
            public List<string> GetResultFileExtensions() => throw new NotSupportedException();
            public void SetAutoCloseWindow(bool aValue) { }
        }

        [Fact]
        public void CaseListShowsTheModesThenTheLoadCases()
        {
            Model model = new Model();
            model.LoadSets.Add(new LoadSet());
            List<LoadCase> cases = new List<LoadCase> { new StaticCase(-1, 1, "Weight", '1'), new StaticCase(-1, 4, "Thermal", '1') };
            AnalysisViewModel viewModel = new AnalysisViewModel();
            viewModel.SetSolver(new SolvedSolver { Solution = new TwoCaseSolution { Cases = cases } });
            viewModel.SetDesignModel(model);

            viewModel.FillLoadcaseComboboxWithSolution();

            // No "Total" or "Sustained" entry: those belong to one named solver only, whatever the
            // loadsets.
            Assert.Equal(new[] { 0, 1, 1, 4 }, viewModel.CaseComponents.Select(c => c.Id));
            Assert.Contains("7.13 Hz", viewModel.CaseComponents[1].Title);
            Assert.Equal("4 - Thermal", viewModel.CaseComponents[3].Title);
        }

        [Fact]
        public void CodeTextNamesTheStudysPipingCodeAndEdition()
        {
            AnalysisViewModel viewModel = new AnalysisViewModel();
            Assert.Equal("", viewModel.GetModelACodeAndEdition());

            viewModel.SetDesignModel(new Model { CalculationCode = new PipingCode('0', 2) });
            Assert.Equal("ASME B31.1- 1977", viewModel.GetModelACodeAndEdition());

            // An edition the table does not list leaves the code's name alone.
            viewModel.SetDesignModel(new Model { CalculationCode = new PipingCode('0', 99) });
            Assert.Equal("ASME ", viewModel.GetModelACodeAndEdition());
        }
    }
}
