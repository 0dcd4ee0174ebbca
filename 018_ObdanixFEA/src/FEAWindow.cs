/*
 * Drives one finite-element study from a chosen template configuration through meshing, the solver
 * run, result plotting and report generation. The constructor passes five window callbacks to the
 * template, so its pages trigger rebuilds, meshing, analysis, redraws and reporting here. State is
 * shared through the configuration, mesh, plotMode, plotFactor and showDimensions fields. A
 * configuration must be built before BuildMesh can load a mesh, and the mesh must exist before
 * results, the layer tree or reporting can use it. In scripted mode, ShowDialog stores the
 * options, and OnContentRendered runs meshing, analysis and reporting without user input before
 * closing the window.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.Reporting;
using Obdanix.SDK;
using Obdanix.Treeview;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obdanix.FEA
{
    public partial class FEAWindow : Window
    {
        /// <summary>
        /// Used for translated texts and settings lookups.
        /// </summary>
        private IObdanixApplication application = null;
        private ObdanixModule? module = null;
        /// <summary>
        /// Handed to configuration.DoAnalysis; RunAnalysis and LoadResults stop early while it is
        /// null.
        /// </summary>
        private IMechanicalSolution solution = null;
        private ReportController reportController = null;

        public SelectionController selectionController = null;
        public DrawController drawController = null;
        /// <summary>
        /// Supplies the configuration names and configuration objects; it receives this window's
        /// callbacks in the constructor.
        /// </summary>
        private FEABaseTemplate template = null;
        /// <summary>
        /// The selected configuration. It is null before a selection, when a lookup returns null,
        /// and after the window closes; most handlers return early in that case.
        /// </summary>
        private FEABaseConfiguration configuration = null;
        /// <summary>
        /// Null until BuildMesh succeeds. Changing or rebuilding the configuration resets it, so
        /// results and the layer tree need a fresh mesh.
        /// </summary>
        private ShellMesh mesh = null;
        /// <summary>
        /// Refilled by the configuration on each build and added back to the scene after each scene
        /// clear, because clearing drops them.
        /// </summary>
        private EntityList dimensionEntities = new EntityList();
        private EntityList extraEntities = new EntityList();
        private const string DimensionsLayerName = "DIMENSIONS";
        /// <summary>
        /// Set to true after each successful build and toggled by the dimensions checkbox in the
        /// layer tree.
        /// </summary>
        private bool showDimensions = false;
        /// <summary>
        /// Full path of the mesher, or empty when FindProgram found nothing; BuildMesh returns at
        /// once when it is empty.
        /// </summary>
        public string gmsh = "";
        /// <summary>
        /// Solver path read from settings; RunAnalysis only proceeds when it names an existing
        /// file.
        /// </summary>
        public string aster = "";
        public string workingDirectory = "";
        public string studyName = "";
        public string analyseName = "";
        /// <summary>
        /// False while FillLayerTree is building rows, so checkbox events raised during the build
        /// do not start redraws.
        /// </summary>
        private bool layerTreeReady = false;
        /// <summary>
        /// Set in OnContentRendered; until then, AddDimensionEntities and AddExtraEntities add
        /// nothing to the scene.
        /// </summary>
        private bool contentRendered = false;
        /// <summary>
        /// Current plot. LoadMesh sets Group with factor 0, and LoadResults switches to the first
        /// result mode with factor 1.
        /// </summary>
        private PlotMode plotMode = PlotMode.Displacement;
        private double plotFactor = 1.0;
        /// <summary>
        /// Mode or load-case value, passed unchanged to the template and to DoAnalysis.
        /// </summary>
        private int analysisMode = 0;
        /// <summary>
        /// Groups that were visible when reporting started; OnReportCompleted restores visibility
        /// from this list.
        /// </summary>
        private List<ShellGroup> visibleGroups = new List<ShellGroup>();
        /// <summary>
        /// View state saved by DoReporting and restored by OnReportCompleted, so report generation
        /// leaves the user's view unchanged.
        /// </summary>
        private Camera savedCamera = null;
        private PlotMode savedPlotMode = PlotMode.Displacement;
        private double savedPlotFactor = 1.0;
        private bool savedShowDimensions = false;
        /// <summary>
        /// Turntable state toggled by the A key; the angles are in degrees.
        /// </summary>
        private bool animating = false;
        private double angleZ = 0;
        private double angleX = 0;
        private double angleY = 0;
        /// <summary>
        /// Non-null only after ShowDialog; OnContentRendered uses it once, then sets it back to
        /// null.
        /// </summary>
        private Dictionary<string, string> externalOptions = null;
        /// <summary>
        /// Skips the keep-files prompt on close and makes OnReportCompleted close the window.
        /// </summary>
        private bool externalMode = false;
        /// <summary>
        /// In scripted mode, the report is copied to studyDirectory and the working directory is
        /// then deleted.
        /// </summary>
        private bool keepOnlyReport = false;
        private string studyDirectory = null;
        /// <summary>Result values of a scripted analysis, kept when the window closes.</summary>
        private Dictionary<string, string> externalResults = new Dictionary<string, string>();

        /// <summary>
        /// The window of one analysis of a template: its callbacks join the template's pages to
        /// the mesh, the solver run, the results and the report. The mesher is gmsh beside the
        /// program (else on the path), the solver the one the Aster plug-in's settings name.
        /// </summary>
        public FEAWindow(IObdanixApplication aApplication, ObdanixModule aModule, IMechanicalSolution aSolution, int aModeOrLoadCaseValue,
            SelectionController aSelectionController, DrawController aDrawController, ReportController aReportController,
            FEABaseTemplate aTemplate, string aStudyName, string aAnalyseName, string aWorkingDirectory)
        {
            InitializeComponent();
            application = aApplication;
            module = aModule;
            solution = aSolution;
            analysisMode = aModeOrLoadCaseValue;
            selectionController = aSelectionController;
            drawController = aDrawController;
            reportController = aReportController;
            template = aTemplate;
            studyName = aStudyName;
            analyseName = aAnalyseName;
            workingDirectory = aWorkingDirectory;
            // Looks for the mesher next to the executable first, then on PATH.
            gmsh = FindProgram("gmsh");
            IObdanixSettingsController settings = application?.GetSettingsController();
            if (settings != null)
            {
                // Reads one setting and compares it with a constant; the result chooses which of
                // two setting keys holds the solver path.
                bool custom = settings.GetSettingValue(Obdanix.Aster.MetaPiping.Annotations.EXE_NAP_4F495F69, Obdanix.Aster.MetaPiping.Annotations.PRICE_NAP_4839695A) as string == Obdanix.Aster.MetaPiping.Annotations.EXE_NAP_3F404B75;
                // A missing or non-string setting yields an empty path, which RunAnalysis then
                // rejects.
                aster = settings.GetSettingValue(Obdanix.Aster.MetaPiping.Annotations.EXE_NAP_4F495F69, custom ? Obdanix.Aster.MetaPiping.Annotations.PRICE_NAP_5E6B7040 : Obdanix.Aster.MetaPiping.Annotations.PRICE_NAP_05595C5B) as string ?? "";
            }
            // The template's pages call back through these five delegates: rebuild, mesh, run,
            // redraw and report.
            template.Initialize(application, Engine.Scene(), workingDirectory, studyName, analyseName, analysisMode, selectionController, drawController,
                RebuildConfiguration, BuildMesh, RunAnalysis, ResultChanged, DoReporting);
            // Fills the combobox from the template and selects the first name when any exists.
            InitializeConfigurations();
        }

        /// <summary>A program beside this one (name.exe), else the first on the path, else "".</summary>
        private static string FindProgram(string aName)
        {
            // First tries name.exe in the application's base directory.
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aName + ".exe");
            if (File.Exists(local))
            {
                return local;
            }
            // A missing PATH becomes an empty string; splitting it gives one empty entry, which
            // the folder test below skips. On PATH, the name is tested exactly as given, so "gmsh"
            // checks folder\gmsh.
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                string candidate = Path.Combine(folder, aName);
                if (folder != "" && File.Exists(candidate))
                {
                    return candidate;
                }
            }
            // An empty result tells callers the program was not found.
            return "";
        }

        /// <summary>
        /// In interactive mode, answering No deletes the whole working directory; failures are
        /// ignored so the window still closes. The report is finalized in both modes, and the close
        /// is never cancelled.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (!externalMode)
            {
                if (MessageBox.Show(application.GetTranslated("CWANTVIEW.EXITREPORT"), "CWANTVIEW.EXITREPORTCAPTION", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    try
                    {
                        Directory.Delete(workingDirectory, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (reportController != null)
            {
                reportController.FinalizeReport();
            }
            configuration = null;
            e.Cancel = false;
        }

        /// <summary>
        /// Scripted entry point. It copies the options, so later changes by the caller have no
        /// effect, and turns null options into an empty set, so the scripted run still happens. It
        /// blocks until the window closes and then returns the results captured in
        /// OnContentRendered.
        /// </summary>
        public Dictionary<string, string> ShowDialog(string aStudyDirectory, Dictionary<string, string> aOptions, bool aKeepOnlyReport)
        {
            externalMode = true;
            studyDirectory = aStudyDirectory;
            externalOptions = (aOptions != null) ? new Dictionary<string, string>(aOptions) : new Dictionary<string, string>();
            keepOnlyReport = aKeepOnlyReport;
            // Blocks here; OnContentRendered does the scripted work and closes the window.
            base.ShowDialog();
            return externalResults;
        }

        /// <summary>
        /// The caller passes min and max already converted for display, for example through
        /// PlotModeLegendConvertion.
        /// </summary>
        public void ShowLegend(string aTitle, string aSubTitle, double aMin, double aMax)
        {
            // Defined the legend's title
            Engine.Scene().ActiveViewport.Legend.Title = aTitle;
            Engine.Scene().ActiveViewport.Legend.Subtitle = aSubTitle;
            Engine.Scene().ActiveViewport.Legend.Min = aMin;
            Engine.Scene().ActiveViewport.Legend.Max = aMax;

            // Shows the legend
            Engine.Scene().ActiveViewport.Legend.Visible = true;
        }

        public void HideLegend()
        {
            Engine.Scene().ActiveViewport.Legend.Visible = false;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// The combobox selects index 0 only when the template gives at least one name; with no
        /// names, no configuration is chosen.
        /// </summary>
        private void InitializeConfigurations()
        {
            FirstTabItem.Header = analyseName;
            DataTextblock.Text = template.identification;
            ConfigurationCombobox.Items.Clear();
            foreach (string name in template.GetConfigurationNames())
            {
                ConfigurationCombobox.Items.Add(name);
            }
            if (ConfigurationCombobox.Items.Count > 0)
            {
                ConfigurationCombobox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears the scene, mesh, entity lists and legend before loading, so nothing from the
        /// previous configuration can be plotted. It returns with an empty scene when nothing is
        /// selected or the lookup fails. Sender and event args are not used, so OnContentRendered
        /// can call it with nulls.
        /// </summary>
        private void OnConfigurationChanged(object sender, SelectionChangedEventArgs e)
        {
            AnalysisPanel.Visibility = Visibility.Hidden;
            Engine.Scene().Clear();
            configuration = null;
            mesh = null;
            dimensionEntities.Clear();
            extraEntities.Clear();
            HideLegend();
            if (ConfigurationCombobox.SelectedIndex == -1)
            {
                return;
            }
            configuration = template.GetConfiguration((string)ConfigurationCombobox.SelectedItem);
            if (configuration == null)
            {
                return;
            }
            ConfigurationImage.Source = configuration.image;
            ConfigurationDescription.Text = configuration.description;
            // Each frame shows the matching page supplied by the configuration.
            PropertiesFrame.NavigationService.Navigate(configuration.GetPropertiesPage());
            MeshDefinitionFrame.NavigationService.Navigate(configuration.GetMeshDefinitionPage());
            AnalysisFrame.NavigationService.Navigate(configuration.GetAnalysisPage());
            ResultFrame.NavigationService.Navigate(configuration.GetResultPage());
            ReportFrame.NavigationService.Navigate(configuration.GetReportPage());
            if (configuration.GetPropertiesPage() == null)
            {
                // Collapses the properties caption when the configuration has no properties page.
                PropertiesTextblock.Height = 0.0d;
            }
            // If the build fails, the pages stay shown but no geometry, dimensions or layer tree
            // are added.
            if (!configuration.Build(true))
            {
                return;
            }
            // The image is read again after Build, so any image set during the build is shown.
            ConfigurationImage.Source = configuration.image;
            configuration.FillDimensions(dimensionEntities);
            configuration.FillExtraVisualObjects(extraEntities);
            showDimensions = true;
            AddDimensionEntities();
            AddExtraEntities();
            // With the mesh just reset to null, this only empties the tree.
            FillLayerTree();
            Engine.Scene().ZoomFit();
        }

        private void OnEngineMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (configuration == null)
            {
                return;
            }
            // A double click with the middle button fits the view; it is ignored until a
            // configuration exists.
            if (e.ChangedButton == MouseButton.Middle && e.ClickCount == 2)
            {
                Engine.Scene().ZoomFit();
            }
        }

        /// <summary>
        /// Template callback after inputs change. It repeats the build half of
        /// OnConfigurationChanged without touching the pages and drops the mesh, so the model must
        /// be meshed again before analysis.
        /// </summary>
        private void RebuildConfiguration()
        {
            AnalysisPanel.Visibility = Visibility.Hidden;
            HideLegend();
            if (configuration == null)
            {
                return;
            }
            mesh = null;
            dimensionEntities.Clear();
            extraEntities.Clear();
            if (!configuration.Build(true))
            {
                return;
            }
            configuration.FillDimensions(dimensionEntities);
            configuration.FillExtraVisualObjects(extraEntities);
            showDimensions = true;
            AddDimensionEntities();
            AddExtraEntities();
            FillLayerTree();
            Engine.Scene().ZoomFit();
        }

        private void BuildMesh()
        {
            AnalysisPanel.Visibility = Visibility.Hidden;
            HideLegend();
            if (gmsh == "" || configuration == null)
            {
                return;
            }
            string geoFilename = Path.Combine(workingDirectory, analyseName + "");
            string meshFilename = Path.Combine(workingDirectory, analyseName + "");
            Process process;
            // In two-pass mode, the geometry is written with the true flag and meshed once, then
            // written again with false and meshed a second time. The first pass's exit code is not
            // checked.
            if (configuration.twopassbuild)
            {
                if (!configuration.WriteGeoFile(geoFilename, true))
                {
                    return;
                }
                Process firstPass = new Process();
                firstPass.StartInfo.FileName = gmsh;
                firstPass.StartInfo.Arguments = string.Format("", geoFilename);
                firstPass.Start();
                UIServices.SetBusyState();
                // Waits at most 100000 ms, that is 100 s.
                firstPass.WaitForExit(100000);
                if (!configuration.WriteGeoFile(geoFilename, false))
                {
                    return;
                }
            }
            else
            {
                if (!configuration.WriteGeoFile(geoFilename, true))
                {
                    return;
                }
            }

            process = new Process();
            process.StartInfo.FileName = gmsh;
            process.StartInfo.Arguments = string.Format("", geoFilename);
            process.Start();
            UIServices.SetBusyState();
            process.WaitForExit(100000);
            int exitCode;
            // ExitCode throws while the process is still running, for example after the 100 s
            // timeout; that case is treated as failure code 1.
            try
            {
                exitCode = process.ExitCode;
            }
            catch (Exception)
            {
                exitCode = 1;
            }
            // Success needs exit code 0 and an existing mesh file. On failure, a still-running
            // mesher is killed, the mesh stays null and an error is shown.
            if (exitCode != 0 || !File.Exists(meshFilename))
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
                MessageBox.Show(application.GetTranslated("EXE.MSHBUILDERROR"));
                mesh = null;
                return;
            }
            // Loads the mesh into the scene, then rebuilds the tree so it lists the mesh groups.
            LoadMesh();
            FillLayerTree();
            Engine.Scene().ZoomFit();
        }

        private void LoadMesh()
        {
            // Group mode with factor 0 shows the undeformed mesh coloured by group; results are
            // hidden until an analysis loads them.
            plotMode = PlotMode.Group;
            plotFactor = 0d;
            AnalysisPanel.Visibility = Visibility.Visible;
            ResultPanel.Visibility = Visibility.Hidden;
            HideLegend();
            Design design = Engine.Scene();
            design.Focus();
            design.Clear();
            design.ActiveViewport.DisplayMode = displayType.Flat;
            string meshFilename = Path.Combine(workingDirectory, analyseName + "");
            mesh = new ShellMesh("");

            // Counts leaf groups (no subgroups) that are either visible as groups or carry
            // subgroup colours; only these get a colour.
            int colorCount = 0;
            foreach (FEAGroup group in configuration.groups)
            {
                if ((group.groupvisible || group.subGroupsColor.Count > 0) && group.subGroups.Count == 0)
                {
                    colorCount++;
                }
            }

            int colorIndex = 0;
            for (int i = 0; i < configuration.groups.Count; i++)
            {
                FEAGroup group = configuration.groups[i];
                System.Windows.Media.Color color;
                if ((group.groupvisible || group.subGroupsColor.Count > 0) && group.subGroups.Count == 0)
                {
                    // Colours are spread over the map at (index+1)/count. For example, with three
                    // coloured groups the positions are 1/3, 2/3 and 1. When the count is 0, this
                    // branch never runs, so no division by zero occurs.
                    color = WPFUtils._GetMapColor((double)(colorIndex + 1) / colorCount);
                    colorIndex++;
                }
                else
                {
                    // Groups that are not coloured get a transparent colour.
                    color = System.Windows.Media.Colors.Transparent;
                }
                // Group ids are 1-based positions in configuration.groups.
                mesh.groups.Add(new ShellGroup(i + 1, group.name, color, group.datas, group.visible, group.enable, group.groupvisible, group.subGroups, group.subGroupsIntersection, group.subGroupsColor));
            }
            // Group visibility is updated on the groups just added, before the mesh file is read.
            UpdateGroupVisibility();
            mesh.LoadFromMSH(meshFilename, false);
            mesh.BuildEntity(design.Entities, design.Blocks, plotMode, 1d, System.Windows.Media.Colors.LightGray);
            // The scene was cleared above, so dimensions and extra entities must be added again.
            if (showDimensions)
            {
                AddDimensionEntities();
            }
            AddExtraEntities();
            design.ZoomFit();
            design.Invalidate();
        }

        private void RunAnalysis()
        {
            // Needs an existing solver file, a configuration and a solution; it also stops when
            // DoAnalysis reports failure, so no results are loaded.
            if (!File.Exists(aster) || configuration == null || solution == null)
            {
                return;
            }
            if (!configuration.DoAnalysis(aster, workingDirectory, analyseName, solution, analysisMode))
            {
                return;
            }
            LoadResults(Path.Combine(workingDirectory, analyseName + ""));
            // Saves the configuration's data after the results are loaded.
            configuration.SaveData();
        }

        private void LoadResults(string aResultFilename)
        {
            // The result panel is shown before the checks, so it stays visible even when no
            // results load.
            ResultPanel.Visibility = Visibility.Visible;
            if (mesh == null || configuration == null)
            {
                return;
            }
            if (solution == null)
            {
                return;
            }
            // The displacement array holds six values per node, and the first three are taken as
            // translations. Stress, strain and compression hold one value per node. Shorter arrays
            // make the loop throw.
            configuration.LoadResults(aResultFilename, out double[] displacements, out double[] stresses, out double[] strains, out double[] compressions);
            for (int i = 0; i < mesh.nodes.Count; i++)
            {
                ShellNode node = mesh.nodes[i];
                // For node i = 2, indices 12, 13 and 14 are read. Dividing by 1000 is undone for
                // display by PlotModeLegendConvertion: a solver value of 5 is stored as 0.005 and
                // shown in the legend as 5.
                node.Ux = displacements[6 * i] / 1000d;
                node.Uy = displacements[(6 * i) + 1] / 1000d;
                node.Uz = displacements[(6 * i) + 2] / 1000d;
                node.Stress = stresses[i];
                node.Strain = strains[i];
                node.Compression = compressions[i];
            }
            // Selects the plot mode for combobox index 1, which depends on whether the owner
            // accepts compression.
            plotMode = PlotModeHelper.ConvertComboboxToPlotMode(1, configuration.owner.acceptCompression);
            plotFactor = 1d;
            configuration.InitializeResultPage(plotMode, plotFactor, true);
            Engine.Scene().ZoomFit();
        }

        /// <summary>
        /// Redraw callback for the result page, also used after layer-tree toggles. It clears the
        /// scene and rebuilds the mesh entity with the given mode and deformation factor. It does
        /// nothing until a mesh exists.
        /// </summary>
        public void ResultChanged(PlotMode aPlotMode, double aFactor, bool aShowDimensions)
        {
            if (mesh == null)
            {
                return;
            }
            plotMode = aPlotMode;
            plotFactor = aFactor;
            Design design = Engine.Scene();
            design.Focus();
            design.Clear();
            design.ActiveViewport.DisplayMode = displayType.Flat;
            mesh.BuildEntity(design.Entities, design.Blocks, plotMode, plotFactor, System.Windows.Media.Colors.LightGray);
            // Group and Mesh plots carry no scalar field, so they show no legend.
            if (plotMode == PlotMode.Mesh || plotMode == PlotMode.Group)
            {
                HideLegend();
            }
            else
            {
                // The legend range comes from mesh.min and mesh.max, read after BuildEntity, and
                // is converted for display.
                ShowLegend(PlotModeLegendTitle(aPlotMode), PlotModeLegendUnits(aPlotMode), PlotModeLegendConvertion(aPlotMode, mesh.min), PlotModeLegendConvertion(aPlotMode, mesh.max));
            }
            // While the configuration is taking screenshots, the caller's flag decides whether
            // dimensions appear; otherwise the window's showDimensions does.
            bool dimensions = configuration.screenShoting ? aShowDimensions : showDimensions;
            if (dimensions)
            {
                AddDimensionEntities();
            }
            AddExtraEntities();
            design.Invalidate();
        }

        /// <summary>
        /// Each plain mode and its iso variant share one translated title; all other modes return
        /// an empty title.
        /// </summary>
        public string PlotModeLegendTitle(PlotMode aPlotMode)
        {
            string message = "";
            switch (aPlotMode)
            {
                case PlotMode.Displacement:
                case PlotMode.IsoDisplacement:
                    message = application.GetTranslated("");
                    break;
                case PlotMode.Stress:
                case PlotMode.IsoStress:
                    message = application.GetTranslated("");
                    break;
                case PlotMode.Strain:
                case PlotMode.IsoStrain:
                    message = application.GetTranslated("");
                    break;
                case PlotMode.Compression:
                case PlotMode.IsoCompression:
                    message = application.GetTranslated("");
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// Units come from the model's unit set; stress and compression share the stress unit.
        /// </summary>
        public string PlotModeLegendUnits(PlotMode aPlotMode)
        {
            string message = "";
            switch (aPlotMode)
            {
                case PlotMode.Displacement:
                case PlotMode.IsoDisplacement:
                    message = selectionController.model.Units.GetUnitLabel(UNIT.Displacement);
                    break;
                case PlotMode.Stress:
                case PlotMode.Compression:
                case PlotMode.IsoStress:
                case PlotMode.IsoCompression:
                    message = selectionController.model.Units.GetUnitLabel(UNIT.Stress);
                    break;
                case PlotMode.Strain:
                case PlotMode.IsoStrain:
                    message = "";
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// Only the displacement modes are scaled. For example, 0.004 becomes 4, which reverses the
        /// division by 1000 in LoadResults.
        /// </summary>
        public double PlotModeLegendConvertion(PlotMode aPlotMode, double aValue)
        {
            double factor = 1;
            if (aPlotMode == PlotMode.Displacement || aPlotMode == PlotMode.IsoDisplacement)
            {
                factor = 1000;
            }
            return aValue * factor;
        }

        private void FillLayerTree()
        {
            // Clearing first leaves the tree empty when there is no mesh.
            LayerTree.Items.Clear();
            if (mesh == null)
            {
                return;
            }
            layerTreeReady = false;
            LayerTree.Columns1[0].Width = 75;
            // The two extra columns are added only while just one column exists, so repeated calls
            // do not add more columns.
            if (LayerTree.Columns1.Count == 1)
            {
                LayerTree.Columns1.Add(new TreeviewColumn("", 130));
                LayerTree.Columns1.Add(new TreeviewColumn("", 50));
            }
            // Removing the handlers before adding them means each fires once, however often the
            // tree is rebuilt.
            LayerTree.OnInitTextBlock -= OnLayerTreeInitTextBlock;
            LayerTree.OnInitCheckBox -= OnLayerTreeInitCheckBox;
            LayerTree.OnCheckBoxCheck -= OnLayerTreeCheckBoxCheck;
            LayerTree.OnInitTextBlock += OnLayerTreeInitTextBlock;
            LayerTree.OnInitCheckBox += OnLayerTreeInitCheckBox;
            LayerTree.OnCheckBoxCheck += OnLayerTreeCheckBoxCheck;
            LayerTree.currentColumns = ColumnsIndex.First;

            ExtendedTreeviewItem root = new ExtendedTreeviewItem(LayerTree, "", 0);
            root.SetControlType(0, ControlType.None);
            root.SetControlType(1, ControlType.None);
            root.SetControlType(2, ControlType.None);
            LayerTree.Items.Add(root);

            // One row per group visible as a group, sorted by name. The row's Tag holds the
            // ShellGroup, and its data pairs become child rows tagged with the pair.
            foreach (ShellGroup aGroup in mesh.groups.Where(x => x.groupvisible).OrderBy(y => y.name).ToList())
            {
                ExtendedTreeviewItem child = new ExtendedTreeviewItem(LayerTree, "", 1);
                child.Tag = aGroup;
                child.ShowHorizontalLines(true);
                child.SetControlType(0, ControlType.CheckBox);
                child.SetControlType(1, ControlType.None);
                child.SetControlType(2, ControlType.None);
                root.Items.Add(child);
                foreach (KeyValuePair<string, string> data in aGroup.datas)
                {
                    ExtendedTreeviewItem subchild = new ExtendedTreeviewItem(LayerTree, "", 2);
                    subchild.Tag = data;
                    subchild.SetControlType(0, ControlType.None);
                    subchild.SetControlType(1, ControlType.None);
                    child.Items.Add(subchild);
                }
            }

            // The final row carries the checkbox that shows or hides dimensions.
            ExtendedTreeviewItem dimensionsItem = new ExtendedTreeviewItem(LayerTree, "", 1);
            dimensionsItem.SetControlType(0, ControlType.CheckBox);
            dimensionsItem.SetControlType(1, ControlType.None);
            dimensionsItem.SetControlType(2, ControlType.None);
            root.Items.Add(dimensionsItem);
            layerTreeReady = true;
        }

        /// <summary>
        /// Sets the text of each cell while the tree builds. The header branch writes bold
        /// translated captions. The group branch reads the ShellGroup from Tag, showing its name
        /// and its colour swatch. The data branch shows key and value. The last branch paints a
        /// black swatch.
        /// </summary>
        private void OnLayerTreeInitTextBlock(ExtendedTreeviewItem aItem, TextBlock aText, string aContent, int aColumn)
        {
            if (aContent == "")
            {
                if (aColumn == 0)
                {
                    aText.Text = application.GetTranslated("");
                }
                else if (aColumn == 1)
                {
                    aText.Text = application.GetTranslated("");
                }
                else if (aColumn == 2)
                {
                    aText.Text = application.GetTranslated("");
                }
                aText.FontWeight = FontWeights.Bold;
                aText.Foreground = System.Windows.Media.Brushes.DimGray;
            }
            else if (aContent == "")
            {
                ShellGroup pGroup = (ShellGroup)aItem.Tag;
                if (aColumn == 1)
                {
                    aText.Text = pGroup.name;
                    aText.Foreground = System.Windows.Media.Brushes.DimGray;
                }
                else if (aColumn == 2)
                {
                    aText.Background = new SolidColorBrush(pGroup.color);
                }
            }
            else if (aContent == "")
            {
                if (aColumn == 1)
                {
                    KeyValuePair<string, string> item = (KeyValuePair<string, string>)aItem.Tag;
                    aText.Text = item.Key + "" + item.Value;
                    aText.Foreground = System.Windows.Media.Brushes.DimGray;
                }
            }
            else if (aContent == "")
            {
                if (aColumn == 1)
                {
                    aText.Text = "";
                    aText.Foreground = System.Windows.Media.Brushes.DimGray;
                }
                else if (aColumn == 2)
                {
                    aText.Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                }
            }
        }

        /// <summary>
        /// A group checkbox mirrors group.visible and is enabled according to group.enable; the
        /// dimensions checkbox mirrors showDimensions.
        /// </summary>
        private void OnLayerTreeInitCheckBox(ExtendedTreeviewItem aItem, CheckBox aCheckBox, string aContent, int aColumn)
        {
            if (aContent == "")
            {
                ShellGroup pGroup = (ShellGroup)aItem.Tag;
                aCheckBox.IsChecked = pGroup.visible;
                aCheckBox.IsEnabled = pGroup.enable;
            }
            else if (aContent == "")
            {
                aCheckBox.IsChecked = showDimensions;
            }
        }

        /// <summary>
        /// Runs on every layout pass while the window is visible. It keeps the viewport's initial
        /// view equal to the configuration's and assigns only when the two differ. With no
        /// configuration, an undefined view is replaced by isometric.
        /// </summary>
        private void OnEngineLayoutUpdated(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            viewType currentView = Engine.Scene().ActiveViewport.InitialView;
            if (configuration == null)
            {
                if (Engine.Scene().ActiveViewport.InitialView == viewType.Other)
                {
                    Engine.Scene().ActiveViewport.InitialView = viewType.Isometric;
                }
                return;
            }
            viewType configurationView = configuration.GetViewType();
            if (configurationView != currentView)
            {
                Engine.Scene().ActiveViewport.InitialView = configurationView;
            }
        }

        private void AddDimensionEntities()
        {
            if (!contentRendered)
            {
                return;
            }
            // Creates the layer on first use, then adds the stored dimension entities to the
            // scene.
            if (!Engine.Scene().Layers.Contains(""))
            {
                Engine.Scene().Layers.Add("", System.Drawing.Color.Black);
            }
            Engine.Scene().Entities.AddRange(dimensionEntities);
        }

        private void AddExtraEntities()
        {
            if (!contentRendered)
            {
                return;
            }
            // The extra entities are added before the configuration check, so they appear even
            // without a configuration.
            Engine.Scene().Entities.AddRange(extraEntities);
            if (configuration == null)
            {
                return;
            }
            if (configuration.NeedToZInvertEntities())
            {
                // Scaling X and Z by -1 equals a 180-degree turn about Y. It applies to every
                // entity in the scene, not only the extra ones. Regen follows so the transformed
                // entities are redrawn.
                Engine.Scene().Entities.Scale(-1, 1, -1);
                Engine.Scene().Entities.Regen();
            }
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // From here on, entities may be added, so the lists filled earlier are added now.
            contentRendered = true;
            AddDimensionEntities();
            AddExtraEntities();

            viewType currentView = Engine.Scene().ActiveViewport.InitialView;
            if (configuration != null)
            {
                viewType configurationView = configuration.GetViewType();
                if (configurationView != currentView)
                {
                    Engine.Scene().ActiveViewport.InitialView = configurationView;
                }
            }
            else if (Engine.Scene().ActiveViewport.InitialView == viewType.Other)
            {
                Engine.Scene().ActiveViewport.InitialView = viewType.Isometric;
            }

            // Loads the selected configuration if none has been loaded yet.
            if (configuration == null || !configuration.loaded)
            {
                OnConfigurationChanged(null, null);
            }
            Engine.Scene().ZoomFit();

            // The scripted sequence runs only when ShowDialog supplied options.
            if (externalOptions == null || configuration == null)
            {
                return;
            }
            configuration.SetExternalOptions(externalOptions, reportController);
            // Cleared so the scripted run happens only once.
            externalOptions = null;
            BuildMesh();
            RunAnalysis();
            // The result values are copied before reporting, so ShowDialog returns them even if no
            // report is made.
            externalResults = new Dictionary<string, string>(configuration.GetReportValues());
            // The template path is relative to the working directory; the table-definition path is
            // resolved through the report controller.
            configuration.GetAllReportFilenames(out _, out string aTemplatefilename, out string aTabledefinitionfilename);
            aTemplatefilename = Path.Combine(workingDirectory, aTemplatefilename);
            aTabledefinitionfilename = reportController.SearchTableFilename(application, aTabledefinitionfilename);
            // When a report can be made, closing is left to OnReportCompleted; otherwise the
            // window closes here, after deleting the working directory if only the report is to be
            // kept.
            if (mesh != null && File.Exists(aTemplatefilename) && File.Exists(aTabledefinitionfilename))
            {
                DoReporting(aTemplatefilename, aTabledefinitionfilename);
                return;
            }
            if (keepOnlyReport)
            {
                try
                {
                    Directory.Delete(workingDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            Close();
        }

        /// <summary>
        /// Ignored while the tree is being built. A group checkbox updates group.visible and the
        /// mesh's visibility, and the dimensions checkbox updates showDimensions; both then redraw
        /// with the current plot.
        /// </summary>
        private void OnLayerTreeCheckBoxCheck(ExtendedTreeviewItem aItem, CheckBox aCheckBox, string aContent, int aColumn)
        {
            if (!layerTreeReady)
            {
                return;
            }
            if (aContent == "")
            {
                ShellGroup group = (ShellGroup)aItem.Tag;
                group.visible = aCheckBox.IsChecked.Value;
                UpdateGroupVisibility();
                ResultChanged(plotMode, plotFactor, showDimensions);
            }
            else if (aContent == "")
            {
                showDimensions = aCheckBox.IsChecked.Value;
                ResultChanged(plotMode, plotFactor, showDimensions);
            }
        }

        /// <summary>
        /// Requires a mesh. It saves the visible groups, a copy of the camera and the plot settings
        /// so OnReportCompleted can restore them after the filler changes the view. Camera
        /// animation is turned off so camera changes made while filling are not animated.
        /// </summary>
        public void DoReporting(string aTemplatefilename, string aTabledefinitionfilename)
        {
            visibleGroups.Clear();
            foreach (ShellGroup aGroup in mesh.groups)
            {
                if (aGroup.visible)
                {
                    visibleGroups.Add(aGroup);
                }
            }

            Design design = Engine.Scene();
            design.AnimateCamera = false;
            savedCamera = (Camera)design.ActiveViewport.Camera.Clone();
            savedPlotMode = plotMode;
            savedPlotFactor = plotFactor;
            savedShowDimensions = showDimensions;

            FEADocumentFiller filler = new FEADocumentFiller(Dispatcher, studyName, analyseName, configuration, mesh);
            // When there is no report controller, reporting stops here with the saved state left
            // unused.
            if (reportController == null)
            {
                return;
            }
            configuration.SetReportTemplates(aTemplatefilename, aTabledefinitionfilename);
            reportController.InitializeReport(filler, aTemplatefilename, aTabledefinitionfilename, OnReportProgress, OnReportCompleted);
            // The progress bar advances one step per placeholder, through OnReportProgress.
            progressBar.Maximum = reportController.PlaceHolderCount();
            progressBar.Value = 0;
            reportController.FillDocument();
        }

        private void OnReportProgress()
        {
            progressBar.Value += 1;
            progressBar.InvalidateVisual();
        }

        private void OnReportCompleted()
        {
            progressBar.Value = 0;
            // Saved in the working directory under the analysis name; for example, analysis "A1"
            // gives A1.mht.
            string reportFilename = Path.Combine(workingDirectory, analyseName + ".mht");
            reportController.SaveAs(reportFilename);
            configuration.SetReportFilename(reportFilename);
            // Groups in the snapshot become visible again, and all others are hidden.
            foreach (ShellGroup aGroup in mesh.groups)
            {
                aGroup.visible = visibleGroups.Contains(aGroup) ? true : false;
            }
            // Restores the plot mode, factor and dimension setting that were in use before
            // reporting.
            configuration.InitializeResultPage(savedPlotMode, savedPlotFactor, savedShowDimensions);

            Design design = Engine.Scene();
            design.AnimateCamera = true;
            design.ActiveViewport.Camera = savedCamera;
            design.ZoomFit();

            configuration.SaveData();
            // Interactive runs stay open. Scripted runs copy the report if requested, replacing
            // any existing file of that name in the study directory, then delete the working
            // directory and close.
            if (!externalMode)
            {
                return;
            }
            if (keepOnlyReport)
            {
                string filename = Path.Combine(studyDirectory, Path.GetFileName(reportFilename));
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                File.Copy(reportFilename, filename);
                try
                {
                    Directory.Delete(workingDirectory, true);
                }
                catch (Exception)
                {
                }
            }
            Close();
        }

        /// <summary>
        /// Passes true for dimensions; ResultChanged uses that value only while the configuration
        /// is taking screenshots.
        /// </summary>
        public void RefreshWindow()
        {
            ResultChanged(plotMode, plotFactor, true);
        }

        public void UpdateGroupVisibility()
        {
            // Needs a non-null mesh; callers run it after the mesh exists.
            mesh.UpdateGroupVisibility();
        }

        /// <summary>
        /// Only the A key acts. It reads the camera rotation as Euler angles and converts them from
        /// radians to degrees, then toggles the turntable.
        /// </summary>
        private void OnEngineKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.A)
            {
                return;
            }
            Engine.Scene().ActiveViewport.Camera.Rotation.ToEulerAngles(ref angleX, ref angleY, ref angleZ);
            angleY *= 180.0 / Math.PI;
            angleZ *= 180.0 / Math.PI;
            angleX *= 180.0 / Math.PI;
            // A negative Z angle is moved into 0 to 360 and the X angle flips sign; for example,
            // -30 becomes 330.
            if (angleZ < 0)
            {
                angleZ += 360;
                angleX *= -1;
            }
            animating = !animating;
            if (animating)
            {
                Engine.StartEngineAnimation();
            }
            else
            {
                Engine.StopEngineAnimation();
            }
        }

        private void OnEngineAnimating(object sender, EventArgs e)
        {
            Design design = Engine.Scene();
            // Each tick turns the view 1 degree about Z and wraps past 360, so 361 becomes 1.
            angleZ++;
            if (angleZ > 360)
            {
                angleZ -= 360;
            }
            // Z-up scenes combine the Z spin with a tilt of angleX about Y; other orientations put
            // a fixed 90-degree turn about X first in the product.
            if (design.OrientationMode == orientationType.UpAxisZ)
            {
                design.ActiveViewport.Camera.Rotation = new Quaternion(Vector3D.AxisZ, angleZ) * new Quaternion(Vector3D.AxisY, angleX);
            }
            else
            {
                design.ActiveViewport.Camera.Rotation = new Quaternion(Vector3D.AxisX, 90) * new Quaternion(Vector3D.AxisZ, angleZ) * new Quaternion(Vector3D.AxisY, angleX);
            }
            design.Invalidate();
        }
    }
}
