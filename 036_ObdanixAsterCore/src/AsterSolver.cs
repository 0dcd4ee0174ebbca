/*
 * Holds the state of a partial solver class, binds the native MED read and write functions, and
 * runs post-processing of combined load cases. setAsterData sizes result buffers from _solvedModel
 * and hands them, with three window callbacks, to a WriterMapperConnector. It then runs the
 * connector's UpdatePrototype on a BackgroundWorker and its FillPrototype on completion, and
 * blocks in a modal PostProcessingMonitor until that window closes. The callbacks write to window
 * controls, so they belong on the monitor's Dispatcher, which is passed alongside them.
 * ListAsterDataMethod and AsterMethod both pull per-case fields through ReadCaseField and merge
 * them into a caller-supplied array of lload × lelem × lprof values: the first as a signed sum,
 * the second as the largest range between any two cases.
 */
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;


namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Created anew on every setAsterData call, replacing any previous instance.
        /// </summary>
        private BackgroundWorker _bwUpdate;
        private PostProcessingMonitor _frmCallback;
        private const int DefaultCount = 10;
        private const double DefaultTime = 1d;
        private const double DefaultFactor = 1d;
        private const bool WriteDisplacements = true;
        private const bool WriteReactions = true;
        private const bool WriteForces = true;
        private const bool WriteRestraintForces = true;
        private const string SolverMethod = "LDLT";
        private int _nbNodes;
        private int _nbElements;
        private int _nbPipeElems;
        private int _nbElbowElems;
        private int _nbTeeElems;
        private int _nbBoltElems;
        private int _nbUnionElems;
        private int _nbSprings;
        private int _nbRestraints;
        private int _nbLoadCases;
        private int _nbCombinations;
        private int _nbSteps;
        private double _tolerance;
        /// <summary>
        /// Native file handle; OpenMED and CreateMEDFile write it through their ref argument, and
        /// CloseMED is given it back.
        /// </summary>
        private IntPtr _medFile;
        private WeightOption _weightOption;
        private bool _isMapped;
        private bool _isInitialized;
        private List<string> _fieldNames;
        private List<string> _componentNames;
        private int _spaceDim;
        private int _meshDim;
        private int _meshType;
        private int _nbFields;
        private int _nbComponents;
        private List<SoilSpring> _soilSprings;
        private int _nbSoilSprings;
        private int _nbLinks;
        private int _nbJoints;
        private int _nbAnchors;
        private int _nbClamps;
        private Dictionary<Node, double> _nodeValues;
        private Dictionary<Node, double> _nodeFactors;
        private Dictionary<Spring, Tuple<double, double, double>> _springStiffnesses;
        private List<string> _groupNames;
        private Dictionary<StructLink, Spring> _linkSprings;
        private Model[] _models;
        private Dictionary<int, IMechanicalSolution> _solutions;
        private int[] _nodeIndexes;
        private int[] _elementIndexes;
        private const double DefaultYoungModulus = 2e+11;
        private const double AlternateYoungModulus = 1.751e+11;
        private const double LowYoungModulus = 1.13e+10;
        private double _scaleFactor;
        private bool _hasDynamics;
        private List<string> _commandLines;
        private List<string> _meshGroups;
        private List<string> _resultNames;
        private const int MedNameSize = 64;
        private const int MedShortNameSize = 16;
        private string _workingDirectory;
        private bool _keepFiles;
        private Model _model;
        private Model _solvedModel;
        private string _commFileName;
        private string _medFileName;
        private string _exportFileName;
        private List<double> _times;
        private List<LoadCase> _loadCases;
        private string _resultFileName;
        public List<string> Warnings;
        public bool IgnoreWarnings;
        private bool _isCancelled;

        /// <summary>
        /// Every native entry point uses the Cdecl convention, and since no CharSet is given,
        /// string arguments are marshaled as ANSI.
        /// </summary>
        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "OpenMED", CallingConvention = CallingConvention.Cdecl)]
        static extern int OpenMED(
                    string filename_,
                    ref IntPtr MEDfile_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "CloseMED", CallingConvention = CallingConvention.Cdecl)]
        static extern int CloseMED(
                    IntPtr MEDfile_);

        /// <summary>
        /// Native code writes the mesh name straight into the StringBuilder's buffer, so its
        /// capacity must be set large enough before the call; the three dimensions come back
        /// through the ref arguments.
        /// </summary>
        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadMeshInfo", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadMeshInfo(
                    IntPtr MEDfile_,
                    StringBuilder meshname_,
                    ref int spacedim_,
                    ref int meshdim_,
                    ref int meshtype_);

        /// <summary>
        /// The byte and double arrays are allocated by the caller and passed as plain buffers, so
        /// they must already be long enough for whatever the native side writes into them.
        /// </summary>
        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadMeshNodes", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadMeshNodes(
                    IntPtr MEDfile_,
                    string meshname_,
                    int spacedim_,
                    byte[] coordname_,
                    double[] coordinates_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadMeshEntities", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadMeshEntities(
                    IntPtr MEDfile_,
                    string meshname_,
                    int entitytype_,
                    int geotype_,
                    byte[] nodetags_,
                    int[] fams_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadNumberOfFields", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadNumberOfFields(
                    IntPtr MEDfile_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldName", CallingConvention = CallingConvention.Cdecl)]
        static extern void ReadFieldName(
                    IntPtr MEDfile_,
                    int rank_,
                    StringBuilder fieldname_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldNumberOfComponents", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldNumberOfComponents(
                    IntPtr MEDfile_,
                    string fieldname_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldComponentNames", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldComponentNames(
                    IntPtr MEDfile_,
                    string fieldname_,
                    int ncomp_,
                    byte[] compname_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldNumberOfSteps", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldNumberOfSteps(
                    IntPtr MEDfile_,
                    string fieldname_,
                    ref int ndt_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldInfo", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldInfo(
                    IntPtr MEDfile_,
                    string fieldname_,
                    int rank_,
                    ref int components_,
                    ref int fieldtype_,
                    ref int meshentity_,
                    StringBuilder meshname_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadProfile", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadProfile(
                    IntPtr MEDfile_,
                    string profilename_,
                    int[] profile_);
        
        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldStepTime", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldStepTime(
                    IntPtr MEDfile_,
                    string fieldname_,
                    int dtit_,
                    ref double t_);

        /// <summary>
        /// s_ is passed by reference so the native side can write a single value back, while
        /// values_ must be sized by the caller.
        /// </summary>
        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "ReadFieldValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadFieldValues(
                    IntPtr MEDfile_,
                    string fieldname_,
                    int rank_,
                    string profilename_,
                    int pflsize_,
                    ref double s_,
                    double[] values_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "CreateMEDFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateMEDFile(
                    string filename_,
                    ref IntPtr MEDfile_,
                    int spacedim_,
                    byte[] coordname_,
                    double[] coordinates_,
                    int ng_,
                    int[] tags_,
                    int lt_,
                    int[] conn_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "WriteProfile", CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteProfile(
                    IntPtr MEDfile_,
                    string profilename_,
                    int lprof_,
                    int[] values_);

        [DllImport("Obdanix.Aster.MED.dll", EntryPoint = "WriteFieldValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteFieldValues(
                    IntPtr MEDfile_,
                    string fieldname_,
                    int ncomp_,
                    int entitytype_,
                    int geotype_,
                    string compname_,
                    string compunit_,
                    string profilename_,
                    int lprof_,
                    double dt_,
                    double[] values_);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void updateProgressMethod(string msg)
        {
            // Sets text on a WPF control, so this must run on the monitor's UI thread; the
            // connector receives the window's Dispatcher for that purpose.
            _frmCallback.txtExecution.Text = msg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void showWarningsMethod(List<string> warnings)
        {
            // Reveals the finish button and the warning list, which binds directly to the given
            // List; later changes to that list are not pushed to the display, because List<T>
            // raises no change notifications.
            _frmCallback.btnFinish.Visibility = System.Windows.Visibility.Visible;
            _frmCallback.listWarnings.Visibility = System.Windows.Visibility.Visible;
            _frmCallback.listWarnings.ItemsSource = warnings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void closeWarningsMethod()
        {
            // Closing the window ends the ShowDialog call that setAsterData is blocked in.
            _frmCallback.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void setAsterData(int firstElem, int lastElem)
        {
            _bwUpdate = new BackgroundWorker();

            _frmCallback = new PostProcessingMonitor();

            // Each buffer holds six values per node, per restrained node or per restraint, and
            // twelve per element; for example, 25 nodes give 150 displacement doubles. All other
            // arrays start null and every maximum ratio starts at zero.
            WriterMapperConnector connector = new WriterMapperConnector()
            {
                bc = this,

                monDispatcher = _frmCallback.Dispatcher,

                showWarnings = showWarningsMethod,

                closeWarnings = closeWarningsMethod,

                updateProgress = updateProgressMethod,

                eDynamic = null,

                displacements = new double[_solvedModel.Nodes.Count * 6],

                reactions = new double[_solvedModel.RestrainedNodes.Count * 6],

                forces = new double[_solvedModel.Elements.Count * 12],

                restraintForces = new double[_solvedModel.Restraints.Count * 6],

                flexibilities = null,

                intDisplacements = null,

                intReactions = null,

                intForces = null,

                intRestraintForces = null,

                lsetDisplacements = null,

                lsetReactions = null,

                lsetForces = null,

                lsetRestraintForces = null,

                nbLinkForceComponents = null,

                nbLinkFrictionComponents = null,

                linkForceComponents = null,

                linkFrictionComponents = null,

                sameLinkForceComponents = null,

                linkSolutions = null,

                linkDispls = null,

                linkForces = null,

                envDisplacements = null,

                envReactions = null,

                envForces = null,

                envRestraintForces = null,

                eSigned = null,

                firstElem = firstElem,

                lastElem = lastElem,

                maxStressRatio = 0.0d,

                maxStressCase = null,

                maxStressElem = null,

                maxCreepRatio = 0.0d,

                maxCreepElem = null,

                maxFatigueRatio = 0.0d,

                maxFatigueElem = null,

                maxClampNode = null,

                maxClampCase = null,

                maxClampRatio = 0.0d,

                maxAnchorNode = null,

                maxAnchorCase = null,

                maxAnchorRatio = 0.0d,

                maxJointElem = null,

                maxJointCase = null,

                maxJointRatio = 0.0d
            };

            // Both handlers are attached before RunWorkerAsync, so neither event can be missed.
            // DoWork runs on a thread-pool thread, while RunWorkerCompleted is raised through the
            // synchronization context that was current when the worker started. That is the UI
            // thread when setAsterData is called from it.
            _bwUpdate.DoWork += connector.UpdatePrototype;

            _bwUpdate.RunWorkerCompleted += connector.FillPrototype;

            _bwUpdate.RunWorkerAsync();

            // The worker is started first so it can progress while this modal call pumps the
            // window's message loop; control returns only after the window is closed, for instance
            // through closeWarningsMethod.
            _frmCallback.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ListAsterDataMethod(int first, CombiCase combiCase, int lload, int lelem, int lprof, ref double[] result)
        {
            // result must already hold at least this many entries; it is cleared here, and temp is
            // reused for every case that is read.
            int size = lload * lelem * lprof;

            for (int kk = 0; kk < size; kk++)
            {
                result[kk] = 0.0d;
            }

            double[] temp = new double[size];

            // Cases from index 1 onward are summed with their multipliers. With a single case this
            // loop is skipped and result stays zero, so the first case is then added unchanged.
            for (int jj = 1; jj < combiCase.Cases.Count; jj++)
            {
                int factcase = combiCase.Cases[jj].Number;

                double multiplier = combiCase.Multipliers[jj];
                
                ReadCaseField(first, factcase, ref temp);

                for (int k = 0; k < size; k++)
                {
                    result[k] += multiplier * temp[k];
                }
            }

            //The first case is added with the sign of the sum of the others
            int firstCase = combiCase.Cases[0].Number;

            double firstMultiplier = combiCase.Multipliers[0];

            ReadCaseField(first, firstCase, ref temp);

            for (int k = 0; k < size; k++)
            {
                // A zero partial sum counts as positive. With firstMultiplier 1 and a first-case
                // value of 2, a partial sum of 3 becomes 5 and a partial sum of -3 becomes -5.
                if (result[k] >= 0.0d)
                {
                    result[k] += firstMultiplier * temp[k];
                }
                else
                {
                    result[k] -= firstMultiplier * temp[k];
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AsterMethod(int first, CombiCase combiCase,
            int lload, int lelem, int lprof, ref double[] result)
        {
            // Each read fills stress with the whole field of one case, although only one block of
            // it is used per pass.
            double[] stress = new double[lload * lelem * lprof];

            int nbCases = combiCase.Cases.Count;

            // Block length in load entries, chosen so that values holds about 10^8 doubles. For
            // example, 4 cases with lprof 6 and lelem 2 give 100000000 / 4 / 6 / 2 = 2083333 under
            // integer division.
            int threadGrain = 100000000 / nbCases / lprof / lelem;

            // Allocated once and reused by every block; in a shorter final block, the rows past nt
            // - start keep stale data but are never read.
            double[,,,] values = new double[nbCases, threadGrain, lelem, lprof];

            for (int start = 0; start < lload; start += threadGrain)
            {
                // Exclusive end of the block, clipped to lload, so the final block may be shorter
                // than threadGrain.
                int nt = Math.Min(start + threadGrain, lload);

                //Scaled values of each case for the current block
                for (int nn = 0; nn < nbCases; nn++)
                {
                    int factorcase = combiCase.Cases[nn].Number;

                    double multiplier = combiCase.Multipliers[nn];

                    // Every case field is read again for each block.
                    ReadCaseField(first, factorcase, ref stress);

                    // Offset of the block's first entry in the flat field, whose layout is load
                    // entry, then element, then component.
                    int index = start * lelem * lprof;

                    for (int i1 = 0; i1 < nt - start; i1++)
                    {
                        for (int j1 = 0; j1 < lelem; j1++)
                        {
                            for (int k1 = 0; k1 < lprof; k1++)
                            {
                                values[nn, i1, j1, k1] = multiplier * stress[index];
                                index++;
                            }
                        }
                    }
                }

                #region EXPANSION
                // result uses the same flat layout, so writing from this offset fills it
                // contiguously across blocks.
                int position = start * lelem * lprof;

                for (int i = 0; i < nt - start; i++)
                {
                    for (int j = 0; j < lelem; j++)
                    {
                        //Pair of cases with the largest difference on components 3 to 5
                        double max = double.MinValue;
                        // With a single case no pair is compared, both indexes stay 0, and every
                        // output entry becomes zero.
                        int maxCase = 0;
                        int minCase = 0;

                        // Every unordered pair (m, n) with n < m is checked once. Over components
                        // 3 to 5, case 0 (0,0,0), case 1 (3,4,0) and case 2 (1,0,0) give distances
                        // 5, 1 and about 4.47, so pair (1, 0) wins.
                        for (int m = 1; m < nbCases; m++)
                        {
                            for (int n = 0; n < m; n++)
                            {
                                // Components 3, 4 and 5 are read, so lprof must be at least 6.
                                double value = System.Math.Sqrt(
                                    System.Math.Pow(values[m, i, j, 3] - values[n, i, j, 3], 2.0d) +
                                    System.Math.Pow(values[m, i, j, 4] - values[n, i, j, 4], 2.0d) +
                                    System.Math.Pow(values[m, i, j, 5] - values[n, i, j, 5], 2.0d));
                                // The strict comparison keeps the first pair found when distances
                                // tie.
                                if (value > max)
                                {
                                    max = value;
                                    maxCase = m;
                                    minCase = n;
                                }
                            }
                        }

                        for (int k = 0; k < lprof; k++)
                        {
                            // Every component takes its difference from the single chosen pair,
                            // not from the pair with the widest range for that component; the
                            // absolute value makes the order of m and n irrelevant.
                            result[position] = System.Math.Abs(values[maxCase, i, j, k] - values[minCase, i, j, k]);
                            position++;
                        }
                    }
                }
                #endregion
            }
        }
    }
}
