/*
 * Builds one ribbon group of display-setting buttons for a 3D piping view and passes their clicks
 * on to a draw controller and a selection controller. The three setters must run before any button
 * is clicked, because every handler uses m_DrawController and most also use m_SelectionController
 * or m_Application. AddControlsToRibbonTab creates all buttons and keeps them in fields.
 * UpdateToggleButtons, OnViewClick, TranslateAll and ShowConcreteButton later find and update the
 * buttons through those fields. Toggle buttons restyle themselves through OnCheckButton and
 * OnUncheckButton, while their Click handlers flip the matching setting in the draw controller.
 */
using System.Runtime.CompilerServices;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Conception.Configurations;

using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging; // BitmapImage etc.

using System.Windows.Controls.Ribbon;
using System.Windows.Threading;

using Obdanix.SDK;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.Helper;


namespace Obdanix.MetaPiping.Conception
{
	/// <summary>
	/// All fields start null and are filled only by the setters and by AddControlsToRibbonTab, so
	/// calling methods in the wrong order dereferences null.
	/// </summary>
	public class ViewViewModel
	{

		#region class attributes


		/// <summary>
		/// Used only to translate header and tooltip text, so it must be set before TranslateAll
		/// runs or the superposition button is clicked.
		/// </summary>
		IObdanixApplication m_Application = null;


		// Features

		SelectionController m_SelectionController;

		/// <summary>
		/// Holds every display setting: handlers read the current value from it and write the new
		/// value back, so the buttons keep no setting of their own.
		/// </summary>
		Obdanix.MetaPiping.Draw.DrawController m_DrawController = null;


		// Toggle

		RibbonGroup SettingsGroup = null;


		/// <summary>
		/// Toggle buttons show a setting through IsChecked, and UpdateToggleButtons copies those
		/// values from the draw controller.
		/// </summary>
		RibbonToggleButton NodeNameButton = null;

		RibbonToggleButton NodePointButton = null;

		RibbonToggleButton LabelsButton = null;

		RibbonToggleButton ShadowsButton = null;

		RibbonToggleButton SupportsButton = null;

		RibbonToggleButton LumpMassesButton = null;

		RibbonToggleButton StudyLinksButton = null;

		RibbonToggleButton ConcreteButton = null;


		// Button

		RibbonButton ModelViewButton = null;

		/// <summary>
		/// Plain buttons have no checked state; OnViewClick tells the view buttons apart by
		/// comparing sender with these fields by reference.
		/// </summary>
		RibbonButton CoordinatesViewButton = null;

		RibbonButton BillOfMaterialsViewButton = null;

		RibbonButton CopyButton = null;

		RibbonButton IncreaseRestraintSizeButton = null;

		RibbonButton DecreaseRestraintSizeButton = null;

		RibbonButton LabelFontButton = null;

		RibbonButton SuperpositionButton = null;


		#endregion // end of attributes


		[MethodImpl(MethodImplOptions.NoInlining)]
		public ViewViewModel()
		{
			// Called in the constructor, so it has run before any other method of this instance
			// uses ParamsDatabaseConfig.
			ValDatabaseConfig.EnsureInitialized();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetApplication(IObdanixApplication application)
		{
			// Stored without a null check; a null value only shows up later, as an exception in
			// TranslateAll or in a superposition click.
			this.m_Application = application;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
		{
			this.m_DrawController = aDrawController;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionController(SelectionController aSelectionController)
		{
			this.m_SelectionController = aSelectionController;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToRibbonTab(RibbonTab aTab)
		{
			// When this call returns false, nothing is built and every button field stays null;
			// UpdateToggleButtons then returns early, but TranslateAll and ShowConcreteButton
			// still need the fields to be set.
			if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1596))
			{
				return;
			}

			// Group : Settings

			SettingsGroup = new RibbonGroup();

			// Header and tooltip texts come from numbered lookups; TranslateAll later replaces
			// some of them with translated text.
			SettingsGroup.Header = ParamsDatabaseConfig.HiddenString(2332);



			// button 1


			{
				NodeNameButton = new RibbonToggleButton();
				NodeNameButton.ToolTip = ParamsDatabaseConfig.HiddenString(2336);

				NodeNameButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2340));

				// Toggle buttons subscribe to Checked and Unchecked for their look and to Click
				// for their action, so styling follows IsChecked however it changes.
				NodeNameButton.Unchecked += OnUncheckButton;

				NodeNameButton.Checked += OnCheckButton;

				NodeNameButton.Click += NodeNameButton_Click;

				// The order of the Items.Add calls sets the order of the buttons within the group.
				SettingsGroup.Items.Add(NodeNameButton);
			}


			// button 2


			{
				NodePointButton = new RibbonToggleButton();
				NodePointButton.ToolTip = ParamsDatabaseConfig.HiddenString(2344);

				NodePointButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2348));

