/*
 * Drives a WPF side-panel page that creates, inserts, modifies or removes a 6x6 stiffness matrix
 * element in the piping model. It hosts child pages (title, message, orientation, insertion, local
 * XZ axes, material, next node, label) in frames and passes the application and controllers on to
 * them. The host must supply the application and controllers and call InitializePage before
 * SelectionChanged does anything, because isActive is set only once a selection controller exists.
 * SelectionChanged inspects the single selected object: a node prepares creation of a new matrix,
 * and an existing Matrix loads its stiffness, mass, axes, label and material into the fields. The
 * command handlers read the 21 lower-triangle cells in MKS units and warn if the symmetric matrix
 * cannot be inverted. They then push an Add, Insert, Modify or Remove command and clear the
 * selection, while selectedNode, insertMode, arrowOrigin and direction carry state between
 * selection handling, the check box and DrawOverlay.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Class MatrixPage.
    /// Implements the <see cref="System.Windows.Controls.Page" />
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Page" />
    public partial class MatrixPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Builds each child page and shows it in its own frame. Only the command controller and
        /// module arrive here; the application and the other controllers come later through the
        /// setters, so no handler that needs them may run before those calls.
        /// </summary>
        public MatrixPage(CommandController aCommandController, ObdanixModule aModule)
        {
            // InitializeComponent must come first, because the frames, text boxes and buttons used
            // below and in every handler are created when the XAML loads.
            InitializeComponent();
            commandController = aCommandController;
            currentModule = aModule;
            // The title page starts with empty texts; TranslateAll fills in the translated title
            // and description afterwards.
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            // The orientation page receives AddMatrix as a callback, so when that page invokes it
            // a matrix is added with the coordinates and end node the page supplies.
            orientationPage = new OrientationPage(AddMatrix);
            OrientationFrame.NavigationService.Navigate(orientationPage);
            // The insertion page likewise calls back into InsertMatrix, passing the InsertMode it
            // holds.
            insertionPage = new InsertionPage(InsertMatrix);
            InsertionFrame.NavigationService.Navigate(insertionPage);
            // LocalXZPage is the only child page that receives the command controller directly.
            localXZPage = new LocalXZPage(aCommandController);
            LocalXFrame.NavigationService.Navigate(localXZPage);
            materialPage = new MaterialPage();
            MaterialFrame.NavigationService.Navigate(materialPage);
            nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(nextNodePage);
            labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(labelPage);
            // Frame heights from the XAML are saved before any frame is collapsed.
            // SelectionChanged and SetInsertMode hide frames by setting Height to 0 and restore
            // them from these fields, so reading them later could record 0 and leave a frame
            // permanently closed.
            orientationHeight = OrientationFrame.Height;
            nextNodeHeight = NextNodeFrame.Height;
            insertionHeight = InsertionFrame.Height;
        }
        #region Global Variables
        #region Page Variables

        /// <summary>
        /// The application
        /// </summary>
        private IObdanixApplication currentApplication;
        /// <summary>
        /// The command controller
        /// </summary>
        private CommandController commandController;
        /// <summary>
        /// The draw controller
        /// </summary>
        private DrawController drawController;
        /// <summary>
        /// The selection controller
        /// </summary>
        private SelectionController selectionController;
        /// <summary>
        /// The layer controller
        /// </summary>
        private LayerController layerController;
        /// <summary>
        /// The specification controller
        /// </summary>
        private SpecController specController;
        /// <summary>
        /// The title page
        /// </summary>
        private TitlePage titlePage;
        /// <summary>
        /// The message page
        /// </summary>
        private MessagePage messagePage;
        /// <summary>
        /// The orientation page
        /// </summary>
        private OrientationPage orientationPage;
        /// <summary>
        /// The insertion page
        /// </summary>
        private InsertionPage insertionPage;
        /// <summary>
        /// The local XZ page
        /// </summary>
        private LocalXZPage localXZPage;
        /// <summary>
        /// The material page
        /// </summary>
        private MaterialPage materialPage;
        /// <summary>
        /// The next node page
        /// </summary>
        private NextNodePage nextNodePage;
        /// <summary>
        /// The label page
        /// </summary>
        private LabelPage labelPage;
        /// <summary>
        /// The origin of the direction arrow
        /// </summary>
        private devDept.Geometry.Point3D arrowOrigin = new devDept.Geometry.Point3D();
        /// <summary>
        /// The direction
        /// </summary>
        private System.Windows.Media.Media3D.Vector3D direction;
        /// <summary>
        /// Whether the insert mode is on
        /// </summary>
        private bool insertMode;
        /// <summary>
        /// The orientation frame height
        /// </summary>
        private double orientationHeight;
        /// <summary>
        /// The saved height
        /// </summary>
        private double savedHeight;
        /// <summary>
        /// The next node frame height
        /// </summary>
        private double nextNodeHeight;
        /// <summary>
        /// The insertion frame height
        /// </summary>
        private double insertionHeight;
        /// <summary>
        /// Whether the page is active
        /// </summary>
        private bool isActive;
        /// <summary>
        /// The module
        /// </summary>
        private ObdanixModule currentModule;
        /// <summary>
        /// The selected node
        /// </summary>
        private Node selectedNode;

        #endregion Page Variables
        #endregion Global Variables

        #region Write Methods
        #region InitializePage Methods

        /// <summary>
        /// Sets the application.
        /// </summary>
        /// <param name="application">The application.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            // The application is stored here for the translations in TranslateAll, CheckInvertible
            // and the message boxes, and is passed on to the five child pages that take it; the
            // title, message and label pages do not receive it.
            currentApplication = application;
            orientationPage.SetApplication(application);
            insertionPage.SetApplication(application);
            localXZPage.SetApplication(application);
            materialPage.SetApplication(application);
            nextNodePage.SetApplication(application);
        }

        /// <summary>
        /// Sets the selection controller.
        /// </summary>
        /// <param name="aSelectionController">The a selection controller.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            // Only the orientation and local XZ pages get the selection controller. This page
            // reads selectedList and the model's unit system from it in nearly every handler, so
            // this call has to come before any selection or click reaches them.
            selectionController = aSelectionController;
            orientationPage.SetSelectionController(selectionController);
            localXZPage.SetSelectionController(selectionController);
        }

        /// <summary>
        /// Sets the draw controller.
        /// </summary>
        /// <param name="aDrawController">The a draw controller.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            // The draw controller is shared with three child pages. SelectionChanged and
            // SetInsertMode call InvalidateScene on it without a null check, so it has to be set
            // before those run; DrawOverlay is the only method that checks it.
            drawController = aDrawController;
            orientationPage.SetDrawController(aDrawController);
            insertionPage.SetDrawController(aDrawController);
            localXZPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Sets the layer controller.
        /// </summary>
        /// <param name="aLayerController">The a layer controller.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLayerController(LayerController aLayerController)
        {
            // Only this page uses the layer controller: every command path copies its CurrentLayer
            // into the piping values before a command is built.
            layerController = aLayerController;
        }

        /// <summary>
        /// Sets the specification controller.
        /// </summary>
        /// <param name="aSpecController">The a specification controller.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            // The spec controller owns currentPipingValues, the shared piping defaults that
            // AddMatrix, InsertMatrix and CreateClick overwrite in place with layer, label and
            // material before building their commands.
            specController = aSpecController;
            materialPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Translates all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            // The title, description and default message are translated from strings obtained
            // through ParamsDatabaseConfig.HiddenString, so currentApplication must already be
            // set. The material page is not asked to translate here.
            titlePage.Title.Text = currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(544));
            titlePage.Description.Text = currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(556));
            messagePage.Message.Text = currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(560));
            orientationPage.TranslateAll();
            insertionPage.TranslateAll();
            localXZPage.TranslateAll();
            nextNodePage.TranslateAll();
            labelPage.TranslateAll();
        }

        /// <summary>
        /// Initializes the page.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            // The whole activation runs only when this configuration check returns true; otherwise
            // isActive stays false and the page ignores selection changes.
            if (ParamsDatabaseConfig.InvokeReponse(480))
            {
                // Without a selection controller neither the selection nor the unit labels can be
                // read, so the page stays inactive and SelectionChanged keeps returning early.
                if (selectionController == null)
                {
                    return;
                }

                // isActive is set before SelectionChanged is called below, since that method
                // rejects calls while the page is inactive.
                isActive = true;
                nextNodePage.InitializePage();
                labelPage.InitializePage();
                localXZPage.InitializePage();

                // Fills the fields from whatever is already selected when the page opens.
                SelectionChanged();

                //tool tips initialize
                Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                // ShowOnDisabled lets the unit tooltip appear even on a disabled field, which
                // matters because SelectionChanged, RadioChecked and SetInsertMode disable Length,
                // D1 and D2 depending on the case.
                D1.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                D2.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                // The 21 cells cover only the lower triangle of the 6x6 matrix, Cell_ij holding
                // row i and column j with j not greater than i; the upper half is implied, as
                // CheckInvertible builds the matrix as symmetric.
                Cell_11.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_21.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_22.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_31.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_32.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_33.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_41.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_42.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_43.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_44.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_51.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_52.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_53.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_54.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_55.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_61.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_62.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_63.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_64.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_65.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                Cell_66.SetValue(ToolTipService.ShowOnDisabledProperty, true);

                // Each tooltip shows the unit label of the model's current unit system, so the
                // user knows which unit to type; both mass fields use the mass unit whichever
                // radio is chosen.
                Length.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
                D1.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Mass);
                D2.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Mass);

                // Rows and columns 1 to 3 form the upper-left 3x3 block, and every cell in it uses
                // the translation stiffness unit.
                Cell_11.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                Cell_21.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                Cell_22.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                Cell_31.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                Cell_32.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                Cell_33.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);

                // Row 4 splits by column: columns 1 to 3 use the mixed translation-rotation unit,
                // while the diagonal Cell_44 uses the rotation stiffness unit.
                Cell_41.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_42.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_43.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_44.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);

                // Rows 5 and 6 follow the same pattern: columns 1 to 3 take the mixed unit and
                // columns 4 up to the diagonal take the rotation unit. For example Cell_54 pairs
                // rows and columns 4 and 5 and so shows the rotation stiffness unit.
                Cell_51.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_52.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_53.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_54.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
                Cell_55.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);

                Cell_61.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_62.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_63.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranRotStiffness);
                Cell_64.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
                Cell_65.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
                Cell_66.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            }
        }
        #endregion InitializePage Methods

        #region SelectionChanged Methods

        /// <summary>
        /// Handles the SelectionChanged event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            Node node = null;
            Matrix matrix = null;
            double length;
            MassModel massModel;

            // When this configuration check returns true the method leaves at once, without
            // resetting the fields or invalidating the scene.
            if (ParamsDatabaseConfig.InvokeReponse(484))
            {
                return;
            }

            // Selections that arrive before InitializePage or after FinalizePage are ignored;
            // isActive is true only while a selection controller is known.
            if ((selectionController == null) || !isActive)
            {
                return;
            }

            // The layout is reset to one default first, so every branch below starts from the same
            // state: no selected node, insert mode off, insert option hidden, buttons shown at 55,
            // next-node frame collapsed.
            selectedNode = null;
            insertMode = false;
            ShowInsertOption(false);
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55;
            NextNodeFrame.Height = 0;

            // Only a single selected object can be edited; an empty list or several objects show a
            // message in place of the matrix fields. The cast assumes selectedList is a
            // List<object>.
            if (((List<object>)selectionController.selectedList).Count != 1)
            {
                if (currentApplication != null)
                {
                    // One message is used while the controller is in node selection mode and
                    // another in any other mode. If currentApplication is still null the previous
                    // message text stays as it was.
                    if (selectionController.GetSelectionType() == SelectionType.NODE)
                    {
                        messagePage.Message.Text = currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                    }
                    else
                    {
                        messagePage.Message.Text = currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(564));
                    }
                }
                // The 40-high message frame is opened, the matrix fields hidden and the scene
                // invalidated so overlays are redrawn for the new selection.
                MessageFrame.Height = 40;
                MatrixFrame.Visibility = Visibility.Hidden;
                drawController.InvalidateScene(false);
                return;
            }

            // Exactly one object is selected: the message frame collapses and the arrow origin
            // returns to the world origin until a node supplies its coordinates.
            MessageFrame.Height = 0;
            MatrixFrame.Visibility = Visibility.Visible;
            arrowOrigin.X = 0;
            arrowOrigin.Y = 0;
            arrowOrigin.Z = 0;

            // Fields go back to defaults: Length and D1 get a default text, Radio1 is checked so
            // D1 is the active mass field, D2 is disabled and every stiffness cell is blanked. The
            // radio is set before D1's text because checking it can fire RadioChecked, which
            // resets both mass fields.
            Length.Text = ParamsDatabaseConfig.HiddenString(140);
            Radio1.IsChecked = true;
            D1.Text = ParamsDatabaseConfig.HiddenString(140);
            D1.IsEnabled = true;
            D2.Text = ParamsDatabaseConfig.HiddenString(140);
            D2.IsEnabled = false;

            Cell_11.Text = "";
            Cell_21.Text = "";
            Cell_22.Text = "";
            Cell_31.Text = "";
            Cell_32.Text = "";
            Cell_33.Text = "";
            Cell_41.Text = "";
            Cell_42.Text = "";
            Cell_43.Text = "";
            Cell_44.Text = "";
            Cell_51.Text = "";
            Cell_52.Text = "";
            Cell_53.Text = "";
            Cell_54.Text = "";
            Cell_55.Text = "";
            Cell_61.Text = "";
            Cell_62.Text = "";
            Cell_63.Text = "";
            Cell_64.Text = "";
            Cell_65.Text = "";
            Cell_66.Text = "";

            // The local axes page refreshes from the same selection first, so the Matrix branch
            // below can then overwrite its values with SetValues.
            localXZPage.SelectionChanged();

            // Create, Modify and Remove start hidden, Length disabled and the orientation and
            // insertion frames collapsed and inactive; each branch below reveals only what applies
            // to its case.
            Create.Visibility = Visibility.Hidden;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;
            Length.IsEnabled = false;
            OrientationFrame.Height = 0;
            orientationPage.SetActive(false);
            InsertionFrame.Height = 0;
            insertionPage.SetActive(false);

            // A selected node prepares creation of a new matrix; any other object is tried as an
            // existing Matrix in the else branch.
            node = ((List<object>)selectionController.selectedList)[0] as Node;

            if (node != null)
            {
                // selectedNode is what lets ChkInsertClick act. The arrow starts at the node's
                // coordinates, and direction is computed from the node for the insert-mode arrow
                // and for the offset CreateClick uses.
                selectedNode = node;
                arrowOrigin.X = node.Coor.X;
                arrowOrigin.Y = node.Coor.Y;
                arrowOrigin.Z = node.Coor.Z;
                ModelHelper.CalculateDirection(node, ref direction, null);

                // A node with exactly one element, for which both ModelHelper checks return null,
                // gets the orientation page and the insert option, with insert preselected.
                if ((node.Elements.Count == 1) && (ModelHelper.IsNodeaValveSpecialNode(selectionController.model, node) == null)
                    && (ModelHelper.IsNodeABendNode3(selectionController.model, node) == null))
                {
                    // The orientation page is initialized at the node and its frame opened, then
                    // ChkInsertClick with the box checked switches to insert mode, which collapses
                    // the orientation frame again and, since ButtonFrame is visible here, shows
                    // Create.
                    orientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false); //initialize orientation page
                    OrientationFrame.Height = orientationHeight;
                    orientationPage.SetActive(true);
                    ShowInsertOption(true);
                    ChkInsert.IsChecked = true;
                    ChkInsertClick(null, null);
                }
                else if (node.Elements.Count == 2)
                {
                    // A node between two elements gets no buttons. Because ButtonFrame is hidden,
                    // SetInsertMode opens the insertion frame instead of showing Create, and the
                    // matrix is then placed through the insertion page's callback to InsertMatrix.
                    ButtonFrame.Height = 0;
                    ButtonFrame.Visibility = Visibility.Hidden;
                    ShowInsertOption(true);
                    ChkInsert.IsChecked = true;
                    ChkInsertClick(null, null);
                }
                else
                {
                    // Any other node (no elements, three or more, or one flagged by either check)
                    // gets no insert option. ChkInsertClick with the box cleared runs
                    // SetInsertMode(false), which restores the orientation frame at the node and
                    // disables Length.
                    ShowInsertOption(false);
                    ChkInsert.IsChecked = false;
                    ChkInsertClick(null, null);
                    Length.IsEnabled = false;
                }

                // For node selections the material picker starts from the spec's current material
                // and the next-node frame is opened; specController must already be set.
                materialPage.SetCurrentMaterial(specController.currentPipingValues.SpecMaterial); //Initialize to current material
                NextNodeFrame.Height = nextNodeHeight;
            }
            else
            {
                // Only a Matrix fills the fields; any other single object keeps the cleared layout
                // with every button hidden.
                matrix = ((List<object>)selectionController.selectedList)[0] as Matrix;

                if (matrix != null)
                {
                    // An existing matrix can be modified or removed, while Create stays hidden.
                    Modify.Visibility = Visibility.Visible;
                    Remove.Visibility = Visibility.Visible;

                    //Load matrix information
                    length = selectionController.model.Units.ConvertFromMKS(UNIT.Length, matrix.DL.Length);
                    // The length stored in matrix.DL is converted from MKS into the display unit
                    // and formatted with a format string obtained from HiddenString.
                    Length.Text = string.Format(ParamsDatabaseConfig.HiddenString(528), length);

                    // Each cell shows Stiffness[row-1, col-1] converted from MKS into its block's
                    // display unit, with the same 20 and false arguments for all 21 cells;
                    // Cell_53, for example, reads Stiffness[4, 2].
                    Cell_11.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[0, 0], 20, false);
                    Cell_21.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[1, 0], 20, false);
                    Cell_22.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[1, 1], 20, false);
                    Cell_31.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[2, 0], 20, false);
                    Cell_32.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[2, 1], 20, false);
                    Cell_33.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranslationStiffness, matrix.Stiffness[2, 2], 20, false);
                    Cell_41.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[3, 0], 20, false);
                    Cell_42.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[3, 1], 20, false);
                    Cell_43.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[3, 2], 20, false);
                    Cell_44.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[3, 3], 20, false);
                    Cell_51.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[4, 0], 20, false);
                    Cell_52.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[4, 1], 20, false);
                    Cell_53.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[4, 2], 20, false);
                    Cell_54.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[4, 3], 20, false);
                    Cell_55.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[4, 4], 20, false);
                    Cell_61.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[5, 0], 20, false);
                    Cell_62.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[5, 1], 20, false);
                    Cell_63.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.TranRotStiffness, matrix.Stiffness[5, 2], 20, false);
                    Cell_64.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[5, 3], 20, false);
                    Cell_65.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[5, 4], 20, false);
                    Cell_66.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.RotationStiffness, matrix.Stiffness[5, 5], 20, false);

                    // The matrix's local X and Z directions go to the local axes page as six
                    // components, X first.
                    localXZPage.SetValues(matrix.XDir.X, matrix.XDir.Y, matrix.XDir.Z, matrix.ZDir.X, matrix.ZDir.Y, matrix.ZDir.Z);
                    labelPage.SetLabel(matrix.Label);

                    // The mass model decides which radio and field hold the mass:
                    // HOMOLOGATED_CURVE uses Radio2 and D2, NOHOMOLOGATED_CURVE uses Radio1 and
                    // D1, and any other value keeps the Radio1 default with D1's default text.
                    // ReadMatrixValues maps the radios back the same way.
                    massModel = matrix.MassModel;
                    if (massModel == MassModel.HOMOLOGATED_CURVE)
                    {
                        // The radio is checked before D2 is filled, because checking it can fire
                        // RadioChecked, which would clear a mass loaded earlier.
                        Radio2.IsChecked = true;
                        D2.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, matrix.Mass, 20, false);
                        D2.IsEnabled = true;
                        D1.IsEnabled = false;
                    }
                    else if (massModel == MassModel.NOHOMOLOGATED_CURVE)
                    {
                        Radio1.IsChecked = true;
                        D1.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, matrix.Mass, 20, false);
                        D1.IsEnabled = true;
                        D2.IsEnabled = false;
                    }

                    // This overload receives the model and the matrix's own material, so the
                    // picker shows what the matrix uses rather than the spec default used for
                    // nodes.
                    materialPage.SetCurrentMaterial(selectionController.model, matrix.Material);
                    ButtonFrame.Height = 55;
                }
            }

            // Runs for node, matrix and other single selections alike; the scene is then
            // invalidated so the overlays follow the new selection.
            materialPage.SelectionChanged(selectionController.model);
            drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Finalizes the page.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            // Clearing isActive makes SelectionChanged, RadioChecked, DrawOverlay and
            // MouseDownWithSelection ignore events until InitializePage runs again. The material
            // page gets no FinalizePage call here.
            isActive = false;

            labelPage.FinalizePage();
            nextNodePage.FinalizePage();
            orientationPage.FinalizePage();
            insertionPage.FinalizePage();
            localXZPage.FinalizePage();
        }

        /// <summary>
        /// Draws the overlay.
        /// </summary>
        /// <param name="aScene">A scene.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            // Overlays are drawn only when this configuration check returns true, the page is
            // active and a draw controller exists; isActive also implies the selection controller
            // used below is set.
            if (ParamsDatabaseConfig.InvokeReponse(488) && isActive && (drawController != null))
            {
                // Each child page draws its own overlay; the orientation page also receives the
                // draw controller's Z axis.
                orientationPage.DrawOverlay(aScene, null, drawController.AxisZ);
                insertionPage.DrawOverlay(aScene);
                localXZPage.DrawOverlay(aScene);

                // In insert mode an arrow runs from the node plus direction back to the node. With
                // the node at (1, 2, 3) and direction (0, 0, 1) it is drawn from (1, 2, 4) to (1,
                // 2, 3); the 1 and 0.25 are passed as given.
                if (insertMode)
                {
                    drawController.DrawArrowOverlay(arrowOrigin.X + direction.X, arrowOrigin.Y + direction.Y, arrowOrigin.Z + direction.Z,
                                           arrowOrigin.X, arrowOrigin.Y, arrowOrigin.Z, System.Drawing.Color.Blue, 1, 0.25);
                }

                // When an Element is selected (a Matrix counts as one, as RemoveClick shows), the
                // names of both its end nodes are written at their coordinates. The Count test
                // keeps an empty selection from indexing the list.
                if ((((List<object>)selectionController.selectedList).Count > 0) && (((List<object>)selectionController.selectedList)[0] is Element))
                {
                    Element matrix = (Element)((List<object>)selectionController.selectedList)[0];
                    drawController.DrawTextOverlay(matrix.Node1.Coor.X, matrix.Node1.Coor.Y, matrix.Node1.Coor.Z, matrix.Node1.Name, 8.25f, System.Drawing.Color.Black, 0, 0);
                    drawController.DrawTextOverlay(matrix.Node2.Coor.X, matrix.Node2.Coor.Y, matrix.Node2.Coor.Z, matrix.Node2.Name, 8.25f, System.Drawing.Color.Black, 0, 0);
                }
            }
        }
        #endregion SelectionChanged Methods
        #region Command Methods

        /// <summary>
        /// Reads the matrix values from the page.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadMatrixValues(out double k11, out double k21, out double k22, out double k31, out double k32, out double k33,
                       out double k41, out double k42, out double k43, out double k44,
                       out double k51, out double k52, out double k53, out double k54, out double k55,
                       out double k61, out double k62, out double k63, out double k64, out double k65, out double k66,
                       out double factor, out MassModel massModel, out double mass)
        {
            // When this configuration check returns false every output is set to zero or the
            // default mass model, since C# requires every out parameter to be assigned, and the
            // fields are not read.
            if (!ParamsDatabaseConfig.InvokeReponse(492))
            {
                k11 = k21 = k22 = k31 = k32 = k33 = 0;
                k41 = k42 = k43 = k44 = 0;
                k51 = k52 = k53 = k54 = k55 = 0;
                k61 = k62 = k63 = k64 = k65 = k66 = 0;
                factor = 0;
                massModel = default(MassModel);
                mass = 0;
                return;
            }

            // Each cell text is parsed and converted to MKS with the unit of its block, mirroring
            // the display in SelectionChanged; k53, for example, comes from Cell_53 in the mixed
            // unit.
            k11 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_11.Text);
            k21 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_21.Text);
            k22 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_22.Text);
            k31 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_31.Text);
            k32 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_32.Text);
            k33 = selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, Cell_33.Text);
            k41 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_41.Text);
            k42 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_42.Text);
            k43 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_43.Text);
            k44 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_44.Text);
            k51 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_51.Text);
            k52 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_52.Text);
            k53 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_53.Text);
            k54 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_54.Text);
            k55 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_55.Text);
            k61 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_61.Text);
            k62 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_62.Text);
            k63 = selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, Cell_63.Text);
            k64 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_64.Text);
            k65 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_65.Text);
            k66 = selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, Cell_66.Text);
            // factor is always 0.01 when the fields are read.
            factor = 0.01;
            // Radio1 selects NOHOMOLOGATED_CURVE with the mass read from D1, otherwise
            // HOMOLOGATED_CURVE with D2. IsChecked.Value expects the radio to hold true or false
            // rather than null.
            massModel = (Radio1.IsChecked.Value) ? MassModel.NOHOMOLOGATED_CURVE : MassModel.HOMOLOGATED_CURVE;
            mass = (Radio1.IsChecked.Value) ? selectionController.model.Units.ConvertToMKS(UNIT.Mass, D1.Text)
                                            : selectionController.model.Units.ConvertToMKS(UNIT.Mass, D2.Text);
        }

        /// <summary>
        /// Adds a matrix on the selected node.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">The z coordinate.</param>
        /// <param name="aEndNode">The end node.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddMatrix(double x, double y, double z, Node aEndNode)
        {
            Node node;
            double kOne, kTwo, kThree, kFour, kFive, kSix;
            double zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty;
            double factor;
            MassModel massModel;
            double mass;
            MaterialModel material;

            // When this configuration check returns true the callback does nothing.
            if (ParamsDatabaseConfig.InvokeReponse(496))
            {
                return;
            }

            // A matrix is added only for a single selected node with a spec material set;
            // otherwise the callback returns with no message, unlike CreateClick, which reports a
            // missing material.
            if (((List<object>)selectionController.selectedList).Count != 1)
            {
                return;
            }

            node = ((List<object>)selectionController.selectedList)[0] as Node;
            if (node == null)
            {
                return;
            }

            if (specController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            // The six values from the local axes page and the 21 stiffness values, mass model and
            // mass from the fields are gathered before any shared state is changed.
            localXZPage.GetValues(out kOne, out kTwo, out kThree, out kFour, out kFive, out kSix);

            ReadMatrixValues(out zero, out one, out two, out three, out four, out five, out six, out seven, out eight, out nine, out ten, out eleven,
                        out twelve, out thirteen, out fourteen, out fifteen, out sixteen, out seventeen, out eighteen, out nineteen, out twenty, out factor, out massModel, out mass);

            // CheckInvertible only shows a message and returns nothing, so the command below is
            // still built when the matrix has no inverse.
            CheckInvertible(zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty);

            // currentPipingValues is changed in place with the current layer, the label and any
            // material picked, and these changes stay on the spec controller after the call.
            specController.currentPipingValues.Layer = layerController.CurrentLayer;
            specController.currentPipingValues.Label = labelPage.GetLabel();

            material = materialPage.GetSelectedMaterial();
            if (material != null)
            {
                specController.currentPipingValues.SpecMaterial = material;
            }

            // The next-node page writes its settings into the piping values; a false result stops
            // before a command is created, although layer, label and material were already
            // written.
            if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
            {
                return;
            }

            // The selection type is switched to OBJECT around adding the command and back to NODE
            // afterwards.
            selectionController.SetSelectionType(SelectionType.OBJECT);

            // The end node and x, y, z come from the orientation page's callback. 0.01 and -1 are
            // passed as given, as in CreateClick.
            var result = new AddMatrixCommand(selectionController.model, node, aEndNode, x, y, z, kOne, kTwo, kThree, kFour, kFive, kSix,
                                                 zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen,
                                                 sixteen, seventeen, eighteen, nineteen, twenty, 0.01, massModel, mass, specController.currentPipingValues, -1);
            commandController.AddCommand(result);

            // Clearing the selection and notifying every plugin lets all pages refresh after the
            // new element is added.
            selectionController.SetSelectionType(SelectionType.NODE);
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
            // The next-node page reloads from the updated piping values, ready for the next
            // matrix.
            nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
        }

        /// <summary>
        /// Handles the Click event of the Modify button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ModifyClick(object sender, RoutedEventArgs e)
        {
            Matrix matrix;

            double kOne, kTwo, kThree, kFour, kFive, kSix;
            double zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty;

            double factor;
            MassModel massModel;
            double mass;

            CurrentPipingValues pipingValues;

            MaterialModel material;

            // Modify runs only when this configuration check returns true and a single object is
            // selected; the object is still tested to be a Matrix, since the button click alone
            // does not guarantee that.
            if (ParamsDatabaseConfig.InvokeReponse(500) && (((List<object>)selectionController.selectedList).Count == 1))
            {
                matrix = ((List<object>)selectionController.selectedList)[0] as Matrix;
                if (matrix != null)
                {
                    localXZPage.GetValues(out kOne, out kTwo, out kThree, out kFour, out kFive, out kSix);

                    ReadMatrixValues(out zero, out one, out two, out three, out four, out five, out six, out seven, out eight, out nine, out ten, out eleven,
                                out twelve, out thirteen, out fourteen, out fifteen, out sixteen, out seventeen, out eighteen, out nineteen, out twenty, out factor, out massModel, out mass);

                    CheckInvertible(zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty);

                    // Modify builds fresh piping values from the matrix's own material rather than
                    // using the shared spec values, so editing a matrix leaves currentPipingValues
                    // unchanged; only the node joint type is copied from the spec.
                    pipingValues = CurrentPipingValues.CreateCurrentPipingValuesFromMaterial(selectionController.model, matrix.Material);
                    pipingValues.Layer = layerController.CurrentLayer;
                    pipingValues.Label = labelPage.GetLabel();
                    pipingValues.NodeJointType = specController.currentPipingValues.NodeJointType;

                    material = materialPage.GetSelectedMaterial();
                    if (material != null)
                    {
                        pipingValues.SpecMaterial = material;
                    }

                    // The matrix's current Diameter is passed where the add, insert and create
                    // commands pass 0.01, and no next-node settings are applied on this path.
                    ModifyMatrixCommand newMatrix = new ModifyMatrixCommand(selectionController.model, matrix, kOne, kTwo, kThree, kFour, kFive, kSix,
                                                                            zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen,
                                                                            seventeen, eighteen, nineteen, twenty, matrix.Diameter, massModel, mass, pipingValues);
                    commandController.AddCommand(newMatrix);
                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the Remove button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            Matrix matrix;

            // Remove works only on a single selected Matrix and has no configuration check; the
            // matrix is wrapped in a one-item element list and true is passed as given.
            if (((List<object>)selectionController.selectedList).Count == 1)
            {
                matrix = ((List<object>)selectionController.selectedList)[0] as Matrix;
                if (matrix != null)
                {
                    RemoveElementCommand result = new RemoveElementCommand(selectionController.model, new List<Element> { matrix }, true);
                    commandController.AddCommand(result);
                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Inserts a matrix at the selected node.
        /// </summary>
        /// <param name="aInsertMode">The insert mode.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InsertMatrix(InsertMode aInsertMode)
        {
            double kOne, kTwo, kThree, kFour, kFive, kSix;

            Node node;
            double length;

            double zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty;

            double factor;
            MassModel massModel;
            double mass;

            MaterialModel material;

            // The insertion callback runs only when this configuration check returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(504))
            {
                return;
            }

            if (((List<object>)selectionController.selectedList).Count == 1)
            {
                node = ((List<object>)selectionController.selectedList)[0] as Node;

                // A node and a spec material are both required; if either is missing, nothing
                // happens and no message is shown.
                if ((node != null) && (specController.currentPipingValues.SpecMaterial != null))
                {
                    // The length is converted to MKS before anything is written; a value that
                    // converts to 0 or less fails the test below, shows a message and inserts
                    // nothing.
                    length = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

                    localXZPage.GetValues(out kOne, out kTwo, out kThree, out kFour, out kFive, out kSix);

                    ReadMatrixValues(out zero, out one, out two, out three, out four, out five, out six, out seven, out eight, out nine, out ten, out eleven,
                               out twelve, out thirteen, out fourteen, out fifteen, out sixteen, out seventeen, out eighteen, out nineteen, out twenty, out factor, out massModel, out mass);

                    if (length > 0)
                    {
                        CheckInvertible(zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty);

                        // As in AddMatrix, the shared piping values take layer, label and material
                        // in place, and a false result from the next-node page cancels the
                        // insertion after those writes.
                        specController.currentPipingValues.Layer = layerController.CurrentLayer;
                        specController.currentPipingValues.Label = labelPage.GetLabel();

                        material = materialPage.GetSelectedMaterial();
                        if (material != null)
                        {
                            specController.currentPipingValues.SpecMaterial = material;
                        }

                        if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
                        {
                            return;
                        }

                        // The node, length and the aInsertMode supplied by the insertion page go
                        // straight to the command, along with 0.01; unlike AddMatrix and
                        // CreateClick, the selection type is not switched around it.
                        InsertMatrixCommand instance = new InsertMatrixCommand(selectionController.model, node, length, aInsertMode, kOne, kTwo, kThree, kFour, kFive, kSix,
                                                                               zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen,
                                                                               seventeen, eighteen, nineteen, twenty, 0.01, massModel, mass, specController.currentPipingValues);
                        commandController.AddCommand(instance);
                        selectionController.UnselectList();
                        selectionController.NotifyAllPluginsFromSelectionChanged();
                        // After the command is added the selection is cleared, plugins are
                        // notified and the next-node page reloads from the updated piping values.
                        nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
                    }
                    else
                    {
                        MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the Length text box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LengthSelectionChanged(object sender, RoutedEventArgs e)
        {
            double kOne;
            Node node;

            // Called from the length field's event and from SetInsertMode with null arguments. The
            // text is converted before the selection checks, so the selection controller must be
            // set whenever this runs.
            kOne = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

            if (((List<object>)selectionController.selectedList).Count == 1)
            {
                node = ((List<object>)selectionController.selectedList)[0] as Node;

                if (node != null)
                {
                    // Only a node between exactly two elements gets an insertion preview, which is
                    // refreshed with the new length in MKS.
                    if (node.Elements.Count == 2)
                    {
                        insertionPage.InitializePage(node, kOne);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the insert option.
        /// </summary>
        /// <param name="aVisible">if set to <c>true</c> the option is visible.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowInsertOption(bool aVisible)
        {
            // Hidden keeps the text and check box in the layout, whereas frames elsewhere are
            // collapsed by setting Height to 0.
            if (aVisible)
            {
                InsertText.Visibility = Visibility.Visible;
                ChkInsert.Visibility = Visibility.Visible;
            }
            else
            {
                InsertText.Visibility = Visibility.Hidden;
                ChkInsert.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the Checked event of the radio buttons.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RadioChecked(object sender, RoutedEventArgs e)
        {
            // Radio events that arrive before InitializePage or after FinalizePage are ignored.
            if (!isActive)
            {
                return;
            }

            // Both mass fields are reset to the default text and disabled, then only the one for
            // the checked radio is enabled, so a value typed before switching is lost.
            D1.Text = ParamsDatabaseConfig.HiddenString(140);
            D1.IsEnabled = false;
            D2.Text = ParamsDatabaseConfig.HiddenString(140);
            D2.IsEnabled = false;

            if (sender == Radio1)
            {
                D1.IsEnabled = true;
            }
            else
            {
                D2.IsEnabled = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the insert check box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ChkInsertClick(object sender, RoutedEventArgs e)
        {
            // Without a selected node, which only SelectionChanged's node branch sets, the check
            // box does nothing.
            if (selectedNode == null)
            {
                return;
            }

            // IsChecked.Value already reflects the click, or the value SelectionChanged set just
            // before calling this handler with null arguments.
            SetInsertMode(ChkInsert.IsChecked.Value);
        }

        /// <summary>
        /// Specifications the changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
            // A specification change is handled as a full selection refresh, so the fields and
            // material picker reload.
            SelectionChanged();
        }

        /// <summary>
        /// Handles the MouseDownWithSelection event of the orientation page.
        /// </summary>
        /// <param name="aSelectedObject">A selected object.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MouseDownWithSelection(object aSelectedObject)
        {
            // Mouse selections are forwarded to the orientation page only while this page is
            // active.
            if (isActive)
            {
                orientationPage.MouseDownWithSelection(aSelectedObject);
            }
        }

        /// <summary>
        /// Shows a message when the stiffness matrix cannot be inverted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckInvertible(double k11, double k21, double k22, double k31, double k32, double k33,
                       double k41, double k42, double k43, double k44,
                       double k51, double k52, double k53, double k54, double k55,
                       double k61, double k62, double k63, double k64, double k65, double k66)
        {
            // The check runs only when this configuration test returns true.
            if (ParamsDatabaseConfig.InvokeReponse(508))
            {
                // The 21 values fill the lower triangle of a symmetric 6x6 matrix, with 0 passed
                // to the constructor as given, and a null from Invert means no inverse was found.
                // If k11, k21, k31, k41, k51 and k61 are all 0, the first row and column are zero,
                // so the matrix has no inverse and the message appears.
                if (new SquareMatrix(6, MatrixType.Symmetric, 0)
                {
                    [0, 0] = k11,
                    [1, 0] = k21, [1, 1] = k22,
                    [2, 0] = k31, [2, 1] = k32, [2, 2] = k33,
                    [3, 0] = k41, [3, 1] = k42, [3, 2] = k43, [3, 3] = k44,
                    [4, 0] = k51, [4, 1] = k52, [4, 2] = k53, [4, 3] = k54, [4, 4] = k55,
                    [5, 0] = k61, [5, 1] = k62, [5, 2] = k63, [5, 3] = k64, [5, 4] = k65, [5, 5] = k66
                }.Invert() == null)
                {
                    // The translated message is only shown; nothing is returned, so the caller's
                    // command continues either way.
                    System.Windows.MessageBox.Show(currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(568)));
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the Create button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateClick(object sender, RoutedEventArgs e)
        {
            Node node;

            double kLength, kLocalOne, kLocalTwo, kLocalThree, kNextOne, kNextTwo, kNextThree;
            double zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty;

            double factor;
            MassModel massModel;
            double mass;

            MaterialModel selectedMaterial;

            // When this configuration check returns true the Create button does nothing.
            if (ParamsDatabaseConfig.InvokeReponse(512))
            {
                return;
            }

            // Create is shown only for a node in insert mode, yet the single-node selection is
            // checked again here.
            if (((List<object>)selectionController.selectedList).Count == 1)
            {
                node = ((List<object>)selectionController.selectedList)[0] as Node;

                if (node != null)
                {
                    // Unlike AddMatrix and InsertMatrix, a missing spec material is reported to
                    // the user before returning.
                    if (specController.currentPipingValues.SpecMaterial == null)
                    {
                        MessageBox.Show(currentApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(328)));
                        return;
                    }

                    // The length is converted to MKS and must be positive; 0 or less shows a
                    // message and creates nothing.
                    kLength = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

                    if (kLength > 0)
                    {
                        // The six values from the local axes page reach the command in the same
                        // order as in the other handlers, under different variable names.
                        localXZPage.GetValues(out kLocalOne, out kLocalTwo, out kLocalThree, out kNextOne, out kNextTwo, out kNextThree);

                        ReadMatrixValues(out zero, out one, out two, out three, out four, out five, out six, out seven, out eight, out nine, out ten, out eleven,
                                  out twelve, out thirteen, out fourteen, out fifteen, out sixteen, out seventeen, out eighteen, out nineteen, out twenty, out factor, out massModel, out mass);

                        CheckInvertible(zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen, seventeen, eighteen, nineteen, twenty);

                        // As in AddMatrix, the shared piping values take layer, label and material
                        // in place, and a false result from the next-node page cancels after those
                        // writes.
                        specController.currentPipingValues.Layer = layerController.CurrentLayer;
                        specController.currentPipingValues.Label = labelPage.GetLabel();

                        selectedMaterial = materialPage.GetSelectedMaterial();
                        if (selectedMaterial != null)
                        {
                            specController.currentPipingValues.SpecMaterial = selectedMaterial;
                        }

                        if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
                        {
                            return;
                        }

                        // The selection type is switched to OBJECT around adding the command and
                        // back to NODE afterwards.
                        selectionController.SetSelectionType(SelectionType.OBJECT);

                        // No end node is given; x, y and z are direction, computed in
                        // SelectionChanged, times the length. With direction (1, 0, 0) and a
                        // length converting to 0.5, the values passed are (0.5, 0, 0).
                        AddMatrixCommand newMatrix = new AddMatrixCommand(selectionController.model, node, null, direction.X * kLength, direction.Y * kLength, direction.Z * kLength,
                                                                          kLocalOne, kLocalTwo, kLocalThree, kNextOne, kNextTwo, kNextThree,
                                                                          zero, one, two, three, four, five, six, seven, eight, nine, ten, eleven, twelve, thirteen, fourteen, fifteen, sixteen,
                                                                          seventeen, eighteen, nineteen, twenty, 0.01, massModel, mass, specController.currentPipingValues, -1);
                        commandController.AddCommand(newMatrix);
                        selectionController.SetSelectionType(SelectionType.NODE);
                        selectionController.UnselectList();
                        selectionController.NotifyAllPluginsFromSelectionChanged();
                        // Clearing the selection and notifying plugins refreshes the pages, and
                        // the next-node page reloads from the updated piping values.
                        nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
                    }
                    else
                    {
                        MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
                    }
                }
            }
        }

        /// <summary>
        /// Switches the page between insert mode and orientation mode.
        /// </summary>
        /// <param name="aInsert">if set to <c>true</c> the insert mode is on.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetInsertMode(bool aInsert)
        {
            Node node;

            // When this configuration check returns true the mode is not changed, leaving frames,
            // insertMode and the check box as they were.
            if (ParamsDatabaseConfig.InvokeReponse(516))
            {
                return;
            }

            // Insert mode collapses the orientation frame and turns on the arrow overlay. A
            // visible button frame, as for a single-element node, shows Create; a hidden one, as
            // for a node between two elements, opens the insertion frame instead.
            if (aInsert)
            {
                OrientationFrame.Height = 0;
                orientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                insertMode = true;

                if (ButtonFrame.Visibility == Visibility.Visible)
                {
                    Create.Visibility = Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = insertionHeight;
                    insertionPage.SetActive(true);
                }

                // Length is editable only in insert mode, since both Create and insertion read it.
                Length.IsEnabled = true;
            }
            else
            {
                // Orientation mode restores the frame from its saved height and reinitializes the
                // orientation page at the selected node.
                OrientationFrame.Height = orientationHeight;
                orientationPage.SetActive(true);

                // The list is indexed without a count check; this is reached through
                // ChkInsertClick, which requires selectedNode, and that is set only for a single
                // selection.
                node = ((List<object>)selectionController.selectedList)[0] as Node;
                if (node != null)
                {
                    orientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }

                // The insertion frame collapses, the check box is cleared and Create is hidden, so
                // no length-based path stays reachable in this mode.
                InsertionFrame.Height = 0;
                insertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                insertMode = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
            }

            // The insertion preview is refreshed for the current length in either mode, then the
            // scene is invalidated so the arrow overlay appears or disappears.
            LengthSelectionChanged(null, null);
            drawController.InvalidateScene(false);
        }

        #endregion Command Methods
        #endregion Write Methods
    }
}
