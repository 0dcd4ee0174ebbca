/*
 * Adds a reporting tab to the host ribbon and builds a report for the current study from a
 * template file and a table file. SelectTemplatesButton_Click copies the chosen files into the
 * study directory and records their names in the view model. GenerateReportButton_Click saves the
 * scene's camera, visible layers and draw flags, then starts ReportController filling the
 * document; ReportController reports back through ReportProgress and ReportCompleted.
 * ReportCompleted saves the report and puts the saved scene state back. ProjectChanged sets the
 * study directory, module and solver name that the button handlers read later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Layer = Obdanix.MetaPiping.Core.Layer;

namespace Obdanix.Reporting
{
	/// <summary>
	/// The host reaches this class only through the interfaces listed here: plugin setup,
	/// translation, startup, ribbon, selection, drawing, settings and project callbacks.
	/// </summary>
	public class Reporting : IObdanixPlugin, IObdanixTranslatable,
		IObdanixStartApplicationObserver, IObdanixRibbonObserver,
		IObdanixSelectionObserver,
		IObdanixDrawObserver, IObdanixSettingItemObserver,
		IObdanixProjectModelObserver
	{
		IObdanixApplication m_Application = null;

		ReportingViewModel m_ViewModel = new ReportingViewModel();

		/// <summary>
		/// A single report controller, handed to every reporting observer in ApplicationStarted, so
		/// all of them feed the same document.
		/// </summary>
		ReportController m_ReportController = new ReportController();

		SelectionController m_SelectionController = null;

		DrawController m_DrawController = null;


		/// <summary>
		/// Set in AddRibbonTabToRibbon and compared by name in AddControlsToRibbonTab and
		/// RibbonTabChange to tell this plugin's tab apart from the others.
		/// </summary>
		string m_RibbonTabName = "";

		Boolean m_RibbonTabIsActive = false;

		RibbonGroup m_ReportGroup = null;
		RibbonGroup m_RulesGroup = null;
		RibbonGroup m_DataGroup = null;

		RibbonButton m_SelectTemplatesButton = null;
		RibbonButton m_OpenTemplateButton = null;
		RibbonButton m_GenerateReportButton = null;
		RibbonButton m_OpenReportButton = null;

		RibbonTextBox m_TemplateTextBox = null;
		RibbonTextBox m_TableTextBox = null;
		RibbonTextBox m_ReportTextBox = null;

		ProgressBar m_Progress = null;


		ReportingSettingPage m_SettingPage = new ReportingSettingPage();

		public string studyDirectory = "";

		public string solverName = "";

		public ObdanixModule currentModule;

		/// <summary>
		/// Cloned copy of the active camera, taken before generation and put back in
		/// ReportCompleted.
		/// </summary>
		devDept.Eyeshot.Camera m_BackupCamera = null;

		/// <summary>
		/// Layers that were visible when generation started, stored by name so visibility can be
		/// restored on the model layers and the scene layers alike.
		/// </summary>
		List<string> m_VisibleLayerNames = new List<string>();

		/// <summary>
		/// The m_Saved fields hold display settings captured in GenerateReportButton_Click and
		/// written back in ReportCompleted.
		/// </summary>
		DisplayMode m_SavedDisplayMode;

		bool m_SavedShowNodePoint = false;

		int m_SavedShowNodeName = 0;

		bool m_SavedOriginSymbolVisible = false;

		bool m_SavedCoordinateSystemIconVisible = false;

		bool m_SavedShowStudyLinks = false;

		bool m_SavedShowLabels = false;

		public string Title
		{
			get { return Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(68); }
		}

		public string Description
		{
			get { return Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(72); }
		}

		private string SettingItemName
		{
			get { return Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(12); }
		}


		/// <summary>
		/// Registers SettingItemName with the settings controller when there is one;
		/// SelectSettingItem and GetSettingItem32x32BitmapImage match that same name later.
		/// </summary>
		public void SetApplication(IObdanixApplication aApplication)
		{
			m_Application = aApplication;

			IObdanixSettingsController settingsController = m_Application.GetSettingsController();

			if (settingsController != null)
				settingsController.AddSettingItemControl(SettingItemName);
		}

		public void TranslateAll()
		{
			m_SettingPage.TranslateAll();
		}

		/// <summary>
		/// Each plugin that implements IObdanixReportingObserver gets the shared m_ReportController
		/// here.
		/// </summary>
		public void ApplicationStarted()
		{
			m_SettingPage.SetApplication(m_Application);

			foreach (IObdanixReportingObserver obs in
					(m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixReportingObserver>())
				obs.SetReportController(m_ReportController);
		}

		/// <summary>
		/// Fetches or creates the tab under the translated name, hides it and makes it the ribbon's
		/// selected item.
		/// </summary>
		public void AddRibbonTabToRibbon(Ribbon aRibbon)
		{
			m_RibbonTabName = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(12));

			RibbonTab tabItem = (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(
				m_RibbonTabName, m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(76)));

			tabItem.Visibility = Visibility.Hidden;

			aRibbon.SelectedItem = tabItem;
		}


		//----------------------------------------------------------------------------


		public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
		{
			// Returns early when SelectTokenizer(20) is false; in that case no ribbon controls are
			// created and their fields stay null.
			if (!Obdanix.Reporting.Consumers.RepositoryMockConsumer.SelectTokenizer(20))
				return;

			// The host calls this for each tab, and only the tab created in AddRibbonTabToRibbon
			// receives controls.
			if (aRibbonTabName != m_RibbonTabName)
				return;

			m_ReportGroup = new RibbonGroup();
			m_ReportGroup.Header = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(20));
			aTab.Items.Add(m_ReportGroup);

			m_SelectTemplatesButton = new RibbonButton();
			m_SelectTemplatesButton.Label = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(80));
			m_SelectTemplatesButton.LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(84));
			m_SelectTemplatesButton.Click += new RoutedEventHandler(SelectTemplatesButton_Click);
			m_ReportGroup.Items.Add(m_SelectTemplatesButton);

			TextBlock templateTextBlock = new TextBlock();
			templateTextBlock.Margin = new Thickness(0, 4, 0, 0);
			templateTextBlock.Height = 20;
			templateTextBlock.VerticalAlignment = VerticalAlignment.Center;
			templateTextBlock.Text = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(88));
			m_ReportGroup.Items.Add(templateTextBlock);

			TextBlock tableTextBlock = new TextBlock();
			tableTextBlock.Margin = new Thickness(0, 4, 0, 0);
			tableTextBlock.Height = 20;
			tableTextBlock.VerticalAlignment = VerticalAlignment.Center;
			tableTextBlock.Text = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(92));
			m_ReportGroup.Items.Add(tableTextBlock);

			// Template and table boxes are read-only; only SelectTemplatesButton_Click and
			// ProjectChanged write their text.
			m_TemplateTextBox = new RibbonTextBox();
			m_TemplateTextBox.TextBoxWidth = 200;
			m_TemplateTextBox.IsEnabled = false;
			m_ReportGroup.Items.Add(m_TemplateTextBox);

			m_TableTextBox = new RibbonTextBox();
			m_TableTextBox.TextBoxWidth = 200;
			m_TableTextBox.IsEnabled = false;
			m_ReportGroup.Items.Add(m_TableTextBox);

			m_OpenTemplateButton = new RibbonButton();
			m_OpenTemplateButton.Label = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(96));
			m_OpenTemplateButton.LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(100));
			m_OpenTemplateButton.Click += new RoutedEventHandler(OpenTemplateButton_Click);
			m_ReportGroup.Items.Add(m_OpenTemplateButton);

			m_RulesGroup = new RibbonGroup();
			m_RulesGroup.Header = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(104));
			aTab.Items.Add(m_RulesGroup);

			m_DataGroup = new RibbonGroup();
			m_DataGroup.Header = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(108));
			aTab.Items.Add(m_DataGroup);

			TextBlock reportTextBlock = new TextBlock();
			reportTextBlock.Margin = new Thickness(5, 4, 0, 0);
			reportTextBlock.Height = 20;
			reportTextBlock.VerticalAlignment = VerticalAlignment.Center;
			reportTextBlock.Text = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(112));
			m_DataGroup.Items.Add(reportTextBlock);

			// The report box stays editable, and its text becomes the report name that is passed
			// to the view model and to the document filler.
			m_ReportTextBox = new RibbonTextBox();
			m_ReportTextBox.TextBoxWidth = 200;
			m_DataGroup.Items.Add(m_ReportTextBox);

			// Its Maximum is set for each report from the placeholder count in
			// GenerateReportButton_Click.
			m_Progress = new ProgressBar();
			m_Progress.Width = 202;
			m_Progress.Height = 10;
			m_Progress.Margin = new Thickness(5, 0, 0, 0);
			m_DataGroup.Items.Add(m_Progress);

			m_GenerateReportButton = new RibbonButton();
			m_GenerateReportButton.Label = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(116));
			m_GenerateReportButton.LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(120));
			m_GenerateReportButton.Click += new RoutedEventHandler(GenerateReportButton_Click);
			m_DataGroup.Items.Add(m_GenerateReportButton);

			m_OpenReportButton = new RibbonButton();
			m_OpenReportButton.Label = m_Application.GetTranslated(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(124));
			m_OpenReportButton.LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(100));
			m_OpenReportButton.Click += new RoutedEventHandler(OpenReportButton_Click);
			m_DataGroup.Items.Add(m_OpenReportButton);
		}

		public void PreviewRibbonTabChange(string aRibbonTabName)
		{
		}

		/// <summary>
		/// Entering this tab sets the flag and reapplies the reporting view; leaving it clears the
		/// flag.
		/// </summary>
		public void RibbonTabChange(string aRibbonTabName)
		{
			if (aRibbonTabName == m_RibbonTabName)
			{
				m_RibbonTabIsActive = true;

				ApplyReportingView();
			}
			else if (m_RibbonTabIsActive)
			{
				m_RibbonTabIsActive = false;
			}
		}

		/// <summary>
		/// Does nothing until SetDrawController has run. Each reporting observer receives the same
		/// new, empty dictionary, and then supports are shown, lump masses hidden and element
		/// coloring cleared. ReportCompleted calls this again after putting the saved display state
		/// back.
		/// </summary>
		private void ApplyReportingView()
		{
			if (m_DrawController == null)
				return;

			Dictionary<ReportingProperty, object> reportingProperties = new Dictionary<ReportingProperty, object>();

			foreach (IObdanixReportingObserver obs in
					(m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixReportingObserver>())
				obs.SetReportingView(reportingProperties);

			m_DrawController.SetShowSupports(true);

			m_DrawController.SetShowLumpMasses(false);

			m_DrawController.UncolorList();
		}


		public void HidingPage(string aPagename)
		{
		}

		/// <summary>
		/// Returns early when SelectTokenizer(24) is false, and also when the dialog does not
		/// return true.
		/// </summary>
		private void SelectTemplatesButton_Click(object sender, RoutedEventArgs e)
		{
			if (!Obdanix.Reporting.Consumers.RepositoryMockConsumer.SelectTokenizer(24))
				return;

			SelectTemplatesWindow selectTemplatesWindow = new SelectTemplatesWindow(m_Application);

			bool? dialogResult = selectTemplatesWindow.ShowDialog();

			if (!dialogResult.Value)
				return;

			// Previous reporting files are removed before the new selection is applied.
			m_ViewModel.RemoveReportingFiles();

			string templateFilename = "";

			// An empty selection leaves the name as "", so the text box below shows "". Example:
			// "C:\T\plan.docx" with study "D:\S" is copied to "D:\S\plan.docx", and the box shows
			// "plan.docx".
			if (selectTemplatesWindow.TemplateFilename != "")
			{
				templateFilename = Path.Combine(studyDirectory, Path.GetFileName(selectTemplatesWindow.TemplateFilename));

				// Any existing copy is deleted first on a best-effort basis; the copy itself also
				// overwrites.
				if (File.Exists(templateFilename))
					TryRemovingFile(templateFilename);

				File.Copy(selectTemplatesWindow.TemplateFilename, templateFilename, true);
			}

			string tableFilename = "";

			if (selectTemplatesWindow.TableFilename != "")
			{
				tableFilename = Path.Combine(studyDirectory, Path.GetFileName(selectTemplatesWindow.TableFilename));

				if (File.Exists(tableFilename))
					TryRemovingFile(tableFilename);

				File.Copy(selectTemplatesWindow.TableFilename, tableFilename, true);
			}

			m_TemplateTextBox.Text = Path.GetFileName(templateFilename);

			m_TableTextBox.Text = Path.GetFileName(tableFilename);

			// Only bare file names are stored, together with the current report box text.
			m_ViewModel.SetReportingFiles(m_TemplateTextBox.Text, m_TableTextBox.Text, m_ReportTextBox.Text);
		}

		/// <summary>
		/// Opens the template with its associated program, but only if the file exists.
		/// </summary>
		private void OpenTemplateButton_Click(object sender, RoutedEventArgs e)
		{
			string templateFilename = m_ViewModel.GetTemplateFilename();

			if (File.Exists(templateFilename))
				Process.Start(templateFilename);
		}

		private void GenerateReportButton_Click(object sender, RoutedEventArgs e)
		{
			// Returns early when SelectTokenizer(28) is false.
			if (!Obdanix.Reporting.Consumers.RepositoryMockConsumer.SelectTokenizer(28))
				return;

			string reportFilename = m_ViewModel.GetReporFilename();

			// The old report is removed before the check, so it is gone even when generation does
			// not go ahead.
			m_ViewModel.TryRemovingFile(reportFilename);

			m_ViewModel.SetReportingFiles(m_TemplateTextBox.Text, m_TableTextBox.Text, m_ReportTextBox.Text);

			// Stops before any scene state is touched when the view model reports that generation
			// cannot run.
			if (!m_ViewModel.CanGenerateReport())
				return;

			m_SelectionController.UnselectList();

			m_VisibleLayerNames.Clear();

			foreach (devDept.Eyeshot.Layer layer in m_SelectionController.GetMainScene().Layers)
			{
				if (layer.Visible)
					m_VisibleLayerNames.Add(layer.Name);
			}

			m_SelectionController.GetMainScene().AnimateCamera = false;

			// Cloned so that camera changes made during generation do not alter the backup.
			m_BackupCamera = (devDept.Eyeshot.Camera)m_SelectionController.GetMainScene().ActiveViewport.Camera.Clone();

			m_SavedDisplayMode = m_DrawController.currentDisplaymode;

			m_SavedShowNodePoint = m_DrawController.showNodePoint;

			m_SavedShowNodeName = m_DrawController.showNodeName;

			m_SavedOriginSymbolVisible = m_SelectionController.GetMainScene().ActiveViewport.OriginSymbol.Visible;

			m_SavedCoordinateSystemIconVisible = m_SelectionController.GetMainScene().ActiveViewport.CoordinateSystemIcon.Visible;

			m_SavedShowLabels = m_DrawController.showLabels;

			m_SavedShowStudyLinks = m_DrawController.showStudyLinks;

			IObdanixSolver solver = null;

			// Picks the first solver plugin whose name equals solverName; if none matches, solver
			// stays null and is passed on as null.
			foreach (IObdanixSolver obs in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
			{
				if (obs.GetSolverName() == solverName)
				{
					solver = obs;
					break;
				}
			}

			BaseDocumentFiller documentFiller = null;

			// Stress and Dynamic build the same filler, using the sender's dispatcher (so sender
			// must be a RibbonButton) and the study folder name. For any other module the filler
			// stays null and the method returns below without starting a report.
			switch (currentModule)
			{
				case ObdanixModule.Stress:
					documentFiller = new CommonDocumentFiller(((RibbonButton)sender).Dispatcher, Path.GetFileName(studyDirectory),
						m_ReportTextBox.Text, studyDirectory, solver, m_DrawController);
					break;
				case ObdanixModule.Dynamic:
					documentFiller = new CommonDocumentFiller(((RibbonButton)sender).Dispatcher, Path.GetFileName(studyDirectory),
						m_ReportTextBox.Text, studyDirectory, solver, m_DrawController);
					break;
			}

			if (documentFiller == null)
				return;

			m_ReportController.InitializeReport(documentFiller, m_ViewModel.GetTemplateFilename(), m_ViewModel.GetTableFilename(),
				new Action(ReportProgress), new Action(ReportCompleted));

			// The bar's maximum is the placeholder count, and each ReportProgress adds one; with
			// 12 placeholders the bar fills in 12 steps. This is set before FillDocument so that
			// the callbacks already see it.
			m_Progress.Maximum = m_ReportController.PlaceHolderCount();

			m_Progress.Value = 0;

			m_ReportController.FillDocument();
		}

		private void ReportProgress()
		{
			// InvalidateVisual asks for a redraw so the step appears while filling continues.
			m_Progress.Value++;
			m_Progress.InvalidateVisual();
		}

		private void ReportCompleted()
		{
			// The save and restore steps below run only when SelectTokenizer(32) returns false.
			if (Obdanix.Reporting.Consumers.RepositoryMockConsumer.SelectTokenizer(32))
				return;

			m_Progress.Value = 0;

			// The table of contents is refreshed before SaveAs so the saved file includes it, and
			// FinalizeReport runs after the save.
			m_ReportController.RefreshTableOfContent();

			m_ReportController.SaveAs(m_ViewModel.GetReporFilename());

			m_ReportController.FinalizeReport();

			m_DrawController.SetDisplayMode(m_SavedDisplayMode);

			devDept.Eyeshot.Layer sceneLayer = null;

			// A model layer ends up visible only if its name was in the snapshot, so layers added
			// during generation are hidden. The matching scene layer, when one exists, gets the
			// same visibility.
			foreach (Layer layer in m_SelectionController.model.Layers)
			{
				layer.Visible = m_VisibleLayerNames.Contains(layer.Name);

				m_SelectionController.GetMainScene().Layers.TryGetValue(layer.Name, out sceneLayer);

				if (sceneLayer != null)
					sceneLayer.Visible = layer.Visible;
			}

			m_DrawController.showNodePoint = m_SavedShowNodePoint;

			m_DrawController.showNodeName = m_SavedShowNodeName;

			m_SelectionController.GetMainScene().ActiveViewport.OriginSymbol.Visible = m_SavedOriginSymbolVisible;

			m_SelectionController.GetMainScene().ActiveViewport.CoordinateSystemIcon.Visible = m_SavedCoordinateSystemIconVisible;

			m_DrawController.showLabels = m_SavedShowLabels;

			m_DrawController.showStudyLinks = m_SavedShowStudyLinks;

			// Reapplies the reporting view on top of the restored flags.
			ApplyReportingView();

			// The backup camera goes back first, and animation is switched on again before ZoomFit
			// refits the view to the scene.
			m_SelectionController.GetMainScene().ActiveViewport.Camera = m_BackupCamera;

			m_SelectionController.GetMainScene().AnimateCamera = true;

			m_SelectionController.GetMainScene().ZoomFit();
		}

		/// <summary>
		/// Opens the report file with its associated program, but only if it exists.
		/// </summary>
		private void OpenReportButton_Click(object sender, RoutedEventArgs e)
		{
			string reportFilename = m_ViewModel.GetReporFilename();

			if (File.Exists(reportFilename))
				Process.Start(reportFilename);
		}

		public void TryRemovingFile(string aFilename)
		{
			try
			{
				File.Delete(aFilename);
			}
			catch (Exception)
			{
				// We ignore any errors
			}
		}

		/// <summary>
		/// Responds only to this plugin's own setting item, setting the help topic and showing the
		/// setting page in the frame.
		/// </summary>
		public void SelectSettingItem(string aSettingItemName, Frame aContentFrame)
		{
			if (aSettingItemName == SettingItemName)
			{
				m_Application.SetHelpTopic(HelpTopic.E3DCreatorPluginsReporting);

				aContentFrame.NavigationService.Navigate(m_SettingPage);
			}
		}

		public void UpdateSettings()
		{
			m_SettingPage.Update();
		}

		/// <summary>
		/// Returns null for any other item name, so the host can ask each plugin in turn; the icon
		/// is loaded from a relative URI.
		/// </summary>
		public BitmapImage GetSettingItem32x32BitmapImage(string aSettingItemName)
		{
			if (aSettingItemName == SettingItemName)
			{
				BitmapImage reportSettingsIcon = new BitmapImage();

				reportSettingsIcon.BeginInit();

				reportSettingsIcon.UriSource = new Uri(Obdanix.Reporting.Consumers.RepositoryMockConsumer.HiddenString(128), UriKind.Relative);

				reportSettingsIcon.EndInit();

				return reportSettingsIcon;
			}

			return null;
		}

		public void SetSelectionController(SelectionController aSelectionController)
		{
			m_SelectionController = aSelectionController;
		}

		public void SelectionChanged()
		{
		}

		public void SelectionTypeChanged(SelectionType aSelectionType)
		{
		}

		public void SetDrawController(DrawController aDrawController)
		{
			m_DrawController = aDrawController;
		}

		public void DrawOverlay(object aScene)
		{
		}

		/// <summary>
		/// Updates the study directory, module and solver name that the button handlers read.
		/// InitializeWorkingDirectory runs before GetReportingFiles so the stored names are read
		/// for the new study, and then they are shown in the three text boxes.
		/// </summary>
		public void ProjectChanged(ProjectModel aNewProject)
		{
			studyDirectory = aNewProject.GetCurrentStudyDirectory();

			StudyModel study = aNewProject.GetCurrentStudy();

			currentModule = study.Type;

			solverName = study.SolverName;

			m_ViewModel.InitializeWorkingDirectory(studyDirectory);

			string templateFilename;
			string tableFilename;
			string reportFilename;

			m_ViewModel.GetReportingFiles(out templateFilename, out tableFilename, out reportFilename);

			m_TemplateTextBox.Text = templateFilename;

			m_TableTextBox.Text = tableFilename;

			m_ReportTextBox.Text = reportFilename;
		}
	}
}
