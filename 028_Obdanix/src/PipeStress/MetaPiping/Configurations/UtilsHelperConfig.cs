/*
 * Connects the PipeStressSolver to the host application. It registers settings, checks which
 * piping code editions are accepted, and runs the solver or reopens its results from a study
 * directory. It also adds ribbon buttons and workflow graph nodes for the input files the solver
 * uses. The host supplies the application through SetApplication and the workflow page through
 * SetProjectWorkflowPage, and ribbon groups arrive through AddRibbonControlToGroup before
 * ProjectChanged can show or hide the buttons. Graph nodes made by the button handlers keep their
 * file path in NodeDatas[0], and connection callbacks pass file names between node wrappers and
 * the project view model. ImportFiles is shared by the import button and DistantStudyCreated, and
 * it builds a wired graph from one input file.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Obdanix.MetaPiping.Pages;
using System.IO;
using Telerik.Windows.Controls.Diagrams;
using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.PipeStress.Core;
using System.Collections.Generic;
using System.Linq;
using Obdanix.PipeStress.MetaPiping.Messages;

namespace Obdanix.PipeStress.MetaPiping.Configurations
{
    /// <summary>
    /// One instance serves as plugin, solver, ribbon contributor and observer at once, so the UI
    /// fields below are shared state. Solver calls, ribbon updates and graph callbacks all read and
    /// write the same references.
    /// </summary>
    class UtilsHelperConfig : IObdanixPlugin, IObdanixSolver, IObdanixPipingCodeObserver, IObdanixProjectRibbonPlugable, IObdanixStartApplicationObserver, IObdanixDistantStudyObserver, IObdanixProjectModelObserver
    {
        /// <summary>
        /// Maps a piping code character to an inclusive edition range (Item1 = lowest, Item2 =
        /// highest). SupportPipingCode and GetSupportedPipingCodeEditions both read it, and both
        /// treat edition 0 as outside every range, even when the range spans it.
        /// </summary>
        private static Dictionary<char, Tuple<int, int>> _supportedCodeEditions;

        /// <summary>
        /// Built once per type, so every instance sees the same table. Keys are single characters,
        /// so a code can have only one range.
        /// </summary>
        static UtilsHelperConfig()
        {
            _supportedCodeEditions = new Dictionary<char, Tuple<int, int>>
            {
                {'0', new Tuple<int, int>(-4, 21)},
                {'1', new Tuple<int, int>(-9, 27)},
                {'2', new Tuple<int, int>(-9, 28)},
                {'3', new Tuple<int, int>(-9, 28)},
                {'4', new Tuple<int, int>(10, 17)},
                {'5', new Tuple<int, int>(1, 7)},
                {'6', new Tuple<int, int>(3, 12)},
                {'7', new Tuple<int, int>(1, 12)},
                {'8', new Tuple<int, int>(1, 12)},
                {'9', new Tuple<int, int>(1, 1)},
                {'E', new Tuple<int, int>(1, 2)},
                {'F', new Tuple<int, int>(1, 5)},
                {'P', new Tuple<int, int>(1, 4)},
                {'X', new Tuple<int, int>(1, 1)},
            };
        }

        // Core components
        private IObdanixApplication _application;
        /// <summary>
        /// Set only by SetProjectWorkflowPage. The click handlers and brick methods return early
        /// while it is null, but the connection callbacks and OnExportClick dereference it directly
        /// and need the page set first.
        /// </summary>
        private ProjectWorkflowPage _workflowPage;
        /// <summary>
        /// This and the button fields below are assigned only in AddRibbonControlToGroup.
        /// ProjectChanged dereferences them, so both ribbon groups must have been built before the
        /// first project change.
        /// </summary>
        private RibbonGroup _nodesGroup;
        private RibbonGroup _exportGroup;
        private RibbonButton _freButton;
        private RibbonButton _thfButton;
        private RibbonButton _posButton;
        private RibbonButton _importButton;
        private RibbonButton _exportButton;
        /// <summary>
        /// Narrow image placed ahead of the node buttons as a visual divider. It is inserted and
        /// removed together with them.
        /// </summary>
        private Image _separatorImage;
        /// <summary>
        /// Index returned by Items.Add when the separator was first added. The four node buttons
        /// were added right after it, so ProjectChanged reinserts them at _separatorIndex + 1
        /// through + 4 to restore the original order.
        /// </summary>
        private int _separatorIndex;
        /// <summary>
        /// Position the export button had when first added, used by ProjectChanged to put it back
        /// in the same slot.
        /// </summary>
        private int _exportButtonIndex;
        /// <summary>
        /// Holds the last loaded or run solver. Run and LoadSolution dispose the previous value
        /// before replacing it.
        /// </summary>
        private IMechanicalSolution _solution;

        // Interface properties
        public string Title => ClassIssuerMessage.HiddenString(68);
        public string Description => ClassIssuerMessage.HiddenString(72);

        // Core methods
        public void SetApplication(IObdanixApplication aApplication)
        {
            // Settings are registered as soon as the application is known, so RegisterSettings
            // cannot run earlier and the setting read back in Run exists by then.
            _application = aApplication;
            RegisterSettings();
        }

        /// <summary>
        /// Declares every setting under the HiddenString(76) category, in sub-groups 80, 92 and
        /// 128, with default values (15, list index 0, checkbox states 0 or 1, and 14). Setting 84
        /// is the executable path that Run and OnAddPosNodeClick read back. If the host has no
        /// settings controller, nothing is registered.
        /// </summary>
        private void RegisterSettings()
        {
            var settingsCtrl = _application.GetSettingsController();
            if (settingsCtrl == null)
            {
                return;
            }

            settingsCtrl.AddSettingFilename(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(80), ClassIssuerMessage.HiddenString(84), "");
            settingsCtrl.AddSettingFilename(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(80), ClassIssuerMessage.HiddenString(88), "");
            settingsCtrl.AddSettingIntValue(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(92), ClassIssuerMessage.HiddenString(96), 15);
            // The final argument 0 selects the first of the three list entries as the default.
            settingsCtrl.AddSettingStringList(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(92), ClassIssuerMessage.HiddenString(100), new List<string>
            {
                ClassIssuerMessage.HiddenString(104),
                ClassIssuerMessage.HiddenString(108),
                ClassIssuerMessage.HiddenString(112)
            }, 0);
            settingsCtrl.AddSettingCheckbox(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(92), ClassIssuerMessage.HiddenString(116), 0);
            settingsCtrl.AddSettingCheckbox(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(92), ClassIssuerMessage.HiddenString(120), 0);
            settingsCtrl.AddSettingCheckbox(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(92), ClassIssuerMessage.HiddenString(124), 0);
            settingsCtrl.AddSettingCheckbox(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(128), ClassIssuerMessage.HiddenString(132), 1);
            settingsCtrl.AddSettingIntValue(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(128), ClassIssuerMessage.HiddenString(136), 14);
        }

        /// <summary>
        /// Restricts this solver to PipeStress studies; other modules never see it.
        /// </summary>
        public bool IsCompatible(ObdanixModule aModule) => aModule == ObdanixModule.PipeStress;

        /// <summary>
        /// The same string is passed to TryToSelectSolver in ImportFiles, so the graph picks this
        /// solver by this name.
        /// </summary>
        public string GetSolverName() => ClassIssuerMessage.HiddenString(140);

        public BitmapImage GetLogo() => WPFUtils.CreateBitmapImage(ClassIssuerMessage.HiddenString(144));

        /// <summary>
        /// Reopens existing results without running anything. It looks for the input file named
        /// after the directory plus the HiddenString(148) suffix and falls back to the fixed name
        /// HiddenString(152). It then looks for a result file named after the directory with suffix
        /// HiddenString(8), falling back to HiddenString(4). It returns null when either file is
        /// missing or when the result file is not newer than the input.
        /// </summary>
        public IMechanicalSolution GetSolution(Model aModel, string aDirectory)
        {
            var freFilename = Path.Combine(aDirectory, Path.GetFileName(aDirectory) + ClassIssuerMessage.HiddenString(148));
            if (!File.Exists(freFilename))
            {
                freFilename = Path.Combine(aDirectory, ClassIssuerMessage.HiddenString(152));
            }

            var resultFilename = Path.Combine(aDirectory, Path.GetFileName(aDirectory) + ClassIssuerMessage.HiddenString(8));
            if (!File.Exists(resultFilename))
            {
                resultFilename = Path.Combine(aDirectory, ClassIssuerMessage.HiddenString(4));
                if (!File.Exists(resultFilename))
                {
                    return null;
                }
            }

            if (!File.Exists(freFilename))
            {
                return null;
            }

            // The result file must be strictly newer than the input. An input edited after the
            // run, or one with the same timestamp, makes the old results count as stale, and null
            // is returned.
            if (File.GetLastWriteTime(resultFilename) > File.GetLastWriteTime(freFilename))
            {
                // Empty executable and THF paths are passed because only OpenResults is called
                // here, and it reads existing output rather than launching the solver.
                var solver = new PipeStressSolver("", aModel, freFilename, "");
                if (solver.OpenResults())
                {
                    return solver;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the current solution with whatever GetSolution finds. The previous one is
        /// disposed first, so after a failed load Solution is null rather than the old, disposed
        /// object.
        /// </summary>
        public bool LoadSolution(Model aModel, string aDirectory)
        {
            Solution?.Dispose();
            Solution = GetSolution(aModel, aDirectory);
            return Solution != null;
        }

        /// <summary>
        /// Launches the solver for a study. Any previous solution is disposed and cleared first, so
        /// every early false return leaves Solution null. The steps are: check that the code
        /// edition is supported, read and check the executable path, find the input file with the
        /// same fallback as GetSolution, then find the THF file.
        /// </summary>
        public bool Run(Model aModel, string aStudyDirectory, string aTHFFilename = "")
        {
            Solution?.Dispose();
            Solution = null;

            // The model's calculation code is cast to BaseCode to reach Code and Edition. For
            // example, code '5' with edition 3 passes (range 1..7), while edition 0 fails for
            // every code.
            if (!SupportPipingCode(((BaseCode)aModel.CalculationCode).Code, ((BaseCode)aModel.CalculationCode).Edition))
            {
                MessageBox.Show(ClassIssuerMessage.HiddenString(156));
                return false;
            }

            var settingsCtrl = _application.GetSettingsController();
            if (settingsCtrl == null)
            {
                return false;
            }

            // Reads the filename setting registered under key HiddenString(84) in
            // RegisterSettings. Its default is an empty string, so a fresh install stops here with
            // a message.
            var executablePath = (string)settingsCtrl.GetSettingValue(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(84));
            if (string.IsNullOrEmpty(executablePath) || !File.Exists(executablePath))
            {
                MessageBox.Show(ClassIssuerMessage.HiddenString(160));
                return false;
            }

            var freFilename = Path.Combine(aStudyDirectory, Path.GetFileName(aStudyDirectory) + ClassIssuerMessage.HiddenString(148));
            if (!File.Exists(freFilename))
            {
                freFilename = Path.Combine(aStudyDirectory, ClassIssuerMessage.HiddenString(152));
            }

            // The default "" fails File.Exists, so when no THF name is given, the THF path is the
            // input file's path with its extension changed to HiddenString(164).
            var thfFilename = aTHFFilename;
            if (!File.Exists(thfFilename))
            {
                thfFilename = Path.ChangeExtension(freFilename, ClassIssuerMessage.HiddenString(164));
            }

            // A missing THF file is an error only when the model has THF cases. Otherwise the
            // derived path is passed along even if no file exists there.
            if (aModel.THFCases.Count != 0 && !File.Exists(thfFilename))
            {
                MessageBox.Show(ClassIssuerMessage.HiddenString(168));
                return false;
            }

            var solver = new PipeStressSolver(executablePath, aModel, freFilename, thfFilename);
            // A nonzero exit code or a missing analysis model both count as failure. The solver is
            // disposed and Solution stays null.
            if (solver.Run() != 0 || solver.GetAnalysisModel() == null)
            {
                solver.Dispose();
                return false;
            }

            Solution = solver;
            return true;
        }

        /// <summary>
        /// Public read, protected write. Outside this class only Run, LoadSolution and
        /// DisposeSolution change what it holds.
        /// </summary>
        public IMechanicalSolution Solution
        {
            get => _solution;
            protected set => _solution = value;
        }

        public void DisposeSolution() => Solution?.Dispose();

        /// <summary>
        /// Returns a new list on each call, so callers can modify it without touching later
        /// results. It holds nine entries.
        /// </summary>
        public List<string> GetResultFileExtensions() => new List<string>
        {
            ClassIssuerMessage.HiddenString(172),
            ClassIssuerMessage.HiddenString(176),
            ClassIssuerMessage.HiddenString(180),
            ClassIssuerMessage.HiddenString(184),
            ClassIssuerMessage.HiddenString(188),
            ClassIssuerMessage.HiddenString(192),
            ClassIssuerMessage.HiddenString(196),
            ClassIssuerMessage.HiddenString(200),
            ClassIssuerMessage.HiddenString(204)
        };

        public void SetAutoCloseWindow(bool aAutoClose)
        {
        }

        /// <summary>
        /// Accepts an edition only if the code is in _supportedCodeEditions and the edition lies
        /// within its inclusive range and is not 0. Examples: ('4', 12) → 10 ≤ 12 ≤ 17 → true.
        /// ('4', 9) → below 10 → false. ('0', 0) → within -4..21 but zero → false. ('Z', 1) →
        /// unknown code → false.
        /// </summary>
        public bool SupportPipingCode(char aCode, int aEdition)
        {
            if (!_supportedCodeEditions.TryGetValue(aCode, out var value))
            {
                return false;
            }

            if (aEdition < value.Item1)
            {
                return false;
            }

            return aEdition != 0 && aEdition <= value.Item2;
        }

        /// <summary>
        /// Returns the table's keys in dictionary order, copied into a new list.
        /// </summary>
        public List<char> GetSupportedPipingCodes() => _supportedCodeEditions.Keys.ToList();

        /// <summary>
        /// Lists every allowed edition from Item1 to Item2 inclusive, skipping 0 to match
        /// SupportPipingCode. For '0' (range -4..21) the loop covers 26 values and returns 25. For
        /// '9' (range 1..1) it returns just [1]. It returns null, not an empty list, for an unknown
        /// code.
        /// </summary>
        public List<int> GetSupportedPipingCodeEditions(char aCode)
        {
            if (!_supportedCodeEditions.TryGetValue(aCode, out var value))
            {
                return null;
            }

            var list = new List<int>();
            for (var i = value.Item1; i <= value.Item2; i++)
            {
                if (i != 0)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        /// <summary>
        /// Shows the node buttons and the export button for PipeStress studies and removes them for
        /// every other study type. The presence of _freButton in the group stands for the whole set
        /// of five controls, so they must always be added and removed together.
        /// </summary>
        public void ProjectChanged(ProjectModel aProject)
        {
            // GetCurrentStudy() is dereferenced directly, so a project with no current study would
            // throw here.
            if (aProject.GetCurrentStudy().Type == ObdanixModule.PipeStress)
            {
                // The Contains checks keep repeated calls for the same study type from adding
                // duplicates.
                if (!_nodesGroup.Items.Contains(_freButton))
                {
                    // Insertion goes at the index recorded when the group was built. If
                    // the group has since shrunk below that position, the controls are appended
                    // instead.
                    if (_nodesGroup.Items.Count >= _separatorIndex + 1)
                    {
                        _nodesGroup.Items.Insert(_separatorIndex, _separatorImage);
                        _nodesGroup.Items.Insert(_separatorIndex + 1, _freButton);
                        _nodesGroup.Items.Insert(_separatorIndex + 2, _thfButton);
                        _nodesGroup.Items.Insert(_separatorIndex + 3, _posButton);
                        _nodesGroup.Items.Insert(_separatorIndex + 4, _importButton);
                    }
                    else
                    {
                        _nodesGroup.Items.Add(_separatorImage);
                        _nodesGroup.Items.Add(_freButton);
                        _nodesGroup.Items.Add(_thfButton);
                        _nodesGroup.Items.Add(_posButton);
                        _nodesGroup.Items.Add(_importButton);
                    }
                }

                if (!_exportGroup.Items.Contains(_exportButton))
                {
                    // Same rule for the export button: insert at its recorded position when the
                    // group is long enough, otherwise append.
                    if (_exportGroup.Items.Count >= _exportButtonIndex + 1)
                    {
                        _exportGroup.Items.Insert(_exportButtonIndex, _exportButton);
                    }
                    else
                    {
                        _exportGroup.Items.Add(_exportButton);
                    }
                }
            }
            else
            {
                // Remove on an item that is not present does nothing, so removing all five
                // controls is harmless even if some are already gone.
                if (_nodesGroup.Items.Contains(_freButton))
                {
                    _nodesGroup.Items.Remove(_separatorImage);
                    _nodesGroup.Items.Remove(_freButton);
                    _nodesGroup.Items.Remove(_thfButton);
                    _nodesGroup.Items.Remove(_posButton);
                    _nodesGroup.Items.Remove(_importButton);
                }

                if (_exportGroup.Items.Contains(_exportButton))
                {
                    _exportGroup.Items.Remove(_exportButton);
                }
            }
        }

        // UI creation
        public List<RibbonGroup> CreateRibbonGroups() => null;

        /// <summary>
        /// Called once per ribbon group. The group's Tag picks the role: HiddenString(212) gets the
        /// separator and four node buttons, HiddenString(216) gets the export button, and any other
        /// tag is ignored. The Tag is cast to string, so a non-string tag would throw, while a null
        /// tag just matches neither branch.
        /// </summary>
        public void AddRibbonControlToGroup(RibbonGroup aGroup)
        {
            // One bitmap is shared by the three node buttons and the export button. The import
            // button loads its own image.
            var bitmapImage = WPFUtils.CreateBitmapImage(ClassIssuerMessage.HiddenString(208));
            var tagString = (string)aGroup.Tag;
            if (tagString == ClassIssuerMessage.HiddenString(212))
            {
                _nodesGroup = aGroup;

                _separatorImage = new Image
                {
                    Height = 69,
                    Width = 5,
                    Source = WPFUtils.CreateBitmapImage(ClassIssuerMessage.HiddenString(220))
                };
                // Items.Add returns the index of the item just added. Recording it lets
                // ProjectChanged put the controls back at the same place after hiding them.
                _separatorIndex = aGroup.Items.Add(_separatorImage);

                _freButton = new RibbonButton
                {
                    Label = ClassIssuerMessage.HiddenString(224),
                    LargeImageSource = bitmapImage
                };
                _freButton.Click += OnAddFreNodeClick;
                aGroup.Items.Add(_freButton);

                _thfButton = new RibbonButton
                {
                    Label = ClassIssuerMessage.HiddenString(228),
                    LargeImageSource = bitmapImage
                };
                _thfButton.Click += OnAddThfNodeClick;
                aGroup.Items.Add(_thfButton);

                _posButton = new RibbonButton
                {
                    Label = ClassIssuerMessage.HiddenString(232),
                    LargeImageSource = bitmapImage
                };
                _posButton.Click += OnAddPosNodeClick;
                aGroup.Items.Add(_posButton);

                _importButton = new RibbonButton
                {
                    Label = ClassIssuerMessage.HiddenString(236),
                    LargeImageSource = WPFUtils.CreateBitmapImage(ClassIssuerMessage.HiddenString(240))
                };
                _importButton.Click += OnImportClick;
                aGroup.Items.Add(_importButton);
            }
            else if (tagString == ClassIssuerMessage.HiddenString(216))
            {
                _exportGroup = aGroup;

                _exportButton = new RibbonButton
                {
                    Label = ClassIssuerMessage.HiddenString(244),
                    LargeImageSource = bitmapImage
                };
                _exportButton.Click += OnExportClick;
                _exportButtonIndex = aGroup.Items.Add(_exportButton);
            }
        }

        // Graph construction
        public void BuildBrick(GraphNodeModel aNode)
        {
            // Handles only the three node tags this class creates. Nodes with other tags, or any
            // node before the workflow page is set, are left to other plugins. Each branch wraps
            // the model in its node class, adds the brick to the main graph, gives it the page's
            // context menu, and then calls BuildNode.
            if (_workflowPage == null || (aNode.NodeTag != ClassIssuerMessage.HiddenString(248) && aNode.NodeTag != ClassIssuerMessage.HiddenString(252) && aNode.NodeTag != ClassIssuerMessage.HiddenString(256)))
            {
                return;
            }

            if (aNode.NodeTag == ClassIssuerMessage.HiddenString(248))
            {
                var freNode = new FreGraphNode(_application, _workflowPage.projectViewModel,
                    _workflowPage.GenerateControlName,
                    _workflowPage.UpdateGraph, _workflowPage.SaveGraph, aNode);
                _workflowPage.AddNodeToMainGraph(freNode.brick);
                freNode.brick.ContextMenu = _workflowPage.AddContextMenu(freNode.brick);
                freNode.BuildNode();
            }
            else if (aNode.NodeTag == ClassIssuerMessage.HiddenString(252))
            {
                var thfNode = new ThfGraphNode(_application, _workflowPage.projectViewModel,
                    _workflowPage.GenerateControlName,
                    _workflowPage.UpdateGraph, _workflowPage.SaveGraph, aNode);
                _workflowPage.AddNodeToMainGraph(thfNode.brick);
                thfNode.brick.ContextMenu = _workflowPage.AddContextMenu(thfNode.brick);
                thfNode.BuildNode();
            }
            else if (aNode.NodeTag == ClassIssuerMessage.HiddenString(256))
            {
                var posNode = new PosGraphNode(_application, _workflowPage.projectViewModel,
                    _workflowPage.GenerateControlName,
                    _workflowPage.UpdateGraph, _workflowPage.SaveGraph, aNode);
                _workflowPage.AddNodeToMainGraph(posNode.brick);
                posNode.brick.ContextMenu = _workflowPage.AddContextMenu(posNode.brick);
                posNode.BuildNode();
            }
        }

        /// <summary>
        /// Copies the node's file, kept in NodeDatas[0], into aDirectory. Nothing is copied when
        /// the source is missing, for example a new node whose slot is still "", or when a file
        /// with that name is already in the target. An existing target is never overwritten.
        /// </summary>
        public void ExportBrickData(GraphNodeModel aNode, string aDirectory)
        {
            if (_workflowPage == null || (aNode.NodeTag != ClassIssuerMessage.HiddenString(248) && aNode.NodeTag != ClassIssuerMessage.HiddenString(252) && aNode.NodeTag != ClassIssuerMessage.HiddenString(256)))
            {
                return;
            }

            // Each add-node handler puts an empty string into slot 0, so index 0 exists for nodes
            // made here.
            var sourceFilename = aNode.NodeDatas[0];
            if (!File.Exists(sourceFilename))
            {
                return;
            }

            var fileName = Path.GetFileName(sourceFilename);
            var targetFilename = Path.Combine(aDirectory, fileName);
            if (!File.Exists(targetFilename))
            {
                File.Copy(sourceFilename, targetFilename);
            }
        }

        /// <summary>
        /// Reverse of ExportBrickData. If the stored path still exists, the node is left unchanged.
        /// </summary>
        public void ImportBrickData(GraphNodeModel aNode, string aDirectory)
        {
            if (_workflowPage == null || (aNode.NodeTag != ClassIssuerMessage.HiddenString(248) && aNode.NodeTag != ClassIssuerMessage.HiddenString(252) && aNode.NodeTag != ClassIssuerMessage.HiddenString(256)))
            {
                return;
            }

            // Imported files are placed one level above the import directory. The node path is
            // redirected to the file there, copied now or already present.
            var parentDirectory = Directory.GetParent(aDirectory).FullName;
            var originalFilename = aNode.NodeDatas[0];
            if (File.Exists(originalFilename))
            {
                return;
            }

            // Example: when NodeDatas[0] points to a missing file x.dat, the method looks for
            // aDirectory/x.dat, copies it to aDirectory's parent if no x.dat is there yet, and
            // then points the node at the parent copy. The path is rewritten only when the parent
            // copy exists, so a file absent in both places keeps the old path.
            var fileName = Path.GetFileName(originalFilename);
            var importedFilename = Path.Combine(aDirectory, fileName);
            var targetFilename = Path.Combine(parentDirectory, fileName);
            if (File.Exists(importedFilename) && !File.Exists(targetFilename))
            {
                File.Copy(importedFilename, targetFilename);
            }
            if (File.Exists(targetFilename))
                aNode.NodeDatas[0] = targetFilename;
        }

        // Connection handling
        public bool CheckConnectionCompatibility(object aSource, object aTarget)
        {
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(264)))
            {
                // The type test runs before the cast, so a source whose parent holds some other
                // object returns false instead of throwing.
                return _workflowPage.GetControlParent(aSource).SpecialTag is FreGraphNode && File.Exists(((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename());
            }
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(268)))
            {
                return _workflowPage.GetControlParent(aSource).SpecialTag is FreGraphNode && File.Exists(((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename());
            }
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(276)))
            {
                return _workflowPage.GetControlParent(aSource).SpecialTag is ThfGraphNode && File.Exists(((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename());
            }
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(268)))
            {
                return _workflowPage.GetControlParent(aSource).SpecialTag is ThfGraphNode && File.Exists(((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename());
            }
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(280)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(284)) && _workflowPage.GetControlParent(aTarget).SpecialTag is PosGraphNode)
            {
                // GetFilename(true) gives a name relative to the study directory; Path.Combine
                // turns it into the full path that is checked.
                var fileName = ((PosGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).GetFilename(true);
                return File.Exists(Path.Combine(_workflowPage.projectViewModel.GetCurrentStudyDirectory(), fileName));
            }
            return false;
        }

        /// <summary>
        /// Applies the effects of a new connection for each known connector pair. The source
        /// wrapper is marked connected and the target's title or input text is updated. When
        /// aIsLoading is false, the method also changes the study: it records the original input
        /// file, converts it, or copies the THF file. The result is false whatever branch ran.
        /// </summary>
        public bool OnNewConnection(object aSource, object aTarget, bool aIsLoading)
        {
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(264)))
            {
                var freFilename = ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((ConceptionGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle(ClassIssuerMessage.HiddenString(288) + Path.GetFileName(freFilename));
                // While a saved graph is being loaded only the display is rebuilt, so the study's
                // original file and the conversion are not redone for connections that already
                // existed.
                if (!aIsLoading)
                {
                    _workflowPage.projectViewModel.SetCurrentStudyOriginalFre(freFilename);
                    ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).ConvertFRE_To_MetaL();
                }
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(268)))
            {
                var freFilename = ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFreFilename();
                ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((PyGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetInputText(freFilename, ((Control)aTarget).Name);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(268)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(264)))
            {
                // This pair takes the output of a PyGraphNode connector, named by the source
                // control's Name, instead of a file node.
                var outputText = ((PyGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetOuputText(((Control)aSource).Name);
                ((ConceptionGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle(ClassIssuerMessage.HiddenString(288) + Path.GetFileName(outputText));
                if (!aIsLoading)
                {
                    // The output's extension chooses the action. HiddenString(148) records the
                    // file as the original input and converts it. HiddenString(292) calls the
                    // conversion with an empty path. Any other extension changes nothing in the
                    // study, but the code page below is still refreshed.
                    var extension = Path.GetExtension(outputText);
                    if (extension == ClassIssuerMessage.HiddenString(148))
                    {
                        _workflowPage.projectViewModel.SetCurrentStudyOriginalFre(outputText);
                        _workflowPage.projectViewModel.ConvertFreToMetal(outputText);
                    }
                    else if (extension == ClassIssuerMessage.HiddenString(292))
                    {
                        _workflowPage.projectViewModel.ConvertFreToMetal("");
                    }
                }
                ((ConceptionGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).UpdateCodePage();
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(276)))
            {
                var thfFilename = ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((ConceptionGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetThfTitle(thfFilename);
                // The THF file is copied into the study and recorded as its original THF, but only
                // for connections made while not loading.
                if (!aIsLoading)
                {
                    _workflowPage.projectViewModel.CopyTHFFile(thfFilename);
                    _workflowPage.projectViewModel.SetCurrentStudyOriginalThf(thfFilename);
                }
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(268)))
            {
                var thfFilename = ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetThfFilename();
                ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
                ((PyGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetInputText(thfFilename, ((Control)aTarget).Name);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(268)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(276)))
            {
                var outputText = ((PyGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetOuputText(((Control)aSource).Name);
                ((ConceptionGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).SetThfTitle(outputText);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(280)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(284)))
            {
                ((PosGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).Connected(true);
            }
            // Callers get false in every case, including pairs that matched none of the branches.
            return false;
        }

        /// <summary>
        /// Clears the connected flag on the node that owns the removed link. File and THF sources
        /// are matched on the source tag alone, whatever the target. The Pos pair needs both tags
        /// and updates the target node.
        /// </summary>
        public void OnRemoveConnection(object aSource, object aTarget)
        {
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)))
            {
                ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)))
            {
                ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(280)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(284)))
            {
                ((PosGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
            }
        }

        /// <summary>
        /// Until this runs, the click handlers and brick methods do nothing, because each of them
        /// checks _workflowPage for null first.
        /// </summary>
        public void SetProjectWorkflowPage(ProjectWorkflowPage aPage)
        {
            _workflowPage = aPage;
        }

        /// <summary>
        /// Like OnRemoveConnection but narrower: each case needs both tags. Only the case with
        /// source 260 and target 264 also clears the study's original input file by setting it to
        /// "".
        /// </summary>
        public void TargetDeconnected(object aSource, object aTarget)
        {
            if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(260)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(264)))
            {
                ((FreGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
                _workflowPage.projectViewModel.SetCurrentStudyOriginalFre("");
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(272)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(276)))
            {
                ((ThfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
            else if (_workflowPage.CheckControlTag(aSource, ClassIssuerMessage.HiddenString(280)) && _workflowPage.CheckControlTag(aTarget, ClassIssuerMessage.HiddenString(284)))
            {
                ((PosGraphNode)_workflowPage.GetControlParent(aTarget).SpecialTag).Connected(false);
            }
        }

        // Event handlers
        private void OnAddFreNodeClick(object sender, RoutedEventArgs e)
        {
            if (_workflowPage == null)
            {
                return;
            }

            // The new node starts at (100, 100) with one empty data slot, so NodeDatas[0] exists
            // for the brick methods. The graph is saved and then refreshed so the new model
            // appears on screen.
            _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(ClassIssuerMessage.HiddenString(248)), ClassIssuerMessage.HiddenString(248), 100, 100).NodeDatas.Add("");

            _workflowPage.SaveGraph();
            _workflowPage.UpdateGraph(false);
        }

        private void OnAddThfNodeClick(object sender, RoutedEventArgs e)
        {
            if (_workflowPage == null)
            {
                return;
            }

            _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(ClassIssuerMessage.HiddenString(252)), ClassIssuerMessage.HiddenString(252), 100, 100).NodeDatas.Add("");

            _workflowPage.SaveGraph();
            _workflowPage.UpdateGraph(false);
        }

        /// <summary>
        /// A Pos node is added only when the executable setting points to an existing file and the
        /// file HiddenString(296) is in the same directory. Otherwise a message explains which
        /// check failed and no node is created.
        /// </summary>
        private void OnAddPosNodeClick(object sender, RoutedEventArgs e)
        {
            if (_workflowPage == null)
            {
                return;
            }

            var settingsCtrl = _application.GetSettingsController();
            if (settingsCtrl == null)
            {
                return;
            }

            var executablePath = (string)settingsCtrl.GetSettingValue(ClassIssuerMessage.HiddenString(76), ClassIssuerMessage.HiddenString(84));
            if (string.IsNullOrEmpty(executablePath) || !File.Exists(executablePath))
            {
                MessageBox.Show(ClassIssuerMessage.HiddenString(304));
                return;
            }

            var executableDirectory = Path.GetDirectoryName(executablePath);
            if (!File.Exists(Path.Combine(executableDirectory, ClassIssuerMessage.HiddenString(296))))
            {
                MessageBox.Show(ClassIssuerMessage.HiddenString(300) + executableDirectory);
                return;
            }

            // Unlike the other two node types, Pos nodes get two empty data slots.
            var posNode = _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(ClassIssuerMessage.HiddenString(256)), ClassIssuerMessage.HiddenString(256), 100, 100);
            posNode.NodeDatas.Add("");
            posNode.NodeDatas.Add("");

            _workflowPage.SaveGraph();
            _workflowPage.UpdateGraph(false);
        }

        /// <summary>
        /// Asks for an input file and scans its lines. If any line starts with HiddenString(312),
        /// it asks for a second (THF) file in the same folder. Cancelling the first dialog stops
        /// the import; cancelling the second imports the input file alone.
        /// </summary>
        private void OnImportClick(object sender, RoutedEventArgs e)
        {
            if (_workflowPage == null)
            {
                return;
            }

            var freFilename = "";
            var thfFilename = "";
            var needsThf = false;

            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = string.Format(ClassIssuerMessage.HiddenString(0), ClassIssuerMessage.HiddenString(308));
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                freFilename = dialog.FileName;
                // The file is read with the encoding named by HiddenString(24), and the scan stops
                // at the first matching line.
                foreach (var line in File.ReadAllLines(freFilename, System.Text.Encoding.GetEncoding(ClassIssuerMessage.HiddenString(24))).ToList())
                {
                    if (line.StartsWith(ClassIssuerMessage.HiddenString(312)))
                    {
                        needsThf = true;
                        break;
                    }
                }

                if (needsThf)
                {
                    // The same dialog object is reused, so its previous FileName is cleared before
                    // it opens again.
                    dialog.FileName = "";
                    dialog.Filter = string.Format(ClassIssuerMessage.HiddenString(0), ClassIssuerMessage.HiddenString(316));
                    dialog.InitialDirectory = Path.GetDirectoryName(freFilename);
                    if (dialog.ShowDialog().GetValueOrDefault())
                    {
                        thfFilename = dialog.FileName;
                    }
                }
            }

            if (freFilename != "")
            {
                ImportFiles(freFilename, thfFilename);
            }
        }

        /// <summary>
        /// Builds a ready-to-run graph from the input file, and optionally a THF file. It moves the
        /// conception and solver nodes to fixed places around the graph center, renames the study
        /// after the input file, replaces the conception node's incoming connections with new file
        /// nodes, links the conception node to the solver, and selects this solver.
        /// </summary>
        private void ImportFiles(string aFreFilename, string aThfFilename)
        {
            // After the reset, the conception node sits 150 units left of the center and the
            // solver node 350 units right, both at y = 100. The file nodes go at x = 100, with y =
            // 200 for the input node and y = 350 for the THF node.
            _workflowPage.ResetGraphZoomAndViewport();
            ((RadDiagramItem)_workflowPage.conceptionGraphNode.conceptionNode).Position = new Point(_workflowPage.GraphCenter.X - 150, 100);
            ((BaseGraphNode)_workflowPage.conceptionGraphNode).SetNewPosition();
            ((RadDiagramItem)_workflowPage.solverGraphNode.solverNode).Position = new Point(_workflowPage.GraphCenter.X + 350, 100);
            ((BaseGraphNode)_workflowPage.solverGraphNode).SetNewPosition();

            // Example: importing a file named Line12 with any extension renames the current study
            // to "Line12" and gives the page the same title.
            var studyName = Path.GetFileNameWithoutExtension(aFreFilename);
            _workflowPage.projectViewModel.RenameCurrentStudy(studyName);
            _workflowPage.currentPage?.SetTitle(studyName);

            // Removes whatever is already linked to the conception node's connectors 324 and 328
            // before new links are made to them.
            _workflowPage.graphViewModel.DeleteGraphConnection(ClassIssuerMessage.HiddenString(320), ClassIssuerMessage.HiddenString(324));
            _workflowPage.graphViewModel.DeleteGraphConnection(ClassIssuerMessage.HiddenString(320), ClassIssuerMessage.HiddenString(328));

            var freNodeModel = _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(ClassIssuerMessage.HiddenString(248)), ClassIssuerMessage.HiddenString(248), 100, 200);
            freNodeModel.NodeDatas.Add("");
            // The graph is saved and refreshed before FindNodeByName, and a null lookup result
            // just skips handing the file to the node.
            _workflowPage.SaveGraph();
            _workflowPage.UpdateGraph(false);

            var freNode = _workflowPage.FindNodeByName(freNodeModel.NodeName);
            if (freNode != null)
            {
                ((FreGraphNode)((GraphNode)freNode).SpecialTag).FreFileChanged(aFreFilename);
            }

            GraphNodeModel thfNodeModel = null;
            if (aThfFilename != "")
            {
                thfNodeModel = _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(ClassIssuerMessage.HiddenString(252)), ClassIssuerMessage.HiddenString(252), 100, 350);
                thfNodeModel.NodeDatas.Add("");
                _workflowPage.SaveGraph();
                _workflowPage.UpdateGraph(false);

                var thfNode = _workflowPage.FindNodeByName(thfNodeModel.NodeName);
                if (thfNode != null)
                {
                    ((ThfGraphNode)((GraphNode)thfNode).SpecialTag).ThfFileChanged(aThfFilename);
                }
            }

            // Links the new input node's connector 332 to the conception node's connector 324.
            // Each CreateConnection runs only if both controls are found.
            var source = _workflowPage.FindControlByName(freNodeModel.NodeName, ClassIssuerMessage.HiddenString(332));
            var target = _workflowPage.FindControlByName(ClassIssuerMessage.HiddenString(320), ClassIssuerMessage.HiddenString(324));
            if (source != null && target != null)
            {
                _workflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Down), new ConnectionEventArgs(target, ConnectorType.Left), false);
            }

            if (aThfFilename != "")
            {
                source = _workflowPage.FindControlByName(thfNodeModel.NodeName, ClassIssuerMessage.HiddenString(336));
                target = _workflowPage.FindControlByName(ClassIssuerMessage.HiddenString(320), ClassIssuerMessage.HiddenString(328));
                if (source != null && target != null)
                {
                    _workflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Down), new ConnectionEventArgs(target, ConnectorType.Left), false);
                }
            }

            // Connector 324 on node 320 is the target of the input-file link above and also the
            // source of the link to the solver node (340, connector 344).
            source = _workflowPage.FindControlByName(ClassIssuerMessage.HiddenString(320), ClassIssuerMessage.HiddenString(324));
            target = _workflowPage.FindControlByName(ClassIssuerMessage.HiddenString(340), ClassIssuerMessage.HiddenString(344));
            if (source != null && target != null)
            {
                _workflowPage.GetMainGraph().CreateConnection(new ConnectionEventArgs(source, ConnectorType.Down), new ConnectionEventArgs(target, ConnectorType.Left), false);
            }

            // Selecting by HiddenString(140), the same name GetSolverName returns, makes the
            // solver node choose this plugin's solver.
            var solverNode = _workflowPage.FindNodeByName(ClassIssuerMessage.HiddenString(340));
            if (solverNode != null)
            {
                ((SolverGraphNode)((GraphNode)solverNode).SpecialTag).TryToSelectSolver(ClassIssuerMessage.HiddenString(140));
            }

            _workflowPage.SaveGraph();
            _workflowPage.UpdateGraph(false);
            _workflowPage.Update(false);
        }

        /// <summary>
        /// Copies the current study's input file to a place chosen in a save dialog, overwriting
        /// any file there. The file is looked up by study name plus HiddenString(148), then by the
        /// fixed name HiddenString(152). If neither exists, nothing is shown.
        /// </summary>
        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            var studyDirectory = _workflowPage.projectViewModel.GetCurrentStudyDirectory();
            var studyName = _workflowPage.projectViewModel.GetCurrentStudyName();
            var freFilename = Path.Combine(studyDirectory, studyName + ClassIssuerMessage.HiddenString(148));
            if (!File.Exists(freFilename))
            {
                freFilename = Path.Combine(studyDirectory, ClassIssuerMessage.HiddenString(152));
                if (!File.Exists(freFilename))
                {
                    return;
                }
            }

            if (_application == null)
            {
                return;
            }

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = ClassIssuerMessage.HiddenString(368);
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The suggested file name is the project name, the HiddenString(372) separator, and
            // the study name.
            dialog.FileName = _workflowPage.projectViewModel.GetCurrentProjectName() + ClassIssuerMessage.HiddenString(372) + _workflowPage.projectViewModel.GetCurrentStudyName();
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                File.Copy(freFilename, dialog.FileName, true);
            }
        }

        /// <summary>
        /// Registers the HiddenString(148) extension with the host as importable, so the host can
        /// offer such files for import.
        /// </summary>
        public void ApplicationStarted()
        {
            _application.AddImportableExtension(ClassIssuerMessage.HiddenString(148), ClassIssuerMessage.HiddenString(348), ClassIssuerMessage.HiddenString(352));
        }

        /// <summary>
        /// Sets up a study from files in aDirectory. Nothing happens unless the input file (study
        /// name plus HiddenString(148)) exists. The THF file (study name plus HiddenString(356)) is
        /// optional and becomes "" when missing. After ImportFiles, any matching result files are
        /// gathered into a result folder.
        /// </summary>
        public void DistantStudyCreated(string aStudyName, string aDirectory)
        {
            var freFilename = Path.Combine(aDirectory, aStudyName + ClassIssuerMessage.HiddenString(148));
            if (!File.Exists(freFilename))
            {
                return;
            }

            var thfFilename = Path.Combine(aDirectory, aStudyName + ClassIssuerMessage.HiddenString(356));
            if (!File.Exists(thfFilename))
            {
                thfFilename = "";
            }

            ImportFiles(freFilename, thfFilename);

            // Example: for study S1 the folder is aDirectory / (HiddenString(360) + "S1" +
            // HiddenString(360)) / "S1". If that folder is missing, the import stands without
            // copying results.
            var resultDirectory = Path.Combine(Path.Combine(aDirectory, ClassIssuerMessage.HiddenString(360) + aStudyName + ClassIssuerMessage.HiddenString(360)), aStudyName);
            if (!Directory.Exists(resultDirectory))
            {
                return;
            }

            // Only files whose names match the study name followed by HiddenString(364) are
            // gathered.
            var searchPattern = aStudyName + ClassIssuerMessage.HiddenString(364);
            // The search recurses through aDirectory, so files already under resultDirectory can
            // match. Those are left in place rather than copied onto themselves.
            var files = Directory.GetFiles(aDirectory, searchPattern, SearchOption.AllDirectories).ToList();

            foreach (var file in files)
            {
                var extension = Path.GetExtension(file);
                // Input and THF files are skipped. Every other match is copied into the result
                // folder, overwriting any file there.
                if (extension == ClassIssuerMessage.HiddenString(148) || extension == ClassIssuerMessage.HiddenString(356))
                {
                    continue;
                }

                var targetFilename = Path.Combine(resultDirectory, Path.GetFileName(file));
                if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(targetFilename), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(file, targetFilename, true);
                }
                // Every gathered file, copied or already in place, gets the current time as its
                // write time. GetSolution only opens a result file that is newer than the input
                // file it finds.
                File.SetLastWriteTime(targetFilename, DateTime.Now);
            }
        }
    }
}
