/*
 * Connects the host application to the structure module: the constructor creates the setting and
 * database pages and five view models, and each host setter forwards the application or a
 * controller to the objects that use it. It builds the structure ribbon tab and a structure-brick
 * button in the DXF ribbon group, imports spreadsheet rows into material, section and fastener
 * libraries under the data directory, and manages "Structure_Brick" workflow nodes and their BST
 * connections. m_IsStructureTabActive, set in RibbonTabChange, gates selection, overlay, model and
 * command notifications. Several members depend on earlier calls: AddRibbonControlToGroup and
 * SetDrawController before ProjectChanged, AddRibbonTabToRibbon before AddControlsToRibbonTab and
 * RibbonTabChange, and AddControlsToRibbonTab before TranslateAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Microsoft.Win32;

using Obdanix.Helper;
using Obdanix.Controls;
using Obdanix.Engine3D;
using Obdanix.SDK;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Specification;


namespace Obdanix.MetaStructure.Core {
    /// <summary>
    /// Plugin entry point for the structure module. The host calls the setter methods below
    /// (application, command, selection, draw, specification, layer, left-up frame, conception
    /// page) to hand over its controllers, and this class passes each one on to the view models
    /// that need it.
    /// </summary>
    public class StructurePlugin : IObdanixPlugin

        , IObdanixTranslatable
        , IObdanixStartApplicationObserver
        , IObdanixSettingItemObserver

        , IObdanixDatabaseObserver
        , IObdanixProjectModelObserver
        , IObdanixProjectRibbonPlugable
        , IObdanixRibbonObserver
        , IObdanixCommandObserver
        , IObdanixSelectionObserver
        , IObdanixLeftUpFramePlugable
        , IObdanixConceptionPagePlugable
        , IObdanixDrawObserver

        , IObdanixOverlayDrawable
        , IObdanixSpecificationObserver
        , IObdanixLayerObserver

        , IObdanixEngine3DMouseDownObserver
        , IObdanixTabControlPlugable
        , IObdanixModelObserver
    {
        /// <summary>
        /// Set by SetApplication; translation, settings, the data directory and the page and ribbon
        /// services all come from it, so members that use those services expect SetApplication to
        /// have run.
        /// </summary>
        private IObdanixApplication m_Application;
        private SpecificationViewModel m_SpecificationViewModel;
        private CreationViewModel m_CreationViewModel;
        private ViewViewModel m_ViewViewModel;
        private ModificationViewModel m_ModificationViewModel;
        private PythonViewModel m_PythonViewModel;
        /// <summary>
        /// Created in SetLeftUpFrame and shared with the creation, modification and Python view
        /// models; RibbonTabChange calls UnselectButton on it when the structure tab is left.
        /// </summary>
        private RibbonPageController m_RibbonPageController;
        private CommandController m_CommandController;
        private DrawController m_DrawController;
        /// <summary>
        /// Last project passed to ProjectChanged; it is null until then, which RibbonTabChange
        /// checks before reading its current study.
        /// </summary>
        private ProjectModel m_CurrentProject;
        private StructureSettingPage m_SettingPage;
        private BeamDatabasePage m_BeamDatabasePage;
        private FastenerDatabasePage m_FastenerDatabasePage;
        private BoltDatabasePage m_BoltDatabasePage;
        private ProjectWorkflowPage m_WorkflowPage;
        private ConceptionPage m_ConceptionPage;
        /// <summary>
        /// Hierarchy pages for the General, Architecture and Fasteners database tabs, captured by
        /// InitialiseDatabaseHierarchyPage; each import handler does nothing while its page is
        /// null.
        /// </summary>
        private FileHierarchyPage m_MaterialHierarchyPage;
        private FileHierarchyPage m_SectionHierarchyPage;
        private FileHierarchyPage m_FastenerHierarchyPage;
        /// <summary>
        /// Translated name of the structure ribbon tab, set in AddRibbonTabToRibbon;
        /// AddControlsToRibbonTab and RibbonTabChange recognise the tab by comparing against it.
        /// </summary>
        private string m_StructureTabName;
        /// <summary>
        /// True only while the structure tab is the selected ribbon tab; SelectionChanged,
        /// SelectionTypeChanged, DrawOverlay, ModelChanged and ModelChangedByCommand do nothing
        /// while it is false.
        /// </summary>
        private bool m_IsStructureTabActive;
        /// <summary>
        /// Button that adds a structure brick to the workflow graph; after ProjectChanged it sits
        /// in the DXF group only while the current study is a structure study.
        /// </summary>
        private RibbonButton m_StructureBrickButton;
        private RibbonButton m_SaveButton;
        private RibbonButton m_RedoButton;
        private RibbonButton m_UndoButton;
        private RibbonGroup m_DxfGroup;
        private RibbonGroup m_StructureGroup;
        private RibbonGroup m_EditGroup;
        /// <summary>
        /// Separator shown before the brick button; it is inserted and removed together with the
        /// button.
        /// </summary>
        private Image m_SeparatorImage;
        /// <summary>
        /// Position in the DXF group where the separator was first added, with the brick button at
        /// the next index; for example a separator added as the fourth item gets 3 and the button
        /// 4.
        /// </summary>
        private int m_SeparatorIndex;

        /// <summary>
        /// Creates the pages and view models up front, so every setter below finds its targets
        /// already created.
        /// </summary>
        public StructurePlugin() {
            m_SettingPage = new StructureSettingPage();
            m_BeamDatabasePage = new BeamDatabasePage();
            m_FastenerDatabasePage = new FastenerDatabasePage();
            m_BoltDatabasePage = new BoltDatabasePage();
            m_SpecificationViewModel = new SpecificationViewModel();
            m_CreationViewModel = new CreationViewModel();
            m_ViewViewModel = new ViewViewModel();
            m_ModificationViewModel = new ModificationViewModel();
            m_PythonViewModel = new PythonViewModel();
        }

        #region IObdanixPlugin interface

        public string Title {
            get { return "StructurePlugin"; }
        }
        public string Description {
            get { return "Plugin for OBDANIX META-STRUCTURE Module"; }
        }

        /// <summary>
        /// Name of the settings item this plugin answers to in SelectSettingItem and
        /// GetSettingItem32x32BitmapImage.
        /// </summary>
        private string StructureString {
            get { return "Structure"; }
        }
        #endregion

        #region IObdanixStartApplicationObserver interface

        /// <summary>
        /// Forwards the application to each page and view model, then adjusts the MetaStructure
        /// settings.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication) {

            m_Application = aApplication;

            m_SettingPage.SetApplication(m_Application);
            m_BeamDatabasePage.SetApplication(m_Application);
            m_FastenerDatabasePage.SetApplication(m_Application);

            m_BoltDatabasePage.SetApplication(m_Application);
            m_SpecificationViewModel.SetApplication(m_Application);
            m_CreationViewModel.SetApplication(m_Application);

            m_ViewViewModel.SetApplication(m_Application);
            m_ModificationViewModel.SetApplication(m_Application);
            m_PythonViewModel.SetApplication(m_Application);

            IObdanixSettingsController settings = m_Application.GetSettingsController();

            // Without a settings controller the setting changes are skipped; otherwise two Display
            // entries are removed and StructureLineThickness (default 0.5) and an empty Import
            // Converter filename are declared.
            if (settings != null) {
                settings.RemoveSetting("MetaStructure", "Display", "Colormap");
                settings.RemoveSetting("MetaStructure", "Display", "RibbonBorderThickness");

                settings.AddSettingFloatValue("MetaStructure", "Display", "StructureLineThickness", 0.5f);
                settings.AddSettingFilename("MetaStructure", "Import", "Converter", "");
            }
        }

        #endregion

        #region IObdanixSettingItemObserver interface

        /// <summary>
        /// Retranslates every page and view model, then the two group headers; those groups exist
        /// only after AddControlsToRibbonTab has built the structure tab, so this expects that call
        /// to have happened.
        /// </summary>
        public void TranslateAll() {

            m_SettingPage.TranslateAll();
            m_BeamDatabasePage.TranslateAll();
            m_FastenerDatabasePage.TranslateAll();
            m_BoltDatabasePage.TranslateAll();

            m_SpecificationViewModel.TranslateAll();

            m_CreationViewModel.TranslateAll();
            m_ViewViewModel.TranslateAll();
            m_ModificationViewModel.TranslateAll();
            m_PythonViewModel.TranslateAll();

            m_StructureGroup.Header = m_Application.GetTranslated("MetaStructure");
            m_EditGroup.Header = m_Application.GetTranslated("META-L Structure");
        }

        /// <summary>
        /// Only the Python view model reacts to application start.
        /// </summary>
        public void ApplicationStarted() {
            m_PythonViewModel.ApplicationStarted();
        }

        /// <summary>
        /// Shows the structure setting page in the given frame when the selected item is
        /// "Structure"; other names are ignored.
        /// </summary>
        public void SelectSettingItem(string aSettingItemName, Frame aContentFrame) {

            if (aSettingItemName == StructureString) {
                aContentFrame.NavigationService.Navigate(m_SettingPage);
            }
        }

        /// <summary>
        /// Returns the settings icon only for the "Structure" item and null for any other name; the
        /// image is loaded from the assembly's packed resources through a relative component URI.
        /// </summary>
        public BitmapImage GetSettingItem32x32BitmapImage(string aSettingItemName) {

            if (aSettingItemName == StructureString) {

                BitmapImage bitmap = new BitmapImage();

                bitmap.BeginInit();
                bitmap.UriSource = new Uri("/Obdanix.MetaStructure.Core;component/images/setting64x64.png", UriKind.Relative);
                bitmap.EndInit();

                return bitmap;
            }

            return null;
        }

        public void UpdateSettings() {
        }
        #endregion

        #region IObdanixDatabaseObserver interface

        /// <summary>
        /// This plugin adds no database tabs, so SelectDatabaseTab never claims one; it only adds
        /// import buttons to hierarchy pages in InitialiseDatabaseHierarchyPage.
        /// </summary>
        public List<string> GetDatabaseTabNames() {

            return new List<string>();
        }

        public bool SelectDatabaseTab(string aDatabaseTabName, Frame aContentFrame) {

            return false;
        }

        /// <summary>
        /// Keeps the page for the General, Architecture or Fasteners tab and adds an "Import file"
        /// button wired to the matching import handler. Pages that are not a FileHierarchyPage and
        /// other tab names are ignored. A second call for the same tab replaces the stored page and
        /// adds one more button.
        /// </summary>
        public void InitialiseDatabaseHierarchyPage(string aDatabaseTabName, Page aFileHierarchyPage) {

            FileHierarchyPage FileHierarchyPage = aFileHierarchyPage as FileHierarchyPage;

            if (FileHierarchyPage == null) {
                return;
            }

            if (aDatabaseTabName == "General") {
                m_MaterialHierarchyPage = FileHierarchyPage;
                m_MaterialHierarchyPage.AddButton("Import file", "Import file", OnImportMaterials);
            }
            else if (aDatabaseTabName == "Architecture") {
                m_SectionHierarchyPage = FileHierarchyPage;
                m_SectionHierarchyPage.AddButton("Import file", "Import file", OnImportSections);
            }
            else if (aDatabaseTabName == "Fasteners") {
                m_FastenerHierarchyPage = FileHierarchyPage;
                m_FastenerHierarchyPage.AddButton("Import file", "Import file", OnImportFasteners);
            }
            return;
        }
        /// <summary>
        /// Imports a spreadsheet as one material library: pick a file, read its rows, ask for a
        /// category name, then write Library/General/&lt;name&gt;.mlb under the data directory and
        /// refresh the General page. Cancelling the file dialog or entering an empty name ends
        /// silently; no rows, an invalid name or an existing file each show a message and write
        /// nothing.
        /// </summary>
        private void OnImportMaterials(object aSender, RoutedEventArgs aE)
        {
            if (m_MaterialHierarchyPage != null)
            {
                OpenFileDialog myFileDialog = new OpenFileDialog();

                myFileDialog.Filter = "Materiallijst (*.mlb)|*.xls; *.xlsx*";
                bool? myShowDialog = myFileDialog.ShowDialog();
                if (myShowDialog.Value)
                {
                    // Each returned entry is one row whose fields are separated by ';', as split
                    // in the loop below.
                    List<string> myTarget = AccessConnector.Import(m_Application, myFileDialog.FileName, AccessConnector.Materials);

                    if (myTarget.Count <= 0)
                    {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("Geen gegevens gevonden in dit bestand"));
                        return;
                    }

                    // Asks for the category name, which becomes the library file name.
                    string myValue = new EditWindow().ShowModal("Import", m_Application.GetTranslated("Materiaal Categorie"), "", m_Application.GetTranslated("OK"), m_Application.GetTranslated("Afbreken"));

                    // An empty answer stops the import without a message.
                    if (myValue != "")
                    {
                        // The name must pass the file-name check; otherwise a message is shown and
                        // nothing is written.
                        if (FileUtils.IsValidFilename(myValue, false))
                        {
                            string myPathname = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(m_Application.GetDatasDirectory(), "Library"), "General"), myValue + ".mlb");

                            // An existing library of that name is never overwritten; the user gets
                            // a message instead.
                            if (!System.IO.File.Exists(myPathname))
                            {

                                // This model is only read for its default room temperature, which
                                // becomes both the library reference temperature and each
                                // material's first property temperature.
                                Model myModel = new Model(ObdanixModule.Piping);

                                MaterialLibraryModel myLibrary = new MaterialLibraryModel(myValue);

                                // Marks the UI busy for the row conversion and save that follow.
                                UIServices.SetBusyState();

                                myLibrary.Target = MaterialLibraryType.Structure;
                                myLibrary.RefTemperature = myModel.DefaultRoomTemperature;

                                foreach (var myLine in myTarget)
                                {
                                    // Rows that CreateMaterial turns into null are skipped without
                                    // notice.
                                    MaterialModel myMaterial = AccessConnector.CreateMaterial(myLine.Split(';'));

                                    if (myMaterial != null)
                                    {
                                        myMaterial.Properties[0].TE = myModel.DefaultRoomTemperature;
                                        // Divides the first property's EH by 1000, so a row value
                                        // of 210000 is stored as 210.
                                        myMaterial.Properties[0].EH /= 1000.0;
                                        myLibrary.Materials.Add(myMaterial);
                                    }
                                }

                                // The library is saved even if every row was skipped, which gives
                                // a library with no materials.
                                myLibrary.SaveToFile(myPathname);
                                m_MaterialHierarchyPage.Refresh();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(m_Application.GetTranslated("Dit bestand bestaat reeds"));
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(m_Application.GetTranslated("Gelieve een geldige naam in te voeren"));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Imports a spreadsheet of beam sections as a directory tree,
        /// Library/Architecture/&lt;category&gt;/&lt;type&gt;/&lt;section&gt;.sec, one file per
        /// section. The dialogs and messages follow the material import, but here the existence
        /// check is on the category directory.
        /// </summary>
        private void OnImportSections(object aSender, RoutedEventArgs aE) {

            if (m_SectionHierarchyPage != null) {
                OpenFileDialog myFileDialog = new OpenFileDialog();

                myFileDialog.Filter = "Materiallijst (*.mlb)|*.xls; *.xlsx*";
                bool? myShowDialog = myFileDialog.ShowDialog();

                if (myShowDialog.Value) {

                    List<string> myTarget = AccessConnector.Import(m_Application, myFileDialog.FileName, AccessConnector.Sections);

                    if (myTarget.Count <= 0) {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("Geen gegevens gevonden in dit bestand"));
                        return;
                    }

                    string myValue = new EditWindow().ShowModal("Import", m_Application.GetTranslated("Sectie Categorie"), "", m_Application.GetTranslated("OK"), m_Application.GetTranslated("Afbreken"));

                    if (myValue != "") {

                        if (FileUtils.IsValidFilename(myValue, false)) {

                            string myPathname = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(m_Application.GetDatasDirectory(), "Library"), "Architecture"), myValue);

                            // The category directory is created before any row is read, so an
                            // import whose rows all fail still leaves an empty category directory
                            // and a second import under that name is refused.
                            if (!System.IO.Directory.Exists(myPathname)) {

                                System.IO.Directory.CreateDirectory(myPathname);

                                UIServices.SetBusyState();

                                foreach (var myLine in myTarget) {
                                    BeamSection mySection = AccessConnector.CreateSection(myLine.Split(';'));

                                    if (mySection != null) {

                                        // Sections are grouped by AccessConnector's type string;
                                        // for example category Cat1 and a section named S1 whose
                                        // type string is T give Cat1/T/S1.sec.
                                        string mySubDirectory = System.IO.Path.Combine(myPathname, AccessConnector.GetTypeString(m_Application, mySection.Type));

                                        if (!System.IO.Directory.Exists(mySubDirectory)) {
                                            System.IO.Directory.CreateDirectory(mySubDirectory);
                                        }

                                        // Sections whose name fails the file-name check are
                                        // skipped silently, though their type subdirectory has
                                        // already been created.
                                        if (FileUtils.IsValidFilename(mySection.Name, false)) {
                                            string mySectionName = System.IO.Path.Combine(mySubDirectory, mySection.Name + ".sec");

                                            // Each section is wrapped in a model with metric user
                                            // units before saving.
                                            BeamSectionModel mySectionModel = new BeamSectionModel("") { beamSection = mySection, userUnits = UNITSYSTEM.Metric };

                                            mySectionModel.SaveToFile(mySectionName);
                                        }
                                    }
                                }
                                m_SectionHierarchyPage.Refresh();
                            }
                            else {
                                System.Windows.MessageBox.Show(m_Application.GetTranslated("Dit bestand bestaat reeds"));
                            }
                        }
                        else {
                            System.Windows.MessageBox.Show(m_Application.GetTranslated("Gelieve een geldige naam in te voeren"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Imports a spreadsheet of fasteners into Library/Fasteners/&lt;category&gt;/, writing
        /// each fastener as &lt;fastener name&gt;.fas directly in the category directory, with the
        /// same dialogs, checks and messages as the section import.
        /// </summary>
        private void OnImportFasteners(object aSender, RoutedEventArgs aE)
        {
            if (m_FastenerHierarchyPage != null)
            {
                OpenFileDialog myFileDialog = new OpenFileDialog();

                myFileDialog.Filter = "Materiallijst (*.mlb)|*.xls; *.xlsx*";
                bool? myShowDialog = myFileDialog.ShowDialog();

                if (myShowDialog.Value)
                {

                    List<string> myTarget = AccessConnector.Import(m_Application, myFileDialog.FileName, AccessConnector.Fasteners);

                    if (myTarget.Count <= 0)
                    {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("Geen gegevens gevonden in dit bestand"));
                        return;
                    }

                    string myValue = new EditWindow().ShowModal("Import", m_Application.GetTranslated("Sectie Categorie"), "", m_Application.GetTranslated("OK"), m_Application.GetTranslated("Afbreken"));

                    if (myValue != "")
                    {

                        if (FileUtils.IsValidFilename(myValue, false))
                        {

                            string myPathname = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(m_Application.GetDatasDirectory(), "Library"), "Fasteners"), myValue);

                            if (!System.IO.Directory.Exists(myPathname))
                            {

                                System.IO.Directory.CreateDirectory(myPathname);

                                UIServices.SetBusyState();

                                foreach (var myLine in myTarget)
                                {
                                    // Rows that CreateFastener turns into null, and fasteners
                                    // whose name fails the file-name check, are skipped without
                                    // notice.
                                    Fastener myfastener = AccessConnector.CreateFastener(myLine.Split(';'));

                                    if (myfastener != null)
                                    {
                                        if (FileUtils.IsValidFilename(myfastener.Name, false))
                                        {
                                            string mySubDirectory = System.IO.Path.Combine(myPathname, myfastener.Name + ".fas");

                                            // mySubDirectory holds the full .fas file path; the
                                            // fastener model gets metric user units.
                                            new FastenerModel("") { fastener = myfastener, userUnits = UNITSYSTEM.Metric }.SaveToFile(mySubDirectory);
                                        }
                                    }
                                }
                                m_FastenerHierarchyPage.Refresh();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(m_Application.GetTranslated("Dit bestand bestaat reeds"));
                            }
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(m_Application.GetTranslated("Gelieve een geldige naam in te voeren"));
                        }
                    }
                }
            }
        }
        #endregion

        #region IObdanixProjectModelObserver interface

        /// <summary>
        /// Adapts the module to the new project's current study: the brick button and its separator
        /// stay in the DXF group only for structure studies, and the study directory, type and
        /// solver name are passed on. It reads m_DxfGroup and m_DrawController, so
        /// AddRibbonControlToGroup and SetDrawController must have run first.
        /// </summary>
        public void ProjectChanged(Obdanix.MetaPiping.Core.ProjectModel aNewProject) {

            m_CurrentProject = aNewProject;

            StudyModel myStudy = aNewProject.GetCurrentStudy();

            if (myStudy.Type == ObdanixModule.Structure) {

                // The Contains check keeps the pair from being inserted twice; with the separator
                // first added at index 3, they return at indices 3 and 4.
                if (!m_DxfGroup.Items.Contains(m_StructureBrickButton)) {
                    m_DxfGroup.Items.Insert(m_SeparatorIndex, m_SeparatorImage);
                    m_DxfGroup.Items.Insert(m_SeparatorIndex + 1, m_StructureBrickButton);
                }
            }
            else {

                // Both are removed together, so a later structure study can reinsert them at the
                // stored index.
                if (m_DxfGroup.Items.Contains(m_StructureBrickButton)) {
                    m_DxfGroup.Items.Remove(m_SeparatorImage);
                    m_DxfGroup.Items.Remove(m_StructureBrickButton);
                }
            }

            m_CreationViewModel.SetCurrentStudy(m_CurrentProject.GetCurrentStudyDirectory(), myStudy);

            m_SpecificationViewModel.ProjectChanged(aNewProject);

            // The draw controller's module decides, in RibbonTabChange, whether the concrete
            // button is shown.
            m_DrawController.currentModule = myStudy.Type;

            m_PythonViewModel.SetCurrentModule(myStudy.Type);
            m_PythonViewModel.SetStudyDirectory(aNewProject.GetCurrentStudyDirectory());
            m_PythonViewModel.SetSolverName(myStudy.SolverName);
            // Refreshes the Python ribbon controls once the module, study directory and solver
            // name are all set.
            m_PythonViewModel.UpdateControlsInRibbonTab();
        }

        /// <summary>
        /// Workflow page used by the brick and connection handlers below; BuildBrick, the brick
        /// data methods and OnAddStructureBrick do nothing while it is null.
        /// </summary>
        public void SetProjectWorkflowPage(ProjectWorkflowPage aPage) {
            m_WorkflowPage = aPage;
        }
        #endregion

        #region IObdanixProjectRibbonPlugable interface

        /// <summary>
        /// Returns null: this plugin creates no ribbon groups and only adds controls to the DXF
        /// group.
        /// </summary>
        public List<RibbonGroup> CreateRibbonGroups() {

            return null;
        }

        /// <summary>
        /// Only the group tagged "DXF" is changed: a 5 by 69 separator image and the META STRUCTURE
        /// brick button are appended, and the separator's index is kept. Both are added whatever
        /// the study type; ProjectChanged removes them for other studies.
        /// </summary>
        public void AddRibbonControlToGroup(RibbonGroup aRibbonGroup) {

            if ((string)aRibbonGroup.Tag == "DXF") {

                m_DxfGroup = aRibbonGroup;

                m_SeparatorImage = new Image();

                m_SeparatorImage.Width = 5.0;
                m_SeparatorImage.Height = 69.0;
                m_SeparatorImage.Source = WPFUtils.CreateBitmapImage("pack://application:,,/Obdanix.MetaStructure.Core;component/images/struct-vseparator.png");

                // Items.Add returns the new item's index, which is where ProjectChanged reinserts
                // the separator.
                m_SeparatorIndex = aRibbonGroup.Items.Add(m_SeparatorImage);

                m_StructureBrickButton = new RibbonButton();

                m_StructureBrickButton.Label = "META\nSTRUCTURE";
                m_StructureBrickButton.LargeImageSource = WPFUtils.CreateBitmapImage("pack://application:,,/Obdanix.MetaStructure.Core;component/images/struct-dropstructured.png");
                m_StructureBrickButton.Click += new RoutedEventHandler(OnAddStructureBrick);
                aRibbonGroup.Items.Add(m_StructureBrickButton);
            }
        }

        /// <summary>
        /// Rebuilds the UI for a stored node tagged "Structure_Brick": wraps it in a BstGraphNode
        /// with the workflow page's name generator and its update and save callbacks, adds its
        /// brick to the main graph, gives it the page's context menu, then builds the node. Other
        /// tags, or no workflow page, are ignored.
        /// </summary>
        public void BuildBrick(GraphNodeModel aNode) {

            if (m_WorkflowPage != null) {

                if (aNode.NodeTag == "Structure_Brick") {

                    BstGraphNode myNode = new BstGraphNode(m_Application, m_WorkflowPage.projectViewModel, m_WorkflowPage.GenerateControlName, m_WorkflowPage.UpdateGraph, m_WorkflowPage.SaveGraph, aNode);

                    m_WorkflowPage.AddNodeToMainGraph(myNode.brick);
                    myNode.brick.ContextMenu = m_WorkflowPage.AddContextMenu(myNode.brick);

                    myNode.BuildNode();
                }
            }
        }

        /// <summary>
        /// Copies the file named in the node's first data entry into aTargetDirectory under the
        /// same file name. A missing source file, including the empty entry a new brick starts
        /// with, and a file already present in the target are left alone; the node's data is not
        /// changed.
        /// </summary>
        public void ExportBrickData(GraphNodeModel aNode, string aTargetDirectory) {

            if (m_WorkflowPage != null && aNode.NodeTag == "Structure_Brick") {

                string mySourcePath = aNode.NodeDatas[0];
                string myDataName = null;

                if (System.IO.File.Exists(mySourcePath)) {
                    myDataName = System.IO.Path.GetFileName(mySourcePath);
                    string myTargetPath = System.IO.Path.Combine(aTargetDirectory, myDataName);

                    if (!System.IO.File.Exists(myTargetPath)) {
                        System.IO.File.Copy(mySourcePath, myTargetPath);
                    }
                }
            }
        }
        /// <summary>
        /// Nothing is done if the stored path still exists. Otherwise the file of the same name is
        /// copied from aSourceDirectory into that directory's parent, unless it is already there, and
        /// the node is repointed to that file.
        /// </summary>
        public void ImportBrickData(GraphNodeModel aNode, string aSourceDirectory) {

            if (m_WorkflowPage != null && aNode.NodeTag == "Structure_Brick") {

                // Parent of aSourceDirectory: copied files land one level above the source
                // directory.
                string myParent = System.IO.Directory.GetParent(aSourceDirectory).FullName;
                string myDataName = null;
                string mySourcePath = null;

                // A stored path that still resolves is kept as it is.
                if (System.IO.File.Exists(aNode.NodeDatas[0])) {
                    return;
                }

                myDataName = System.IO.Path.GetFileName(aNode.NodeDatas[0]);

                mySourcePath = System.IO.Path.Combine(aSourceDirectory, myDataName);

                if (System.IO.File.Exists(mySourcePath)) {

                    // For example, a node path ending in a.bst with source directory proj/data
                    // copies proj/data/a.bst to proj/a.bst and repoints the node there; if
                    // proj/data/a.bst is missing the node keeps its old path.
                    string myTargetPath = System.IO.Path.Combine(myParent, myDataName);

                    if (!System.IO.File.Exists(myTargetPath)) {

                        System.IO.File.Copy(mySourcePath, myTargetPath);
                    }
                    // The node is repointed even when the target file already existed and no copy
                    // was made.
                    aNode.NodeDatas[0] = myTargetPath;
                }
            }
        }
        /// <summary>
        /// Accepts a link only from a BST_Output to a BST_Input or MetaL_Input, and only when the
        /// source's parent holds a BstGraphNode whose BST file exists; the answer is the result of
        /// ConvertBST_To_MetaL, so checking a link also runs the conversion. Every other
        /// combination returns false.
        /// </summary>
        public bool CheckConnectionCompatibility(object aSource, object aTarget) {

            if (m_WorkflowPage.CheckControlTag(aSource, "BST_Output")) {
                if (m_WorkflowPage.CheckControlTag(aTarget, "BST_Input")) {
                    if (m_WorkflowPage.GetControlParent(aSource).SpecialTag is BstGraphNode) {
                        if (System.IO.File.Exists(((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetBstFilename())) {
                            return ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).ConvertBST_To_MetaL();
                        }
                    }
                    return false;
                }
                else if (m_WorkflowPage.CheckControlTag(aTarget, "MetaL_Input")) {

                    if (m_WorkflowPage.GetControlParent(aSource).SpecialTag is BstGraphNode) {

                        if (System.IO.File.Exists(((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetBstFilename())) {

                            return ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).ConvertBST_To_MetaL();
                        }
                    }
                    return false;
                }
            }

            return false;
        }
        /// <summary>
        /// Applies a new link from a BST_Output: the source BstGraphNode is marked connected and
        /// its BST filename is passed to the target. The return value is false on every path.
        /// </summary>
        public bool OnNewConnection(object aSource, object aTarget, bool loading) {

            if (m_WorkflowPage.CheckControlTag(aSource, "BST_Output")) {

                if (m_WorkflowPage.CheckControlTag(aTarget, "BST_Input")) {
                    string myFile = ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetBstFilename();
                    ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);

                    ((ConceptionGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle("Conception = " + System.IO.Path.GetFileName(myFile));

                    // While a saved graph is loading only the connection state and title are
                    // restored; the study's original file is set and the BST conversion runs only
                    // for links made outside loading.
                    if (!loading) {
                        m_WorkflowPage.projectViewModel.SetCurrentStudyOriginalFre(myFile);

                        ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).ConvertBST_To_MetaL();
                    }
                }
                else if (m_WorkflowPage.CheckControlTag(aTarget, "MetaL_Input")) {
                    // For a MetaL_Input target the parent's PyGraphNode receives the BST file path
                    // under the target control's name, and no conversion runs here.
                    string myFile = ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).GetBstFilename();
                    ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);

                    ((PyGraphNode)m_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetInputText(myFile, ((Control)aTarget).Name);
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the source brick's connected state only when the detached target is a BST_Input;
        /// MetaL_Input targets leave it unchanged.
        /// </summary>
        public void TargetDeconnected(object aSource, object aTarget) {

            if (m_WorkflowPage.CheckControlTag(aSource, "BST_Output")) {

                if (m_WorkflowPage.CheckControlTag(aTarget, "BST_Input")) {
                    ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
                }
            }
        }

        /// <summary>
        /// Unlike TargetDeconnected, any removed link from a BST_Output clears the source brick's
        /// connected state, whatever the target.
        /// </summary>
        public void OnRemoveConnection(object aSource, object aTarget) {

            if (m_WorkflowPage.CheckControlTag(aSource, "BST_Output")) {
                ((BstGraphNode)m_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
            }
        }
        /// <summary>
        /// Adds a Structure_Brick node at (100, 100) with a generated name and one empty data
        /// entry, so NodeDatas[0] exists for the brick data methods; the graph is then saved and
        /// redrawn.
        /// </summary>
        private void OnAddStructureBrick(object aSender, RoutedEventArgs aE) {

            if (m_WorkflowPage != null) {

                m_WorkflowPage.graphViewModel.AddGraphNode(m_WorkflowPage.GenerateNodeName("Structure_Brick"), "Structure_Brick", 100.0, 100.0).NodeDatas.Add("");

                m_WorkflowPage.SaveGraph();
                m_WorkflowPage.UpdateGraph(false);
            }
        }

        #endregion
        #region IObdanixRibbonObserver interface

        /// <summary>
        /// Creates or fetches the structure tab under its translated name and stores that name for
        /// AddControlsToRibbonTab and RibbonTabChange. The tab is hidden yet selected, and the
        /// conception page is shown, so SetConceptionPage must have run.
        /// </summary>
        public void AddRibbonTabToRibbon(Ribbon aRibbon) {

            m_StructureTabName = m_Application.GetTranslated("META STRUCTURE");

            RibbonTab myTab = (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_StructureTabName, m_Application.GetTranslated("META STRUCTURE"));

            myTab.Visibility = Visibility.Hidden;
            aRibbon.SelectedItem = myTab;

            (m_Application as IObdanixPageObservable).ShowPage(m_ConceptionPage, "StructurePage");
        }

        /// <summary>
        /// Builds the tab only when called for the stored tab name: a group with the save button, a
        /// group with undo and redo, then each view model's own controls in a fixed order.
        /// TranslateAll later retitles these two groups.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName) {

            if (m_StructureTabName == aRibbonTabName) {

                m_StructureGroup = new RibbonGroup();
                m_StructureGroup.Header = "META STRUCTURE";

                aTab.Items.Add(m_StructureGroup);
                m_SaveButton = m_CommandController.AddSaveRibbonButton(m_StructureGroup);

                m_EditGroup = new RibbonGroup();
                m_EditGroup.Header = "Structure";

                aTab.Items.Add(m_EditGroup);
                m_UndoButton = m_CommandController.AddUndoRibbonButton(m_EditGroup);
                m_RedoButton = m_CommandController.AddRedoRibbonButton(m_EditGroup);

                m_SpecificationViewModel.AddControlsToRibbonTab(aTab);
                m_CreationViewModel.AddControlsToRibbonTab(aTab);
                m_ViewViewModel.AddControlsToRibbonTab(aTab);
                m_ModificationViewModel.AddControlsToRibbonTab(aTab);
                m_PythonViewModel.AddControlsToRibbonTab(aTab);
            }
        }

        public void PreviewRibbonTabChange(string aRibbonTabName) {
        }

        /// <summary>
        /// Entering the structure tab sets the active flag before anything else, and leaving clears
        /// it after everything else.
        /// </summary>
        public void RibbonTabChange(string aRibbonTabName) {

            if (aRibbonTabName == m_StructureTabName) {

                m_IsStructureTabActive = true;

                (m_Application as IObdanixRibbonObservable).ChangeVisibilityOfAllRibbonAfterName(aRibbonTabName, Visibility.Visible);

                // For a structure study the translated META STRUCTURE ribbon is hidden again after
                // the ribbons following this tab have been made visible.
                if (m_CurrentProject != null && m_CurrentProject.GetCurrentStudy().Type == ObdanixModule.Structure) {
                    (m_Application as IObdanixRibbonObservable).ChangeRibbonVisibility(m_Application.GetTranslated("META STRUCTURE"), Visibility.Hidden);
                }

                (m_Application as IObdanixPageObservable).ShowPage(m_ConceptionPage, "StructurePage");
                m_SpecificationViewModel.InitializeCurrentSpecCombo();
                m_ViewViewModel.UpdateToggleButtons();

                // The concrete button is shown only when the draw controller's module is
                // Structure.
                if (m_DrawController != null) {
                    m_ViewViewModel.ShowConcreteButton(m_DrawController.currentModule == ObdanixModule.Structure);
                }

                // With no tool active, the draw-structure tool is started through its click
                // handler with null sender and arguments, and the left-up frame is then hidden.
                if (m_DrawController != null && m_DrawController.currentTool == DrawTool.IDLE) {
                    m_CreationViewModel.OnClickDrawStructureButton(null, null);
                    m_CreationViewModel.LeftUpFrame.Visibility = Visibility.Hidden;
                }

                m_PythonViewModel.ShowControlTab(true);
                m_ConceptionPage.OnChangeTabItemVisibility();
            }
            else {
                // On leaving, the Python and property tabs are hidden, and for structure studies
                // the draw tool is reset to IDLE, the state the entering branch checks on return.
                m_PythonViewModel.ShowControlTab(false);
                m_ModificationViewModel.ShowPropertyTab(false);
                m_ConceptionPage.OnChangeTabItemVisibility();

                if (m_DrawController != null && m_CurrentProject != null && m_CurrentProject.GetCurrentStudy().Type == ObdanixModule.Structure) {
                    m_DrawController.currentTool = DrawTool.IDLE;
                }

                m_RibbonPageController.UnselectButton();
                m_IsStructureTabActive = false;
            }
        }

        public void HidingPage(string aPagename) {
        }
        #endregion

        #region IObdanixCommandObserver interface

        /// <summary>
        /// Kept here for the ribbon save, undo and redo buttons and forwarded to four view models;
        /// ViewViewModel gets no command controller.
        /// </summary>
        public void SetCommandController(CommandController aCommandController) {

            m_CommandController = aCommandController;
            m_CreationViewModel.SetCommandController(aCommandController);
            m_ModificationViewModel.SetCommandController(aCommandController);
            m_SpecificationViewModel.SetCommandController(aCommandController);
            m_PythonViewModel.SetCommandController(m_CommandController);
        }

        /// <summary>
        /// Command-driven model changes refresh the modification view only while the structure tab
        /// is active and a command is given.
        /// </summary>
        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand) {

            if (m_IsStructureTabActive && aCommand != null) {
                m_ModificationViewModel.UpdateViewAfterCommand(aCommand);
            }
        }
        #endregion

        #region IObdanixSelectionObserver interface

        /// <summary>
        /// Forwarded to all five view models.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController) {

            m_SpecificationViewModel.SetSelectionController(aSelectionController);
            m_CreationViewModel.SetSelectionController(aSelectionController);
            m_ModificationViewModel.SetSelectionController(aSelectionController);
            m_ViewViewModel.SetSelectionController(aSelectionController);
            m_PythonViewModel.SetSelectionController(aSelectionController);
        }

        /// <summary>
        /// Selection changes reach the specification, creation, modification and Python view
        /// models, but only while the structure tab is active.
        /// </summary>
        public void SelectionChanged() {

            if (!m_IsStructureTabActive) {
                return;
            }

            m_SpecificationViewModel.SelectionChanged();
            m_CreationViewModel.SelectionChanged();
            m_ModificationViewModel.SelectionChanged();
            m_PythonViewModel.SelectionChanged();
        }

        /// <summary>
        /// Type changes go to three view models; the Python view model is not told.
        /// </summary>
        public void SelectionTypeChanged(SelectionType aSelectionType) {

            if (!m_IsStructureTabActive) {
                return;
            }

            m_SpecificationViewModel.SelectionTypeChanged(aSelectionType);
            m_CreationViewModel.SelectionTypeChanged(aSelectionType);
            m_ModificationViewModel.SelectionTypeChanged(aSelectionType);
        }

        #endregion

        #region IObdanixLeftUpFramePlugable interface

        /// <summary>
        /// Passes the frame to the creation, modification and Python view models, then builds one
        /// RibbonPageController on it and shares it with the same three; a later call replaces the
        /// controller.
        /// </summary>
        public void SetLeftUpFrame(Frame aLeftUpFrame) {

            m_CreationViewModel.SetLeftUpFrame(aLeftUpFrame);
            m_ModificationViewModel.SetLeftUpFrame(aLeftUpFrame);
            m_PythonViewModel.SetLeftUpFrame(aLeftUpFrame);
            m_RibbonPageController = new RibbonPageController(aLeftUpFrame);
            m_CreationViewModel.SetRibbonPageController(m_RibbonPageController);
            m_ModificationViewModel.SetRibbonPageController(m_RibbonPageController);
            m_PythonViewModel.SetRibbonPageController(m_RibbonPageController);
        }
        #endregion

        #region IObdanixConceptionPagePlugable interface

        /// <summary>
        /// The direct cast throws InvalidCastException for any page that is not a ConceptionPage;
        /// the stored page is shown by AddRibbonTabToRibbon and RibbonTabChange.
        /// </summary>
        public void SetConceptionPage(Page aConceptionPage) {

            m_ConceptionPage = (ConceptionPage)aConceptionPage;
            m_SpecificationViewModel.SetConceptionPage(m_ConceptionPage);
        }
        #endregion

        #region IObdanixDrawObserver interface

        /// <summary>
        /// Stored for ProjectChanged and RibbonTabChange, which read and set its module and tool,
        /// and forwarded to three view models.
        /// </summary>
        public void SetDrawController(DrawController aDrawController) {

            m_DrawController = aDrawController;
            m_CreationViewModel.SetDrawController(aDrawController);
            m_ModificationViewModel.SetDrawController(aDrawController);
            m_ViewViewModel.SetDrawController(aDrawController);
        }
        #endregion

        #region IObdanixOverlayDrawable interface

        public void DrawOverlay(object aScene) {

            if (m_IsStructureTabActive) {
                m_CreationViewModel.DrawOverlay(aScene);
                m_ModificationViewModel.DrawOverlay(aScene);
            }
        }
        #endregion

        #region IObdanixSpecificationObserver interface

        /// <summary>
        /// Forwarded to four view models; ViewViewModel is not given one.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecificationController) {

            m_SpecificationViewModel.SetSpecificationController(aSpecificationController);
            m_CreationViewModel.SetSpecificationController(aSpecificationController);
            m_ModificationViewModel.SetSpecificationController(aSpecificationController);
            m_PythonViewModel.SetSpecificationController(aSpecificationController);
        }

        /// <summary>
        /// Re-entry guard: it is set while SpecificationChanged runs, so a nested notification
        /// raised by either view model's update is ignored instead of recursing.
        /// </summary>
        bool m_IsUpdatingSpecification;

        public void SpecificationChanged() {

            if (!m_IsUpdatingSpecification) {
                m_IsUpdatingSpecification = true;

                m_SpecificationViewModel.SpecificationChanged();
                m_CreationViewModel.SpecificationChanged();

                m_IsUpdatingSpecification = false;
            }
        }
        #endregion

        #region IObdanixLayerObserver interface

        /// <summary>
        /// Only the creation and Python view models receive the layer controller.
        /// </summary>
        public void SetLayerController(LayerController aLayerController) {

            m_CreationViewModel.SetLayerController(aLayerController);
            m_PythonViewModel.SetLayerController(aLayerController);
        }
        #endregion

        #region IObdanixEngine3DMouseDownObserver interface

        /// <summary>
        /// 3D mouse-downs with a selection go to the creation view model whatever ribbon tab is
        /// active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject) {

            m_CreationViewModel.MouseDownWithSelection(aSelectedObject);
        }
        #endregion

        #region IObdanixTabControlPlugable interface

        /// <summary>
        /// Index 0 fills the modification view model's tab and index 1 the Python tab, which is
        /// then reported visible; other indices are ignored, matching the count of 2 from
        /// GetTabCount.
        /// </summary>
        public void FillItem(int TabIndex, Image TabItemImage, Frame TabContent, Action<bool> OnChangeTabItemVisibility) {

            switch (TabIndex) {
                case 0:
                    m_ModificationViewModel.FillItem(TabItemImage, TabContent);
                    break;

                case 1:
                    m_PythonViewModel.FillItem(TabItemImage, TabContent);
                    OnChangeTabItemVisibility(true);
                    break;
            }
        }

        public void SelectTab(Page aTabPage, bool aTabOpen) {
        }

        /// <summary>
        /// Two tabs, belonging to the ribbon tab named "META STRUCTURE", which is not translated
        /// here.
        /// </summary>
        public int GetTabCount(out string aRibbonTabName) {

            aRibbonTabName = "META STRUCTURE";

            return 2;
        }
        #endregion

        #region IObdanixModelObserver interface

        /// <summary>
        /// Model changes refresh the modification view with a null command while the structure tab
        /// is active; aModelType and aLoading are not consulted.
        /// </summary>
        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false) {

            if (m_IsStructureTabActive) {

                m_ModificationViewModel.UpdateViewAfterCommand(null);
            }
        }

        #endregion
    }
}
