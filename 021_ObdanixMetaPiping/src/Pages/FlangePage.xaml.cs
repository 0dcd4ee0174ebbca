/*
 * A WPF side panel for creating, inserting, modifying and removing flanges in a piping model. The
 * constructor hosts the child pages in their frames. Host code then passes in the application and
 * controllers through the Set* methods, and InitializePage activates the panel only when a
 * selection controller is present. SelectionChanged reads the single selected item and lays out
 * the panel for one of four cases: a free-end node, a node between two elements, any other node,
 * or an existing flange. The button handlers parse the text boxes, convert them to MKS units, fill
 * piping values and queue an add, insert, modify or remove command, then clear the selection. The
 * initialize and error flags are shared between SelectionChanged, SetInsertMode, DrawOverlay and
 * FinalizePage to decide what is active and drawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Drawing;

using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for FlangePage.xaml
    /// </summary>
    /// 
    public partial class FlangePage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Every child page is created and navigated into its frame here, so the page fields are
        /// non-null from construction on. The InsertionPage receives InsertFlangeAtNode as its
        /// callback, so inserting between two elements ends up there. The frame heights read at the
        /// end are the layout heights; they are kept so that SelectionChanged and SetInsertMode can
        /// collapse frames to 0 and restore them later.
        /// </summary>
        public FlangePage(CommandController aCommandController)
        {
            InitializeComponent();
            commandController = aCommandController;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            orientationPage = new OrientationPage(null);
            OrientationFrame.NavigationService.Navigate(orientationPage);
            insertionPage = new InsertionPage(InsertFlangeAtNode);
            InsertionFrame.NavigationService.Navigate(insertionPage);
            localXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(localXPage);
            sectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(sectionPage);
            effectivePropertiesPage = new EffectivePropertiesPage();
            // The effective properties page is given its host frame before being navigated into
            // it.
            effectivePropertiesPage.SetFrame(Class1Frame);
            Class1Frame.NavigationService.Navigate(effectivePropertiesPage);
            nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(nextNodePage);
            labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(labelPage);
            // These heights must be captured here, before any code sets a frame height to 0, or
            // later restores would bring back a collapsed height.
            orientationHeight = OrientationFrame.Height;
            insertionHeight = InsertionFrame.Height;
            sectionHeight = SectionFrame.Height;
            nextNodeHeight = NextNodeFrame.Height;
        }
        private IObdanixApplication application;
        private CommandController commandController;
        private DrawController drawController;
        private LayerController layerController;
        private SpecController specController;
        private SelectionController selectionController;

        private TitlePage titlePage;
        private MessagePage messagePage;
        private OrientationPage orientationPage;
        private InsertionPage insertionPage;
        private LocalXPage localXPage;
        private SectionPage sectionPage;
        private EffectivePropertiesPage effectivePropertiesPage;
        private NextNodePage nextNodePage;
        private LabelPage labelPage;

        /// <summary>
        /// Position of the selected node, used as the arrow tip in DrawOverlay; SelectionChanged
        /// resets it to the origin on each selection change.
        /// </summary>
        private devDept.Geometry.Point3D selectedNodeCoordinates = new devDept.Geometry.Point3D();
        /// <summary>
        /// Filled by ModelHelper.CalculateDirection for the selected node. FindReader scales it by
        /// the entered length to get the new flange's offset, and DrawOverlay draws the arrow from
        /// coordinates plus direction to the coordinates.
        /// </summary>
        private Vector3D nodeDirection = new Vector3D();
        /// <summary>
        /// True while insert mode is on; while set, DrawOverlay draws the blue arrow at the node,
        /// and FinalizePage clears it and forces a redraw.
        /// </summary>
        private bool error = false;
        private double orientationHeight, insertionHeight, panelHeight, sectionHeight, nextNodeHeight;
        /// <summary>
        /// True between a successful InitializePage and FinalizePage; SelectionChanged, DrawOverlay
        /// and MouseDownWithSelection do nothing while it is false.
        /// </summary>
        private bool initialize = false;
        /// <summary>
        /// Set only when the single selected item is a Node; InstantiateReader ignores the insert
        /// checkbox while it is null.
        /// </summary>
        private Node _selectedNode = null;

        #region
        /// <summary>
        /// The application is also handed to the child pages that take it. TranslateAll reads it
        /// without a null check, so this must run before translation.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.application = application;

            orientationPage.SetApplication(application);
            insertionPage.SetApplication(application);
            localXPage.SetApplication(application);
            sectionPage.SetApplication(application);
            effectivePropertiesPage.SetApplication(application);
            nextNodePage.SetApplication(application);
        }


        /// <summary>
        /// A non-null selection controller is the condition InitializePage checks before activating
        /// the panel.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.selectionController = aSelectionController;
            orientationPage.SetSelectionController(aSelectionController);
            sectionPage.SetSelectionController(aSelectionController);
            effectivePropertiesPage.SetSelectionController(aSelectionController);
        }

        /// <summary>
        /// SelectionChanged, SetInsertMode and FinalizePage call the draw controller directly, so
        /// it must be set before the panel is initialized.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            this.drawController = aDrawController;
            orientationPage.SetDrawController(aDrawController);
            insertionPage.SetDrawController(aDrawController);
            localXPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Its CurrentLayer is copied into the piping values each time a flange is created or
        /// inserted.
        /// </summary>
        public void SetLayerController(LayerController aLayerController)
        {
            this.layerController = aLayerController;
        }

        /// <summary>
        /// DrawOverlay needs this controller and its current spec pipe; without them nothing is
        /// drawn.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            this.specController = aSpecController;
            sectionPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// The title, description and message come from translated entries read through
        /// ParamsDatabaseConfig; each child page then translates its own texts.
        /// </summary>
        public void TranslateAll()
        {
            titlePage.Title.Text = application.GetTranslated (ParamsDatabaseConfig.HiddenString (516));
            titlePage.Description.Text = application.GetTranslated (ParamsDatabaseConfig.HiddenString (520));
            messagePage.Message.Text = application.GetTranslated (ParamsDatabaseConfig.HiddenString (524));
            orientationPage.TranslateAll();
            insertionPage.TranslateAll();
            localXPage.TranslateAll();
            sectionPage.TranslateAll();
            effectivePropertiesPage.TranslateAll();
            nextNodePage.TranslateAll();
            labelPage.TranslateAll();
        }

        /// <summary>
        /// Without a selection controller, initialize stays false and the whole panel stays inert.
        /// </summary>
        public void InitializePage()
        {
            if (selectionController != null)
            {
                // Must be set before SelectionChanged below, which returns at once while
                // initialize is false.
                initialize = true;
                sectionPage.InitializePage(0);
                effectivePropertiesPage.InitializePage();
                nextNodePage.InitializePage();
                labelPage.InitializePage();
                SelectionChanged();

                // ShowOnDisabled keeps the unit tooltips visible when a box such as Length is
                // disabled. Both thickness boxes use the Diameter unit label.
                Length.SetValue (ToolTipService.ShowOnDisabledProperty, true);
                Length.ToolTip = selectionController.model.Units.GetUnitLabel (UNIT.Length);
                Mass.SetValue (ToolTipService.ShowOnDisabledProperty, true);
                Mass.ToolTip = selectionController.model.Units.GetUnitLabel (UNIT.Mass);
                FDiameter.SetValue (ToolTipService.ShowOnDisabledProperty, true);
                FDiameter.ToolTip = selectionController.model.Units.GetUnitLabel (UNIT.Diameter);
                FThickness.SetValue (ToolTipService.ShowOnDisabledProperty, true);
                FThickness.ToolTip = selectionController.model.Units.GetUnitLabel (UNIT.Diameter);
                Thickness.SetValue (ToolTipService.ShowOnDisabledProperty, true);
                Thickness.ToolTip = selectionController.model.Units.GetUnitLabel (UNIT.Diameter);
            }
        }

        /// <summary>
        /// Clearing initialize first makes later selection, draw and mouse calls no-ops while the
        /// child pages shut down.
        /// </summary>
        public void FinalizePage()
        {
            initialize = false;
            labelPage.FinalizePage();
            nextNodePage.FinalizePage();
            orientationPage.FinalizePage();
            insertionPage.FinalizePage();
            sectionPage.FinalizePage();
            effectivePropertiesPage.FinalizePage();

            // If insert mode left the arrow on, the flag is reset and the scene redrawn so the
            // arrow disappears.
            if (error)
            {
                error = false;
                drawController.InvalidateScene(false);
            }
        }
        public void SelectionChanged()
        {
            if (selectionController == null || !initialize)
                return;

            // Every change starts from a neutral state: no node, no arrow, section and next-node
            // frames collapsed, button frame visible at 55, and the insert checkbox hidden.
            _selectedNode = null;
            error = false;
            selectedNodeCoordinates.X = 0;
            selectedNodeCoordinates.Y = 0;
            selectedNodeCoordinates.Z = 0;
            nodeDirection.X = 0;
            nodeDirection.Y = 0;
            nodeDirection.Z = 0;
            SectionFrame.Height = 0;
            NextNodeFrame.Height = 0;
            titlePage.ShowDatabaseButton(false);
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55;
            SetInsertVisible(false);

            // The flange form is shown only for exactly one selected item; zero or several items
            // show a message instead.
            if (selectionController.selectedList.Count == 1)
            {
                MessageFrame.Height = 0;
                FlangeFrame.Visibility = Visibility.Visible;
                // Local X is reset to zero with no flange attached, so nothing from a previous
                // selection carries over.
                localXPage.SetValues(0, 0, 0, null);
                MassOnEnd.IsChecked = true;
                Length.Text = ParamsDatabaseConfig.HiddenString (140);
                Length.IsEnabled = true;
                Mass.Text = ParamsDatabaseConfig.HiddenString (140);
                // An empty thickness box is read back as a factor of 2.0 by the create, insert and
                // modify handlers.
                Thickness.Text = "";
                FDiameter.Text = ParamsDatabaseConfig.HiddenString (140);
                FThickness.Text = ParamsDatabaseConfig.HiddenString (140);
                // All action buttons start hidden; the node and flange branches below re-enable
                // the ones that apply.
                Create.Visibility = Visibility.Hidden;
                Modify.Visibility = Visibility.Hidden;
                Remove.Visibility = Visibility.Hidden;
                OrientationFrame.Height = 0;
                orientationPage.SetActive(false);
                InsertionFrame.Height = 0;
                insertionPage.SetActive(false);
                titlePage.ShowDatabaseButton(true);

                if (selectionController.selectedList[0] is Node node)
                {
                    _selectedNode = node;
                    selectedNodeCoordinates.X = node.Coor.X;
                    selectedNodeCoordinates.Y = node.Coor.Y;
                    selectedNodeCoordinates.Z = node.Coor.Z;
                    // The direction is computed for any selected node, but only the insert-mode
                    // arrow and FindReader use it.
                    ModelHelper.CalculateDirection(node, ref nodeDirection, null);

                    // A node with one element that is neither a valve special node nor a bend node
                    // (both checks return null) is treated as a free end. The orientation page is
                    // set up at the node, but InstantiateReader then runs SetInsertMode(true) with
                    // the checkbox checked. That collapses orientation again and shows Create,
                    // because ButtonFrame is visible. Orientation returns only if the user
                    // unchecks insert.
                    if (node.Elements.Count == 1 && ModelHelper.IsNodeaValveSpecialNode(selectionController.model, node) == null && ModelHelper.IsNodeABendNode3(selectionController.model, node) == null)
                    {
                        orientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                        OrientationFrame.Height = orientationHeight;
                        orientationPage.SetActive(true);
                        SetInsertVisible(true);
                        ChkInsert.IsChecked = true;
                        InstantiateReader(null, null);
                        NextNodeFrame.Height = nextNodeHeight;
                    }
                    else if (node.Elements.Count == 2)
                    {
                        // Hiding ButtonFrame makes SetInsertMode(true) show the insertion page
                        // instead of the Create button. The flange is then inserted through the
                        // InsertFlangeAtNode callback.
                        ButtonFrame.Height = 0;
                        ButtonFrame.Visibility = Visibility.Hidden;
                        SetInsertVisible(true);
                        ChkInsert.IsChecked = true;
                        InstantiateReader(null, null);
                        NextNodeFrame.Height = nextNodeHeight;
                    }
                    else
                    {
                        // Every other node (no elements, three or more, or a single-element valve
                        // or bend node) is put in non-insert mode. Through InstantiateReader this
                        // shows the orientation page, hides Create and leaves Length disabled.
                        SetInsertVisible(false);
                        ChkInsert.IsChecked = false;
                        InstantiateReader(null, null);
                        Length.IsEnabled = false;
                        NextNodeFrame.Height = nextNodeHeight;
                    }
                }
                else if (selectionController.selectedList[0] is Flange f)
                {
                    // An existing flange shows its stored values converted from MKS to display
                    // units. Length is disabled because it cannot be changed here. Modify, Remove
                    // and the section frame are shown.
                    if (f.MassModel == MassModel.AtEnd)
                        MassOnEnd.IsChecked = true;
                    else
                        MassOnEnd.IsChecked = false;

                    var mass = selectionController.model.Units.ConvertFromMKS(UNIT.Mass, f.Mass);
                    var thick = selectionController.model.Units.ConvertFromMKS (UNIT.Diameter, f.ThicknessFactor);
                    var length = selectionController.model.Units.ConvertFromMKS (UNIT.Length, f.DL.Length);
                    var diameter = selectionController.model.Units.ConvertFromMKS(UNIT.Diameter, f.FDiameter);
                    var F_Thickness = selectionController.model.Units.ConvertFromMKS(UNIT.Diameter, f.FThickness);

                    localXPage.SetValues(f.XDir.X, f.XDir.Y, f.XDir.Z, f);
                    Length.Text = string.Format (ParamsDatabaseConfig.HiddenString (528), length);
                    Length.IsEnabled = false;
                    Mass.Text = string.Format(ParamsDatabaseConfig.HiddenString (528), mass);
                    // Blank and 2.0 both mean the default factor: an empty box parses back to 2.0
                    // in the handlers, so a converted value of exactly 2.0 is shown as empty.
                    Thickness.Text = thick == 2.0 ? "" : string.Format (ParamsDatabaseConfig.HiddenString (528), thick);
                    FDiameter.Text = string.Format (ParamsDatabaseConfig.HiddenString (528), diameter);
                    FThickness.Text = string.Format (ParamsDatabaseConfig.HiddenString (528), F_Thickness);
                    labelPage.SetLabel(f.Label);
                    Modify.Visibility = Visibility.Visible;
                    Remove.Visibility = Visibility.Visible;
                    SectionFrame.Height = sectionHeight;
                }
            }
            else
            {
                // The message depends on whether elements are being selected; it is set only when
                // an application is available for translation.
                if (application != null)
                {
                    if (selectionController.GetSelectionType() == SelectionType.ELEMENT)
                        messagePage.Message.Text = application.GetTranslated (ParamsDatabaseConfig.HiddenString (316));
                    else
                        messagePage.Message.Text = application.GetTranslated (ParamsDatabaseConfig.HiddenString (532));
                }

                // The message frame is restored to 40 and the form hidden while the selection is
                // not a single item.
                MessageFrame.Height = 40;
                FlangeFrame.Visibility = Visibility.Hidden;
            }

            // A redraw is always requested so that the overlay follows the new state.
            drawController.InvalidateScene(false);
        }


        /// <summary>
        /// Draws the flange preview only while initialized and a spec pipe is current. It draws the
        /// local X overlay and, in insert mode, the arrow into the node. The orientation and
        /// insertion pages draw their previews with a section and the local X direction. For a
        /// selected element, it writes the names of both end nodes.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            PipeSection section;

            if (drawController != null && initialize && specController != null && specController.currentPipingValues.SpecPipe != null)
            {
                localXPage.DrawOverlay (aScene);

                if (error)
                    drawController.DrawArrowOverlay(selectedNodeCoordinates.X + nodeDirection.X, selectedNodeCoordinates.Y + nodeDirection.Y, selectedNodeCoordinates.Z + nodeDirection.Z, selectedNodeCoordinates.X, selectedNodeCoordinates.Y, selectedNodeCoordinates.Z, System.Drawing.Color.Blue, 1.0f, 0.25); //node

                section = sectionPage.GetSection (selectionController.model);

                // When the section page gives no section, one is built from the spec pipe's
                // outside diameter and thickness, converted to MKS, with id -1 and an empty name.
                if (section == null)
                    section = new PipeSection (-1, "", selectionController.model.Units.ConvertToMKS (UNIT.Diameter, specController.currentPipingValues.SpecPipe.OutsideDiameter), selectionController.model.Units.ConvertToMKS (UNIT.Diameter, specController.currentPipingValues.SpecPipe.Thickness));

                orientationPage.DrawOverlay (aScene, section, localXPage.GetXDir ());
                insertionPage.DrawOverlay (aScene);

                if (selectionController.selectedList.Count > 0 && selectionController.selectedList[0] is Element element)
                {
                    drawController.DrawTextOverlay (element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, element.Node1.Name, 8.25f, Color.Black, 0.0f, 0.0f);
                    drawController.DrawTextOverlay (element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, element.Node2.Name, 8.25f, Color.Black, 0.0f, 0.0f);
                }
            }
        }
        #endregion

        #region privatemethods

        /// <summary>
        /// Converts the Length text to MKS. For a single node with two elements, it reinitializes
        /// the insertion page with that length so the insertion preview matches the box.
        /// SetInsertMode calls it after each mode change.
        /// </summary>
        private void CallReader(object sender, RoutedEventArgs e)
        {
            double L = selectionController.model.Units.ConvertToMKS (UNIT.Length, Length.Text);
            Node n = null;

            if(selectionController.selectedList.Count == 1)
            {
                n = selectionController.selectedList[0] as Node;

                if (n != null && n.Elements.Count == 2)
                    insertionPage.InitializePage(n, L);
            }
        }

        /// <summary>
        /// Queues an AddFlangeCommand from the single selected node to nextNode with an explicit
        /// offset dx, dy, dz. It needs a current spec section, pipe and material, and otherwise
        /// does nothing. Unparsable boxes fall back to mass 0, thickness factor 2.0 and diameter
        /// and thickness 0 before conversion to MKS.
        /// </summary>
        private void CreateFlangeToNode (double dx, double dy, double dz, Node nextNode)
        {
            Node n = null;
            double m, D, d, thi, lx, ly, lz, edia, ethi;
            bool minOU;
            AddFlangeCommand afc;

            if (selectionController.selectedList.Count == 1)
            {
                n = selectionController.selectedList[0] as Node;

                if (n != null && specController.currentPipingValues.SpecSection != null && specController.currentPipingValues.SpecPipe != null && specController.currentPipingValues.SpecMaterial != null)
                {
                    if (!double.TryParse (Mass.Text, out m))
                        m = 0.0;

                    if (!double.TryParse (Thickness.Text, out D))
                        D = 2.0;

                    if (!double.TryParse (FDiameter.Text, out d))
                        d = 0.0;

                    if (!double.TryParse (FThickness.Text, out thi))
                        thi = 0.0;

                    minOU = MassOnEnd.IsChecked.Value;
                    m = selectionController.model.Units.ConvertToMKS (UNIT.Mass, m);
                    D = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, D);
                    d = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, d);
                    thi = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, thi);

                    localXPage.GetValues(out lx, out ly, out lz);
                    effectivePropertiesPage.GetMKSProperties(out edia, out ethi);
                    specController.currentPipingValues.Layer = layerController.CurrentLayer;
                    specController.currentPipingValues.Label = labelPage.GetLabel();
                    specController.currentPipingValues.MKS_EffectiveDiameter = edia;
                    specController.currentPipingValues.MKS_EffectiveThickness = ethi;

                    // The next-node page can veto the command. By then the layer, label and
                    // effective properties have already been written into the shared piping
                    // values.
                    if (!nextNodePage.SetPropertiesToCurrentPipingValues (selectionController.model, specController.currentPipingValues))
                        return;

                    // The selection type is switched to NODE while the command is queued and set
                    // to ELEMENT afterwards.
                    selectionController.SetSelectionType(SelectionType.NODE);
                    afc = new AddFlangeCommand (selectionController.model, n, nextNode, dx, dy, dz, lx, ly, lz, minOU, m, D, d, thi, specController.currentPipingValues, -1);
                    commandController.AddCommand(afc);
                    selectionController.SetSelectionType(SelectionType.ELEMENT);
                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                    // After a successful add, the next-node page resets the shared piping values
                    // for the next flange.
                    nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
                }
            }
        }

        /// <summary>
        /// Creates a flange at the selected node along its direction. Length is parsed with
        /// double.TryParse in display units, converted to MKS and multiplied by nodeDirection for
        /// the offset. For example, with nodeDirection (0, 0, 1) and a converted length of 0.5, the
        /// offset is (0, 0, 0.5). No next node is passed.
        /// </summary>
        private void FindReader (object sender, RoutedEventArgs e)
        {
            Node n = null;
            double m, l, D, d, thi, lx, ly, lz, edia, ethi;
            bool minOU;
            AddFlangeCommand afc;

            if (selectionController.selectedList.Count == 1)
                n = selectionController.selectedList[0] as Node;

            if (n != null && specController.currentPipingValues.SpecSection != null && specController.currentPipingValues.SpecPipe != null && specController.currentPipingValues.SpecMaterial != null)
            {
                if (!double.TryParse(Mass.Text, out m))
                    m = 0.0;

                if (!double.TryParse(Length.Text, out l))
                    l = 0.0;

                if (!double.TryParse(Thickness.Text, out D))
                    D = 2.0;

                if (!double.TryParse(FDiameter.Text, out d))
                    d = 0.0;

                if (!double.TryParse(FThickness.Text, out thi))
                    thi = 0.0;

                minOU = MassOnEnd.IsChecked.Value;

                // A zero, negative or unparsable length shows a message box and queues nothing.
                if (l > 0.0)
                {
                    m = selectionController.model.Units.ConvertToMKS(UNIT.Mass, m);
                    l = selectionController.model.Units.ConvertToMKS(UNIT.Length, l);
                    D = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, D);
                    d = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, d);
                    thi = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, thi);

                    localXPage.GetValues(out lx, out ly, out lz);
                    effectivePropertiesPage.GetMKSProperties(out edia, out ethi);
                    specController.currentPipingValues.Layer = layerController.CurrentLayer;
                    specController.currentPipingValues.Label = labelPage.GetLabel();
                    specController.currentPipingValues.MKS_EffectiveDiameter = edia;
                    specController.currentPipingValues.MKS_EffectiveThickness = ethi;

                    if (!nextNodePage.SetPropertiesToCurrentPipingValues (selectionController.model, specController.currentPipingValues))
                        return;

                    afc = new AddFlangeCommand (selectionController.model, n, null, nodeDirection.X * l, nodeDirection.Y * l, nodeDirection.Z * l, lx, ly, lz, minOU, m, D, d, thi, specController.currentPipingValues, -1);
                    commandController.AddCommand(afc);
                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                    nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
                }
                else
                    MessageBox.Show (ParamsDatabaseConfig.HiddenString (332));
            }
        }

        /// <summary>
        /// Applies the form to the selected flange through a ModifyFlangeCommand. The piping values
        /// are built fresh from the flange and then overwritten with the label, section, pipe,
        /// material and effective properties from the child pages. The shared specController values
        /// are not touched.
        /// </summary>
        private void DisableReader (object sender, RoutedEventArgs e)
        {
            Flange f;
            double m, D, d, thi, lx, ly, lz, edia, ethi;
            bool minOU;
            PipeModel pipe;
            SpecificationPipe specPipe;
            string matName;
            MaterialModel specMat;
            CurrentPipingValues curPipVal;
            ModifyFlangeCommand mfc;

            if (selectionController.selectedList.Count == 1 && selectionController.selectedList[0] is Flange)
            {
                f = (Flange)selectionController.selectedList[0];

                if (!double.TryParse(Mass.Text, out m))
                    m = 0.0;
                if (!double.TryParse(Thickness.Text, out D))
                    D = 2.0;
                if (!double.TryParse(FDiameter.Text, out d))
                    d = 0.0;
                if (!double.TryParse(FThickness.Text, out thi))
                    thi = 0.0;

                minOU = MassOnEnd.IsChecked.Value;
                m = selectionController.model.Units.ConvertToMKS(UNIT.Mass, m);
                D = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, D);
                d = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, d);
                thi = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, thi);

                localXPage.GetValues(out lx, out ly, out lz);
                // The section page's two outputs are assigned to SpecPipe and SpecSection below,
                // and the section name is taken from the SpecificationPipe's ID.
                sectionPage.GetSection (out pipe, out specPipe);
                sectionPage.GetMaterial (out matName, out specMat);
                effectivePropertiesPage.GetMKSProperties(out edia, out ethi);

                curPipVal = CurrentPipingValues.CreateCurrentPipingValuesFromPiping (selectionController.model, f);
                curPipVal.Label = labelPage.GetLabel();
                curPipVal.SpecSection = specPipe;
                curPipVal.SectionName = specPipe.ID;
                curPipVal.SpecPipe = pipe;
                curPipVal.MaterialName = matName;
                curPipVal.SpecMaterial = specMat;
                curPipVal.MKS_EffectiveDiameter = edia;
                curPipVal.MKS_EffectiveThickness = ethi;

                mfc = new ModifyFlangeCommand (selectionController.model, f, lx, ly, lz, minOU, m, D, d, thi, curPipVal);
                commandController.AddCommand(mfc);

                // Clearing the selection and notifying plugins makes SelectionChanged rebuild the
                // panel for an empty selection.
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }

        /// <summary>
        /// Removes the selected flange by queuing a RemoveElementCommand over a one-item list; any
        /// other selection is ignored.
        /// </summary>
        private void InsertReader(object sender, RoutedEventArgs e)
        {
            Flange f;
            RemoveElementCommand rec;

            if (selectionController.selectedList.Count == 1)
            {
                f = selectionController.selectedList[0] as Flange;

                if (f != null)
                {
                    rec = new RemoveElementCommand(selectionController.model, new List<Element> { f }, true);
                    commandController.AddCommand(rec);

                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Called back by the insertion page with the chosen insert mode to insert a flange at a
        /// node between two elements. Length goes through the string overload of ConvertToMKS,
        /// while the other boxes use the same parse fallbacks as the create handlers. Only a
        /// positive converted length builds an InsertFlangeCommand; otherwise a message box is
        /// shown.
        /// </summary>
        private void InsertFlangeAtNode(InsertMode iMode)
        {
            Node n = null;
            double mi, le, oth, di, fth, lx, ly, lz, edia, ethi;
            bool minOU;
            InsertFlangeCommand ifc;

            if (selectionController.selectedList.Count == 1)
                n = selectionController.selectedList[0] as Node;

            if (n != null && specController.currentPipingValues.SpecSection != null && specController.currentPipingValues.SpecPipe != null && specController.currentPipingValues.SpecMaterial != null)
            {
                if (!double.TryParse (Mass.Text, out mi))
                    mi = 0.0;

                le = selectionController.model.Units.ConvertToMKS (UNIT.Length, Length.Text);

                if (!double.TryParse (Thickness.Text, out oth))
                    oth = 2.0;

                if (!double.TryParse (FDiameter.Text, out di))
                    di = 0.0;

                if (!double.TryParse (FThickness.Text, out fth))
                    fth = 0.0;

                minOU = MassOnEnd.IsChecked.Value;

                if (le > 0.0)
                {
                    mi = selectionController.model.Units.ConvertToMKS (UNIT.Mass, mi);
                    oth = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, oth);
                    di = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, di);
                    fth = selectionController.model.Units.ConvertToMKS (UNIT.Diameter, fth);

                    localXPage.GetValues(out lx, out ly, out lz);
                    effectivePropertiesPage.GetMKSProperties(out edia, out ethi);
                    specController.currentPipingValues.Layer = layerController.CurrentLayer;
                    specController.currentPipingValues.Label = labelPage.GetLabel();
                    specController.currentPipingValues.MKS_EffectiveDiameter = edia;
                    specController.currentPipingValues.MKS_EffectiveThickness = ethi;

                    // As with creation, a veto from the next-node page stops the insertion after
                    // the shared values have been filled.
                    if (!nextNodePage.SetPropertiesToCurrentPipingValues (selectionController.model, specController.currentPipingValues))
                        return;

                    ifc = new InsertFlangeCommand (selectionController.model, n, le, iMode, lx, ly, lz, minOU, mi, oth, di, fth, specController.currentPipingValues);
                    commandController.AddCommand (ifc);

                    selectionController.UnselectList();
                    selectionController.NotifyAllPluginsFromSelectionChanged();
                    nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
                }
                else
                    MessageBox.Show (ParamsDatabaseConfig.HiddenString (332));
            }
        }

        /// <summary>
        /// A specification change rebuilds the panel from the current selection, since the defaults
        /// and section depend on the spec.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// Fills the boxes from the piping library of the current specification. The DN comes from
        /// the current spec section or, for a selected flange, from the section page. Nothing
        /// changes when there is no library, no DN or no matching flange type.
        /// </summary>
        private void FillFromPipingLibrary (object sender)
        {
            UNITSYSTEM us = default(UNITSYSTEM);
            string spec, DN;
            PipingLibraryModel plm;
            FlangeTypeItem f2;
            PipeModel p;
            SpecificationPipe specPipe;

            if (selectionController.selectedList.Count == 1)
            {
                DN = specController.currentPipingValues.SpecSection?.DN;
                spec = specController.currentSpecificationName;
                plm = specController.GetPipingLibraryOfSpec(spec);

                if (selectionController.selectedList[0] is Flange)
                {
                    sectionPage.GetSection(out p, out specPipe);
                    // For a flange, the section page's DN replaces the spec DN, so the lookup
                    // matches the flange's own section.
                    DN = specPipe.DN;
                }

                if (plm != null && DN != null)
                {
                    // The library lookup gives the library's unit system; its values are
                    // converted from it to the model's display units for the boxes.
                    f2 = specController.SelectComponentFlange(plm.Standard, DN, out us);

                    if (f2 != null)
                    {
                        Units libraryUnits = new Units(us);
                        Length.Text = selectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Length, f2.Length).ToString();
                        Mass.Text = selectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Mass, f2.Mass).ToString();
                        Thickness.Text = f2.ThicknessFactor != 0.0 ? f2.ThicknessFactor.ToString() : "";
                        FDiameter.Text = selectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Diameter, f2.OutsideDiameter).ToString();
                        FThickness.Text = selectionController.model.Units.ConvertFrom(libraryUnits, UNIT.Diameter, f2.Thickness).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// The checkbox always takes the same visibility as its label.
        /// </summary>
        private void SetInsertVisible (bool visible)
        {
            InsertText.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            ChkInsert.Visibility = InsertText.Visibility;
        }
        /// <summary>
        /// The checkbox state is applied only when a node is selected; for a flange or an empty
        /// selection this does nothing.
        /// </summary>
        private void InstantiateReader (object sender, RoutedEventArgs e)
        {
            if (_selectedNode != null)
            {
                SetInsertMode(ChkInsert.IsChecked.Value);
            }
            else
                return;
        }
        /// <summary>
        /// Insert mode collapses the orientation page, turns on the node arrow and enables Length.
        /// It then shows Create for a free end (ButtonFrame visible) or the insertion page for a
        /// node between two elements. Non-insert mode restores the orientation page at the node,
        /// hides the insertion page, Create and the arrow, and disables Length. Both paths refresh
        /// the insertion preview through CallReader and redraw.
        /// </summary>
        private void SetInsertMode(bool insert)
        {
            Node w;

            if (insert)
            {
                OrientationFrame.Height = 0;
                orientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                error = true;

                if (ButtonFrame.Visibility == Visibility.Visible)
                    Create.Visibility = Visibility.Visible;
                else
                {
                    InsertionFrame.Height = insertionHeight;
                    insertionPage.SetActive(true);
                }

                Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = orientationHeight;
                orientationPage.SetActive(true);
                // InstantiateReader calls this only with a node selected, so the first selected
                // item is present here.
                w = selectionController.selectedList[0] as Node;

                if (w != null)
                    orientationPage.InitializePage(w.Coor.X, w.Coor.Y, w.Coor.Z, false);

                InsertionFrame.Height = 0;
                insertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                error = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
            }

            CallReader(null, null);
            drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Mouse picks are forwarded to the orientation page only while the panel is initialized.
        /// </summary>
        public void MouseDownWithSelection(Object aSelectedObject)
        {
            if(initialize)
                orientationPage.MouseDownWithSelection(aSelectedObject);
        }
        #endregion
    }
}
