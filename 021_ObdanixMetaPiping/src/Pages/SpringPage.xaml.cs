/*
 * Drives a WPF side panel for adding a spring at a selected piping node, or editing or removing a
 * selected spring. The constructor puts a child page into each frame. The Set* methods then pass
 * the shared controllers to the page and its children. InitializePage must come after
 * SetSelectionController, or the page stays inactive. Each selection change runs SelectionChanged,
 * which rebuilds the form for one of three cases: one node (create mode, with a direction arrow),
 * one spring (editable stiffness fields), or anything else (a message only). The Create, Modify
 * and Remove handlers turn the form values into MKS units, queue a command on the command
 * controller, then clear the selection and notify the plugins.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using devDept.Geometry;
using System.Drawing;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SpringPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Builds every child page and shows it in its frame before any Set* call, because those
        /// calls forward controllers straight to the child pages and need them to exist.
        /// </summary>
        public SpringPage(CommandController aCommandController, ObdanixModule aModule)
        {
            InitializeComponent();
            _commandController = aCommandController;
            _module = aModule;
            // Title and description start empty; TranslateAll fills them once an application is
            // set.
            _titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(_titlePage);
            _messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(_messagePage);
            _localXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(_localXPage);
            _orientationPage = new OrientationPage(null);
            OrientationFrame.NavigationService.Navigate(_orientationPage);
            _insertionPage = new InsertionPage(null);
            InsertionFrame.NavigationService.Navigate(_insertionPage);
            _materialPage = new MaterialPage();
            MaterialFrame.NavigationService.Navigate(_materialPage);
            _nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(_nextNodePage);
            _labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(_labelPage);
            // Saves the frame heights set in XAML. Later code hides a frame by setting its height
            // to 0 and shows it again by restoring these values.
            _orientationFrameHeight = OrientationFrame.Height;
            _insertionFrameHeight = InsertionFrame.Height;
            _nextNodeFrameHeight = NextNodeFrame.Height;
        }
        /// <summary>
        /// Can stay null until SetApplication is called. SelectionChanged checks it before writing
        /// its message, but TranslateAll and Create_Click do not.
        /// </summary>
        private IObdanixApplication _application;

        private CommandController _commandController;
        private DrawController _drawController;
        private SelectionController _selectionController;
        private LayerController _layerController;
        private SpecController _specController;
        private TitlePage _titlePage;
        private MessagePage _messagePage;
        private LocalXPage _localXPage;
        private OrientationPage _orientationPage;
        private InsertionPage _insertionPage;
        private MaterialPage _materialPage;
        private NextNodePage _nextNodePage;
        private LabelPage _labelPage;
        /// <summary>
        /// The arrow starts at the selected node's coordinates and points along the direction from
        /// ModelHelper.CalculateDirection. Both vectors are zeroed on every SelectionChanged.
        /// Create_Click scales the direction by the entered length to get the new spring's offset.
        /// </summary>
        private Point3D _arrowOrigin = new Point3D();
        private System.Windows.Media.Media3D.Vector3D _arrowDirection;
        /// <summary>
        /// Turned on by insert mode and read by DrawOverlay. FinalizePage clears it so the arrow
        /// does not stay in the scene after the page closes.
        /// </summary>
        private Boolean _showArrow;
        private Double _orientationFrameHeight;
        private Double _insertionFrameHeight;
        private Double _nextNodeFrameHeight;
        /// <summary>
        /// True only between InitializePage and FinalizePage. While it is false, SelectionChanged,
        /// DrawOverlay and MouseDownWithSelection return at once.
        /// </summary>
        private Boolean _isPageActive;

        private ObdanixModule _module;
		/// <summary>
		/// Holds the single selected node, or null. ChkInsert_Click does nothing while it is null,
		/// so insert mode is only applied when one node is selected.
		/// </summary>
		private Node _currentNode;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            // Passes the same application to five child pages; the title, message and label pages
            // are not given it here.
            _application = application;
            _localXPage.SetApplication(application);
            _orientationPage.SetApplication(application);
            _insertionPage.SetApplication(application);
            _materialPage.SetApplication(application);
            _nextNodePage.SetApplication(application);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            
            // The orientation page is the only child page that gets the selection controller.
            _selectionController = aSelectionController;
            _orientationPage.SetSelectionController(_selectionController);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            // DrawOverlay, FinalizePage, SelectionChanged and ApplyInsertMode all use this
            // controller, and the last two call it without a null check. It must therefore be set
            // before the page is activated.
            _drawController = aDrawController;
            _orientationPage.SetDrawController(aDrawController);
            _insertionPage.SetDrawController(aDrawController);
            _localXPage.SetDrawController(aDrawController);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLayerController(LayerController aLayerController)
        {
            
            // Create_Click and Modify_Click read the current layer from this controller.
            _layerController = aLayerController;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            
            // Its currentPipingValues is shared state. SelectionChanged takes the default node
            // material from it, and Create_Click writes into it and passes it to AddSpringCommand.
            _specController = aSpecController;
            _materialPage.SetSpecificationController(aSpecController);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            // Uses _application directly, so SetApplication has to run first. Texts are looked up
            // from configured keys and then translated.
            _titlePage.Title.Text = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(692));
            _titlePage.Description.Text = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(696));
            _messagePage.Message.Text = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(700));
            _localXPage.TranslateAll();
            _orientationPage.TranslateAll();
            _insertionPage.TranslateAll();
            _nextNodePage.TranslateAll();
            _labelPage.TranslateAll();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            // Without a selection controller the page is not marked active, so all later selection
            // and draw calls are ignored.
            if (_selectionController == null)
                return;

            _isPageActive = true;
            _nextNodePage.InitializePage();
            _labelPage.InitializePage();
            // _isPageActive has to be true before this call, because SelectionChanged returns
            // early while the page is inactive.
            SelectionChanged();

            // The unit tooltips stay visible even when a box is disabled, which matters because
            // Length is often read-only. Length uses the length unit, the K boxes translation
            // stiffness and the Kr boxes rotation stiffness.
            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.Length);
            Kx.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Kx.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            Ky.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Ky.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            Kz.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Kz.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            Krx.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Krx.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            Kry.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Kry.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            Krz.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Krz.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            
            _isPageActive = false;
            // Redraws only when the arrow was visible, so that it disappears from the scene.
            if (_showArrow)
            {
                _showArrow = false;
                _drawController.InvalidateScene(false);
            }
            // Only these four child pages are finalized; the local X and material pages are left
            // as they are.
            _labelPage.FinalizePage();
            _nextNodePage.FinalizePage();
            _orientationPage.FinalizePage();
            _insertionPage.FinalizePage();
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            Node currentNode;
            Spring currentSpring;

            if (_selectionController == null || !_isPageActive)
                return;

            // Clears the node, the arrow and its vectors on every call, so an earlier node's arrow
            // never survives a new selection.
            _currentNode = null;
            _showArrow = false;
            _arrowOrigin.X = 0;
            _arrowOrigin.Y = 0;
            _arrowOrigin.Z = 0;
            _arrowDirection.X = 0;
            _arrowDirection.Y = 0;
            _arrowDirection.Z = 0;
            // Sets the defaults (insert controls hidden, button frame shown at 55, next-node frame
            // collapsed); the branches below change them.
            this.SetInsertVisibility(false);
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55;
            NextNodeFrame.Height = 0;

            // The form opens only when exactly one object is selected. Zero or several objects
            // lead to the message branch instead.
            if (((List<Object>)_selectionController.selectedList).Count == 1)
            {
                MessageFrame.Height = 0;
                SpringFrame.Visibility = Visibility.Visible;
                // Resets the local X values, stiffness boxes, buttons and frames before the
                // selected object fills them. Length gets a preset text from configuration.
                this._localXPage.SetValues(0, 0, 0, null);
                Length.Text = ParamsDatabaseConfig.HiddenString(140);
                Length.IsEnabled = true;
                Kx.Text = "";
                Ky.Text = "";
                Kz.Text = "";
                Krx.Text = "";
                Kry.Text = "";
                Krz.Text = "";
                Create.Visibility = Visibility.Hidden;
                Modify.Visibility = Visibility.Hidden;
                Remove.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
                OrientationFrame.Height = 0;
                this._orientationPage.SetActive(false);
                InsertionFrame.Height = 0;
                this._insertionPage.SetActive(false);

                // A non-node object gives null here and moves on to the spring check.
                currentNode = ((List<Object>)this._selectionController.selectedList)[0] as Node;

                if (currentNode != null)
                {
                    this._currentNode = currentNode;
                    this._arrowOrigin.X = currentNode.Coor.X;
                    this._arrowOrigin.Y = currentNode.Coor.Y;
                    this._arrowOrigin.Z = currentNode.Coor.Z;
                    // Fills the arrow direction from the node's geometry. This is the direction
                    // Create_Click uses for the new spring.
                    ModelHelper.CalculateDirection(currentNode, ref this._arrowDirection, null);

                    // A node with one element that is neither a valve special node nor a bend node
                    // counts as a free end. Insert is checked, so ApplyInsertMode collapses the
                    // orientation frame again, turns the arrow on and shows Create, because
                    // ButtonFrame is still visible.
                    if (currentNode.Elements.Count == 1 && ModelHelper.IsNodeaValveSpecialNode(this._selectionController.model, currentNode) == null && ModelHelper.IsNodeABendNode3(this._selectionController.model, currentNode) == null)
                    {
                        this._orientationPage.InitializePage(currentNode.Coor.X, currentNode.Coor.Y, currentNode.Coor.Z, false);
                        this.OrientationFrame.Height = _orientationFrameHeight;
                        this._orientationPage.SetActive(true);
                        this.SetInsertVisibility(true);
                        this.ChkInsert.IsChecked = true;
                        this.ChkInsert_Click(null, null);
                    }
                    else if (currentNode.Elements.Count == 2)
                    {
                        // A node on two elements hides the button frame. With the frame hidden,
                        // ApplyInsertMode opens the insertion page instead of showing the Create
                        // button.
                        ButtonFrame.Height = 0;
                        ButtonFrame.Visibility = Visibility.Hidden;
                        this.SetInsertVisibility(true);
                        this.ChkInsert.IsChecked = true;
                        this.ChkInsert_Click(null, null);
                    }
                    else
                    {
                        // Any other node (no elements, three or more, or a single-element valve or
                        // bend node) leaves insert off. ApplyInsertMode then shows the orientation
                        // page, hides Create and disables Length.
                        this.SetInsertVisibility(false);
                        this.ChkInsert.IsChecked = false;
                        this.ChkInsert_Click(null, null);
                        Length.IsEnabled = false;
                    }
                    // For a node, the material shown is the specification's current material; for
                    // a spring it is the spring's own material.
                    this._materialPage.SetCurrentMaterial(this._specController.currentPipingValues.SpecMaterial);
                    // The next-node frame is restored only when a node is selected.
                    NextNodeFrame.Height = _nextNodeFrameHeight;
                }
                else if (((List<Object>)_selectionController.selectedList)[0] is Spring)
                {
                    currentSpring = (Spring)((List<Object>)_selectionController.selectedList)[0];

                    // A spring that ModelHelper links to a model through the selection hides the
                    // whole form and shows no message.
                    if (ModelHelper.getLinkedModelWithSelection(currentSpring) != null)
                    {
                        MessageFrame.Height = 0;
                        SpringFrame.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        Modify.Visibility = Visibility.Visible;
                        Remove.Visibility = Visibility.Visible;
                        // Shows the spring length as the length of its DL vector, converted from
                        // MKS to display units, in a read-only box.
                        Length.Text = this._selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, currentSpring.DL.Length, 20, false);
                        Length.IsEnabled = false;
                        ButtonFrame.Height = 55;
                        // Fills the local X page from the spring's XDir and gives it the spring
                        // itself.
                        this._localXPage.SetValues(currentSpring.XDir.X, currentSpring.XDir.Y, currentSpring.XDir.Z, currentSpring);

                        // Converts each stiffness from MKS to display text with the same
                        // configured key. The translational values use the Tr converter and the
                        // rotational values the Ro converter.
                        Kx.Text = _selectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Kx);
                        Ky.Text = _selectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Ky);
                        Kz.Text = _selectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Kz);
                        Krx.Text = _selectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Krx);
                        Kry.Text = _selectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Kry);
                        Krz.Text = _selectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(704), currentSpring.Krz);

                        this._materialPage.SetCurrentMaterial(this._selectionController.model, currentSpring.Material);
                        this._labelPage.SetLabel(currentSpring.Label);
                    }
                }
                // Refreshes the material page for both the node case and the spring case.
                this._materialPage.SelectionChanged(this._selectionController.model);
            }
            else
            {
                if (_application != null)
                {
                    // The message depends on the selection type and is only set when an
                    // application exists. Otherwise the message frame shows whatever text it
                    // already had.
                    if (_selectionController.GetSelectionType() == SelectionType.NODE)
                    {
                        _messagePage.Message.Text = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                    else
                    {
                        _messagePage.Message.Text = _application.GetTranslated(ParamsDatabaseConfig.HiddenString(708));
                    }
                }
                MessageFrame.Height = 40;
                SpringFrame.Visibility = Visibility.Hidden;
            }
            // Always redraws, so the reset arrow and the child overlays match the new state.
            this._drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Reads the local X direction from its page and converts the six stiffness boxes to MKS;
        /// Create_Click and Modify_Click both use this.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetSpringValues(out double x, out double y, out double z, out double kx, out double ky, out double kz, out double krx, out double kry, out double krz)
        {
            this._localXPage.GetValues(out x, out y, out z);
            kx = _selectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Kx.Text);
            ky = _selectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Ky.Text);
            kz = _selectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Kz.Text);
            krx = _selectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Krx.Text);
            kry = _selectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Kry.Text);
            krz = _selectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(704), this.Krz.Text);
        }

        /// <summary>
        /// Runs only when exactly one spring is selected. The command receives the spring, the new
        /// direction and stiffness values, and piping values built from the form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Modify_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            Double xValues;
            Double yValues;
            Double zValues;
            Double kxValues;
            Double kyValues;
            Double kzValues;
            Double krxValues;
            Double kryValues;
            Double krzValues;
            Spring activeSpring;
            MaterialModel selectedMaterial;
            CurrentPipingValues pipingValues;
            ModifySpringCommand command;

            if (((List<Object>)this._selectionController.selectedList).Count == 1 && ((List<Object>)this._selectionController.selectedList)[0] is Spring)
            {
                activeSpring = (Spring)((List<Object>)this._selectionController.selectedList)[0];
                this.GetSpringValues(out xValues, out yValues, out zValues, out kxValues, out kyValues, out kzValues, out krxValues, out kryValues, out krzValues);
                // Starts from the spring's own material rather than the specification's current
                // values, so a modify never changes the shared specification state.
                pipingValues = CurrentPipingValues.CreateCurrentPipingValuesFromMaterial(this._selectionController.model, activeSpring.Material);
                pipingValues.Layer = this._layerController.CurrentLayer;
                pipingValues.Label = this._labelPage.GetLabel();
                pipingValues.NodeJointType = this._specController.currentPipingValues.NodeJointType;
                selectedMaterial = this._materialPage.GetSelectedMaterial();
                // When the material page has no selection, the spring's existing material is kept.
                if (selectedMaterial != null)
                {
                    pipingValues.SpecMaterial = selectedMaterial;
                }
                command = new ModifySpringCommand(this._selectionController.model, activeSpring, xValues, yValues, zValues, kxValues, kyValues, kzValues, krxValues, kryValues, krzValues, pipingValues);
                this._commandController.AddCommand(command);
                // Clears the selection and notifies the plugins, so the form stops editing the
                // spring that was just modified.
                this._selectionController.UnselectList();
                this._selectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Remove_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            Spring currentSpring;
            RemoveElementCommand command;
            if (((List<Object>)this._selectionController.selectedList).Count == 1)
            {
                currentSpring = ((List<Object>)this._selectionController.selectedList)[0] as Spring;
                if (currentSpring != null)
                {
                    command = new RemoveElementCommand(this._selectionController.model, new System.Collections.Generic.List<Element>() { (Element)currentSpring }, true);
                    this._commandController.AddCommand(command);
                    this._selectionController.UnselectList();
                    this._selectionController.NotifyAllPluginsFromSelectionChanged();
                }
                else
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Converts the Length text to MKS first. Then, only for a selected node on two elements,
        /// it passes that distance to the insertion page; every other selection has no effect here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Length_SelectionChanged(Object sender, System.Windows.RoutedEventArgs e)
        {
            Double distanceValues;
            Node currentNode;
            distanceValues = this._selectionController.model.Units.ConvertToMKS(UNIT.Length, this.Length.Text);
            if (((List<Object>)this._selectionController.selectedList).Count == 1)
            {
                currentNode = ((List<Object>)this._selectionController.selectedList)[0] as Node;
                if (currentNode != null)
                {
                    if (currentNode.Elements.Count == 2)
                    {
                        _insertionPage.InitializePage(currentNode, distanceValues);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawOverlay(Object aScene)
        {
            Element currentElement;

            if (_drawController == null || !_isPageActive)
                return;

            _orientationPage.DrawOverlay(aScene, null, _drawController.AxisZ);
            _insertionPage.DrawOverlay(aScene);
            _localXPage.DrawOverlay(aScene);
            if (this._showArrow)
            {
                // The arrow runs between the origin and the origin plus the direction. For a node
                // at (10,0,0) with direction (0,0,1), the endpoints are (10,0,1) and (10,0,0).
                _drawController.DrawArrowOverlay(this._arrowOrigin.X + this._arrowDirection.X, this._arrowOrigin.Y + this._arrowDirection.Y, this._arrowOrigin.Z + this._arrowDirection.Z, this._arrowOrigin.X, this._arrowOrigin.Y, this._arrowOrigin.Z, Color.Blue, 1, 0.25);
            }
            // Only the first selected object is checked. When it is an element, both end nodes get
            // a name label at their coordinates.
            if (((List<Object>)this._selectionController.selectedList).Count > 0)
            {
                if (((List<Object>)this._selectionController.selectedList)[0] is Element)
                {
                    currentElement = (Element)((List<Object>)this._selectionController.selectedList)[0];
                    _drawController.DrawTextOverlay(currentElement.Node1.Coor.X, currentElement.Node1.Coor.Y, currentElement.Node1.Coor.Z, currentElement.Node1.Name, 8.25f, Color.Black, 0, 0);
                    _drawController.DrawTextOverlay(currentElement.Node2.Coor.X, currentElement.Node2.Coor.Y, currentElement.Node2.Coor.Z, currentElement.Node2.Name, 8.25f, Color.Black, 0, 0);
                }
            }
        }

        /// <summary>
        /// The checkbox always copies the text's visibility. Hidden, unlike Collapsed, keeps their
        /// layout space.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetInsertVisibility(Boolean aVisibility)
        {
            if (aVisibility)
            {
                InsertText.Visibility = Visibility.Visible;

            }
            else
            {
                InsertText.Visibility = Visibility.Hidden;
            }
            ChkInsert.Visibility = InsertText.Visibility;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ChkInsert_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            // SelectionChanged calls this directly with null arguments, so the node guard is what
            // stops insert mode from being applied when no node is selected.
            if (this._currentNode == null)
            {
                return;
            }
            this.ApplyInsertMode(this.ChkInsert.IsChecked.Value);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MouseDownWithSelection(object aSelectedObject)
        {
            // Mouse picks are forwarded only to the orientation page, and only while the page is
            // active.
            if (this._isPageActive)
            {
                this._orientationPage.MouseDownWithSelection(aSelectedObject);
            }
        }
        
        /// <summary>
        /// Checks run in order: exactly one node selected, a specification material set (otherwise
        /// a translated message), and a positive length (otherwise a message). The spring offset is
        /// the arrow direction times the length; a direction of (0,0,1) with a length of 0.5 m
        /// gives the offset (0,0,0.5).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Create_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            Node currentNode;
            Double distanceValues;
            Double xValues;
            Double yValues;
            Double zValues;
            Double kxValues;
            Double kyValues;
            Double kzValues;
            Double krxValues;
            Double kryValues;
            Double krzValues;
            MaterialModel selectedMaterial;
            AddSpringCommand command;
            if (((List<Object>)this._selectionController.selectedList).Count != 1)
            {
                return;
            }
            currentNode = ((List<Object>)this._selectionController.selectedList)[0] as Node;
            if (currentNode == null)
            {
                return;
            }
            if (this._specController.currentPipingValues.SpecMaterial == null)
            {
                System.Windows.MessageBox.Show(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(328)));
                return;
            }
            distanceValues = this._selectionController.model.Units.ConvertToMKS(UNIT.Length, this.Length.Text);
            if (distanceValues > 0)
            {
                this.GetSpringValues(out xValues, out yValues, out zValues, out kxValues, out kyValues, out kzValues, out krxValues, out kryValues, out krzValues);
                // These writes change the specification controller's shared piping values, so they
                // carry over to later creations and to the material shown for nodes.
                this._specController.currentPipingValues.Layer = this._layerController.CurrentLayer;
                this._specController.currentPipingValues.Label = this._labelPage.GetLabel();

                selectedMaterial = this._materialPage.GetSelectedMaterial();
                if (selectedMaterial != null)
                {
                    this._specController.currentPipingValues.SpecMaterial = selectedMaterial;
                }
                // When the next-node page rejects the values, no command is made, but the layer,
                // label and material written above stay set.
                if (!this._nextNodePage.SetPropertiesToCurrentPipingValues(this._selectionController.model, this._specController.currentPipingValues))
                {
                    return;
                }
                // The selection type is ELEMENT while the command is added and goes back to NODE
                // afterwards.
                this._selectionController.SetSelectionType(SelectionType.ELEMENT);
                command = new AddSpringCommand(this._selectionController.model, currentNode, null, this._arrowDirection.X * distanceValues, this._arrowDirection.Y * distanceValues, this._arrowDirection.Z * distanceValues, xValues, yValues, zValues, kxValues, kyValues, kzValues, krxValues, kryValues, krzValues, this._specController.currentPipingValues, -1);
                this._commandController.AddCommand(command);
                this._selectionController.SetSelectionType(SelectionType.NODE);
                this._selectionController.UnselectList();
                this._selectionController.NotifyAllPluginsFromSelectionChanged();
                // Resets the next-node page from the updated piping values, ready for the next
                // spring.
                this._nextNodePage.InitializeCurrentPipingValues(this._specController.currentPipingValues);
            }
            else
            {
                System.Windows.MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyInsertMode(Boolean aInsert)
        {
            Node activeNode;
            if (aInsert)
            {
                this.OrientationFrame.Height = 0;
                this._orientationPage.SetActive(false);
                // Setting the checkbox here keeps it in step when the mode is applied from code
                // rather than by a click.
                this.ChkInsert.IsChecked = true;
                this._showArrow = true;
                if (this.ButtonFrame.Visibility == System.Windows.Visibility.Visible)
                {
                    this.Create.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = _insertionFrameHeight;
                    this._insertionPage.SetActive(true);
                }
                this.Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = _orientationFrameHeight;
                this._orientationPage.SetActive(true);
                // This is only reached after ChkInsert_Click found _currentNode set, which
                // SelectionChanged does only for exactly one selected node.
                activeNode = ((List<Object>)this._selectionController.selectedList)[0] as Node;
                if (activeNode != null)
                {
                    this._orientationPage.InitializePage(activeNode.Coor.X, activeNode.Coor.Y, activeNode.Coor.Z, false);
                }
                InsertionFrame.Height = 0;
                this._insertionPage.SetActive(false);
                this.ChkInsert.IsChecked = false;
                this._showArrow = false;
                this.Create.Visibility = System.Windows.Visibility.Hidden;
                this.Length.IsEnabled = false;
            }
            // Passes the current length to the insertion page for the new mode, then redraws so
            // the arrow appears or disappears.
            this.Length_SelectionChanged(null, null);
            this._drawController.InvalidateScene(false);
        }
    }
}