				NodePointButton.Unchecked += OnUncheckButton;

				NodePointButton.Checked += OnCheckButton;

				NodePointButton.Click += NodePointButton_Click;

				SettingsGroup.Items.Add(NodePointButton);
			}


			// button 4


			{
				LabelsButton = new RibbonToggleButton();
				LabelsButton.ToolTip = ParamsDatabaseConfig.HiddenString(2352);

				LabelsButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2356));

				LabelsButton.Unchecked += OnUncheckButton;

				LabelsButton.Checked += OnCheckButton;

				LabelsButton.Click += LabelsButton_Click;

				SettingsGroup.Items.Add(LabelsButton);
			}


			// button 5


			{
				ShadowsButton = new RibbonToggleButton();
				ShadowsButton.ToolTip = ParamsDatabaseConfig.HiddenString(2360);

				ShadowsButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2364));

				ShadowsButton.Unchecked += OnUncheckButton;

				ShadowsButton.Checked += OnCheckButton;

				// Shadows and the other generic toggles share OnViewClick, which picks the action
				// by checking which button sent the click.
				ShadowsButton.Click += OnViewClick;

				SettingsGroup.Items.Add(ShadowsButton);
			}


			// button 6

			{
				LumpMassesButton = new RibbonToggleButton();
				LumpMassesButton.ToolTip = ParamsDatabaseConfig.HiddenString(2368);

				LumpMassesButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2372));

				LumpMassesButton.Unchecked += OnUncheckButton;

				LumpMassesButton.Checked += OnCheckButton;

				LumpMassesButton.Click += OnViewClick;

				SettingsGroup.Items.Add(LumpMassesButton);
			}



			// button 7

			{
				LabelFontButton = new RibbonButton();
				LabelFontButton.ToolTip = ParamsDatabaseConfig.HiddenString(2376);

				LabelFontButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2380));

				// A plain button: it opens a dialog instead of flipping a setting.
				LabelFontButton.Click += LabelFontButton_Click;

				SettingsGroup.Items.Add(LabelFontButton);
			}


			// button 8


			{
				ModelViewButton = new RibbonButton();
				ModelViewButton.ToolTip = ParamsDatabaseConfig.HiddenString(2384);

				ModelViewButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2388));

				ModelViewButton.Click += OnViewClick;

				SettingsGroup.Items.Add(ModelViewButton);
			}


			// button 9

			{
				CoordinatesViewButton = new RibbonButton();
				CoordinatesViewButton.ToolTip = ParamsDatabaseConfig.HiddenString(2392);

				CoordinatesViewButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2396));

				CoordinatesViewButton.Click += OnViewClick;

				SettingsGroup.Items.Add(CoordinatesViewButton);
			}


			// button 10


			{
				BillOfMaterialsViewButton = new RibbonButton();
				BillOfMaterialsViewButton.ToolTip = ParamsDatabaseConfig.HiddenString(2400);

				BillOfMaterialsViewButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2404));

				BillOfMaterialsViewButton.Click += OnViewClick;

				SettingsGroup.Items.Add(BillOfMaterialsViewButton);
			}


			// button 11


			{
				SupportsButton = new RibbonToggleButton();
				SupportsButton.ToolTip = ParamsDatabaseConfig.HiddenString(2408);

				SupportsButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2412));

				SupportsButton.Unchecked += OnUncheckButton;

				SupportsButton.Checked += OnCheckButton;

				// Supports, study links and concrete also go through OnViewClick, and each also
				// refreshes the selection controller there.
				SupportsButton.Click += OnViewClick;

				SettingsGroup.Items.Add(SupportsButton);
			}


			// button 12


			{
				IncreaseRestraintSizeButton = new RibbonButton();
				IncreaseRestraintSizeButton.ToolTip = ParamsDatabaseConfig.HiddenString(2416);

				IncreaseRestraintSizeButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2420));

				// Increase and decrease change a numeric factor, so they are plain buttons rather
				// than toggles.
				IncreaseRestraintSizeButton.Click += IncreaseRestraintSizeButton_Click;

				SettingsGroup.Items.Add(IncreaseRestraintSizeButton);
			}


			// button 13

			{
				DecreaseRestraintSizeButton = new RibbonButton();
				DecreaseRestraintSizeButton.ToolTip = ParamsDatabaseConfig.HiddenString(2424);

				DecreaseRestraintSizeButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2428));

				DecreaseRestraintSizeButton.Click += DecreaseRestraintSizeButton_Click;

				SettingsGroup.Items.Add(DecreaseRestraintSizeButton);
			}


			// button 14

			{
				StudyLinksButton = new RibbonToggleButton();
				StudyLinksButton.ToolTip = ParamsDatabaseConfig.HiddenString(2432);

				StudyLinksButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2436));

				StudyLinksButton.Unchecked += OnUncheckButton;

				StudyLinksButton.Checked += OnCheckButton;

				StudyLinksButton.Click += OnViewClick;

				SettingsGroup.Items.Add(StudyLinksButton);
			}


			// button 15


			{
				CopyButton = new RibbonButton();
				CopyButton.ToolTip = ParamsDatabaseConfig.HiddenString(2440);

				CopyButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2444));

				CopyButton.Click += CopyButton_Click;

				SettingsGroup.Items.Add(CopyButton);
			}


			// button 16


			{
				SuperpositionButton = new RibbonButton();
				SuperpositionButton.ToolTip = ParamsDatabaseConfig.HiddenString(2448);

				SuperpositionButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2452));

				// Each click moves to the next superposition mode, and OnViewClick then rewrites
				// this tooltip to match the new mode.
				SuperpositionButton.Click += OnViewClick;

				SettingsGroup.Items.Add(SuperpositionButton);
			}


			// button 17

			{
				ConcreteButton = new RibbonToggleButton();
				ConcreteButton.ToolTip = ParamsDatabaseConfig.HiddenString(2456);

				ConcreteButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2460));

				ConcreteButton.Unchecked += OnUncheckButton;

				ConcreteButton.Checked += OnCheckButton;

				// ShowConcreteButton shows either this button or SuperpositionButton, never both.
				ConcreteButton.Click += OnViewClick;

				SettingsGroup.Items.Add(ConcreteButton);
			}

			// The group is attached to the tab last, once all buttons are in it.
			aTab.Items.Add(SettingsGroup);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateToggleButtons()
		{
			if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1600))
			{
				return;
			}

			// All buttons are created together in AddControlsToRibbonTab, so one null check covers
			// every field used below. The check is null when that method has not run or returned
			// early. m_DrawController must already be set.
			if (NodeNameButton == null)
			{
				return;
			}

			// The node-name setting has several levels, so the button is checked for any level
			// above 0; for example, level 2 shows as checked.
			NodeNameButton.IsChecked = (m_DrawController.GetShowNodeName() > 0);

			// Checked only for realistic shadows; any other shadow mode shows as unchecked.
			ShadowsButton.IsChecked = m_DrawController.GetMainScene().Rendered.ShadowMode == shadowType.Realistic;

			NodePointButton.IsChecked = m_DrawController.GetShowNodePoint();

			LabelsButton.IsChecked = m_DrawController.GetShowLabels();

			// These four settings are public fields of the draw controller, read directly with no
			// getter.
			LumpMassesButton.IsChecked = m_DrawController.showLumpMasses;

			SupportsButton.IsChecked = m_DrawController.showSupports;

			StudyLinksButton.IsChecked = m_DrawController.showStudyLinks;

			ConcreteButton.IsChecked = m_DrawController.showConcrete;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void NodeNameButton_Click(object sender, RoutedEventArgs e)
		{
			int showNodeName = 0;

			showNodeName = m_DrawController.GetShowNodeName();

			// Levels cycle from 0 up to maxValue: in the MetaPiping module 0→1→2→0, and in other
			// modules 0→1→2→3→0.
			int maxValue = 3;

			if (m_DrawController.currentModule == ObdanixModule.MetaPiping)
			{
				maxValue = 2;
			}

			// Using >= means a stored value above maxValue, such as 3 after switching to
			// MetaPiping, also wraps back to 0.
			if (showNodeName >= maxValue)
			{
				showNodeName = 0;
			}
			else
			{
				showNodeName = showNodeName + 1;
			}

			m_DrawController.SetShowNodeName(showNodeName);

			// WPF has already flipped IsChecked on the click; this line overwrites it so the
			// button stays checked for every level above 0 and is unchecked only at 0.
			NodeNameButton.IsChecked = (m_DrawController.GetShowNodeName() > 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void NodePointButton_Click(object sender, RoutedEventArgs e)
		{
			// The new value comes from the draw controller's current value, not from the button's
			// IsChecked.
			m_DrawController.SetShowNodePoint(!m_DrawController.GetShowNodePoint());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void LabelsButton_Click(object sender, RoutedEventArgs e)
		{
			m_DrawController.SetShowLabels(!m_DrawController.GetShowLabels());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void CopyButton_Click(object sender, RoutedEventArgs e)
		{
			m_DrawController.CopyEngineViewToClipboard(false, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void LabelFontButton_Click(object sender, RoutedEventArgs e)
		{
			// To modify description labels etc

			// Show font dialog
			System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
			// The dialog opens with the current label font and colour; labelFontSize is cast
			// because System.Drawing.Font takes a float size.
			fontDialog.Font = new System.Drawing.Font(m_DrawController.labelFontName, (float)m_DrawController.labelFontSize);
			fontDialog.Color = m_DrawController.labelFontColor;

			// The values are copied back only on OK; Cancel leaves the labels unchanged and skips
			// the redraw.
			if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				m_DrawController.labelFontName = fontDialog.Font.Name;
				m_DrawController.labelFontSize = fontDialog.Font.Size;

				m_DrawController.labelFontColor = fontDialog.Color;

				// The scene is redrawn first and the selection refreshed afterwards, the same
				// order the restraint-size handlers use.
				m_DrawController.UpdateScene();

				m_SelectionController.RefreshSelectionType();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IncreaseRestraintSizeButton_Click(object sender, RoutedEventArgs e)
		{
			// To modify description restraint

			m_DrawController.restraintSizeFactor += 0.1;
			// There is no upper limit: each click adds 0.1, so 1.0 becomes 1.1, then 1.2.
			m_DrawController.UpdateScene();

			m_SelectionController.RefreshSelectionType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void DecreaseRestraintSizeButton_Click(object sender, RoutedEventArgs e)
		{
			// A threshold of 0.15 means any value that passes is still above 0.05 after
			// subtracting 0.1. Starting from 1.0, clicks go down to about 0.1, and the next click
			// is refused because 0.1 is not above 0.15.
			if (m_DrawController.restraintSizeFactor > 0.15)
			{
				m_DrawController.restraintSizeFactor -= 0.1;

				m_DrawController.UpdateScene();

				m_SelectionController.RefreshSelectionType();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnViewClick(object sender, RoutedEventArgs e)
		{
			// This handler stops at once when the call returns true.
			if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1604))
			{
				return;
			}

			// Each view button sets the display mode and selection cursor and then returns; Model
			// and XYZ use FlattenAll, while BOM uses Default.
			if (sender == ModelViewButton) // Model
			{
				m_DrawController.SetDisplayMode(DisplayMode.Model);

				m_SelectionController.SetSelectionCursor(SelectionCursor.FlattenAll);

				return;
			}

			if (sender == CoordinatesViewButton) // XYZ
			{
				m_DrawController.SetDisplayMode(DisplayMode.Coordinates);

				m_SelectionController.SetSelectionCursor(SelectionCursor.FlattenAll);

				return;
			}

			if (sender == BillOfMaterialsViewButton) // BOM
			{
				m_DrawController.SetDisplayMode(DisplayMode.BillOfMaterials);

				m_SelectionController.SetSelectionCursor(SelectionCursor.Default);

				return;
			}

			if (sender == SuperpositionButton)
			{
				// The mode is swapped first, so the switch below reads the new mode and sets the
				// tooltip for that mode.
				m_DrawController.SwapSuperposition();

				switch (m_DrawController.checkSuperposition)
				{
					case SuperpositionMode.Conceptual:
						SuperpositionButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2464));
						break;
					case SuperpositionMode.Geometric:
						SuperpositionButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2468));
						break;
					case SuperpositionMode.Hybrid:
						SuperpositionButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2472));
						break;
					case SuperpositionMode.Original:
						SuperpositionButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2476));
						break;
					// An unlisted mode keeps the previous tooltip.
					default:
						break;
				}

				m_SelectionController.RefreshSelectionType();

				return;
			}


			// For toggles, WPF has already flipped IsChecked, and each Swap call flips the
			// matching setting, so the two stay in step as long as they started in step.
			if (sender == ShadowsButton)
			{
				m_DrawController.SwapShadows();
			}
			else if (sender == StudyLinksButton)
			{
				m_DrawController.SwapStudyLinkVisibility();
				// The selection controller is given the visibility after the swap, so it receives
				// the new value.
				m_SelectionController.SetLinkVisibility(m_DrawController.showStudyLinks);
			}
			else if (sender == ConcreteButton) // showConcrete
			{
				m_DrawController.SwapConcrete();

				// Concrete and supports refresh the selection controller after redrawing; shadows
				// and lump masses do not.
				m_SelectionController.RefreshSelectionType();
			}
			else if (sender == SupportsButton)
			{
				m_DrawController.SwapSupports();

				m_SelectionController.RefreshSelectionType();
			}
			else if (sender == LumpMassesButton)
			{
				m_DrawController.SwapLumpMasses();
			}
		}


		/// <summary>
		/// The cast holds because only RibbonToggleButtons subscribe to this handler; a checked
		/// toggle gets a light grey border and background, and each call creates new brushes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnCheckButton(object sender, RoutedEventArgs e)
		{
			((RibbonToggleButton)sender).BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).CheckedBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).CheckedBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
		}


		/// <summary>
		/// The unchecked look uses transparent brushes, so an unchecked toggle shows no highlight.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnUncheckButton(object sender, RoutedEventArgs e)
		{
			((RibbonToggleButton)sender).BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

			((RibbonToggleButton)sender).CheckedBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

			((RibbonToggleButton)sender).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

			((RibbonToggleButton)sender).CheckedBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
		}




		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{
			// Returns at once when the call returns true, and otherwise needs every button field
			// set, since nothing here checks for null.
			if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1608))
			{
				return;
			}

			// Only the group header and some tooltips are translated here; the others keep the
			// text set in AddControlsToRibbonTab.
			SettingsGroup.Header = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2480));

			NodeNameButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2484));
			NodePointButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2488));
			ShadowsButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2360));

			CopyButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2440));

			ModelViewButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2384));	// Model

			CoordinatesViewButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2392));	// XYZ

			BillOfMaterialsViewButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2400));		// BOM

			// Uses the same lookup as the Conceptual case in OnViewClick, whatever mode is
			// currently active.
			SuperpositionButton.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2464));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowConcreteButton(bool aValue)
		{
			// true shows the concrete button and collapses the superposition button, and false
			// does the reverse; a collapsed button takes no space in the group.
			ConcreteButton.Visibility = aValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

			SuperpositionButton.Visibility = aValue ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
		}

}
}
