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
	public class ViewViewModel
	{

		#region class attributes


		IObdanixApplication writerDecorator = null;


		// Features

		SelectionController _AdapterDecorator;

		Obdanix.MetaPiping.Draw.DrawController _PolicyDecorator = null;


		// Toggle

		RibbonGroup _ContainerDecorator = null;


		RibbonToggleButton orderDecorator = null;

		RibbonToggleButton _InterceptorDecorator = null;

		RibbonToggleButton definitionDecorator = null;

		RibbonToggleButton messageDecorator = null;

		RibbonToggleButton _FactoryDecorator = null;

		RibbonToggleButton infoDecorator = null;

		RibbonToggleButton setterDecorator = null;

		RibbonToggleButton _ListenerDecorator = null;


		// Button

		RibbonButton m_ExceptionDecorator = null;

		RibbonButton m_ParamsDecorator = null;

		RibbonButton _ValDecorator = null;

		RibbonButton CopyButton = null;

		RibbonButton _SerializerDecorator = null;

		RibbonButton m_RegDecorator = null;

		RibbonButton _SystemDecorator = null;

		RibbonButton _ProcessDecorator = null;


		#endregion // end of attributes


		[MethodImpl(MethodImplOptions.NoInlining)]
		public ViewViewModel()
		{
			// Runs once for every instance, before any controller or application is set.
			ValDatabaseConfig.EnsureInitialized();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetApplication(IObdanixApplication application)
		{
			// The reference is stored without checks. TranslateAll and the overlap tooltip need it
			// to be set.
			this.writerDecorator = application;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
		{
			// This must be set before any handler or UpdateToggleButtons runs, because they use it
			// without a null check.
			this._PolicyDecorator = aDrawController;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSelectionController(SelectionController aSelectionController)
		{
			// The selection controller is refreshed after most view changes, so it must be set
			// before any button is clicked.
			this._AdapterDecorator = aSelectionController;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToRibbonTab(RibbonTab aTab)
		{
			// When this check fails, no group is built and every button field stays null.
			// UpdateToggleButtons relies on that through its null test.
			if (!Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1596))
			{
				return;
			}

			// Group : Settings

			_ContainerDecorator = new RibbonGroup();

			_ContainerDecorator.Header = ParamsDatabaseConfig.DeleteReponse(2332);



			// button 1


			{
				orderDecorator = new RibbonToggleButton();
				orderDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2336);

				orderDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2340));

				// Handlers attach before the button joins the group. Checked and Unchecked set the
				// appearance, and Click changes the drawing state.
				orderDecorator.Unchecked += OnUncheckButton;

				orderDecorator.Checked += OnCheckButton;

				// Unlike the other toggles, this button cycles through several node-name states
				// instead of flipping a flag.
				orderDecorator.Click += StartReponse;

				_ContainerDecorator.Items.Add(orderDecorator);
			}


			// button 2


			{
				_InterceptorDecorator = new RibbonToggleButton();
				_InterceptorDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2344);

				_InterceptorDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2348));

				_InterceptorDecorator.Unchecked += OnUncheckButton;

				_InterceptorDecorator.Checked += OnCheckButton;

				_InterceptorDecorator.Click += InstantiateReponse;

				_ContainerDecorator.Items.Add(_InterceptorDecorator);
			}


			// button 4


			{
				definitionDecorator = new RibbonToggleButton();
				definitionDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2352);

				definitionDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2356));

				definitionDecorator.Unchecked += OnUncheckButton;

				definitionDecorator.Checked += OnCheckButton;

				definitionDecorator.Click += ReadReponse;

				_ContainerDecorator.Items.Add(definitionDecorator);
			}


			// button 5


			{
				messageDecorator = new RibbonToggleButton();
				messageDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2360);

				messageDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2364));

				messageDecorator.Unchecked += OnUncheckButton;

				messageDecorator.Checked += OnCheckButton;

				messageDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(messageDecorator);
			}


			// button 6

			{
				infoDecorator = new RibbonToggleButton();
				infoDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2368);

				infoDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2372));

				infoDecorator.Unchecked += OnUncheckButton;

				infoDecorator.Checked += OnCheckButton;

				infoDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(infoDecorator);
			}



			// button 7

			{
				_SystemDecorator = new RibbonButton();
				_SystemDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2376);

				_SystemDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2380));

				// Plain button with no checked state: it opens the label font dialog.
				_SystemDecorator.Click += CheckReponse;

				_ContainerDecorator.Items.Add(_SystemDecorator);
			}


			// button 8


			{
				m_ExceptionDecorator = new RibbonButton();
				m_ExceptionDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2384);

				m_ExceptionDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2388));

				m_ExceptionDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(m_ExceptionDecorator);
			}


			// button 9

			{
				m_ParamsDecorator = new RibbonButton();
				m_ParamsDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2392);

				m_ParamsDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2396));

				m_ParamsDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(m_ParamsDecorator);
			}


			// button 10


			{
				_ValDecorator = new RibbonButton();
				_ValDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2400);

				_ValDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2404));

				_ValDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(_ValDecorator);
			}


			// button 11


			{
				_FactoryDecorator = new RibbonToggleButton();
				_FactoryDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2408);

				_FactoryDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2412));

				_FactoryDecorator.Unchecked += OnUncheckButton;

				_FactoryDecorator.Checked += OnCheckButton;

				_FactoryDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(_FactoryDecorator);
			}


			// button 12


			{
				_SerializerDecorator = new RibbonButton();
				_SerializerDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2416);

				_SerializerDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2420));

				// The restraint size buttons step the factor up or down by 0.1.
				_SerializerDecorator.Click += EnableReponse;

				_ContainerDecorator.Items.Add(_SerializerDecorator);
			}


			// button 13

			{
				m_RegDecorator = new RibbonButton();
				m_RegDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2424);

				m_RegDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2428));

				m_RegDecorator.Click += RestartReponse;

				_ContainerDecorator.Items.Add(m_RegDecorator);
			}


			// button 14

			{
				setterDecorator = new RibbonToggleButton();
				setterDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2432);

				setterDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2436));

				setterDecorator.Unchecked += OnUncheckButton;

				setterDecorator.Checked += OnCheckButton;

				setterDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(setterDecorator);
			}


			// button 15


			{
				CopyButton = new RibbonButton();
				CopyButton.ToolTip = ParamsDatabaseConfig.DeleteReponse(2440);

				CopyButton.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2444));

				CopyButton.Click += WriteReponse;

				_ContainerDecorator.Items.Add(CopyButton);
			}


			// button 16


			{
				_ProcessDecorator = new RibbonButton();
				_ProcessDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2448);

				_ProcessDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2452));

				_ProcessDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(_ProcessDecorator);
			}


			// button 17

			{
				_ListenerDecorator = new RibbonToggleButton();
				_ListenerDecorator.ToolTip = ParamsDatabaseConfig.DeleteReponse(2456);

				_ListenerDecorator.SmallImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.DeleteReponse(2460));

				_ListenerDecorator.Unchecked += OnUncheckButton;

				_ListenerDecorator.Checked += OnCheckButton;

				_ListenerDecorator.Click += OnViewClick;

				_ContainerDecorator.Items.Add(_ListenerDecorator);
			}

			// The group is attached to the tab only after all of its buttons are added.
			aTab.Items.Add(_ContainerDecorator);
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
			// early. _PolicyDecorator must already be set.
			if (orderDecorator == null)
			{
				return;
			}

			orderDecorator.IsChecked = (_PolicyDecorator.GetShowNodeName() > 0);

			// The node-name button and this one are synced from controller state here, not from
			// their own click history. Clicking them changes the shadow mode or node-name state
			// rather than a plain flag.
			messageDecorator.IsChecked = _PolicyDecorator.GetMainScene().Rendered.ShadowMode == shadowType.Realistic;

			_InterceptorDecorator.IsChecked = _PolicyDecorator.GetShowNodePoint();

			definitionDecorator.IsChecked = _PolicyDecorator.GetShowLabels();

			infoDecorator.IsChecked = _PolicyDecorator.showLumpMasses;

			_FactoryDecorator.IsChecked = _PolicyDecorator.showSupports;

			setterDecorator.IsChecked = _PolicyDecorator.showStudyLinks;

			_ListenerDecorator.IsChecked = _PolicyDecorator.showConcrete;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void StartReponse(object e, RoutedEventArgs q)
		{
			int p = 0;

			p = _PolicyDecorator.GetShowNodeName();

			// Node names cycle through states 0..maxValue and then wrap to 0. In the MetaPiping
			// module the cycle is 0→1→2→0. Elsewhere it is 0→1→2→3→0.
			int maxValue = 3;

			if (_PolicyDecorator.currentModule == ObdanixModule.MetaPiping)
			{
				maxValue = 2;
			}

			if (p >= maxValue)
			{
				p = 0;
			}
			else
			{
				p = p + 1;
			}

			_PolicyDecorator.SetShowNodeName(p);

			// The Click event has already flipped IsChecked on its own. That flip is overwritten
			// here so the button shows checked for every non-zero state, not for every other
			// click.
			orderDecorator.IsChecked = (_PolicyDecorator.GetShowNodeName() > 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void InstantiateReponse(object e, RoutedEventArgs q)
		{
			_PolicyDecorator.SetShowNodePoint(!_PolicyDecorator.GetShowNodePoint());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ReadReponse(object e, RoutedEventArgs q)
		{
			_PolicyDecorator.SetShowLabels(!_PolicyDecorator.GetShowLabels());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void WriteReponse(object e, RoutedEventArgs q)
		{
			// The meaning of the two flags is defined by DrawController.
			_PolicyDecorator.CopyEngineViewToClipboard(false, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void CheckReponse(object e, RoutedEventArgs q)
		{
			// To modify description labels etc

			// Show font dialog
			System.Windows.Forms.FontDialog fontDialog1 = new System.Windows.Forms.FontDialog();
			// The dialog opens on the current label font and colour. The size is stored as a
			// number and narrowed to float for System.Drawing.Font.
			fontDialog1.Font = new System.Drawing.Font(_PolicyDecorator.labelFontName, (float)_PolicyDecorator.labelFontSize);
			fontDialog1.Color = _PolicyDecorator.labelFontColor;

			// Cancelling the dialog leaves the label settings and the scene untouched.
			if (fontDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				_PolicyDecorator.labelFontName = fontDialog1.Font.Name;
				_PolicyDecorator.labelFontSize = fontDialog1.Font.Size;

				_PolicyDecorator.labelFontColor = fontDialog1.Color;

				// The scene is rebuilt before the selection type is refreshed, so selection works
				// on the redrawn entities.
				_PolicyDecorator.UpdateScene();

				_AdapterDecorator.RefreshSelectionType();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void EnableReponse(object e, RoutedEventArgs q)
		{
			// To modify description restraint

			_PolicyDecorator.restraintSizeFactor += 0.1;
			// Growth has no upper bound. Each click adds 0.1, so three clicks from 1.0 give about
			// 1.3.
			_PolicyDecorator.UpdateScene();

			_AdapterDecorator.RefreshSelectionType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void RestartReponse(object e, RoutedEventArgs q)
		{
			// The 0.15 threshold, rather than 0.1, keeps the factor from stepping down to zero or
			// below. Repeated 0.1 steps do not add exactly in floating point, so a factor meant to
			// be 0.2 may hold 0.20000000000000004. Reducing it then gives about 0.1, which fails
			// the test and stops further shrinking.
			if (_PolicyDecorator.restraintSizeFactor > 0.15)
			{
				_PolicyDecorator.restraintSizeFactor -= 0.1;

				_PolicyDecorator.UpdateScene();

				_AdapterDecorator.RefreshSelectionType();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnViewClick(object sender, RoutedEventArgs e)
		{
			// This handler returns without acting when the check is true. AddControlsToRibbonTab
			// and UpdateToggleButtons return when their check is false.
			if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1604))
			{
				return;
			}

			// Plain buttons and toggle buttons share this handler and are told apart by reference.
			// The display-mode buttons return at once, so none of the toggle branches below run
			// for them.
			if (sender == m_ExceptionDecorator) // Model
			{
				_PolicyDecorator.SetDisplayMode(DisplayMode.Model);

				_AdapterDecorator.SetSelectionCursor(SelectionCursor.FlattenAll);

				return;
			}

			if (sender == m_ParamsDecorator) // XYZ
			{
				_PolicyDecorator.SetDisplayMode(DisplayMode.Coordinates);

				_AdapterDecorator.SetSelectionCursor(SelectionCursor.FlattenAll);

				return;
			}

			if (sender == _ValDecorator) // BOM
			{
				_PolicyDecorator.SetDisplayMode(DisplayMode.BillOfMaterials);

				// Model and coordinate views use the FlattenAll cursor. Only the bill-of-materials
				// view goes back to the default cursor.
				_AdapterDecorator.SetSelectionCursor(SelectionCursor.Default);

				return;
			}

			if (sender == _ProcessDecorator)
			{
				// The tooltip is chosen after the swap, so it names the mode now in effect. An
				// unlisted mode falls to default and keeps the previous tooltip.
				_PolicyDecorator.SwapSuperposition();

				switch (_PolicyDecorator.checkSuperposition)
				{
					case SuperpositionMode.Conceptual:
						_ProcessDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2464));
						break;
					case SuperpositionMode.Geometric:
						_ProcessDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2468));
						break;
					case SuperpositionMode.Hybrid:
						_ProcessDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2472));
						break;
					case SuperpositionMode.Original:
						_ProcessDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2476));
						break;
					default:
						break;
				}

				_AdapterDecorator.RefreshSelectionType();

				return;
			}


			if (sender == messageDecorator)
			{
				_PolicyDecorator.SwapShadows();
			}
			else if (sender == setterDecorator)
			{
				_PolicyDecorator.SwapStudyLinkVisibility();
				// The selection side gets the new link visibility from the draw controller after
				// the swap, so the two stay in step.
				_AdapterDecorator.SetLinkVisibility(_PolicyDecorator.showStudyLinks);
			}
			else if (sender == _ListenerDecorator) // showConcrete
			{
				_PolicyDecorator.SwapConcrete();

				_AdapterDecorator.RefreshSelectionType();
			}
			else if (sender == _FactoryDecorator)
			{
				_PolicyDecorator.SwapSupports();

				_AdapterDecorator.RefreshSelectionType();
			}
			else if (sender == infoDecorator)
			{
				_PolicyDecorator.SwapLumpMasses();
			}
		}


		/// <summary>
		/// Checked toggles get a light grey border and background. OnUncheckButton makes them
		/// transparent. New brushes are created on every call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnCheckButton(object sender, RoutedEventArgs e)
		{
			((RibbonToggleButton)sender).BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).CheckedBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

			((RibbonToggleButton)sender).CheckedBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
		}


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
			if (Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1608))
			{
				return;
			}

			_ContainerDecorator.Header = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2480));

			orderDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2484));
			_InterceptorDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2488));
			messageDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2360));

			CopyButton.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2440));

			m_ExceptionDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2384));	// Model

			m_ParamsDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2392));	// XYZ

			_ValDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2400));		// BOM

			// This resets the overlap tooltip to the same key used for the Conceptual mode,
			// whatever mode is active. Only the controls listed here are retranslated.
			_ProcessDecorator.ToolTip = writerDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2464));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowConcreteButton(bool aValue)
		{
			// The concrete toggle and the overlap button are mutually exclusive: showing one
			// always collapses the other.
			_ListenerDecorator.Visibility = aValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

			_ProcessDecorator.Visibility = aValue ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
		}

}
}
