/*
 * Connects a pipe-stress solver to the host application. It registers settings, reports which
 * piping codes and editions it accepts, and runs or reloads a PipeStressSolver for a study,
 * keeping the resulting IMechanicalSolution. It also adds ribbon buttons and workflow-graph nodes
 * for the solver's input files. SetApplication must come first, because settings, Run and
 * OnAddPosNode all go through m_Application; SetProjectWorkflowPage supplies the page that the
 * graph handlers work on. AddRibbonControlToGroup creates the buttons once, and ProjectChanged
 * later hides or restores them by study type. The import button and DistantStudyCreated both end
 * in BuildStudyGraph, which wires file nodes to the conception and solver nodes and selects this
 * solver by the name GetSolverName returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.Graph;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Pages;
using Obdanix.PipeStress.Core;
using Obdanix.PipeStress.MetaPiping.Polices;
using Microsoft.Win32;
using System.Windows.Controls.Ribbon;
using RadDiagramItem = Telerik.Windows.Controls.Diagrams.RadDiagramItem;

namespace Obdanix.Factories
{
    using Obdanix.PipeStress.MetaPiping;

    /// <summary>
    /// One object plays several plugin roles at once: solver, ribbon contributor, graph-node
    /// builder and observer of application, study and project events, so all of them share the
    /// fields below.
    /// </summary>
    internal class StatusRoleFactory: IObdanixPlugin, IObdanixSolver, IObdanixPipingCodeObserver, IObdanixProjectRibbonPlugable,
        IObdanixStartApplicationObserver, IObdanixDistantStudyObserver, IObdanixProjectModelObserver
    {
        /// <summary>
        /// Host application, set by SetApplication; it is read for the settings controller and for
        /// registering importable extensions.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Workflow page set by SetProjectWorkflowPage; while it is null, BuildBrick, the export
        /// and import handlers and the add-node buttons do nothing.
        /// </summary>
        private ProjectWorkflowPage m_WorkflowPage;
        /// <summary>
        /// Ribbon group whose Tag matched in AddRibbonControlToGroup; ProjectChanged adds and
        /// removes this plugin's items in it.
        /// </summary>
        private RibbonGroup m_StressGroup;

        /// <summary>
        /// The four buttons and the separator are created once per stress group and then moved in
        /// and out of m_StressGroup rather than rebuilt.
        /// </summary>
        private RibbonButton m_FreButton;
        private RibbonButton m_ThfButton;
        private RibbonButton m_PosButton;
        private RibbonButton m_ImportButton;

        private Image m_Separator;
        /// <summary>
        /// Index that ItemCollection.Add returned for the separator; ProjectChanged reinserts the
        /// five items starting there so they return to their first position.
        /// </summary>
        private int m_SeparatorIndex;

        /// <summary>
        /// Current solver result, replaced by Run and LoadSolution; the previous one is disposed
        /// before either tries to build a new one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IMechanicalSolution m_Solution;

        /// <summary>
        /// Maps each supported piping-code character to an inclusive (lowest, highest) edition
        /// range. SupportPipingCode and GetSupportedPipingCodeEditions both read it, and both
        /// exclude edition 0 even where a range such as (-4, 19) spans it.
        /// </summary>
        private static Dictionary<char, Tuple<int, int>> s_PipingCodeEditions = new Dictionary<char, Tuple<int, int>>
        {
            { '0', new Tuple<int, int>(-4, 19) },
            { '1', new Tuple<int, int>(-9, 26) },
            { '2', new Tuple<int, int>(-9, 27) },
            { '3', new Tuple<int, int>(-9, 27) },
            { '4', new Tuple<int, int>(10, 15) },
            { '5', new Tuple<int, int>(1, 6) },
            { '6', new Tuple<int, int>(3, 12) },
            { '7', new Tuple<int, int>(1, 11) },
            { '8', new Tuple<int, int>(1, 11) },
            { '9', new Tuple<int, int>(1, 1) },
            { 'E', new Tuple<int, int>(1, 1) },
            { 'F', new Tuple<int, int>(1, 4) },
            { 'P', new Tuple<int, int>(1, 4) },
            { 'X', new Tuple<int, int>(1, 1) },
        };

        #region Property
        public string Title => WrapperWatcher.HiddenString(68);

        public string Description => WrapperWatcher.HiddenString(72);

        #endregion

        #region Method
        /// <summary>
        /// Stores the application and registers this plugin's settings right away, so later reads
        /// of those settings in Run and OnAddPosNode find them declared.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            PublishSettings();
        }

        /// <summary>
        /// Declares the settings under the group named by HiddenString(76). The key from
        /// HiddenString(84) is the path that Run and OnAddPosNode later read back as the solver
        /// executable. With no settings controller, nothing is registered.
        /// </summary>
        private void PublishSettings(){
            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
                return;

            settingsController.AddSettingFilename(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(80), WrapperWatcher.HiddenString(84), "");
            settingsController.AddSettingFilename(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(80), WrapperWatcher.HiddenString(88), "");
            // Integer setting with default 15, in the section named by HiddenString(92).
            settingsController.AddSettingIntValue(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(92), WrapperWatcher.HiddenString(96), 15);
            // String-list setting with three choices; the trailing 0 selects the first choice by
            // default.
            settingsController.AddSettingStringList(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(92), WrapperWatcher.HiddenString(100),
                new List<string>() { WrapperWatcher.HiddenString(104), WrapperWatcher.HiddenString(108), WrapperWatcher.HiddenString(112) }, 0);
            // Three checkboxes in the same section, each defaulting to 0, followed by a checkbox
            // defaulting to 1 and an integer defaulting to 14 in a second section.
            settingsController.AddSettingCheckbox(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(92), WrapperWatcher.HiddenString(116), 0);
            settingsController.AddSettingCheckbox(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(92), WrapperWatcher.HiddenString(120), 0);
            settingsController.AddSettingCheckbox(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(92), WrapperWatcher.HiddenString(124), 0);
            settingsController.AddSettingCheckbox(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(128), WrapperWatcher.HiddenString(132), 1);
            settingsController.AddSettingIntValue(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(128), WrapperWatcher.HiddenString(136), 14);
        }

        /// <summary>
        /// Ties the plugin to the METAPIPING module only; every other module reports incompatible.
        /// </summary>
        public bool IsCompatible(ObdanixModule aModule)
        {
            return aModule == ObdanixModule.METAPIPING;
        }

        public string GetSolverName()
        {
            // BuildStudyGraph passes this same string to TryToSelectSolver, so an imported study
            // picks this solver.
            return WrapperWatcher.HiddenString(140);
        }

        public BitmapImage GetLogo()
        {
            return WPFUtils.CreateBitmapImage(WrapperWatcher.HiddenString(144)); 
        }

        /// <summary>
        /// Reopens an existing result only if the result file is strictly newer than the input.
        /// Otherwise it returns false without touching the current Solution.
        /// </summary>
        public bool LoadSolution(Model aModel, string aStudyDirectory)
        {
            //double check if the result file is up-to-date
            string input_path = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + WrapperWatcher.HiddenString(148));
            if (!File.Exists(input_path))
                input_path = Path.Combine(aStudyDirectory, WrapperWatcher.HiddenString(152));

            // The result file uses the same folder-name-first rule, with its own suffix and fixed
            // fallback name.
            string result_path = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + WrapperWatcher.HiddenString(8));
            if (!File.Exists(result_path))
                result_path = Path.Combine(aStudyDirectory, WrapperWatcher.HiddenString(4));

            // If either file is missing, upToDate is false. Equal timestamps also fail the strict
            // comparison, so a result must have been written after the input to be reused.
            bool upToDate = File.Exists(result_path) && File.Exists(input_path)
                && File.GetLastWriteTime(result_path) > File.GetLastWriteTime(input_path);

            if(!upToDate)
            {
                return false;
            }

            // The old solution is released before the new one is opened, so a failed OpenResults
            // leaves Solution null, not stale.
            if (Solution != null)
            {
                Solution.Dispose();
                Solution = null;
            }

            // No solver path or THF path is passed here; the object is only used to read existing
            // results.
            PipeStressSolver ret = new PipeStressSolver("", aModel, input_path, "");
            if (ret.OpenResults() == true)
            {
                Solution = ret;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the external solver for the study. It returns true only when the run exits with 0
        /// and produces an analysis model; on that success, the solution is stored.
        /// </summary>
        public bool Run(Model aModel, string aStudyDirectory, string aTHFFilename = "")
        {
            // The previous solution is disposed first, so any failure below leaves Solution null.
            if (Solution != null)
            {
                Solution.Dispose();
                Solution = null;
            }

            // The model's calculation code is cast to BaseCode to read its code character and
            // edition, which are checked against s_PipingCodeEditions.
            BaseCode code = (BaseCode)aModel.CalculationCode;
            if (!SupportPipingCode(code.Code, code.Edition))
            {
                MessageBox.Show(WrapperWatcher.HiddenString(156));
                return false;
            }

            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
            {
                return false;
            }

            // Same group and key as the first filename setting in PublishSettings. An empty or
            // nonexistent path stops the run with a message.
            string solverPath = (string)settingsController.GetSettingValue(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(84));
            if (string.IsNullOrEmpty(solverPath) || !File.Exists(solverPath))
            {
                MessageBox.Show(WrapperWatcher.HiddenString(160));
                return false;
            }

            // Input lookup follows the same folder-name-first, fixed-name-fallback rule as
            // LoadSolution.
            string inputPath = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + WrapperWatcher.HiddenString(148));
            if (!File.Exists(inputPath))
            {
                inputPath = Path.Combine(aStudyDirectory, WrapperWatcher.HiddenString(152));
            }

            // An explicit THF file is used only if it exists; otherwise the path becomes the input
            // path with its extension swapped for HiddenString(164). For example,
            // ".../Pipe1/Pipe1.x" becomes ".../Pipe1/Pipe1" plus that extension.
            string thfPath = aTHFFilename;
            if (!File.Exists(thfPath))
            {
                thfPath = Path.ChangeExtension(inputPath, WrapperWatcher.HiddenString(164));
            }

            // A THF file is required only when the model has THF cases. With none, a missing THF
            // path is still passed to the solver unchanged.
            if (aModel.THFCases.Count != 0 && !File.Exists(thfPath))
            {
                MessageBox.Show(WrapperWatcher.HiddenString(168));
                return false;
            }

            PipeStressSolver ret = new PipeStressSolver(solverPath, aModel, inputPath, thfPath);

            // A nonzero exit code or a missing analysis model both count as failure; the
            // half-built solver is disposed so that it is not kept.
            if (ret.Run() != 0 || ret.GetAnalysisModel() == null)
            {
                ret.Dispose();
                return false;
            }

            Solution = ret;
            return true;
        }

        /// <summary>
        /// The setter is protected, so within this class only Run and LoadSolution replace the
        /// solution.
        /// </summary>
        public IMechanicalSolution Solution
        {
            get => m_Solution;
            protected set => m_Solution = value;
        }

        /// <summary>
        /// Disposes the current solution but leaves the reference in place; Run and LoadSolution
        /// are the ones that null it.
        /// </summary>
        public void DisposeSolution()
        {
            Solution?.Dispose();
        }

        /// <summary>
        /// Returns nine extension strings that belong to a solver result, in a fixed order.
        /// </summary>
        public List<string> GetResultFileExtensions()
        {
            List<string> list = new List<string>();
            list.Add(WrapperWatcher.HiddenString(172));
            list.Add(WrapperWatcher.HiddenString(176));
            list.Add(WrapperWatcher.HiddenString(180));
            list.Add(WrapperWatcher.HiddenString(184));
            list.Add(WrapperWatcher.HiddenString(188));
            list.Add(WrapperWatcher.HiddenString(192));
            list.Add(WrapperWatcher.HiddenString(196));
            list.Add(WrapperWatcher.HiddenString(200));
            list.Add(WrapperWatcher.HiddenString(204));
            return list;
        }

        public void SetAutoCloseWindow(bool aAutoClose)
        {

        }

        /// <summary>
        /// Looks the code up in s_PipingCodeEditions and accepts an edition inside its inclusive
        /// range, except 0. For example, code '5' with edition 3 falls in 1..6 and is supported;
        /// code '0' with edition 0 lies inside -4..19 but is rejected by the zero check; an unknown
        /// code is never supported.
        /// </summary>
        public bool SupportPipingCode(char aCode, int aEdition)
        {
            Tuple<int, int> value;
            bool found = s_PipingCodeEditions.TryGetValue(aCode, out value);
            bool supported = false;

            if (!found)
                supported = false;
            else if (aEdition == 0)
                supported = false;
            else
                supported = aEdition >= value.Item1 && aEdition <= value.Item2;

            return supported;
        }

        /// <summary>
        /// Returns the dictionary keys, one entry per supported code character.
        /// </summary>
        public List<char> GetSupportedPipingCodes()
        {
            return s_PipingCodeEditions.Keys.ToList();
        }

        /// <summary>
        /// Lists every edition of a code's range except 0, or returns null, not an empty list, for
        /// an unknown code. For example, '1' spans -9..26, which gives -9..-1 and 1..26, 35 values;
        /// '9' gives just [1].
        /// </summary>
        public List<int> GetSupportedPipingCodeEditions(char aCode)
        {
            Tuple<int, int> value;
            if (!s_PipingCodeEditions.TryGetValue(aCode, out value))
                return null;

            List<int> ret = new List<int>();
            for(int i= value.Item1; i <= value.Item2; i++)
            {
                if (i != 0)
                    ret.Add(i);
            }

            return ret;
        }

        /// <summary>
        /// Shows this plugin's ribbon items only while the current study is a METAPIPING study.
        /// Membership of m_FreButton serves as the marker for whether the five items are present.
        /// </summary>
        public void ProjectChanged(ProjectModel aProject)
        {
            StudyModel current = aProject.GetCurrentStudy();

            bool metapipe_study = current.Type == ObdanixModule.METAPIPING;
            if (!metapipe_study)
            {
                // All five items are removed together, so they are either all present or all
                // absent.
                if (m_StressGroup.Items.Contains(m_FreButton))
                {
                    m_StressGroup.Items.Remove(m_Separator);
                    m_StressGroup.Items.Remove(m_FreButton);
                    m_StressGroup.Items.Remove(m_ThfButton);
                    m_StressGroup.Items.Remove(m_PosButton);
                    m_StressGroup.Items.Remove(m_ImportButton);
                }
                return;
            }

            // Items are restored only if they are absent, so repeated project changes do not add
            // duplicates.
            if (m_StressGroup.Items.Contains(m_FreButton) == false)
            {
                // If the group has shrunk so that the remembered index is past its end, the items
                // are appended. For example, with a separator index of 3 and only 2 items left,
                // Insert(3) would be out of range, so Add is used instead.
                if (m_StressGroup.Items.Count < m_SeparatorIndex + 1)
                {
                    m_StressGroup.Items.Add(m_Separator);
                    m_StressGroup.Items.Add(m_FreButton);
                    m_StressGroup.Items.Add(m_ThfButton);
                    m_StressGroup.Items.Add(m_PosButton);
                    m_StressGroup.Items.Add(m_ImportButton);
                }
                else
                {
                    // Otherwise the items are reinserted in order at consecutive positions from
                    // the remembered index, restoring their original layout.
                    m_StressGroup.Items.Insert(m_SeparatorIndex, m_Separator);
                    m_StressGroup.Items.Insert(m_SeparatorIndex + 1, m_FreButton);
                    m_StressGroup.Items.Insert(m_SeparatorIndex + 2, m_ThfButton);
                    m_StressGroup.Items.Insert(m_SeparatorIndex + 3, m_PosButton);
                    m_StressGroup.Items.Insert(m_SeparatorIndex + 4, m_ImportButton);
                }
                return;
            }
        }

        public List<RibbonGroup> CreateRibbonGroups()
        {
            return null;
        }

        /// <summary>
        /// Acts only on the group whose Tag equals HiddenString(208); it stores that group and
        /// fills it with a separator and four buttons.
        /// </summary>
        public void AddRibbonControlToGroup(RibbonGroup aGroup)
        {
            bool stress_group = ((string)aGroup.Tag) == WrapperWatcher.HiddenString(208);
            if (!stress_group)
                return;

            m_StressGroup = aGroup;

            // The three node-adding buttons share one image; the import button gets its own.
            BitmapImage nodeImage = WPFUtils.CreateBitmapImage(WrapperWatcher.HiddenString(212));
            m_Separator = new Image();
            m_Separator.Height = 69;
            m_Separator.Width = 5;
            m_Separator.Source = WPFUtils.CreateBitmapImage(WrapperWatcher.HiddenString(216));
            // The separator's index is remembered for ProjectChanged. The buttons follow it
            // directly, so they sit at index+1 to index+4.
            m_SeparatorIndex = aGroup.Items.Add(m_Separator);

            m_FreButton = new RibbonButton();
            m_FreButton.Label = WrapperWatcher.HiddenString(220);
            m_FreButton.LargeImageSource = nodeImage;
            m_FreButton.Click += OnAddFreNode;
            aGroup.Items.Add(m_FreButton);

            m_ThfButton = new RibbonButton();
            m_ThfButton.Label = WrapperWatcher.HiddenString(224);
            m_ThfButton.LargeImageSource = nodeImage;
            m_ThfButton.Click += OnAddThfNode;
            aGroup.Items.Add(m_ThfButton);

            m_PosButton = new RibbonButton();
            m_PosButton.Label = WrapperWatcher.HiddenString(228);
            m_PosButton.LargeImageSource = nodeImage;
            m_PosButton.Click += OnAddPosNode;
            aGroup.Items.Add(m_PosButton);

            m_ImportButton = new RibbonButton();
            m_ImportButton.Label = WrapperWatcher.HiddenString(232);
            m_ImportButton.LargeImageSource = WPFUtils.CreateBitmapImage(WrapperWatcher.HiddenString(236));
            m_ImportButton.Click += OnImportInput;
            aGroup.Items.Add(m_ImportButton);
        }

        /// <summary>
        /// Rebuilds the visual node for a saved graph node whose tag is one of this plugin's three
        /// node tags; other tags are ignored. Each branch follows the same order: create the
        /// wrapper, add its brick to the main graph, attach a context menu, then BuildNode.
        /// </summary>
        public void BuildBrick(GraphNodeModel aNode)
        {
            if (m_WorkflowPage == null)
                return;

            string tag = aNode.NodeTag;

            if (tag == WrapperWatcher.HiddenString(240))
            {
                // The wrapper receives the page's name generator and its update and save
                // callbacks, so it can refresh and persist the graph on its own.
                FreGraphNode fre_node = new FreGraphNode(m_Application, m_WorkflowPage.projectViewModel, m_WorkflowPage.GenerateControlName, m_WorkflowPage.UpdateGraph, m_WorkflowPage.SaveGraph, aNode);
                m_WorkflowPage.AddNodeToMainGraph(fre_node.brick);
                fre_node.brick.ContextMenu = m_WorkflowPage.AddContextMenu(fre_node.brick);
                fre_node.BuildNode();
            }
            else if (tag == WrapperWatcher.HiddenString(244))
            {
                ThfGraphNode node = new ThfGraphNode(m_Application, m_WorkflowPage.projectViewModel, m_WorkflowPage.GenerateControlName, m_WorkflowPage.UpdateGraph, m_WorkflowPage.SaveGraph, aNode);
                m_WorkflowPage.AddNodeToMainGraph(node.brick);
                node.brick.ContextMenu = m_WorkflowPage.AddContextMenu(node.brick);
                node.BuildNode();
            }
            else if (tag == WrapperWatcher.HiddenString(248))
            {
                PosGraphNode node = new PosGraphNode(m_Application, m_WorkflowPage.projectViewModel, m_WorkflowPage.GenerateControlName, m_WorkflowPage.UpdateGraph, m_WorkflowPage.SaveGraph, aNode);
                m_WorkflowPage.AddNodeToMainGraph(node.brick);
                node.brick.ContextMenu = m_WorkflowPage.AddContextMenu(node.brick);
                node.BuildNode();
            }
        }

        /// <summary>
        /// For this plugin's three node tags, copies the file referenced by NodeDatas[0] into the
        /// target directory, keeping its file name.
        /// </summary>
        public void ExportBrickData(GraphNodeModel aNode, string aTargetDirectory)
        {
            if (aNode.NodeTag != WrapperWatcher.HiddenString(240)
                && aNode.NodeTag != WrapperWatcher.HiddenString(244)
                && aNode.NodeTag != WrapperWatcher.HiddenString(248))
                return;

            if (m_WorkflowPage == null)
                return;

            // get the absolute input file path
            string src_absoluteFilePath = aNode.NodeDatas[0];
            // NodeDatas[0] is the entry the add-node handlers create; it starts empty, and an
            // empty path fails File.Exists, so nothing is copied.
            string filenameWithoutPath = Path.GetFileName(src_absoluteFilePath);

            string dest_absoluteFilePath = Path.Combine(aTargetDirectory, filenameWithoutPath);

            // A file already present at the destination is left as is and is not overwritten.
            if (File.Exists(src_absoluteFilePath) && !File.Exists(dest_absoluteFilePath))//copy the file to target directory
            {
                File.Copy(src_absoluteFilePath, dest_absoluteFilePath);
            }
        }

        /// <summary>
        /// Restores a node's file when its stored path no longer exists, using the copy in
        /// aTargetDirectory. The file is placed in that directory's parent, treated as the study
        /// directory.
        /// </summary>
        public void ImportBrickData(GraphNodeModel aNode, string aTargetDirectory)
        {
            if (aNode.NodeTag != WrapperWatcher.HiddenString(240)
                && aNode.NodeTag != WrapperWatcher.HiddenString(244)
                && aNode.NodeTag != WrapperWatcher.HiddenString(248))
                return;

            if (m_WorkflowPage == null)
                return;

            // For example, a target of "C:\S\Study1\att" gives a study directory of "C:\S\Study1".
            string absolutePath_study = Directory.GetParent(aTargetDirectory).FullName;
            string originalPath = aNode.NodeDatas[0];

            // A path that still resolves needs no repair, so the node keeps it.
            if (File.Exists(originalPath))
                return;

            // The copy is located by file name alone, so "D:\old\a.x" is looked up as
            // "<target>\a.x" and placed at "<study>\a.x".
            string filenameWithoutPath = Path.GetFileName(originalPath);
            string absolutePath_input = Path.Combine(aTargetDirectory, filenameWithoutPath);
            string absolutePath_exist = Path.Combine(absolutePath_study, filenameWithoutPath);

            // An existing file in the study directory is not overwritten; the node is pointed at
            // it as at a new copy.
            if (File.Exists(absolutePath_input) && !File.Exists(absolutePath_exist))
            {
                File.Copy(absolutePath_input, absolutePath_exist);
            }
            // Only repoints the node when the study-directory file exists; otherwise the stale
            // path is kept.
            if (File.Exists(absolutePath_exist))
                aNode.NodeDatas[0] = absolutePath_exist;
        }

        /// <summary>
        /// Allows a link only for five connector-tag pairs, and only when the file behind the link
        /// already exists. Any other pair is refused.
        /// </summary>
        public bool CheckConnectionCompatibility(object aSource, object aTarget)
        {
            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(256)))
            {
                // The source control's parent must carry a FreGraphNode; if it does not, the link
                // is refused before the cast below.
                bool sourceIsFreIcon = m_WorkflowPage.GetControlParent(aSource).SpecialTag is FreGraphNode;
                if (!sourceIsFreIcon)
                    return false;
                string freFile = ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                return File.Exists(freFile);
            }

            // Same check as above, for a different target connector (HiddenString(260)), which THF
            // sources can also reach.
            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(260)))
            {
                bool sourceIsFreIcon = m_WorkflowPage.GetControlParent(aSource).SpecialTag is FreGraphNode;
                if (!sourceIsFreIcon)
                    return false;
                string freFile = ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                return File.Exists(freFile);
            }

            // THF sources follow the same pattern, checking their own node type and file.
            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(268)))
            {
                bool sourceIsThfIcon = m_WorkflowPage.GetControlParent(aSource).SpecialTag is ThfGraphNode;
                if (!sourceIsThfIcon)
                    return false;
                string thfFile = ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                return File.Exists(thfFile);
            }

            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(260)))
            {
                bool sourceIsThfIcon = m_WorkflowPage.GetControlParent(aSource).SpecialTag is ThfGraphNode;
                if (!sourceIsThfIcon)
                    return false;
                string thfFile = ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                return File.Exists(thfFile);
            }

            // For this pair, the target is the one that must be a PosGraphNode. Its file name is
            // resolved against the current study directory, not used as an absolute path.
            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(272)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(276)))
            {
                bool targetIsPosIcon = m_WorkflowPage.GetControlParent(aTarget).SpecialTag is PosGraphNode;
                if (!targetIsPosIcon)
                    return false;
                string posFile = ((PosGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).GetFilename(true);
                string posPath = Path.Combine(m_WorkflowPage.projectViewModel.GetCurrentStudyDirectory(), posFile);
                return File.Exists(posPath);
            }

            return false;
        }

        /// <summary>
        /// Updates the nodes on both ends of a new link, matching the same tag pairs as
        /// CheckConnectionCompatibility plus a HiddenString(260)-source pair. The method returns
        /// false on every path.
        /// </summary>
        public bool OnNewConnection(object aSource, object aTarget, bool aSourceClicked)
        {
            string filename = "";

            // Marks the source node connected and titles the conception node after the file name.
            // The study's original file is recorded and converted only when aSourceClicked is
            // false.
            if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(256)))
            {
                filename = ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle(WrapperWatcher.HiddenString(280) + Path.GetFileName(filename));

                if (!aSourceClicked)
                {
                    m_WorkflowPage.projectViewModel.SetCurrentStudyOriginalFre(filename);
                    ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).ConvertFRE_To_MetaL();
                }
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(260)))
            {
                // For this target, the file path is written into the target node's input field
                // named by the target control.
                filename = ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((PyGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetInputText(filename, ((Control)aTarget).Name);
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(260)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(256)))
            {
                // Reads the source node's output for the named control. The study's original file
                // is recorded and converted only when the output's extension is HiddenString(148);
                // for the extension HiddenString(284), the conversion runs with an empty path and
                // no original is recorded.
                filename = ((PyGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetOuputText(((Control)aSource).Name);
                ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle(WrapperWatcher.HiddenString(280) + Path.GetFileName(filename));

                if (!aSourceClicked)
                {
                    string ext = Path.GetExtension(filename);
                    if (ext == WrapperWatcher.HiddenString(148))
                    {
                        m_WorkflowPage.projectViewModel.SetCurrentStudyOriginalFre(filename);
                        m_WorkflowPage.projectViewModel.ConvertFreToMetal(filename);
                    }
                    else if (ext == WrapperWatcher.HiddenString(284))
                    {
                        m_WorkflowPage.projectViewModel.ConvertFreToMetal("");
                    }
                }

                ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).UpdateCodePage();
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(268)))
            {
                // For THF links, the file is copied into the study and recorded as the original
                // only when aSourceClicked is false.
                filename = ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetThfTitle(filename);

                if (!aSourceClicked)
                {
                    m_WorkflowPage.projectViewModel.CopyTHFFile(filename);
                    m_WorkflowPage.projectViewModel.SetCurrentStudyOriginalThf(filename);
                }
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(260)))
            {
                filename = ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((PyGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetInputText(filename, ((Control)aTarget).Name);
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(260)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(268)))
            {
                filename = ((PyGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetOuputText(((Control)aSource).Name);
                ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetThfTitle(filename);
            }
            else if (m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(272)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(276)))
            {
                ((PosGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(true);
            }

            return false;
        }

        /// <summary>
        /// Clears the connected flag on the node that a removed link came from. The first two cases
        /// test only the source tag; the third also requires the target tag.
        /// </summary>
        public void OnRemoveConnection(object aSource, object aTarget)
        {
            if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)))
            {
                ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)))
            {
                ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(272)))
            {
                if(m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(276)))
                {
                    ((PosGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
                }
            }
        }

        public void SetProjectWorkflowPage(ProjectWorkflowPage aPage)
        {
            m_WorkflowPage = aPage;
        }

        /// <summary>
        /// Like OnRemoveConnection, but each case requires a matching source and target pair.
        /// Unlinking a file node from the conception connector also clears the study's
        /// original-file reference.
        /// </summary>
        public void TargetDeconnected(object aSource, object aTarget)
        {
            if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(252)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(256)))
            {
                ((FreGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
                m_WorkflowPage.projectViewModel.SetCurrentStudyOriginalFre("");
            }
            else if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(264)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(268)))
            {
                ((ThfGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if(m_WorkflowPage.CheckControlTag(aSource, WrapperWatcher.HiddenString(272)) && m_WorkflowPage.CheckControlTag(aTarget, WrapperWatcher.HiddenString(276)))
            {
                ((PosGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
            }
        }

        /// <summary>
        /// Adds a file node at (100, 100) with one empty data entry for its file path, then saves
        /// and refreshes the graph so that BuildBrick creates its visual.
        /// </summary>
        private void OnAddFreNode(object sender, RoutedEventArgs e)
        {
            if (m_WorkflowPage != null)
            {
                GraphNodeModel nodeData = m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName(WrapperWatcher.HiddenString(240)), WrapperWatcher.HiddenString(240), 100, 100);
                nodeData.NodeDatas.Add("");
                m_WorkflowPage.SaveGraph();
                m_WorkflowPage.UpdateGraph(false);
            }
        }
        /// <summary>
        /// Same as OnAddFreNode, using the THF node tag.
        /// </summary>
        private void OnAddThfNode(object sender, RoutedEventArgs e)
        {
            if (m_WorkflowPage != null)
            {
                GraphNodeModel nodeData = m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName(WrapperWatcher.HiddenString(244)), WrapperWatcher.HiddenString(244), 100, 100);
                nodeData.NodeDatas.Add("");
                m_WorkflowPage.SaveGraph();
                m_WorkflowPage.UpdateGraph(false);
            }
        }

        /// <summary>
        /// Adds a node only when the configured solver path exists and the file named by
        /// HiddenString(288) sits in the same directory as that executable.
        /// </summary>
        private void OnAddPosNode(object sender, RoutedEventArgs e)
        {
            if (m_WorkflowPage == null)
                return;

            IObdanixSettingsController settingsController = m_Application.GetSettingsController();
            if (settingsController == null)
                return;

            string string_meta_exe = (string)settingsController.GetSettingValue(WrapperWatcher.HiddenString(76), WrapperWatcher.HiddenString(84));
            if (string.IsNullOrEmpty(string_meta_exe) || !File.Exists(string_meta_exe))
            {
                MessageBox.Show(WrapperWatcher.HiddenString(296));
                return;
            }

            // For example, a solver at "C:\Tools\solver.exe" leads to a lookup of
            // HiddenString(288) inside "C:\Tools".
            string string_app_path = Path.GetDirectoryName(string_meta_exe);
            string meta_exe_path = Path.Combine(string_app_path, WrapperWatcher.HiddenString(288));

            bool meta_exist = File.Exists(meta_exe_path);
            if (!meta_exist)
            {
                // The message ends with the directory that was searched.
                MessageBox.Show(WrapperWatcher.HiddenString(292) + string_app_path);
                return;
            }

            GraphNodeModel nodedata = m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName(WrapperWatcher.HiddenString(248)), WrapperWatcher.HiddenString(248), 100, 100);
            // This node type stores two data entries, where the other node types store one.
            nodedata.NodeDatas.Add("");
            nodedata.NodeDatas.Add("");
            m_WorkflowPage.SaveGraph();
            m_WorkflowPage.UpdateGraph(false);
        }
        /// <summary>
        /// Asks for an input file, then asks for a THF file only if some line of the input starts
        /// with HiddenString(304). It builds the study graph only when an input file was chosen.
        /// </summary>
        private void OnImportInput(object sender, RoutedEventArgs e)
        {
            if (m_WorkflowPage == null)
                return;

            string eqn_file_path = "";
            string thf_file_path = "";
            bool thfRequired = false;

            OpenFileDialog openFileDialog = new OpenFileDialog();

            // The filter is built by formatting the file-type text from HiddenString(300) into the
            // pattern from HiddenString(0); the THF dialog reuses the same pattern.
            openFileDialog.Filter = string.Format(WrapperWatcher.HiddenString(0), WrapperWatcher.HiddenString(300));
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            bool? ret = openFileDialog.ShowDialog();

            // A cancelled dialog returns false or null; GetValueOrDefault treats both as "not
            // chosen", which leaves the path empty.
            if (ret.GetValueOrDefault())
            {
                eqn_file_path = openFileDialog.FileName;
                // The whole file is read with the encoding named by HiddenString(24); the scan
                // stops at the first matching line.
                var buf = File.ReadAllLines(eqn_file_path, Encoding.GetEncoding(WrapperWatcher.HiddenString(24))).ToList();
                foreach (var item in buf)
                {
                    if(item.StartsWith(WrapperWatcher.HiddenString(304)))
                    {
                        thfRequired = true;
                        break;
                    }
                }
            }

            if(thfRequired)
            {
                // The second dialog reuses the first one, so its file name is cleared and it opens
                // in the input file's folder.
                openFileDialog.FileName = "";
                openFileDialog.Filter = string.Format(WrapperWatcher.HiddenString(0), WrapperWatcher.HiddenString(308));
                openFileDialog.InitialDirectory = Path.GetDirectoryName(eqn_file_path);

                ret = openFileDialog.ShowDialog();
                if (ret.GetValueOrDefault())
                {
                    thf_file_path = openFileDialog.FileName;
                }
            }

            // Cancelling the THF dialog still builds the graph, just without a THF node.
            if (eqn_file_path != "")
            {
                BuildStudyGraph(eqn_file_path, thf_file_path);
            }
        }

        /// <summary>
        /// Rebuilds the study graph around an input file and an optional THF file. It repositions
        /// the fixed nodes, renames the study after the input file, adds file nodes, links them in,
        /// and selects this solver.
        /// </summary>
        private void BuildStudyGraph(string aEqnPath, string aThfPath)
        {
            // The conception node is placed 150 units left of the graph centre and the solver node
            // 350 units right, both at y = 100.
            m_WorkflowPage.ResetGraphZoomAndViewport();
            ((RadDiagramItem)m_WorkflowPage.conceptionGraphNode.conceptionNode).Position = new Point(m_WorkflowPage.GraphCenter.X - 150, 100);
            ((BaseGraphNode)m_WorkflowPage.conceptionGraphNode).SetNewPosition();
            ((RadDiagramItem)m_WorkflowPage.solverGraphNode.solverNode).Position = new Point(m_WorkflowPage.GraphCenter.X + 350, 100);
            ((BaseGraphNode)m_WorkflowPage.solverGraphNode).SetNewPosition();

            // For example, "D:\in\Line7.x" renames the study and its page to "Line7".
            string currentPageTitle = Path.GetFileNameWithoutExtension(aEqnPath);
            m_WorkflowPage.projectViewModel.RenameCurrentStudy(currentPageTitle);
            if (m_WorkflowPage.currentPage != null)
            {
                m_WorkflowPage.currentPage.SetTitle(currentPageTitle);
            }

            // Existing links into the node named HiddenString(312) are deleted on the same two
            // connectors that the new links use below.
            m_WorkflowPage.graphViewModel.DeleteGraphConnection(WrapperWatcher.HiddenString(312), WrapperWatcher.HiddenString(316));
            m_WorkflowPage.graphViewModel.DeleteGraphConnection(WrapperWatcher.HiddenString(312), WrapperWatcher.HiddenString(320));

            // The input node sits at (100, 200), the THF node at (100, 350). Each one is saved and
            // the graph refreshed before FindNodeByName, which looks up the control by node name.
            GraphNodeModel eqn_node = m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName(WrapperWatcher.HiddenString(240)), WrapperWatcher.HiddenString(240), 100, 200);
            eqn_node.NodeDatas.Add("");
            m_WorkflowPage.SaveGraph();
            m_WorkflowPage.UpdateGraph(false);

            // The file is handed to the node only after its control is found; if the lookup fails,
            // the node is left with an empty path.
            object eqnControl = m_WorkflowPage.FindNodeByName(eqn_node.NodeName);
            if (eqnControl != null)
            {
                ((FreGraphNode)((GraphNode)eqnControl).SpecialTag).FreFileChanged(aEqnPath);
            }

            // Stays null when no THF path is given; the block that later reads it uses the same
            // empty-path test.
            GraphNodeModel thf_node = null;
            if (aThfPath != "")
            {
                thf_node = m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName(WrapperWatcher.HiddenString(244)), WrapperWatcher.HiddenString(244), 100, 350);
                thf_node.NodeDatas.Add("");
                m_WorkflowPage.SaveGraph();
                m_WorkflowPage.UpdateGraph(false);

                object thfControl = m_WorkflowPage.FindNodeByName(thf_node.NodeName);
                if (thfControl != null)
                {
                    ((ThfGraphNode)((GraphNode)thfControl).SpecialTag).ThfFileChanged(aThfPath);
                }
            }

            // Input-node output goes to the first connector of node HiddenString(312); if either
            // control is missing, that link is skipped.
            object source = m_WorkflowPage.FindControlByName(eqn_node.NodeName, WrapperWatcher.HiddenString(324));
            object target = m_WorkflowPage.FindControlByName(WrapperWatcher.HiddenString(312), WrapperWatcher.HiddenString(316));
            if (source != null && target != null)
            {
                m_WorkflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Output), new ConnectionEventArgs(target, ConnectorType.Input), false);
            }

            // THF-node output goes to the second connector of the same node.
            if (aThfPath != "")
            {
                source = m_WorkflowPage.FindControlByName(thf_node.NodeName, WrapperWatcher.HiddenString(328));
                target = m_WorkflowPage.FindControlByName(WrapperWatcher.HiddenString(312), WrapperWatcher.HiddenString(320));
                if (source != null && target != null)
                {
                    m_WorkflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Output), new ConnectionEventArgs(target, ConnectorType.Input), false);
                }
            }

            // Node HiddenString(312) is then linked onward to the solver node's connector
            // HiddenString(336).
            source = m_WorkflowPage.FindControlByName(WrapperWatcher.HiddenString(312), WrapperWatcher.HiddenString(316));
            target = m_WorkflowPage.FindControlByName(WrapperWatcher.HiddenString(332), WrapperWatcher.HiddenString(336));
            if (source != null && target != null)
            {
                m_WorkflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Output), new ConnectionEventArgs(target, ConnectorType.Input), false);
            }

            // Uses the same name GetSolverName returns, so this plugin's solver is selected when
            // it is available.
            object solverNode = m_WorkflowPage.FindNodeByName(WrapperWatcher.HiddenString(332));
            if (solverNode != null)
                ((SolverGraphNode)((GraphNode)solverNode).SpecialTag).TryToSelectSolver(WrapperWatcher.HiddenString(140));

            // A final save, graph refresh and page update pick up the moves, links and selection
            // above.
            m_WorkflowPage.SaveGraph();
            m_WorkflowPage.UpdateGraph(false);
            m_WorkflowPage.Update(false);
        }

        #endregion

        #region MyRegion


        /// <summary>
        /// Registers HiddenString(148) as an extension the application can import, along with two
        /// further strings passed alongside it.
        /// </summary>
        public void ApplicationStarted()
        {
            m_Application.AddImportableExtension(WrapperWatcher.HiddenString(148), WrapperWatcher.HiddenString(340), WrapperWatcher.HiddenString(344));
        }

        /// <summary>
        /// When a study is created elsewhere, this builds its graph from "&lt;study
        /// name&gt;&lt;HiddenString(148)&gt;" in the study directory and returns early if that file
        /// is absent. It then copies result files into the study's attachment folder.
        /// </summary>
        public void DistantStudyCreated(string aStudyName, string aStudyDirectory)
        {
            string absoultPath = Path.Combine(aStudyDirectory, aStudyName + WrapperWatcher.HiddenString(148));

            bool inputExist = File.Exists(absoultPath);
            if (!inputExist)
                return;

            // The THF file is optional; when it is missing, an empty path makes BuildStudyGraph
            // skip the THF node.
            string thfPath = Path.Combine(aStudyDirectory, aStudyName + WrapperWatcher.HiddenString(348));
            bool thfExists = File.Exists(thfPath);
            if(!thfExists)
            {
                thfPath = "";
            }

            BuildStudyGraph(absoultPath, thfPath);

            // The attachment folder name wraps the study name in HiddenString(352) on both sides,
            // and the result folder is that folder plus the study name. Copying happens only if
            // the result folder already exists.
            string attachmentDir = Path.Combine(aStudyDirectory, WrapperWatcher.HiddenString(352) + aStudyName + WrapperWatcher.HiddenString(352));
            string resultDir = Path.Combine(attachmentDir, aStudyName);
            bool dirExists = Directory.Exists(resultDir);
            if (!dirExists)
                return;

            string fileName = aStudyName + WrapperWatcher.HiddenString(356);
            string destFile = "";
            // The search covers the study directory and all of its subfolders, using the name
            // built from the study name and HiddenString(356).
            List<string> outputFiles = Directory.GetFiles(aStudyDirectory, fileName, SearchOption.AllDirectories).ToList();

            foreach (var item in outputFiles)
            {
                string ext = Path.GetExtension(item);
                // Input and THF files are skipped, so only other matches are copied.
                if (ext != WrapperWatcher.HiddenString(148) && ext != WrapperWatcher.HiddenString(348))
                {
                    destFile = Path.Combine(resultDir, Path.GetFileName(item));
                    // Copies overwrite existing files, and each copy is stamped with the current
                    // time instead of keeping the source's write time.
                    File.Copy(item, destFile, true);
                    File.SetLastWriteTime(destFile, DateTime.Now);
                }
            }
        }

        #endregion
    }

}
