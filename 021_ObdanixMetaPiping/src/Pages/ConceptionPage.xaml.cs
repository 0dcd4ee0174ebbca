/*
 * Hosts the 3D design view and a right-hand panel of plug-in tabs, and routes the view's mouse,
 * key, overlay, selection and animation events to the conception and draw controllers, the
 * selection controller and the registered plug-ins. The owner constructs the page with the
 * conception draw controller, then passes in the application, the other controllers and the ribbon
 * through the Set methods; most handlers dereference these without null checks, so they must all
 * be set before the view raises events. InitializeTabControl builds the tabs from the plug-ins and
 * the layer controller, and ProjectChanged resets the panel for a new project. A dictionary maps
 * each ribbon tab name to the side tab to show for it. The panel can be collapsed to a 52-pixel
 * header strip, opened to a stored width, or moved into a separate floating window and docked
 * back.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.Engine3D;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for ConceptionPage.xaml
    /// </summary>
    public partial class ConceptionPage : Page
    {
        // Define all the variables for each controller (Registry, selection, drawing, etc).
        private IObdanixApplication _application;
        private Obdanix.MetaPiping.Conception.DrawController _conceptionDrawController;
        private Obdanix.MetaPiping.Draw.DrawController _drawController;
        private SelectionController _selectionController;
        private LayerController _layerController;

        private bool _isTabControlOpen = false;
        /// <summary>
        /// Width that column 2 of MainGrid gets when the docked panel opens. ProjectChanged derives
        /// it from a setting, and a splitter drag on an untagged tab overwrites it.
        /// </summary>
        private double _openedPanelWidth;
        private double _taggedPanelWidth;
        private bool _isTaggedTabSelected = false;
        /// <summary>
        /// Maps a ribbon tab name to the side tab shown when that ribbon tab is current. Each name
        /// holds one tab; registering a name again replaces the earlier tab.
        /// </summary>
        private Dictionary<string, TabItem> _tabPreferences;
        /// <summary>
        /// Tab clicked last. A second click on the same tab closes the docked panel.
        /// </summary>
        private TabItem _lastClickedTabItem;
        /// <summary>
        /// Key into _tabPreferences. While it is empty, OnChangeTabItemVisibility does nothing.
        /// </summary>
        public string currentRibbonTabName = "";

        public bool ModifyVisibility = false;

        private Window _floatingWindow = null;//floating window for the floating tab control
        private Grid _floatingGrid = null;
        private bool _projectLoaded = false;
        private ProjectModel _currentProject = null;
        private Ribbon _ribbon;

        /// <summary>
        /// The 3D design page; the workplane aid follows the pointer over its scene.
        /// </summary>
        public ConceptionPage(Obdanix.MetaPiping.Conception.DrawController aConceptionDrawController)
        {
            InitializeComponent();
            _conceptionDrawController = aConceptionDrawController;
            // Starts empty. InitializeTabControl fills it once the plug-ins are known.
            _tabPreferences = new Dictionary<string, TabItem>();
        }

        #region SetApplication, SetSelectionController, SetDrawController, SetLayerController
        // set the main application plugin to "_application" using the selected application interface 
        public void SetApplication(IObdanixApplication application)
        {
            _application = application;
            // The page's 3D view is the scene the drawing and selection plug-ins work on.
            foreach (IObdanixEngine3DObserver observer in (application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixEngine3DObserver>())
                observer.SetEngine3DScene(Engine.Scene());
        }

        // set the main selection plugin 
        public void SetSelectionController(SelectionController aSelectionController)
        {
            _selectionController = aSelectionController;
        }

        // set the main draw controller
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            _drawController = aDrawController;
        }

        // set the main layer controller
        public void SetLayerController(LayerController aLayerController)
        {
            _layerController = aLayerController;
        }

        // set the main ribbon
        public void SetRibbon(Ribbon aRibbon)
        {
            _ribbon = aRibbon;
        }
        #endregion SetApplication, SetSelectionController, SetDrawController, SetLayerController

        #region GetImageByName
        // get the image by name
        public static System.Drawing.Bitmap GetImageByName(string imageName)
        {
            Assembly ass = Assembly.GetExecutingAssembly();
            // The resource base name is the executing assembly's name plus
            // ".Properties.Resources". GetObject returns null for an unknown name, and the cast
            // throws if the resource is not a bitmap.
            ResourceManager rm = new ResourceManager(ass.GetName().Name + ".Properties.Resources", ass);
            return (System.Drawing.Bitmap)rm.GetObject(imageName);
        }
        #endregion 

        #region Design3D_MouseMove
        private void Design3D_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The conception controller sees the move first. The draw controller then gets the
            // pointer in scene coordinates, plus a flag that is true while the middle button is
            // held.
            _conceptionDrawController.MouseMove(Engine.Scene(), e);
            _drawController.SetMouseLocation(devDept.Graphics.RenderContextUtility.ConvertPoint(Engine.Scene().GetMousePosition(e)), e.MiddleButton == MouseButtonState.Pressed);
        }
        #endregion

        #region Design3D_MouseUp
        private void Design3D_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _conceptionDrawController.MouseUp(Engine.Scene(), e);
        }
        #endregion

        #region Design3DMouseUp
        private void Design3D_OnDesign3DMouseUp(object e, Obdanix.Engine3D.CWMouseButtonEventArgs q)
        {
            _selectionController.MouseUp(q);
        }
        #endregion

        #region Design3D_DrawOverlay
        private void Design3D_DrawOverlay(object e, CWDrawOverlayArgs q)
        {
            // Skips the whole overlay pass when this check answers false.
            if (!ParamsDatabaseConfig.InvokeReponse(1428))
            { return; }

            // All three controllers are used below, so nothing is drawn until the Set methods have
            // run.
            if (_conceptionDrawController == null || _drawController == null || _selectionController == null)
            { return; }

            _conceptionDrawController.DrawOverlay(Engine.Scene(), q);

            if (_application != null)
            {
                foreach (IObdanixOverlayDrawable plugin in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixOverlayDrawable>())
                {
                    plugin.DrawOverlay(Engine.Scene());
                }
            }

            // The highlight for the current selection is drawn after the conception overlay and
            // every plug-in overlay.
            _drawController.DrawOverlaySelected(Engine.Scene(), _selectionController.selectedList);
        }
        #endregion

        #region Design3D_SelectionChanged
        private void Design3D_SelectionChanged(object sender, devDept.Eyeshot.Workspace.SelectionChangedEventArgs e)
        {
            _selectionController.SelectionChanged(e);
        }
        #endregion

        #region Design3DMouseDown
        private void Design3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every button press goes to the conception, draw and selection controllers, in that
            // order.
            _conceptionDrawController.MouseDown(Engine.Scene(), e);

            _drawController.MouseDown(e);

            _selectionController.MouseDown(e);
        }
        #endregion

        #region Splitter_DragCompleted
        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Stores the width the user dragged to. ShowTabControl reopens the panel at
            // _openedPanelWidth, so a drag on an untagged tab sets the next opening width.
            if (!_isTaggedTabSelected)
            {
                _openedPanelWidth = MainGrid.ColumnDefinitions[2].Width.Value;
            }
            else
            {
                _taggedPanelWidth = MainGrid.ColumnDefinitions[2].Width.Value;
            }
        }
        #endregion

        #region InitializeTabControl
        public void InitializeTabControl()
        {
            TabItem aTabItem; 
            int tabCount;
            string ribbonTabName;

            if (!ParamsDatabaseConfig.InvokeReponse(1432))
            { return; }

            // Clears the tabs and the tab preferences first, so calling this again rebuilds the
            // panel instead of adding duplicates.
            RightTabControl.Items.Clear();

            InitializeTabPreferences();

            foreach (IObdanixTabControlPlugable plugin in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixTabControlPlugable>())
            {
                // Returns how many tabs this plug-in supplies, and gives the ribbon tab name those
                // tabs belong to through the out parameter.
                tabCount = plugin.GetTabCount(out ribbonTabName);

                for (int i = 0; i < tabCount; i++)
                {
                    var anImage = new Image();
                    anImage.Width = 32;
                    anImage.Height = 32;

                    var frame = new Frame();

                    aTabItem = new TabItem();

                    // The header is a bare 32x32 image, so the TabItem is that image's parent.
                    // RightTabControl_PreviewMouseDown relies on this to find the clicked tab.
                    aTabItem.Header = anImage;

                    aTabItem.Content = frame;

                    // The plug-in fills the header image and the frame for index i. It also
                    // receives the callback that reselects the remembered tab.
                    plugin.FillItem(i, anImage, frame, OnChangeTabItemVisibility);

                    RightTabControl.Items.Add(aTabItem);

                    // Tabs are added collapsed and stay hidden until their Visibility is changed
                    // elsewhere.
                    aTabItem.Visibility = Visibility.Collapsed;

                    // Only a plug-in's first tab becomes the default for its ribbon tab, and only
                    // when the plug-in gave a non-empty name. A later plug-in with the same name
                    // replaces it.
                    if (i == 0 && ribbonTabName != null && ribbonTabName != "")
                    {
                        AddTabPreferences(ribbonTabName, aTabItem);
                    }
                }
            }

            if (_layerController != null)
            {
                var image = new Image();

                image.Width = 32;

                image.Height = 32;

                var frame = new Frame();

                aTabItem = new TabItem();

                aTabItem.Header = image;

                aTabItem.Content = frame;

                // Builds the layer tab the same way as the plug-in tabs and adds it last.
                _layerController.FillTabControlItem(image, frame, () => OnChangeTabItemVisibility());

                RightTabControl.Items.Add(aTabItem);

                aTabItem.Visibility = Visibility.Collapsed;

                // The layer tab is registered as the default under two ribbon tab names.
                AddTabPreferences(ParamsDatabaseConfig.HiddenString(1888), aTabItem);

                AddTabPreferences(ParamsDatabaseConfig.HiddenString(1892), aTabItem);
            }
        }
        #endregion

        #region OnChangeTabItemVisibility
        public void OnChangeTabItemVisibility(bool forceNoTabItemSelected = false)
        {
            TabItem aTabItem;

            // Without a current ribbon tab there is no preference to restore.
            if (currentRibbonTabName == "") { return; }

            aTabItem = GetTabPreferences(currentRibbonTabName);

            // Selects the tab remembered for the current ribbon tab, if there is one.
            if (RightTabControl.Items.Count > 0 && aTabItem != null)
            {
                RightTabControl.SelectedItem = aTabItem;
            }

            // Clears both the selection and the last clicked tab. The next header click then
            // counts as a click on a new tab, so the panel stays open.
            if (forceNoTabItemSelected)
            {
                RightTabControl.SelectedItem = null;

                _lastClickedTabItem = null;
            }
        }
        #endregion

        #region RightTabControl_PreviewMouseDown
        private void RightTabControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TabItem aClickedTabItem;

            // Only clicks on a tab header image count. A header image is the direct content of a
            // TabItem, which is how the header is built when the tabs are made; any other image
            // is ignored.
            if (!(e.Source is Image))
            {
                return;
            }

            // Any other image, or an image not directly inside a TabItem, gives null here and the
            // click is ignored.
            aClickedTabItem = ((Image)e.Source).Parent as TabItem;

            if (aClickedTabItem == null)
            {
                return;
            }

            // A floating panel is always treated as open. When docked, clicking the open tab again
            // closes the panel and clicking any other tab opens it. For example, with tab A open,
            // a click on A collapses the panel to 52 pixels, while a click on B keeps it open at
            // _openedPanelWidth.
            if (_floatingWindow != null)
            {
                _isTabControlOpen = true;
            }
            else
            {
                if (_isTabControlOpen)
                {
                    _isTabControlOpen = !(aClickedTabItem == _lastClickedTabItem);
                }
                else
                {
                    _isTabControlOpen = true;
                }
            }

            ShowTabControl(aClickedTabItem);

            // Remembers the clicked tab as the one to show for the current ribbon tab.
            SetTabPreferences(currentRibbonTabName, aClickedTabItem);

            _lastClickedTabItem = aClickedTabItem;
        }
        #endregion

        #region ShowTabControl
        /// <summary>
        /// Shows tab e. When the panel is docked, this sets column 2 to the open width or to the
        /// 52-pixel strip. Then it tells every tab plug-in and the layer controller which page is
        /// now selected.
        /// </summary>
        private void ShowTabControl(TabItem e)
        {
            if (e == null)
            { return; }

            if (!ParamsDatabaseConfig.InvokeReponse(1436))
            { return; }

            _isTaggedTabSelected = false;

            // Every tab built in InitializeTabControl has a Frame as its content, so the casts
            // here hold for those tabs. Whether the tab is tagged decides where
            // Splitter_DragCompleted stores the next dragged width.
            if (((Frame)e.Content).Tag != null)
            {
                _isTaggedTabSelected = ((string)((Frame)e.Content).Tag) == ParamsDatabaseConfig.HiddenString(1896);
            }

            // Only the docked panel's column is resized. The floating window keeps its own size.
            if (_floatingWindow == null)
            {
                if (_isTabControlOpen)
                {
                    MainGrid.ColumnDefinitions[2].Width = new GridLength(_openedPanelWidth, GridUnitType.Pixel);
                }
                else
                {
                    MainGrid.ColumnDefinitions[2].Width = new GridLength(52, GridUnitType.Pixel);
                }
            }

            Page controlDefinition = ((Frame)e.Content).Content as Page;

            foreach (IObdanixTabControlPlugable plugin in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixTabControlPlugable>())
            {
                // Every tab plug-in gets the selected page and the open state, not only the
                // plug-in that owns the page.
                plugin.SelectTab(controlDefinition, _isTabControlOpen);
            }

            if (_layerController != null)
            {
                // Needs _currentProject, so ProjectChanged must have supplied a project before a
                // tab is shown while a layer controller is set.
                _layerController.SelectTab(
                    controlDefinition,
                    _currentProject.GetCurrentStudy().Type
                );
            }
        }
        #endregion

        #region Design3DKeyDown
        private void Design3D_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Do Nothing
        }
        #endregion

        #region GetEngine
        // get an instance of the 3D viewport (Design3D)
        public Obdanix.Engine3D.Engine3D GetEngine()
        {
            return Engine;
        }
        #endregion

        #region ProjectChanged
        // changed the current project
        public void ProjectChanged(ProjectModel aNewProject)
        {
            // The default is used only when there is no settings controller.
            int panelWidthMin = 14;

            if (ParamsDatabaseConfig.InvokeReponse(1440))
            { return; }

            _currentProject = aNewProject;

            // This width is kept when the setting is zero or negative.
            _openedPanelWidth = 750;

            IObdanixSettingsController settingsController = _application.GetSettingsController();

            if (settingsController != null)
            {
                panelWidthMin = Convert.ToInt32(settingsController.GetSettingValue(ParamsDatabaseConfig.HiddenString(1900), ParamsDatabaseConfig.HiddenString(1904)));
            }

            if (panelWidthMin > 0)
            {
                // Converts the setting to pixels. With the default of 14, (14 × 80) / 1.555555 +
                // 30 ≈ 720 + 30 ≈ 750, which matches the fallback. A setting of 10 gives about 514
                // + 30 = 544 pixels.
                _openedPanelWidth = ((panelWidthMin * 80) / 1.555555) + 30;
            }

            // A new project starts with the panel collapsed to the 52-pixel header strip.
            _isTabControlOpen = false;

            MainGrid.ColumnDefinitions[2].Width = new GridLength(52, GridUnitType.Pixel);

            _projectLoaded = false;
        }
        #endregion

        #region InitializeTabPreferences
        public void InitializeTabPreferences()
        {
            _tabPreferences.Clear();
        }
        #endregion

        #region AddTabPreferences
        public void AddTabPreferences(string aRibbonTabName, TabItem aTabItem)
        {
            if (_tabPreferences.ContainsKey(aRibbonTabName))
            {
                _tabPreferences[aRibbonTabName] = aTabItem;
            }
            else
            {
                _tabPreferences.Add(aRibbonTabName, aTabItem);
            }
        }
        #endregion

        #region SetTabPreferences
        public void SetTabPreferences(string aRibbonTabName, TabItem aTabItem)
        {
            // The indexer adds the name if it is missing and replaces the tab if it is present.
            _tabPreferences[aRibbonTabName] = aTabItem;
        }
        #endregion

        #region GetTabPreferences
        public TabItem GetTabPreferences(string aRibbonTabName)
        {
            if (_tabPreferences.ContainsKey(aRibbonTabName))
            {
                return _tabPreferences[aRibbonTabName];
            }

            // An unknown name gives null. ShowTabControl treats null as nothing to show.
            return null;
        }
        #endregion

        #region DockButton_Click
        private void DockButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1444))
            { return; }

            // The dock button toggles. If the panel is already floating, closing the window docks
            // it again through FloatingWindow_Closed.
            if (_floatingWindow != null)
            {
                _floatingWindow.Close();
                return;
            }

            _floatingWindow = new Window()
            {
                Title = ParamsDatabaseConfig.HiddenString(1908),
                Width = 1024,
                Height = 750,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Owner = _application.GetMainWindow()
            };

            _floatingGrid = new Grid();

            // The first row (star height) holds the tab control and the second row (1 pixel) holds
            // the dock button.
            _floatingGrid.RowDefinitions.Add(
                new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                }
            );

            _floatingGrid.RowDefinitions.Add(
                new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Pixel)
                }
            );

            // A WPF element can have only one parent, so the tab control and the button must leave
            // DockingStackPanel before the grid can take them.
            DockingStackPanel.Children.Remove(RightTabControl);

            DockingStackPanel.Children.Remove(DockButton);

            _floatingGrid.Children.Add(RightTabControl);

            Grid.SetRow(RightTabControl, 0);

            _floatingGrid.Children.Add(DockButton);

            Grid.SetRow(DockButton, 1);

            _floatingWindow.Content = _floatingGrid;

            _floatingWindow.Closed += FloatingWindow_Closed;

            // Key presses in the floating window are passed to key-observer plug-ins.
            _floatingWindow.PreviewKeyDown += FloatingWindow_PreviewKeyDown;
            _floatingWindow.Show();

            _isTabControlOpen = false;

            // With the tabs moved out, the docked column shrinks to the 52-pixel strip.
            MainGrid.ColumnDefinitions[2].Width = new GridLength(52, GridUnitType.Pixel);

            DockButton.ToolTip = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(1912));
            DockImage.Source = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(1916));
        }
        #endregion

        #region FloatingWindow_Closed
        private void FloatingWindow_Closed(object sender, EventArgs e)
        {
            TabItem aTabItem;

            if (!ParamsDatabaseConfig.InvokeReponse(1448))
            { return; }

            // Does nothing when the window has already been detached.
            if (_floatingWindow == null)
            { return; }

            // Frees the tab control and the button from the floating grid so DockingStackPanel can
            // take them back.
            _floatingGrid.Children.Clear();

            DockingStackPanel.Children.Add(RightTabControl);

            Grid.SetRow(RightTabControl, 0);

            DockingStackPanel.Children.Add(DockButton);

            Grid.SetRow(DockButton, 1);

            _floatingWindow.PreviewKeyDown -= FloatingWindow_PreviewKeyDown;

            _floatingWindow.Closed -= FloatingWindow_Closed;

            // Must be null before ShowTabControl below, because ShowTabControl resizes the docked
            // column only when no floating window exists.
            _floatingWindow = null;

            // On returning to the dock, the panel reopens on the tab remembered for the current
            // ribbon tab, at _openedPanelWidth.
            _isTabControlOpen = true;

            aTabItem = GetTabPreferences(currentRibbonTabName);

            if (aTabItem != null)
            {
                ShowTabControl(aTabItem);
            }

            DockButton.ToolTip = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(1920));
            DockImage.Source = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(1924));
        }
        #endregion

        #region FloatingWindow_PreviewKeyDown
        private void FloatingWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            foreach (IObdanixKeyEventObserver plugin in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixKeyEventObserver>())
            {
                plugin.DetectedKeyDown(e);
            }
        }
        #endregion

        #region CloseFloatingWindow
        public void CloseFloatingWindow()
        {
            if (_floatingWindow != null)
            {
                _floatingWindow.Close();
            }
        }
        #endregion

        #region DetectedKeyDown
        public void DetectedKeyDown(System.Windows.Input.KeyEventArgs aKeyEventArgs)
        {
            // The selection controller sees every key before the F2 handling.
            _selectionController.KeyDown(aKeyEventArgs);

            if (aKeyEventArgs.Key == Key.F2)
            {
                // F2 toggles only the docked panel. It is ignored while the panel floats.
                if (_floatingWindow != null)
                {
                    return;
                }

                _isTabControlOpen = !_isTabControlOpen;

                ShowTabControl(GetTabPreferences(currentRibbonTabName));
            }
        }
        #endregion

        #region DetectedKeyUp
        public void DetectedKeyUp(System.Windows.Input.KeyEventArgs aKeyEventArgs)
        {
            _selectionController.KeyUp(aKeyEventArgs);
        }
        #endregion

        #region Design3D_Animating 
        private void Design3D_Animating(object sender, EventArgs e)
        {
            // Passes each animation event from the view to every animating-observer plug-in.
            foreach (IObdanixAnimatingObserver plugin in (_application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixAnimatingObserver>())
            {
                plugin.Animating();
            }
        }
        #endregion

        #region OpenTabControl
        public void OpenTabControl()
        {
            // Forces the panel open, then shows the remembered tab. If no tab is remembered,
            // ShowTabControl returns at once and only the flag changes.
            _isTabControlOpen = true;

            ShowTabControl(GetTabPreferences(currentRibbonTabName));
        }
        #endregion
    }
}
