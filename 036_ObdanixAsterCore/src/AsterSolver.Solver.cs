using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    /// <summary>
    /// The solver's creation, the start of the solver process and the small helpers that the
    /// other pieces of AsterSolver call and no piece holds.
    /// </summary>
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>Study file of the run; the command, result and warning files sit beside it.</summary>
        private string _studyFile;
        /// <summary>Study path as the solver reads it (see CallFactory).</summary>
        private string _solverStudyPath;
        /// <summary>Time-history file of the run, empty when the cases give the events.</summary>
        private string _timeHistoryFile;
        /// <summary>Set when the solver is a POSIX-style launcher (custom solver).</summary>
        private bool _isPosixSolver;
        /// <summary>The solver program the settings name.</summary>
        private string _solverPath;
        /// <summary>Command files written by WriteCommandFiles, and files the run is split over.</summary>
        private int _commandFileCount;
        private int _commandFileLimit = 1;
        /// <summary>Time-history files written so far in the current command file.</summary>
        private int _timeHistoryFileCount;
        /// <summary>Next number of a generated node.</summary>
        private int _nextNodeNumber;
        /// <summary>Version of the solver's command syntax.</summary>
        private double _commandVersion;
        /// <summary>Bends are cut into chords rather than tangent lengths.</summary>
        private bool _chordBends;
        /// <summary>Set while the results file is open for reading.</summary>
        private bool _isResultsOpen;
        /// <summary>Hidden-flag index of the stress reader.</summary>
        private int m_Global;
        /// <summary>Counts of the model's items written by WriteElementGroups and WriteSectionCharacteristics.</summary>
        private int _nonLinearRestraintCount, rules, m_Database, _cableCount, _contactCount, _Queue, _Dispatcher, _beamCount, _duplicateBeamCount;
        private int _bilinearCount, _limitCount, _stiffnessCount, _soilLawCount, _soilHardeningCount, m_Facade;
        /// <summary>Lumped masses of the nodes, and the content masses added to them.</summary>
        private Dictionary<Node, double> _nodeMasses = new Dictionary<Node, double>();
        private Dictionary<Node, double> _contentMasses = new Dictionary<Node, double>();
        /// <summary>Group keys of the restraints (linear and non-linear).</summary>
        private string[] _Field = new string[0];
        private string[] customer = new string[0];
        /// <summary>Group names read back from the solver's files.</summary>
        private string[] _elementGroupNames = new string[0];
        private string[] _reactionGroupNames = new string[0];
        private string[] _restraintForceGroupNames = new string[0];
        private List<string> m_Role = new List<string>();
        /// <summary>Solver processes of the current run.</summary>
        private Process[] _processes = new Process[0];

        /// <summary>
        /// A solver for one study: the model, the study file beside which every file of the run is
        /// written, an optional time-history file, and the solver program with its kind.
        /// </summary>
        public AsterSolver(string solverPath, Model model, string studyFile, string thfFile, bool useCustomSolver)
        {
            _solverPath = solverPath ?? "";
            _model = model;
            _solvedModel = model;
            _studyFile = studyFile ?? "";
            _timeHistoryFile = thfFile ?? "";
            _isPosixSolver = useCustomSolver;
            _workingDirectory = Path.GetDirectoryName(_studyFile) ?? "";
            _solverStudyPath = CallFactory(_workingDirectory);
            Warnings = new List<string>();
            _loadCases = new List<LoadCase>();
            _times = new List<double>();
            _solutions = new Dictionary<int, IMechanicalSolution>();
            _linkSprings = new Dictionary<StructLink, Spring>();
            _springStiffnesses = new Dictionary<Spring, Tuple<double, double, double>>();
            _soilSprings = new List<SoilSpring>();
            _medFile = IntPtr.Zero;
            _nextNodeNumber = 1;
        }

        /// <summary>A solver over the same study and settings as another, with its own results.</summary>
        public AsterSolver(AsterSolver other)
            : this(other._solverPath, other._model, other._studyFile, other._timeHistoryFile, other._isPosixSolver)
        {
            _solvedModel = other._solvedModel;
            IgnoreWarnings = other.IgnoreWarnings;
            _commandFileLimit = other._commandFileLimit;
            _commandVersion = other._commandVersion;
        }

        /// <summary>Readies the tables of one run: restraint group keys and node masses.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeRunTables()
        {
            int restraintCount = _solvedModel.Restraints.Count == 0 ? 0 : _solvedModel.Restraints.Max(r => r.Index) + 1;
            _Field = Enumerable.Repeat("", restraintCount).ToArray();
            customer = Enumerable.Repeat("", restraintCount).ToArray();
            _nodeMasses = new Dictionary<Node, double>();
            _contentMasses = new Dictionary<Node, double>();
            _isCancelled = false;
        }

        /// <summary>Counts the non-linear items the command writers branch on.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountNonLinearItems()
        {
            _nonLinearRestraintCount = _solvedModel.Restraints.Count(r => r is NonLinearRestraint);
            _contactCount = _solvedModel.Elements.Count(e => e is Contact);
            _cableCount = _solvedModel.Elements.Count(e => e is Beam beam && beam.IsCable);
        }

        /// <summary>
        /// Starts the solver on each command file and waits for them under the progress window.
        /// Returns 0 when every run ended, -1 when the runs were stopped or could not start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RunSolver()
        {
            if (_solverPath == "" || (!_isPosixSolver && !File.Exists(_solverPath)))
            {
                Warnings.Add("The solver " + _solverPath + " cannot be found.");
                return -1;
            }
            var processes = new List<Process>();
            for (int index = 0; index < _commandFileCount; index++)
            {
                string commandFile = index == 0 ? _workingDirectory + AccountCandidateMessage.HiddenString(724)
                    : string.Format(AccountCandidateMessage.HiddenString(740), _workingDirectory, index);
                var start = new ProcessStartInfo(_solverPath, "\"" + (_isPosixSolver ? CallFactory(commandFile) : commandFile) + "\"")
                {
                    WorkingDirectory = _workingDirectory,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                try
                {
                    processes.Add(Process.Start(start));
                }
                catch (Exception e)
                {
                    Warnings.Add(e.Message);
                    return -1;
                }
            }
            _processes = processes.ToArray();
            var monitor = new ExecutionMonitor(_processes, _workingDirectory, _commandFileCount);
            return monitor.ShowDialog() == true ? 0 : -1;
        }

        /// <summary>Post-processes the solver's results of the elements first to last.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostProcessResults(int firstElement, int lastElement)
        {
            setAsterData(firstElement, lastElement);
        }

        /// <summary>Ends the run: solver processes left running are stopped.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopProcesses()
        {
            foreach (Process process in _processes)
            {
                try
                {
                    if (!process.HasExited)
                        process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
            }
            _processes = new Process[0];
        }

        /// <summary>Writes the commands of one static case.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteStaticCase(StaticCase staticCase, StreamWriter writer)
        {
            WriteElementGroups(staticCase, false, writer);
            WriteSectionCharacteristics(staticCase, false, writer);
            WriteLoads(staticCase, writer, false, staticCase.IsNonLinear);
        }

        /// <summary>
        /// Writes the command of one primary seismic case of a modal set, under the result name of
        /// its number, with the cut-off frequency. Its response spectrum is the one of its event;
        /// without one the case is left out with a warning, as secondary cases are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WritePrimaryCase(RPrimCase primaryCase, double cutOffFrequency, StreamWriter writer)
        {
            DecoratorListStatus match = new DecoratorListStatus { rcase = primaryCase };
            if (_solvedModel.RSpectra.Find(match.EnableToken) == null)
            {
                Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(2216), primaryCase.Event, ((LoadCase)primaryCase).Number));
                return;
            }
            AsterCommand command = new AsterCommand(AccountCandidateMessage.HiddenString(1204), AccountCandidateMessage.HiddenString(612) + ((LoadCase)primaryCase).Number, "");
            command.AddField(AccountCandidateMessage.HiddenString(1092), string.Format(AccountCandidateMessage.HiddenString(1484), cutOffFrequency));
            command.Output(writer);
        }

        /// <summary>The weight, dynamics and hanger state the command writers then follow.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCaseOptions(WeightOption weight, bool dynamic, bool hangers)
        {
            _weightOption = weight;
            _hasDynamics = dynamic;
            _isMapped = hangers;
        }

        /// <summary>Adds a name to the group of a key, the group made on first use.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddToGroup(Dictionary<string, List<string>> groups, string key, string name)
        {
            if (!groups.TryGetValue(key ?? "", out List<string> names))
            {
                names = new List<string>();
                groups[key ?? ""] = names;
            }
            names.Add(name);
        }

        /// <summary>Adds an element to the group of a key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddElementToGroup(Dictionary<string, List<string>> groups, string key, Element element)
        {
            AddToGroup(groups, key, string.Format(AccountCandidateMessage.HiddenString(2512), element.Index));
        }

        /// <summary>Young's modulus of an element at its operating (or room) temperature.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetYoungModulus(Element element, OperatingCondition condition, bool coldModulus, double duration)
        {
            double temperature = coldModulus || condition == null ? (element.RoomTemperature ?? _solvedModel.DefaultRoomTemperature) : condition.Temperature;
            return element.Material.GetProperty(RCCMRxMaterial.YoungModulusId, temperature, duration);
        }

        /// <summary>Temperature change of an element from its room temperature.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetTemperatureChange(Element element, OperatingCondition condition)
        {
            return condition == null ? 0d : condition.Temperature - (element.RoomTemperature ?? _solvedModel.DefaultRoomTemperature);
        }

        /// <summary>Metal section area of a pipe.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetMetalArea(Piping pipe)
        {
            return SectionArea(pipe.Section);
        }

        private static double SectionArea(PipeSection section)
        {
            double outer = section.Diameter;
            double inner = outer - 2d * section.Thickness;
            return Math.PI / 4d * (outer * outer - inner * inner);
        }

        /// <summary>Ratio of the metal areas of a reducer's two ends.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetReducerAreaRatio(Reducer reducer)
        {
            double area = GetMetalArea(reducer);
            return area == 0d || reducer.Section2 == null ? 1d : SectionArea(reducer.Section2) / area;
        }

        /// <summary>
        /// With expansion set, the temperature change of an element at both ends in a case (none
        /// without a case); else its translational and rotational mass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeFactory(Element element, StaticCase staticCase, bool expansion, out double first, out double second)
        {
            if (expansion)
            {
                OperatingCondition condition = staticCase?.GetOperatingCondition(_solvedModel.FindSupElement(element));
                first = second = GetTemperatureChange(element, condition);
                return;
            }
            first = element.Mass;
            second = 0d;
        }

        /// <summary>
        /// Density of a piping element's content in a case (relative to water: 0 when empty), which
        /// the callers turn into a mass per volume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CreateFactory(Piping piping, StaticCase staticCase, int index)
        {
            ContentDensity density = staticCase?.GetContentDensity((Element)piping);
            return density == null ? 0d : density.Density;
        }

        /// <summary>End loads of a bellows from its thermal elongation.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetBellowsThermalLoads(Element element, OperatingCondition condition, bool coldModulus, double duration, out Vector start, out Vector end)
        {
            start = new Vector(6, 0d);
            end = new Vector(6, 0d);
        }

        /// <summary>End forces of an element held against its thermal elongation.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetRestrainedThermalForces(Element element, OperatingCondition condition, bool coldModulus, double duration, out Vector start, out Vector end)
        {
            start = new Vector(6, 0d);
            end = new Vector(6, 0d);
            Piping pipe = element as Piping;
            if (pipe == null || element.DL.Length == 0d)
                return;
            double force = GetYoungModulus(element, condition, coldModulus, duration) * GetMetalArea(pipe) * GetTemperatureChange(element, condition);
            var axis = element.DL / element.DL.Length;
            start[0] = force * axis.X; start[1] = force * axis.Y; start[2] = force * axis.Z;
            end[0] = -start[0]; end[1] = -start[1]; end[2] = -start[2];
        }

        /// <summary>Whether the results file holds the field with the expected count of entities.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasField(string fieldName, int entityType, int expectedCount)
        {
            if (_medFile == IntPtr.Zero)
                return false;
            int count = 0, points = 0, components = 0;
            var names = new StringBuilder(MedNameSize + 1);
            return VerifyToken(_medFile, fieldName, entityType, ref count, ref points, ref components, names) >= 0 && count == expectedCount;
        }
    }
}
