/*
 * Runs a structural analysis through an external solver and manages the output files, warnings and
 * results around each run. Run first loads the linked studies needed by external load cases. It
 * then calls RunAnalysis for the current study. If ModelHelper.distantStructures has entries, Run
 * swaps in each distant study's model and paths, analyses it, gathers its warnings under a
 * per-study header, and then restores the current study before reopening its results. RunAnalysis
 * clears stale outputs, prepares tables and command files, starts the solver and checks the
 * outcome. A nested class holds small predicates over model objects.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.SDK.Base;
using Obdanix.SDK.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows;

namespace Obdanix.Aster.Core
    {
    public partial class AsterSolver : IMechanicalSolution, IAnchorSolution,IJointSolution,IDisposable
        {
        /// <summary>
        /// Returns 0 when every analysis succeeds and -1 otherwise. Along the way it replaces
        /// _solutions, changes IgnoreWarnings and temporarily repoints the study fields, so callers
        /// reading those fields during a run see the swapped values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Run()
            {
            int retValue = 0;
            IMechanicalSolution mechSolution = null;
            try
                {
                #region find external case solutions
                // External cases are resolved only when there are both external cases and links.
                // Otherwise _solutions keeps its previous value.
                if (_solvedModel.ExternalCases.Count > 0 && _solvedModel.Links.Count > 0)
                    {

                    // Only NodeLink entries are initialized, and other link types are skipped. The
                    // first failure stops the run with -1 before any linked study is loaded.
                    foreach (var link in _solvedModel.Links)
                        {
                        var nodeLink = link as NodeLink;
                        if (nodeLink == null) continue;
                        if (!InitializeLink(nodeLink, null))
                            {
                            ShowWarnings("Error", "Unable to load structure information. This study cannot be analyzed.");
                            retValue = -1;
                            return retValue;
                            }
                        }

                    // A fresh dictionary keyed by StudyID is built on each run. The ContainsKey
                    // check below means several external cases sharing one study load it only
                    // once.
                    _solutions = new Dictionary<int, IMechanicalSolution>();

                    foreach (var link in _solvedModel.ExternalCases)
                        {
                        if (_solutions.ContainsKey(link.StudyID))continue;
                        // A null result for any study aborts the whole run. The added warning
                        // names the load case number, so the message identifies which case failed.
                        mechSolution = ModelHelper.getLinkedSolutionByStudyID(link.StudyID);
                        if (mechSolution == null)
                            {
                            Warnings.Add($"Error importing analysis for Load Case {link.Number}.");
                            ShowWarnings("Error", "Linked study could not be loaded properly.There may be something missing or cannot be read.");
                            retValue = -1;
                            return retValue;
                            }

                        _solutions[link.StudyID] = mechSolution;
                        }
                    }
                #endregion

                // The caller's IgnoreWarnings setting is saved here and restored only after the
                // distant-study loop. While distant structures exist, warnings stay suppressed for
                // the main run and for every distant run.
                var toWarn = IgnoreWarnings;
                if(ModelHelper.distantStructures.datas.Count > 0)
                    IgnoreWarnings = true;

                // With no _elementIndexes, every element is analyzed (0 to Count-1). Otherwise the range
                // ends just before _elementIndexes[0]. For example, _elementIndexes[0] = 40 gives elements 0 to
                // 39.
                int start = _elementIndexes == null? _solvedModel.Elements.Count : _elementIndexes[0];
                if (RunAnalysis(0, start -1) != 0)
                    { retValue = -1; return retValue; }

                if (ModelHelper.distantStructures.datas.Count > 0)
                    {
                    // A second solver built from this one opens the current study's ".data"
                    // results. During the loop it is the only entry in _solutions, keyed by the
                    // current study's Id.
                    AsterSolver solver = new AsterSolver(this);
                    solver.OpenResults(Path.ChangeExtension(_studyFile, ".data"));
                    _solutions = new Dictionary<int, IMechanicalSolution>();
                    _solutions[ModelHelper.currentStudy.Id] = solver;

                    _linkSprings.Clear();

                    // These four values are saved so they can be put back once the distant studies
                    // finish.
                    var x = _studyFile;
                    var y = _workingDirectory;
                    var z = _solverStudyPath;
                    var  m = _solvedModel;

                    // currentWarnings is the same list object the main run filled, so the banner
                    // is inserted ahead of those warnings. For example, [a, b] becomes [stars,
                    // message, stars, a, b]. Warnings is then given a new list so each distant run
                    // collects its own warnings.
                    var currentWarnings = Warnings;
                    currentWarnings.Insert(0, new string('*',80));
                    currentWarnings.Insert(1, "Some studies could not be analyzed.\nRef: The results for the other cases may not be reliable due to this limitation.");
                    currentWarnings.Insert(2, new string('*',80));
                    Warnings = new List<string>();

                    // The index i reads both distantStructures.datas and _models, so the two lists
                    // must be in the same order, and _models needs at least as many entries.
                    for (int i = 0; i < ModelHelper.distantStructures.datas.Count; i++)
                        {
                        var study = ModelHelper.distantStructures.datas[i].study;

                        _workingDirectory = study.StudyDirectory;
                        _solverStudyPath = CallFactory(_workingDirectory);
                        // The path has no extension, and later ChangeExtension calls add one. For
                        // a directory D and study name P, warnings go to D\P_RV.wrn.
                        _studyFile = _workingDirectory + @"\" + study.StudyName + @"_RV";
                        _solvedModel = this._models[i];
                        // Node and element indices and the restrained-node list are rebuilt after
                        // each model swap, before RunAnalysis uses them.
                        _solvedModel.ReindexNodesAndElements();
                        _solvedModel.CreateRestrainedNodeList();

                        // A failure here returns at once, before the saved fields are restored.
                        if (RunAnalysis(0, -1) != 0)
                            { retValue = -1; return retValue; }

                        // Each study gets a section made of a blank line, a banner, its name and a
                        // banner, followed by its own warnings. Warnings is then emptied for the
                        // next study.
                        currentWarnings.Add("");
                        currentWarnings.Add(new string('*',80));
                        currentWarnings.Add($"Study : {study.StudyName}");
                        currentWarnings.Add(new string('*', 80));
                        currentWarnings.AddRange(Warnings);
                        Warnings.Clear();
                        }
                    Warnings = currentWarnings;
                    IgnoreWarnings = toWarn;
                    // "Completed" is shown only when the caller had not asked to ignore warnings.
                    if (!IgnoreWarnings)ShowWarnings("External studies", "Completed");
                    // The temporary solver's results are closed and _solutions is cleared before the
                    // current study is restored and reopened.
                    solver.Dispose();
                    _solutions = null;

                    _studyFile = x;
                    _workingDirectory = y;
                    _solverStudyPath = z;
                    _solvedModel = m;
                    // The restored model is reindexed and its restrained-node list rebuilt, so
                    // both match it before OpenResults runs.
                    _solvedModel.ReindexNodesAndElements();
                    _solvedModel.CreateRestrainedNodeList();

                    }
                // This is reached only when every RunAnalysis call returned 0.
                OpenResults();
                retValue = 0;
                }
            finally
                {
                // This runs on every exit path, including the early -1 returns, so a warning file
                // is always written for whatever _studyFile points at when the method leaves.
                File.WriteAllLines(Path.ChangeExtension(_studyFile, ".wrn"), Warnings, Encoding.GetEncoding("iso-8859-1"));
                // External processes are stopped on every exit path, after the warning file is
                // written.
                StopProcesses();
                }
            return retValue;
            }
        /// <summary>
        /// Returns -1 when an old file cannot be deleted or the command files cannot be written,
        /// and -1 when the ".logp2" check fails. Otherwise it returns whatever RunSolver returned.
        /// startIndex and endIndex are passed through only to PostProcessResults.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int RunAnalysis(int startIndex, int endIndex)
            {
            string export = null;
            int value = -1; 

            #region delete extra files
            // export always holds the path being deleted, so the catch message names the file that
            // could not be removed.
            try
                {
                export = Path.ChangeExtension(_studyFile, ".wrn");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".debugS");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".ety");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".resu");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".med");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".rmed");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".noder");
                if (File.Exists(export)) File.Delete(export);

                export = Path.ChangeExtension(_studyFile, ".err");
                if (File.Exists(export)) File.Delete(export);
                }
            catch (Exception)
                { MessageBox.Show("Error occured while recalculating!." + export + "cannot be deleted. Check if you have a write access and if you have the required permissions, or some external process (Code_Aster) is not using this file."); return -1; }
            #endregion

            // These two MassModeling values only add a note to the warnings. The run itself
            // continues the same way.
            if (_solvedModel.MassModeling == 0 || _solvedModel.MassModeling == 7)
                Warnings.Add("Exporting code_aster macro model");
            // The run tables are initialized and non-linear items counted before the command files
            // are written.
            InitializeRunTables();
            CountNonLinearItems();

            // When writing fails, value stays -1, so only the "could not be started" message
            // appears and the solver is not run.
            if (WriteCommandFiles() != 0)
                {
                MessageBox.Show("The solver could not be started.");
                }
            else
                {
                value = RunSolver();
                if (value == 0)
                    {
                    // Results are post-processed for the given element range before the MED file
                    // is closed.
                    PostProcessResults(startIndex, endIndex);
                    CloseMED(_medFile);
                    // The ".logp2" file is the proof that the job actually ran. Without it the run
                    // is reported as failed even though RunSolver returned 0.
                    export = Path.ChangeExtension(_studyFile, ".logp2");
                    if (!File.Exists(export))
                        {
                        MessageBox.Show("The solver cannot run the analysis " +
                                    "for the given job or this job was cancelled." +
                                    " In order to try to run the analysis with different job name," +
                    " please open the confiuguration form from Analysis menu" +
                    " and change the job name. " + "Or You have created the molel using Obdanix from the DSEF file and it is not yet saved as " + export + ".");
                        return -1;
                        }
                    // Resetting attributes to Normal clears flags such as read-only on the log
                    // file.
                    File.SetAttributes(export, FileAttributes.Normal);
                    }
                else if (value == -1)
                    {
                    MessageBox.Show("The analysis was cancelled or did not complete.");
                    }
                }

            // When RunAnalysis is called from Run, the finally block there writes this same file
            // again from the current Warnings.
            File.WriteAllLines(Path.ChangeExtension(_studyFile, ".wrn"), Warnings, Encoding.GetEncoding("iso-8859-1"));
            return value;
            }
        #region implementation
        /// <summary>
        /// Always reports true, and takes no input.
        /// </summary>
        internal static bool RegisterConnection()
            {
            return true;
            }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Model GetDesignModel()
            {
            return _model;
            }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Model GetAnalysisModel()
            {
            return _solvedModel;
            }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<LoadCase> GetLoadCases()
            {
            return _loadCases;
            }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<double> GetFrequencies()
            {
           // Returns the stored list itself, so changes made by the caller affect this solver.
           return  _times;
            }
        #endregion
        #region cleanup
        /// <summary>
        /// Dispose and the finalizer both call CloseResults, and Dispose does not suppress
        /// finalization. As a result CloseResults can run a second time when the object is
        /// collected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
            {
          
            CloseResults();
            }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        ~AsterSolver()
            {
            CloseResults();
            }
        /// <summary>
        /// Always reports false, and takes no input.
        /// </summary>
        internal static bool RateConnection()
            {
            return false;
            }
        #endregion

        [Serializable]
        private sealed partial class AdapterAttributeException
        {
            public AdapterAttributeException()
            { }

			internal bool IsExternalCase(LoadCase c)
			{
				return c is ExternalCase;
			}
			internal bool IsAnchorPlate(Restraint r)
			{
				return r is AnchorPlate;
			}

			/// <summary>
			/// Non-beam elements give false. A beam qualifies when either end joint is welded or
			/// bolted.
			/// </summary>
			internal bool HasWeldedOrBoltedJoint(Element e)
			{
				var beam = e as Beam;
                return beam != null && (beam.Joint1 is WeldedJoint || beam.Joint1 is BoltedJoint || beam.Joint2 is WeldedJoint || beam.Joint2 is BoltedJoint);
            }

			/// <summary>
			/// Both conditions must hold: Equation is the character '7', and Method is anything but
			/// LogicStatement.
			/// </summary>
			internal bool DefineToken(CombiCase x)
			{
				return x.Equation == '7' && x.Method != CombinationMethod.LogicStatement;
			}
			/// <summary>
			/// Arguments are reversed to sort by Item3 descending. For example, 2.0 sorts before
			/// 1.5, and equal values compare as 0.
			/// </summary>
			internal int CompareByRangeDescending(Tuple<int, int, double> a, Tuple<int, int, double> b)
			{
				return b.Item3.CompareTo(a.Item3);
			}
			internal bool IncludeToken(Restraint x)
			{
				return x is SpringHanger;
			}
			/// <summary>
			/// Every category except EXTR passes; CountToken below applies the same test.
			/// </summary>
			internal bool IsNotExtreme(StaticCase sc)
			{
				return sc.Category != LoadCategory.EXTR;
			}
			internal bool CountToken(StaticCase sc)
			{
				return sc.Category != LoadCategory.EXTR;
			}
			/// <summary>
			/// True only for an empty Name, so a null Name gives false.
			/// </summary>
			internal bool ReflectToken(RLevel l)
			{
				return (l.Name == "");
			}
			/// <summary>
			/// Returns Phase unchanged, for use as a grouping or ordering key; FindToken, TestToken
			/// and ForgotToken return the same value.
			/// </summary>
			internal int CalculateToken(RLevel r)
			{
				return (r.Phase);
			}
			/// <summary>
			/// True only for phase 0; CloneToken and DeleteToken are identical.
			/// </summary>
			internal bool StartToken(RLevel x)
			{
				return x.Phase == 0;
			}
			/// <summary>
			/// True for any nonzero value, including negatives; CalcToken and AddToken give the
			/// same result.
			/// </summary>
			internal bool CustomizeToken(int x)
			{
				return x != 0;
			}
			internal bool CloneToken(RLevel x)
			{
				return x.Phase == 0;
			}
			internal int FindToken(RLevel r)
			{
				return (r.Phase);
			}
			internal bool CalcToken(int x)
			{
				return (x != 0);
			}
			internal bool GetToken(RLevel l)
			{
				return (l.Name == "");
			}
			internal int TestToken(RLevel r)
			{
				return (r.Phase);
			}
			internal int ForgotToken(RLevel r)
			{
				return (r.Phase);
			}
			internal bool DeleteToken(RLevel x)
			{
				return x.Phase == 0;
			}
			internal bool AddToken(int x)
			{
				return x != 0;
			}
			internal bool PostToken(Element x)
			{
				return x is Spring;
			}
			/// <summary>
			/// Accepts three element kinds, where PostToken accepts only springs.
			/// </summary>
			internal bool LoginToken(Element x)
			{
				return x is Spring || x is Matrix || x is Bellow;
			}
			internal bool VisitToken(Element x)
			{
				return x is Contact;
			}
			internal bool CreateToken(Element e)
			{
				return e is Bellow;
			}
			internal bool SortToken(Restraint x)
			{
				return x is SpringHanger;
			}
			/// <summary>
			/// Requires a Simple bellow whose A differs from exactly 0.0. Any other element, or a
			/// bellow of another type, gives false.
			/// </summary>
			internal bool PrepareToken(Element x)
			{
				var bellow = x as Bellow;

				return bellow != null && bellow.Type == BellowType.Simple && bellow.A != 0.0;
			}
		}
        }
    }
