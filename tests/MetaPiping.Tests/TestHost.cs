using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Media3D;
using MetaPiping;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.Registry;
using Obdanix.Translation;

namespace MetaPiping.Tests
{
    // What the host tests set up alike: they begin behind the start's licence check, with a
    // settings folder (XDG_CONFIG_HOME) of their own that is given back and deleted at the end.
    public abstract class TestHost : IDisposable
    {
        protected readonly string folder;
        private readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        protected TestHost(string name)
        {
            folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid());
            LicenseManager.Validate(typeof(MainWindow));
            Directory.CreateDirectory(Path.Combine(folder, "config"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
        }

        // The host as the start creates it.
        protected static MainViewModel NewHost() => new MainViewModel(null, null, new Translator(), null, new PluginRegistry(null), null, "MetaPiping");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Directory.Delete(folder, true);
        }
    }

    // The design part's (021) tests: nodes 10 and 20 of a one-layer model, on the history and
    // selection that the start creates.
    public abstract class ConceptionHost : TestHost
    {
        protected readonly Model model = new Model();
        protected readonly CommandController commands = new CommandController();
        protected readonly SelectionController selection = new SelectionController();

        protected ConceptionHost() : base("conception")
        {
            MainViewModel host = NewHost();
            host.Initialize();
            model.Layers.Add(new Layer());
            model.Nodes.Add(new Node("10") { Coor = new Point3D(0, 0, 0) });
            model.Nodes.Add(new Node("20") { Coor = new Point3D(2, 0, 0) });
            ModelHelper.InitializeNodeIndex(model);
            commands.SetApplication(host);
            commands.model = model;
            selection.model = model;
        }

        protected Pipe PipeFrom10To20()
        {
            Pipe pipe = new Pipe { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0) };
            model.Nodes[0].Elements.Add(pipe);
            model.Nodes[1].Elements.Add(pipe);
            model.Elements.Add(pipe);
            return pipe;
        }
    }

    // A solver's solution for the tests: each test's own overrides give its results; what a test
    // does not override is not asked for.
    public abstract class SolutionStub : IMechanicalSolution
    {
        public virtual Model GetDesignModel() => throw new NotSupportedException();
        public virtual Model GetAnalysisModel() => throw new NotSupportedException();
        public virtual List<LoadCase> GetLoadCases() => throw new NotSupportedException();
        public virtual List<double> GetFrequencies() => throw new NotSupportedException();
        public virtual int GetNumberOfLoadsets(int caseNumber, ResultType type) => throw new NotSupportedException();
        public virtual List<double> GetTimeSteps(int caseNumber, ResultType type) => throw new NotSupportedException();
        public virtual void GetDisplacements(int caseNumber, int loadset, ref double[] displacements) => throw new NotSupportedException();
        public virtual void GetAccelerations(int caseNumber, int loadset, ref double[] accelerations) => throw new NotSupportedException();
        public virtual void GetReactions(int caseNumber, int loadset, ref double[] reactions) => throw new NotSupportedException();
        public virtual void GetForces(int caseNumber, int loadset, ref double[] forces) => throw new NotSupportedException();
        public virtual void GetRestraintForces(int caseNumber, int loadset, ref double[] forces) => throw new NotSupportedException();
        public virtual void GetModeShape(int mode, ref double[] modeShape) => throw new NotSupportedException();
        public virtual void GetStresses(int caseNumber, int loadset, int stressIndex, ref double[] stresses) => throw new NotSupportedException();
        public virtual void GetAllStresses(int caseNumber, int loadset, ref double[] stresses) => throw new NotSupportedException();
        public virtual double GetMaxStressRatio(bool includeTermal = false) => throw new NotSupportedException();
        public virtual List<string> GetStressIDList(int caseNumber) => throw new NotSupportedException();
        public virtual List<UNIT> GetStressUnitList(int caseNumber) => throw new NotSupportedException();
        public void Dispose() { }
    }
}
