using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Xunit;

namespace MetaPiping.Tests
{
    // Core (035): the piping, structure and anchor checks as the solver runs them (the code the
    // study names, InitCalculation, a report, CalculateStresses over the solver's end forces), the
    // comparison of two solutions and the THF event files.
    public class CoreCodeTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "corecode-" + Guid.NewGuid().ToString("N"));

        public CoreCodeTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        // The solver's side: the analysis model, its displacements and the end forces of each
        // element (six per end) for every case.
        private sealed class SolverResults : IMechanicalSolution
        {
            private readonly Dictionary<int, double[]> _forces;
            public Model Model;
            public double[] Displacements;
            public SolverResults(Dictionary<int, double[]> forces) => _forces = forces;
            public void GetForces(int caseNumber, int loadset, ref double[] forces) => Array.Copy(_forces[caseNumber], forces, forces.Length);
            public Model GetDesignModel() => Model;
            public Model GetAnalysisModel() => Model;
            public List<LoadCase> GetLoadCases() => null;
            public List<double> GetFrequencies() => null;
            public int GetNumberOfLoadsets(int caseNumber, ResultType type) => 1;
            public List<double> GetTimeSteps(int caseNumber, ResultType type) => null;
            public void GetDisplacements(int caseNumber, int loadset, ref double[] displacements) => Array.Copy(Displacements, displacements, displacements.Length);
            public double[] Accelerations;
            public void GetAccelerations(int caseNumber, int loadset, ref double[] accelerations) => Array.Copy(Accelerations, accelerations, accelerations.Length);
            public void GetReactions(int caseNumber, int loadset, ref double[] reactions) { }
            public void GetRestraintForces(int caseNumber, int loadset, ref double[] forces) { }
            public void GetModeShape(int mode, ref double[] modeShape) { }
            public void GetStresses(int caseNumber, int loadset, int stressIndex, ref double[] stresses) { }
            public void GetAllStresses(int caseNumber, int loadset, ref double[] stresses) { }
            public double GetMaxStressRatio(bool includeTermal = false) => 0;
            public List<string> GetStressIDList(int caseNumber) => new List<string>();
            public List<UNIT> GetStressUnitList(int caseNumber) => null;
            public void Dispose() { }
        }

        // One straight carbon-steel pipe, 0.2 m x 0.01 m, 1 m long along X, allowable 138 MPa.
        private static Model OnePipe()
        {
            Model model = new Model();
            model.Layers.Add(new Layer());
            Node n1 = new Node("10") { Coor = new Point3D(0, 0, 0) };
            Node n2 = new Node("20") { Coor = new Point3D(1, 0, 0) };
            model.Nodes.Add(n1);
            model.Nodes.Add(n2);
            RegularMaterial steel = new RegularMaterial(-1) { Name = "A106B", Type = MaterialType.CarbonSteel };
            // The property names are hidden texts (empty here), so one row serves every property.
            steel.Properties.Add(20.0, new Dictionary<string, double> { { "", 1.38e8 } });
            steel.Properties.Add(400.0, new Dictionary<string, double> { { "", 1.38e8 } });
            PipeSection section = new PipeSection(-1, "8in", 0.2, 0.01);
            model.Materials.Add(steel);
            ModelHelper.AddElementToModel(model, new Pipe(-1, n1, n2, new Vector3D(1, 0, 0), steel, new Vector3D(0, 1, 0), section));
            model.DefaultRoomTemperature = 20;
            model.DefaultDesignCondition = new OperatingCondition(-1, 20, 0);
            model.ReindexNodesAndElements();
            return model;
        }

        private PipingCode Run(Model model, LoadCase lc, Dictionary<int, double[]> forces, out double[] stresses, out double maxRatio, out bool done, char codeName = '4')
        {
            // The study's code, as the code picker sets it on the model.
            PipingCode code = PipingCode.GetPipingCode(codeName, 2016, false, TeeModeling.Pipe);
            model.CalculationCode = code;
            string input = Path.Combine(_dir, "study.fre");
            code.InitCalculation(model, new SolverResults(forces), input, 0, -1);
            code.Output = new TextReport(Path.Combine(_dir, "study.out"), model, 50, 0);
            int nb = code.GetNbStresses(lc.Equation);
            stresses = new double[model.Elements.Count * 2 * nb];
            done = code.CalculateStresses(lc, 0, nb, ref stresses, out maxRatio, out Element maxElem);
            code.EndCalculation();
            return code;
        }

        [Fact]
        public void SustainedStressOfAStraightPipeIsItsMomentOverTheSectionModulus()
        {
            Model model = OnePipe();
            StaticCase weight = new StaticCase(-1, 1, "Weight", '2');
            // A bending moment of 10 kN.m at both ends.
            double[] f = { 0, 0, 0, 10000, 0, 0, 0, 0, 0, 10000, 0, 0 };
            Run(model, weight, new Dictionary<int, double[]> { { 1, f } }, out double[] stresses, out double maxRatio, out bool done);

            double z = Math.PI * (Math.Pow(0.2, 4) - Math.Pow(0.18, 4)) / (32 * 0.2);
            Assert.True(done);
            Assert.Equal(10000 / z, stresses[1], 3);
            Assert.Equal(10000 / z / 1.38e8, maxRatio, 6);
        }

        [Fact]
        public void RccmRxSeismicSubCaseGrowsTheMomentWhateverItsSign()
        {
            // Weight gives 10 kN.m; the seismic sub-case is added away from zero, so -4 kN.m
            // counts as much as +4 kN.m.
            double[] Seismic(double moment)
            {
                Model model = OnePipe();
                model.Elements[0].Material = new RCCMRxMaterial(-1) { Name = "Rx", Type = MaterialType.RCCMRx };
                StressCase combination = new StressCase(-1, 3, "Weight + seismic", '2') { Method = CombinationMethod.Seismic };
                combination.Cases[0] = new StaticCase(-1, 1, "Weight", '2');
                combination.Cases[1] = new StaticCase(-1, 2, "Seismic", '1');
                combination.Multipliers[0] = combination.Multipliers[1] = 1;
                var forces = new Dictionary<int, double[]> {
                    { 1, new double[] { 0, 0, 0, 10000, 0, 0, 0, 0, 0, 10000, 0, 0 } },
                    { 2, new double[] { 0, 0, 0, moment, 0, 0, 0, 0, 0, moment, 0, 0 } } };
                Run(model, combination, forces, out double[] stresses, out _, out bool done, 'R');
                Assert.True(done);
                return stresses;
            }

            Assert.Equal(Seismic(4000), Seismic(-4000));
        }

        [Fact]
        public void RccmRxReducerMismatchIsTakenOverTheWallOfItsOwnEnd()
        {
            // Node1 sits on the small end (t = 8 mm) with a 1.6 mm mismatch, 20 % of its own wall,
            // so the as-welded body K2 is 2.5 - 1.5 L/sqrt(Dt): 2.5 with no transition length.
            Node n1 = new Node("10") { Coor = new Point3D(0, 0, 0), JointType = JointType.ButtWeldAsWelded, Mismatch = 0.0016 };
            Node n2 = new Node("20") { Coor = new Point3D(0.2, 0, 0) };
            RCCMRxMaterial rx = new RCCMRxMaterial(-1) { Name = "Rx", Type = MaterialType.RCCMRx };
            PipingCode code = CalculatedReducer(n1, n2, rx, new PipeSection(-1, "4in", 0.1, 0.008), new PipeSection(-1, "8in", 0.2, 0.02), 'R', 2016, out Reducer reducer);

            double[] sif = new double[code.SIFList.Count];
            code.GetSIFs(reducer, 2, null, ref sif);
            Assert.Equal(2.5, sif[5], 9);
        }

        [Fact]
        public void B31_1ReducerEndAtAGeneratedNodeTakesTheSecondSection()
        {
            // 0.2 x 0.01 down to 0.1 x 0.008 at a generated node: the body SIF (2.0) governs that
            // end, over the small end's modulus.
            Node n1 = new Node("10") { Coor = new Point3D(0, 0, 0) };
            Node n2 = new Node("20") { Coor = new Point3D(0.2, 0, 0), IsGenerated = true };
            RegularMaterial steel = new RegularMaterial(-1) { Name = "A106B", Type = MaterialType.CarbonSteel };
            PipingCode code = CalculatedReducer(n1, n2, steel, new PipeSection(-1, "8in", 0.2, 0.01), new PipeSection(-1, "4in", 0.1, 0.008), '0', 16, out Reducer reducer);

            double z2 = Math.PI * (Math.Pow(0.1, 4) - Math.Pow(0.084, 4)) / (32 * 0.1);
            Assert.Equal(2.0 * 1000 / z2, code.CalculateThermalStress(reducer, 1, null, new double[] { 0, 0, 0, 1000, 0, 0 }), 3);
        }

        [Fact]
        public void EquationsThatNeedACombinationOrASingleCaseRefuseTheOther()
        {
            double[] f = { 0, 0, 0, 10000, 0, 0, 0, 0, 0, 10000, 0, 0 };
            var forces = new Dictionary<int, double[]> { { 1, f }, { 2, f } };

            // Equation 8 combines sustained and expansion results: one static case is refused.
            PipingCode code = Run(OnePipe(), new StaticCase(-1, 1, "Expansion", '8'), forces, out _, out _, out bool done);
            Assert.False(done);
            Assert.Single(code.Warnings);

            // Equation 3 takes its sustained and occasional cases in slots A and B, not C.
            StaticCase weight = new StaticCase(-1, 1, "Weight", '2');
            StaticCase wind = new StaticCase(-1, 2, "Wind", '1');
            StressCase occasional = new StressCase(-1, 3, "Occasional", '3');
            occasional.Cases[0] = weight;
            occasional.Cases[2] = wind;
            occasional.Multipliers[0] = occasional.Multipliers[2] = 1;
            code = Run(OnePipe(), occasional, forces, out _, out _, out done);
            Assert.False(done);
            Assert.Single(code.Warnings);
        }

        [Fact]
        public void ThfEventIsSavedAndLoadedBackWithItsLoadsAndHistories()
        {
            Model model = OnePipe();
            THFEvent written = new THFEvent { Name = "EQ1", Title = "Seismic event" };
            written.NbFunctions = 2;
            written.NbTimeSteps = 3;
            written.FunctionIDs = new[] { "F1", "F2" };
            written.TimeHistories = new double[,] { { 0, 0, 0 }, { 0.01, 1.5, -2 }, { 0.02, 3, 0.5 } };
            written.NodeLoads[model.Nodes[1]] = new DynamicNodeLoad { Force = new Vector3D(100, 0, -50), ForceFunction = 1, Moment = new Vector3D(0, 20, 0), MomentFunction = 2 };
            string file = Path.Combine(_dir, "EQ1.thf");
            written.SaveToFile(file);

            THFEvent read = new THFEvent();
            Assert.True(read.LoadFromFile(file, model));
            Assert.Equal("EQ1", read.Name);
            Assert.Equal("Seismic event", read.Title);
            Assert.Equal(new[] { "F1", "F2" }, read.FunctionIDs);
            Assert.Equal(written.TimeHistories, read.TimeHistories);
            DynamicNodeLoad load = Assert.Single(read.NodeLoads, l => l.Key == model.Nodes[1]).Value;
            Assert.Equal(new Vector3D(100, 0, -50), load.Force);
            Assert.Equal(new Vector3D(0, 20, 0), load.Moment);
            Assert.Equal(1, load.ForceFunction);
            Assert.Equal(2, load.MomentFunction);
        }

        [Fact]
        public void CreepUsageOfAnElementRangeLandsInThatElementsSlots()
        {
            // Two RCC-MRx pipes at 500 C under 5 MPa for 1e6 h; the study checks the second one only.
            Model model = new Model();
            model.Layers.Add(new Layer());
            Node n1 = new Node("10") { Coor = new Point3D(0, 0, 0) };
            Node n2 = new Node("20") { Coor = new Point3D(1, 0, 0) };
            Node n3 = new Node("30") { Coor = new Point3D(2, 0, 0) };
            model.Nodes.Add(n1);
            model.Nodes.Add(n2);
            model.Nodes.Add(n3);
            RCCMRxMaterial steel = new RCCMRxMaterial(-1) { Name = "RCCMRx", Type = MaterialType.RCCMRx, Spec = "" };
            PipeSection section = new PipeSection(-1, "8in", 0.2, 0.01);
            model.Materials.Add(steel);
            ModelHelper.AddElementToModel(model, new Pipe(-1, n1, n2, new Vector3D(1, 0, 0), steel, new Vector3D(0, 1, 0), section));
            ModelHelper.AddElementToModel(model, new Pipe(-1, n2, n3, new Vector3D(1, 0, 0), steel, new Vector3D(0, 1, 0), section));
            model.DefaultRoomTemperature = 20;
            model.DefaultDesignCondition = new OperatingCondition(-1, 500, 5e6);
            model.ReindexNodesAndElements();
            StaticCase weight = new StaticCase(-1, 1, "Weight", '2') { Level = 'A', Duration = 1e6,
                OperatingConditions = new Dictionary<Element, OperatingCondition>(), DefaultOperatingCondition = new OperatingCondition(-1, 500, 5e6) };
            StaticCase hot = new StaticCase(-1, 2, "Operating", '2') { Level = 'A', Duration = 1e6, ThermalExpansion = true,
                OperatingConditions = new Dictionary<Element, OperatingCondition>(), DefaultOperatingCondition = new OperatingCondition(-1, 500, 5e6) };
            model.StaticCases.Add(weight);
            model.StaticCases.Add(hot);
            double[] f = new double[24];
            var forces = new Dictionary<int, double[]> { { 1, f }, { 2, f } };

            RCCMRxCode code = (RCCMRxCode)PipingCode.GetPipingCode('R', 2018, false, TeeModeling.Pipe);
            model.CalculationCode = code;
            code.InitCalculation(model, new SolverResults(forces), Path.Combine(_dir, "study.fre"), 1, 1);
            code.Output = new TextReport(Path.Combine(_dir, "study.out"), model, 50, 0);
            int nb = code.GetNbStresses('2');
            double[] stresses = new double[model.Elements.Count * 2 * nb];
            code.CalculateStresses(weight, 0, nb, ref stresses, out _, out _);
            double[] creep = new double[model.Elements.Count * 2 * 6];
            code.ProcessPrimaryCreep(ref creep, out double maxCreepRatio, out Element maxCreepElem);

            // Six values per node: the second pipe's first node starts at slot 12, its total first.
            Assert.Same(model.Elements[1], maxCreepElem);
            Assert.True(maxCreepRatio > 0);
            Assert.Equal(maxCreepRatio, creep[12]);
            Assert.All(creep.Take(12), v => Assert.Equal(0, v));
        }

        [Fact]
        public void CreepIsCheckedWhenEveryCaseHasThermalExpansion()
        {
            // One RCC-MRx pipe at 500 C for 1e6 h in its only case, a thermal one: far past the
            // allowed creep duration, so creep is not negligible.
            Model model = OnePipe();
            model.Elements[0].Material = new RCCMRxMaterial(-1) { Name = "Rx", Type = MaterialType.RCCMRx, Spec = "" };
            model.StaticCases.Add(new StaticCase(-1, 1, "Operating", '2') { Level = 'A', Duration = 1e6, ThermalExpansion = true,
                OperatingConditions = new Dictionary<Element, OperatingCondition>(), DefaultOperatingCondition = new OperatingCondition(-1, 500, 5e6) });

            RCCMRxCode code = (RCCMRxCode)PipingCode.GetPipingCode('R', 2018, false, TeeModeling.Pipe);
            model.CalculationCode = code;
            code.InitCalculation(model, new SolverResults(new Dictionary<int, double[]>()), Path.Combine(_dir, "study.fre"), 0, -1);

            Assert.False(code.NegligibleCreep);
        }

        // A 0.2 m reducer along X from n1 to n2, made ready for calculation under the given code.
        private PipingCode CalculatedReducer(Node n1, Node n2, Obdanix.MetaPiping.Core.Material material, PipeSection section, PipeSection section2, char codeName, int edition, out Reducer reducer)
        {
            Model model = new Model();
            model.Layers.Add(new Layer());
            model.Nodes.Add(n1);
            model.Nodes.Add(n2);
            model.Materials.Add(material);
            reducer = new Reducer { Node1 = n1, Node2 = n2, DL = new Vector3D(0.2, 0, 0), XDir = new Vector3D(0, 1, 0), Material = material, Section = section, Section2 = section2 };
            ModelHelper.AddElementToModel(model, reducer);
            model.DefaultRoomTemperature = 20;
            model.DefaultDesignCondition = new OperatingCondition(-1, 20, 0);
            model.ReindexNodesAndElements();
            PipingCode code = PipingCode.GetPipingCode(codeName, edition, false, TeeModeling.Pipe);
            model.CalculationCode = code;
            code.InitCalculation(model, new SolverResults(new Dictionary<int, double[]>()), Path.Combine(_dir, "study.fre"), 0, -1);
            return code;
        }

        // One 2 m I-beam (A = 5.38e-3 m2) along X, yield and tensile strength 235 MPa.
        private static Model OneBeam(bool withStrength)
        {
            Model model = new Model();
            model.Layers.Add(new Layer());
            Node n1 = new Node("1") { Coor = new Point3D(0, 0, 0) };
            Node n2 = new Node("2") { Coor = new Point3D(2, 0, 0) };
            model.Nodes.Add(n1);
            model.Nodes.Add(n2);
            RegularMaterial s235 = new RegularMaterial(-1) { Name = "S235", Type = MaterialType.CarbonSteel };
            if (withStrength)
                s235.Properties.Add(20.0, new Dictionary<string, double> { { "", 2.35e8 } });
            BeamSection ipe = new BeamSection(-1, "IPE300") { Type = BeamSectionType.I, H = 0.3, B = 0.15, Tw = 0.0071, Tf = 0.0107,
                A = 5.38e-3, Ix = 8.356e-5, Iy = 6.04e-6, WElx = 5.57e-4, WEly = 8.05e-5, WPlx = 6.28e-4, WPly = 1.25e-4, Wx = 2.1e-3, Wy = 3.2e-3, WT = 2.0e-5 };
            model.Materials.Add(s235);
            ModelHelper.AddElementToModel(model, new Beam(-1, n1, n2, new Vector3D(2, 0, 0), s235, new Vector3D(0, 1, 0), ipe, MassModel.None, 0));
            model.DefaultRoomTemperature = 20;
            model.ReindexNodesAndElements();
            return model;
        }

        private StructureCode RunMembers(Model model, out double[] stresses, out bool done, char codeName = 'A')
        {
            StructureCode code = StructureCode.GetStructureCode(codeName, 1);
            model.CalculationCode = code;
            code.InitCalculation(model, new SolverResults(new Dictionary<int, double[]> { { 1, new double[] { 0, 0, 100000, 0, 0, 0, 0, 0, -100000, 0, 0, 0 } } }),
                Path.Combine(_dir, "study.fre"), 0, -1);
            code.Output = new TextReport(Path.Combine(_dir, "members.out"), model, 50, 0);
            StaticCase lc = new StaticCase(-1, 1, "Tension", '2');
            int nb = code.GetNbStresses('2');
            stresses = new double[2 * nb];
            done = code.CalculateStresses(lc, 0, nb, ref stresses, out _, out _);
            return code;
        }

        [Fact]
        public void BeamInTensionIsCheckedAgainstTheTensionAllowable()
        {
            RunMembers(OneBeam(true), out double[] stresses, out bool done);

            double fa = 100000 / 5.38e-3;
            double ft = Math.Min(0.6 * 2.35e8, 0.5 * 2.35e8);
            Assert.True(done);
            Assert.Equal(fa, stresses[8], 3);
            Assert.Equal(ft, stresses[9], 3);
            Assert.Equal(fa / ft, stresses[1], 9);
        }

        [Fact]
        public void En13480MemberCheckReportsTheBendingAndEquivalentAllowables()
        {
            RunMembers(OneBeam(true), out double[] stresses, out bool done, 'F');

            // S = min(Sy / 1.5, Su / 2.4), the level A allowable of both.
            double s = Math.Min(2.35e8 / 1.5, 2.35e8 / 2.4);
            Assert.True(done);
            Assert.Equal(s, stresses[14], 3);
            Assert.Equal(s, stresses[16], 3);
        }

        [Fact]
        public void BeamWhoseMaterialHasNoStrengthIsNotChecked()
        {
            StructureCode code = RunMembers(OneBeam(false), out _, out bool done);
            Assert.False(done);
            Assert.Single(code.Warnings);
        }

        // The anchor-plate check shares the plate's shear and torsion among its fasteners as the
        // structure code sets its calculator up (CalculateAnchorStresses).
        private static AnchorForceCalculator Shear(AnchorPlate plate, double vx, double vy, double t)
        {
            AnchorForceCalculator calculator = new AnchorForceCalculator();
            calculator.SetModel(new Model());
            calculator.SetAnchorPlate(plate);
            calculator.CalculateShear(vx, vy, t);
            return calculator;
        }

        [Fact]
        public void PlateShearAndTorsionAreSharedAmongTheFasteners()
        {
            AnchorPlate plate = new AnchorPlate();
            plate.Positions.AddRange(new[] { new System.Windows.Point(0.1, 0.1), new System.Windows.Point(-0.1, 0.1),
                new System.Windows.Point(-0.1, -0.1), new System.Windows.Point(0.1, -0.1) });
            AnchorForceCalculator calculator = Shear(plate, 10000, 0, 400);

            // Polar moment 4 x (0.1² + 0.1²) = 0.08: torsion 400 gives 500 per fastener and axis.
            Assert.Equal(new[] { 2000.0, 2000, 3000, 3000 }, calculator.Shearxs, new DoubleComparer());
            Assert.Equal(new[] { 500.0, -500, -500, 500 }, calculator.Shearys, new DoubleComparer());

            // Fasteners on one point can't take a moment: their share is marked as impossible.
            plate.Positions.Clear();
            plate.Positions.AddRange(new[] { new System.Windows.Point(0, 0), new System.Windows.Point(0, 0) });
            calculator = Shear(plate, 1000, 0, 400);
            Assert.All(calculator.Torsionys, t => Assert.Equal(double.MaxValue, t));
        }

        [Fact]
        public void En1992PryOutGroupsOnlyFastenersWithin2CcrOnBothAxes()
        {
            // Two columns 0.4 apart (over 2 ccr = 0.3), rows 0.1 apart; the left column's cone
            // is cut by the plate edge (0.08 m² against 0.12 m²), so it governs alone.
            AnchorPlate plate = new AnchorPlate { IsRegular = true, n1 = 2, n2 = 2, s1 = 0.4, s2 = 0.1, bp = 0.5, hp = 0.2, p1r = 1, p2b = 1, p2t = 1,
                Fastener = new Fastener("M12") { Hef = 0.1, Ccrn = 0.15, K1Cr = 7.7, K8 = 2, NormalYmc = 1.5 },
                Concrete = new Concrete { Class = ConcreteClass.C25, IsCracked = true, Thickness = 0.5 } };
            plate.GeneratePositions();
            AnchorForceCalculator calculator = Shear(plate, 4000, 0, 0);
            calculator.SetTensionResults(0, 0, 0, new double[4], default, default);

            new EN1992_4('E', 1).CalculateStresses(plate, new Model(), calculator, false, false, 4000, 0, 0, 0, 0, 0, 0, 0, 0, out double[] stresses);

            // k1·√25·100^1.5 = 38500 N over AcN0 = 4·0.15², edge factor 0.7 + 0.3·0.05/0.15 = 0.8.
            double design = 2 * 38500 * 0.08 / 0.09 * 0.8 / 1.5;
            Assert.Equal(2000 / design, stresses[9], 9);
        }

        private sealed class DoubleComparer : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
            public int GetHashCode(double d) => 0;
        }

        [Fact]
        public void TwoSolutionsAreComparedWithinTheirTolerances()
        {
            Model model = OnePipe();
            double[] f = { 0, 0, 0, 10000, 0, 0, 0, 0, 0, 10000, 0, 0 };
            SolverResults first = new SolverResults(new Dictionary<int, double[]> { { 1, f } }) { Model = model, Displacements = new double[12] };
            SolverResults second = new SolverResults(new Dictionary<int, double[]> { { 1, f } }) { Model = model, Displacements = new double[12] };
            first.Displacements[6] = 0.0100;
            second.Displacements[6] = 0.0101;
            ResultsComparator comparator = new ResultsComparator();
            comparator.SetSolutions(first, second, new HashSet<Node>(), new HashSet<Element>(), new HashSet<Node>());
            StaticCase lc = new StaticCase(-1, 1, "Weight", '2');

            // 1 % apart: within 2 %, not within 0.5 % (both tolerances must be exceeded).
            comparator.SetTolerances(0.02, 1e-5, 1, 1, 0, 1);
            Assert.Equal(0, comparator.CompareLoadCase(lc));
            comparator.SetTolerances(0.005, 1e-5, 1, 1, 0, 1);
            Assert.Equal(-1, comparator.CompareLoadCase(lc));
            Assert.Equal("20", comparator.nodeMaxD);
            Assert.Equal(0.0001, comparator.epsAbsMaxD, 9);

            // A second model whose nodes are not the first one's can't be compared.
            second.Model = OnePipe();
            comparator.SetSolutions(first, second, new HashSet<Node>(), new HashSet<Element>(), new HashSet<Node>());
            Assert.Equal(1, comparator.CompareLoadCase(lc));
        }

        [Fact]
        public void SolverResultsAreReadInTheModelUnits()
        {
            Model model = OnePipe();
            model.Units = new Units(UNITSYSTEM.Metric);
            double[] f = { 0, 0, 5000, 10000, 0, 0, 0, 0, -5000, 10000, 0, 0 };
            SolverResults results = new SolverResults(new Dictionary<int, double[]> { { 1, f } }) { Model = model, Displacements = new double[12] };
            results.Displacements[6] = 0.01;
            results.Displacements[11] = 0.002;
            Solution solution = new Solution(null, results);

            (Vector3D translation, Vector3D rotation) = solution.getDisplacements(1)[1];
            Assert.Equal(new Vector3D(10, 0, 0), translation);
            Assert.Equal(new Vector3D(0, 0, 0.002), rotation);
            (Vector3D force, Vector3D moment) = solution.getForces(1)[0];
            Assert.Equal(new Vector3D(0, 0, 5), force);
            Assert.Equal(new Vector3D(10, 0, 0), moment);
        }

        [Fact]
        public void AccelerationsAreReadInTheModelUnits()
        {
            Model model = OnePipe();
            model.Units = new Units(UNITSYSTEM.USA);
            SolverResults results = new SolverResults(null) { Model = model, Accelerations = new double[6] };
            // 2 ft/s² along X at node 20, as the solver gives it in m/s².
            results.Accelerations[3] = 2 * 0.3048;

            Assert.Equal(2, new Solution(null, results).getAccelerations(1)[1].X, 9);
        }

        [Fact]
        public void PipestressCompatibilityFlagsNodeNamesLongerThanFourCharacters()
        {
            Model model = OnePipe();
            model.CalculationCode = PipingCode.GetPipingCode('4', 2016, false, TeeModeling.Pipe);
            model.CheckPIPESTRESSCompatibility();
            Assert.Empty(model.Errors);

            model.Nodes[1].Name = "12345";
            model.CheckPIPESTRESSCompatibility();
            FreError warning = Assert.Single(model.Errors);
            Assert.Equal('w', warning.Type);
            Assert.Contains("12345", warning.Description);
        }
    }
}
