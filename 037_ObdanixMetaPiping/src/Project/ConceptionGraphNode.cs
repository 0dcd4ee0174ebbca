/*
 * Builds and maintains a graph node for the project's current study: shapes for the process, the
 * response, the structure and a preview frame, plus a client shape for studies of type
 * ObdanixModule.None. The constructor creates the node and its study menu page, BuildNode adds the
 * shapes, and OnInitializeObject fills in each shape's caption and connector visibility as the
 * graph initializes it. Link edits change the current study's Links or StructureLinks list,
 * autosave the project, raise the link-changed notification and redraw the captions through
 * RefreshLinks. SetNewPosition writes the node position back to the node model, and the preview
 * frame shows values read from the project and the study directory.
 */
using Obdanix.MetaPiping.Project.Mappers;
using Obdanix.Graph.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.States;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// ConceptionGraphNode
    /// </summary>
    public class ConceptionGraphNode : BaseGraphNode
    {
        private IObdanixApplication _application;
        private ProjectViewModel _project;
        /// <summary>
        /// Called with the node name and a shape key to produce each shape's Name in BuildNode.
        /// </summary>
        private Func<string, string, string> _buildName;
        /// <summary>
        /// Invoked by SetNewPosition after the new position has been written into _nodeModel.
        /// </summary>
        private Action _positionChanged;
        /// <summary>
        /// Source of the node's name and starting position, and target of SetNewPosition.
        /// </summary>
        private GraphNodeModel _nodeModel;
        /// <summary>
        /// Graph node that owns every shape built below; its SpecialTag points back to this object.
        /// </summary>
        public GraphNode conceptionNode;
        private GraphNodeText _conceptionText;
        private GraphNodeText _responseText;
        private GraphNodeText _structureText;
        private GraphNodeText _clientText;
        private GraphNodeFrame _previewFrame;
        /// <summary>
        /// Page hosted inside _previewFrame; it shows the preview image, the code and edition,
        /// gravity, plant, engineer and the Edit button.
        /// </summary>
        private Graph_StudyMenu_Page _studyMenuPage;

        /// <summary>
        /// Each property reads RepositoryInitializer again on every access; the results serve below
        /// as captions, tags, name keys, file names and translation keys.
        /// </summary>
        private static string ConceptionTag => RepositoryInitializer.HiddenString(144);
        private static string ResultSuffix => RepositoryInitializer.HiddenString(148);
        private static string DefaultResultName => RepositoryInitializer.HiddenString(152);
        private static string DefaultDesignName => RepositoryInitializer.HiddenString(172);
        private static string DesignName => RepositoryInitializer.HiddenString(176);
        private static string StructureName => RepositoryInitializer.HiddenString(224);
        private static string ClientName => RepositoryInitializer.HiddenString(232);
        private static string ProcessName => RepositoryInitializer.HiddenString(648);
        private static string ResponseCaption => RepositoryInitializer.HiddenString(652);
        private static string PipingCodeName => RepositoryInitializer.HiddenString(656);
        private static string PreviewStudyName => RepositoryInitializer.HiddenString(660);
        private static string ConceptionName => RepositoryInitializer.HiddenString(664);
        private static string HydraulicResponseName => RepositoryInitializer.HiddenString(668);
        private static string EmptyStructure => RepositoryInitializer.HiddenString(672);
        private static string SingleStructure => RepositoryInitializer.HiddenString(676);
        private static string MultipleStructure => RepositoryInitializer.HiddenString(680);
        private static string StudyClientUnspecified => RepositoryInitializer.HiddenString(684);
        private static string SingleClient => RepositoryInitializer.HiddenString(688);
        private static string MultipleClient => RepositoryInitializer.HiddenString(692);
        private static string PreviewName => RepositoryInitializer.HiddenString(696);
        private static string specProjectConceptionVariable2Text => RepositoryInitializer.HiddenString(700);
        private static string specProjectConceptionVariable1Text => RepositoryInitializer.HiddenString(704);
        private static string specSolverProblem05Text => RepositoryInitializer.HiddenString(708);
        private static string specSolverProblem06Text => RepositoryInitializer.HiddenString(712);
        private static string specSolverProblem07Text => RepositoryInitializer.HiddenString(716);
        private static string PipingRibbonTab => RepositoryInitializer.HiddenString(720);
        private static string StructureRibbonTab => RepositoryInitializer.HiddenString(724);
        private static string specProjectWriter5Text => RepositoryInitializer.HiddenString(728);

        /// <summary>
        /// Only the node and the menu page are created here; the shape fields stay null until
        /// BuildNode runs, so RefreshLinks and the title setters depend on BuildNode having run
        /// first.
        /// </summary>
        public ConceptionGraphNode(IObdanixApplication aApplication, ProjectViewModel aProject, Func<string, string, string> aBuildName,
            Action aPositionChanged, GraphNodeModel aNodeModel)
        {
            _application = aApplication;
            _project = aProject;
            _buildName = aBuildName;
            _positionChanged = aPositionChanged;
            _nodeModel = aNodeModel;
            conceptionNode = new GraphNode();
            conceptionNode.Name = _nodeModel.NodeName;
            conceptionNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            conceptionNode.Position = new Point(_nodeModel.NodeX, _nodeModel.NodeY - 36);
            _studyMenuPage = new Graph_StudyMenu_Page();
            // With this handler attached, the page's edit click runs EditStudyClick.
            _studyMenuPage.OnEditClick += EditStudyClick;
        }

        /// <summary>
        /// Each shape gets a caption, a Tag and a Name made by _buildName from the node name and a
        /// key; the structure, client and preview shapes use the same string for caption and tag.
        /// </summary>
        public void BuildNode()
        {
            _conceptionText = new GraphNodeText(ProcessName, conceptionNode);
            _conceptionText.Tag = ConceptionTag;
            _conceptionText.Name = _buildName(conceptionNode.Name, ProcessName);
            conceptionNode.AddShape(_conceptionText);
            _responseText = new GraphNodeText(ResponseCaption, conceptionNode);
            _responseText.Tag = PipingCodeName;
            _responseText.Name = _buildName(conceptionNode.Name, PipingCodeName);
            conceptionNode.AddShape(_responseText);
            _structureText = new GraphNodeText(StructureName, conceptionNode);
            _structureText.Tag = StructureName;
            _structureText.Name = _buildName(conceptionNode.Name, StructureName);
            conceptionNode.AddShape(_structureText);
            // The client shape is built only for studies of type ObdanixModule.None. Other code
            // tells whether it exists by checking _clientText for null.
            if (_project.GetStudy(_project.GetCurrentStudyName()).Type == ObdanixModule.None)
            {
                _clientText = new GraphNodeText(ClientName, conceptionNode);
                _clientText.Tag = ClientName;
                _clientText.Name = _buildName(conceptionNode.Name, ClientName);
                conceptionNode.AddShape(_clientText);
            }
            _previewFrame = new GraphNodeFrame(PreviewStudyName, conceptionNode);
            _previewFrame.Tag = PreviewStudyName;
            _previewFrame.Name = _buildName(conceptionNode.Name, PreviewStudyName);
            // The preview frame hosts the study menu page at a size of 280 by 300.
            _previewFrame.SetPage(_studyMenuPage, 280d, 300d);
            conceptionNode.AddShape(_previewFrame);
        }

        /// <summary>
        /// Dispatches on the object being initialized: each matching branch returns, so one call
        /// sets up one shape, and an object matching no field is ignored.
        /// </summary>
        public override void OnInitializeObject(object source)
        {
            if (source == _structureText)
            {
                // RefreshLinks sets the structure caption from the link count, and the client
                // caption too when that shape exists.
                RefreshLinks();
                _structureText.SetRightConnectorVisibility(false);
                return;
            }
            if(source == _conceptionText)
            {
                _conceptionText.Title.Text = ConceptionName;
                return;
            }
            if(source == conceptionNode)
            {
                conceptionNode.SetHeader(_project.GetCurrentStudyName());
                return;
            }
            // Reached only when the client shape was built, that is, for studies of type
            // ObdanixModule.None.
            if (source == _clientText)
            {
                // Running RefreshLinks again here gives the client shape its caption from the
                // StructureLinks count once that shape is initialized.
                RefreshLinks();
                _structureText.SetRightConnectorVisibility(false);
                return;
            }
            if (source == _responseText)
            {
                _responseText.Title.Text = HydraulicResponseName;
                _responseText.SetRightConnectorVisibility(false);
                return;
            }
            if (source == _previewFrame)
            {
                // The preview frame takes no links, so both of its connectors are hidden before
                // its page is filled.
                _previewFrame.SetLeftConnectorVisibility(false);
                _previewFrame.SetRightConnectorVisibility(false);
                UpdateStudyPreview();
            }
        }

        /// <summary>
        /// Overwrites the caption set during initialization; _conceptionText must already exist, so
        /// BuildNode has to run first.
        /// </summary>
        public void SetConceptionTitle(string value)
        {
            _conceptionText.Title.Text = value;
        }

        /// <summary>
        /// Same as SetConceptionTitle but for the response shape, which OnInitializeObject also
        /// captions.
        /// </summary>
        public void SetThfTitle(string value)
        {
            _responseText.Title.Text = value;
        }

        /// <summary>
        /// Returns false when the ID is already in Links or in StructureLinks, or when it is 0; for
        /// example with Links {3} and StructureLinks {5}, IDs 3, 5 and 0 give false and 7 gives
        /// true.
        /// </summary>
        public bool CanAddStudyID(int aStudyID)
        {
            StudyModel model = _project.GetStudy(_project.GetCurrentStudyName());

            // ref loop.
            if (model.Links.Contains(aStudyID))
            {
                return false;
            }
            if (model.StructureLinks.Contains(aStudyID))
            {
                return false;
            }
            return (aStudyID != 0);
        }

        /// <summary>
        /// Runs the same two list checks in the other order plus the 0 check, so for any ID it
        /// answers as CanAddStudyID does.
        /// </summary>
        public bool CanAddStructureStudyID(int aStudyID)
        {
            StudyModel model = _project.GetStudy(_project.GetCurrentStudyName());

            // ref loop.
            if (model.StructureLinks.Contains(aStudyID))
            {
                return false;
            }
            if (model.Links.Contains(aStudyID))
            {
                return false;
            }
            return (aStudyID != 0);
        }

        /// <summary>
        /// A duplicate ID skips the save and notification and only redraws the captions. Only Links
        /// is checked here, not StructureLinks or the 0 case that CanAddStudyID rejects.
        /// </summary>
        public void AddStudyID(int aStudyID)
        {
            StudyModel model = _project.GetStudy(_project.GetCurrentStudyName());

            if (model.Links.Contains(aStudyID))
            {
                RefreshLinks();
                return;
            }
            model.Links.Add(aStudyID);
            _project.AutoSave();
            _project.CallStudyLinkChanged();
            RefreshLinks();
        }

        /// <summary>
        /// Replaces the whole StructureLinks list with a copy of the argument, so later changes to
        /// the caller's list leave the model alone; duplicates in the input are kept, and the save
        /// and notification run even when nothing changed.
        /// </summary>
        public void AddStructureStudyIDs(List<int> aStudyIDs)
        {
            _project.GetStudy(_project.GetCurrentStudyName()).StructureLinks = new List<int>(aStudyIDs);
            _project.AutoSave();
            _project.CallStudyLinkChanged();
            RefreshLinks();
        }

        /// <summary>
        /// An ID that is not in Links only redraws the captions; otherwise List.Remove drops its
        /// first occurrence before saving and notifying.
        /// </summary>
        public void RemoveStudyID(int aStudyID)
        {
            StudyModel model = _project.GetStudy(_project.GetCurrentStudyName());

            if (!model.Links.Contains(aStudyID))
            {
                RefreshLinks();
                return;
            }
            model.Links.Remove(aStudyID);
            _project.AutoSave();
            _project.CallStudyLinkChanged();
            RefreshLinks();
        }

        /// <summary>
        /// Saves and notifies only when the ID was present, but redraws the captions in either
        /// case.
        /// </summary>
        public void RemoveStructureStudyID(int aStudyID)
        {
            StudyModel model = _project.GetStudy(_project.GetCurrentStudyName());

            if (model.StructureLinks.Contains(aStudyID))
            {
                model.StructureLinks.Remove(aStudyID);
                _project.AutoSave();
                _project.CallStudyLinkChanged();
            }
            RefreshLinks();
        }

        /// <summary>
        /// Clears the list in place, then saves and notifies even when it was already empty.
        /// </summary>
        public void RemoveStructureStudyIDs()
        {
            _project.GetStudy(_project.GetCurrentStudyName()).StructureLinks.Clear();
            _project.AutoSave();
            _project.CallStudyLinkChanged();
            RefreshLinks();
        }

        /// <summary>
        /// Drops linked IDs whose study no longer resolves through GetStudy, then picks the
        /// structure caption by the remaining count, and does the same for StructureLinks and the
        /// client caption when the client shape exists.
        /// </summary>
        private void RefreshLinks()
        {
            var model = _project.GetStudy(_project.GetCurrentStudyName());
            // Loops over a copy because RemoveStudyID removes from model.Links. Each removal also
            // saves, notifies and reenters RefreshLinks, which checks what is left; for Links {4,
            // 9} where study 9 is gone, 9 is removed and the caption becomes the single-structure
            // text.
            foreach (int studyID in new List<int>(model.Links))
            {
                if (_project.GetStudy(studyID) != null)
                {
                    continue;
                }
                RemoveStudyID(studyID);
            }
            // define if study has child.
            var count = model.Links.Count;
            // Count 0 selects the empty text, 1 the single text and any larger count, such as 2,
            // the multiple text, each passed through GetTranslated.
            if (count == 0)
            {
                _structureText.Title.Text = _application.GetTranslated(EmptyStructure);
            }
            else if (count == 1)
            {
                _structureText.Title.Text = _application.GetTranslated(SingleStructure);
            }
            else
            {
                _structureText.Title.Text = _application.GetTranslated(MultipleStructure);
            }

            // _clientText exists only for studies of type ObdanixModule.None, so other study
            // types stop after the structure caption.
            if (_clientText == null)
            {
                return;
            }

            // Copied for the same reason as Links above: RemoveStructureStudyID removes from
            // model.StructureLinks and reenters RefreshLinks.
            var structureLinks = new List<int>(model.StructureLinks);
            foreach (int studyID in structureLinks)
            {
                if (_project.GetStudy(studyID) != null)
                {
                    continue;
                }
                RemoveStructureStudyID(studyID);
            }
            count = model.StructureLinks.Count;
            // Same three-way choice as for Links: 0 gives the unspecified-client text, 1 the
            // single-client text and more the multiple-client text.
            if (count == 0)
            {
                _clientText.Title.Text = _application.GetTranslated(StudyClientUnspecified);
            }
            else if (count == 1)
            {
                _clientText.Title.Text = _application.GetTranslated(SingleClient);
            }
            else
            {
                _clientText.Title.Text = _application.GetTranslated(MultipleClient);
            }
        }

        /// <summary>
        /// Reverses the constructor's offset: a shown position of (50, 100) is stored as (50, 136),
        /// which the constructor turns back into Y 100 on the next load.
        /// </summary>
        public override void SetNewPosition()
        {
            _nodeModel.NodeX = conceptionNode.Position.X;
            _nodeModel.NodeY = conceptionNode.Position.Y + 36d;
            _positionChanged();
        }

        /// <summary>
        /// Looks for a design file named after the study and falls back to DefaultDesignName in the
        /// same directory, and does the same for the result file with ResultSuffix and
        /// DefaultResultName; with no project it does nothing.
        /// </summary>
        public void UpdateCodePage()
        {
            string directory;
            string studyName;
            if (_project != null)
            {
                char code;
                int edition;
                int units;
                int gravity;
                string plant;
                string engineer;
                directory = _project.GetCurrentStudyDirectory();
                studyName = _project.GetCurrentStudyName();
                string path = Path.Combine(directory, studyName + DesignName);
                if (!File.Exists(path))
                {
                    path = Path.Combine(directory, DefaultDesignName);
                }
                string resultPath = Path.Combine(directory, studyName + ResultSuffix);
                if (!File.Exists(resultPath))
                {
                    resultPath = Path.Combine(directory, DefaultResultName);
                }
                // The design file's properties are copied into the current study only when a
                // design file exists and neither result file does; for example, a study-named
                // design file with no result files copies all six values, while any existing
                // result file leaves the study unchanged.
                if (File.Exists(path) && !File.Exists(resultPath))
                {
                    FreConverter.GetFreProperties(path, out code, out edition, out units, out gravity, out plant, out engineer);
                    _project.SetCurrentStudyGravity(gravity);
                    _project.SetCurrentStudyUnities(units);
                    _project.SetCurrentStudyCode(code);
                    _project.SetCurrentStudyEdition(edition);
                    _project.SetCurrentStudyPlant(plant);
                    _project.SetCurrentStudyEngineer(engineer);
                }
            }
        }

        /// <summary>
        /// Fills the study menu page from the current study: a preview image from a fixed file name
        /// in the study directory, then code, edition, gravity, plant and engineer.
        /// </summary>
        public void UpdateStudyPreview()
        {
            var previewFile = Path.Combine(_project.GetCurrentStudyDirectory(), PreviewName);
            if (File.Exists(previewFile))
            {
                _studyMenuPage.SetPreview(previewFile);
            }
            else
            {
                // An empty path is passed when the preview file is missing.
                _studyMenuPage.SetPreview("");
            }
            // Clearing both fields first means they stay blank when the code is a space, is not
            // found in the table, or has no matching edition.
            _studyMenuPage.Code.Text = "";
            _studyMenuPage.Edition.Text = "";
            char code = _project.GetCurrentStudyCode();
            // A code of ' ' skips the table lookup entirely.
            if (code != ' ')
            {
                CodeEditionsDef definition;
                // Piping studies, type ObdanixModule.None, look up their code in the piping
                // table. Every other type looks it up in the structure table.
                if (_project.GetCurrentStudyType() == ObdanixModule.None)
                {
                    definition = PipingCode.Defs.Find(x => x.Code == code);
                }
                else
                {
                    definition = StructureCode.Defs.Find(x => x.Code == code);
                }
                if (definition != null)
                {
                    _studyMenuPage.Code.Text = definition.Name;
                    var edition = _project.GetCurrentStudyEdition();
                    // Edition text is set only when the definition's Editions dictionary has a key
                    // equal to the study's edition.
                    if (definition.Editions.TryGetValue(edition, out var str))
                    {
                        _studyMenuPage.Edition.Text = str;
                    }
                }
            }
            // Any non-zero gravity value selects specProjectConceptionVariable2Text, and zero
            // selects specProjectConceptionVariable1Text.
            _studyMenuPage.Gravity.Text = (_project.GetCurrentStudyGravity() != 0) ?
                specProjectConceptionVariable2Text : specProjectConceptionVariable1Text;
            _studyMenuPage.Plant.Text = _project.GetCurrentStudyPlant();
            _studyMenuPage.Engineer.Text = _project.GetCurrentStudyEngineer();
        }

        /// <summary>
        /// Resets the three status texts and enables Edit, then stops when there is no project or
        /// the solver name is empty; otherwise it checks the first registered solver whose name
        /// matches.
        /// </summary>
        private void RefreshSolverStatus()
        {
            string solverName;
            char code;
            int edition;
            _studyMenuPage.Text1.Text = "";
            _studyMenuPage.Text2.Text = "";
            _studyMenuPage.Text3.Text = "";
            _studyMenuPage.Edit.IsEnabled = true;
            if (_project == null)
            {
                return;
            }
            solverName = _project.GetCurrentStudySolverName();
            code = _project.GetCurrentStudyCode();
            edition = _project.GetCurrentStudyEdition();
            if (solverName == "")
            {
                return;
            }
            // Enumerates the plugins that implement IObdanixSolver through the application's
            // plugin registry; when no solver name matches, the texts stay empty and Edit stays
            // enabled.
            foreach (IObdanixSolver solver in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
            {
                if (solver.GetSolverName() != solverName)
                {
                    continue;
                }
                // The matching solver is expected to implement IObdanixPipingCodeObserver. The
                // cast yields null when it does not.
                var observer = solver as IObdanixPipingCodeObserver;
                // An unsupported code shows the solver name with the problem 05 and 07 texts and
                // disables Edit.
                if (!observer.GetSupportedPipingCodes().Contains(code))
                {
                    _studyMenuPage.Text1.Text = solverName + specSolverProblem05Text;
                    _studyMenuPage.Text2.Text = specSolverProblem07Text;
                    _studyMenuPage.Edit.IsEnabled = false;
                    return;
                }
                // When both code and edition are supported the defaults set above stand; a
                // supported code with an unsupported edition shows the problem 05 and 06 texts and
                // disables Edit.
                if (observer.GetSupportedPipingCodeEditions(code).Contains(edition))
                {
                    return;
                }
                _studyMenuPage.Text1.Text = solverName + specSolverProblem05Text;
                _studyMenuPage.Text2.Text = specSolverProblem06Text;
                _studyMenuPage.Edit.IsEnabled = false;
                return;
            }
        }

        /// <summary>
        /// When the application cannot use the module of the current study type, a translated
        /// message is shown and nothing else happens.
        /// </summary>
        public void EditStudyClick()
        {
            if (!_application.CanUseModule(_project.GetCurrentStudyType()))
            {
                MessageBox.Show(_application.GetTranslated(specProjectWriter5Text));
                return;
            }

            // Edit is disabled while EditMetal runs and the ribbon tab is switched, then enabled
            // again.
            _studyMenuPage.Edit.IsEnabled = false;
            _project.EditMetal();
            // Piping studies, type ObdanixModule.None, switch to the piping tab. All other types
            // switch to the structure tab.
            var tabName = (_project.GetCurrentStudyType() != ObdanixModule.None)
                ? _application.GetTranslated(StructureRibbonTab)
                : _application.GetTranslated(PipingRibbonTab);
            (_application as IObdanixRibbonObservable).SetCurrentRibbonTab(tabName);
            _studyMenuPage.Edit.IsEnabled = true;
        }
    }
}
