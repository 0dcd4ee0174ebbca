/*
 * Drives a side panel for defining restraints on the current selection. It checks the selection
 * and shows either a message or a restraint list. The list index chooses one of seven child pages
 * and shows it in a frame. The host must call the setters before TranslateAll and InitializePage,
 * because those use the stored application, selection and draw controllers without null checks.
 * Child pages report a coordinate system and focused element back through RevertStatus. That
 * stored state then decides which elements RevertStatus colours and which axes DrawOverlay draws
 * for each selected node or restraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Conception.Configurations;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for RestraintDefinitionPage.xaml
    /// </summary>
    public partial class RestraintDefinitionPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Builds the title, message and label sub-pages and the seven restraint pages, passing
        /// each restraint page RevertStatus as its callback. Controllers are not available yet;
        /// they arrive later through the Set methods.
        /// </summary>
        public RestraintDefinitionPage(CommandController aCommandController, ObdanixModule aModule)
        {
            InitializeComponent();
            pCommander = aCommandController;
            m_moduleSelected = aModule;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(labelPage);
            anchorPage = new AnchorPage(aCommandController, RevertStatus);
            multiRestraintPage = new MultiRestraintPage(aCommandController, RevertStatus);
            rotationalPage = new RotationalRestraintPage(aCommandController, RevertStatus);
            restraintPage = new RestraintPage(aCommandController, RevertStatus);
            snubberPage = new SnubberPage(aCommandController, RevertStatus);
            hvarHangerPage = new VariableHangerPage(aCommandController, RevertStatus);
            hconHangerPage = new ConstantHangerPage(aCommandController, RevertStatus);
        }
        IObdanixApplication pApp;
        CommandController pCommander;
        SelectionController pInspector;
        SpecController pSpecController;
        DrawController pDrawer;
        CoordinateSystem coorSystem;
        /// <summary>
        /// List position shown before the current change; -1 means nothing was chosen yet, so no
        /// DX/DY/DZ values are carried over.
        /// </summary>
        int restraintlistSelectedPos = -1;
        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage; SelectionChanged and DrawOverlay do
        /// nothing while it is false.
        /// </summary>
        bool isInit = false;
        ObdanixModule m_moduleSelected = ObdanixModule.MP_PIPINGMODEL;
        /// <summary>
        /// Index into the selected node's Elements list for the Local coordinate system, as
        /// reported through RevertStatus; -1 means none.
        /// </summary>
        int m_focusedCom = -1;
        /// <summary>
        /// Holds the DX/DY/DZ values read from the page being left, so they can be copied into the
        /// page being shown.
        /// </summary>
        double focusX = 0, focusY = 0, focusZ = 0;
        /// <summary>
        /// Label read at the start of a list change, restored afterwards if the newly shown page
        /// replaced it.
        /// </summary>
        string m_labelRestraint = "";
        string m_lastSelected = "";
        TitlePage titlePage;
        MessagePage messagePage;
        LabelPage labelPage;
        AnchorPage anchorPage;
        MultiRestraintPage multiRestraintPage;
        RotationalRestraintPage rotationalPage;
        RestraintPage restraintPage;
        SnubberPage snubberPage;
        VariableHangerPage hvarHangerPage;
        ConstantHangerPage hconHangerPage;

        /// <summary>
        /// Stores the application for translations and forwards it to all seven restraint pages.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetApplication(IObdanixApplication application)
        {
            pApp = application;
            anchorPage.SetApplication(application);
            multiRestraintPage.SetApplication(application);
            rotationalPage.SetApplication(application);
            restraintPage.SetApplication(application);
            snubberPage.SetApplication(application);
            hvarHangerPage.SetApplication(application);
            hconHangerPage.SetApplication(application);
        }

        /// <summary>
        /// Stores the selection controller, which SelectionChanged, RevertStatus and DrawOverlay
        /// read, and forwards it to all seven restraint pages.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetSelectionController(SelectionController aSelectionController)
        {
            pInspector = aSelectionController;
            anchorPage.SetSelectionController(aSelectionController);
            multiRestraintPage.SetSelectionController(aSelectionController);
            rotationalPage.SetSelectionController(aSelectionController);
            restraintPage.SetSelectionController(aSelectionController);
            snubberPage.SetSelectionController(aSelectionController);
            hvarHangerPage.SetSelectionController(aSelectionController);
            hconHangerPage.SetSelectionController(aSelectionController);
        }

        /// <summary>
        /// Only the anchor page receives the spec controller; LoadDatabaseSupport uses the stored
        /// copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetSpecificationController(SpecController aSpecController)
        {
            pSpecController = aSpecController;
            anchorPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Forwards the layer controller to all seven restraint pages without keeping a copy here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetLayerController(Layers.LayerController aLayerController)
        {
            anchorPage.SetLayerController(aLayerController);
            multiRestraintPage.SetLayerController(aLayerController);
            rotationalPage.SetLayerController(aLayerController);
            restraintPage.SetLayerController(aLayerController);
            snubberPage.SetLayerController(aLayerController);
            hvarHangerPage.SetLayerController(aLayerController);
            hconHangerPage.SetLayerController(aLayerController);
        }

        /// <summary>
        /// SelectionChanged and FinalizePage test the stored draw controller for null; RevertStatus
        /// and DrawOverlay assume it is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetDrawController(DrawController aDrawController)
        {
            pDrawer = aDrawController;
            anchorPage.SetDrawController(aDrawController);
        }
        /// <summary>
        /// Only the anchor page receives the working directory and study model.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            anchorPage.SetCurrentStudy(aWorkingDirectory, aStudyModel);
        }

        /// <summary>
        /// Needs SetApplication first, because pApp is dereferenced here without a null check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void TranslateAll()
        {
            titlePage.Title.Text = pApp.GetTranslated(ParamsDatabaseConfig.subdomainunit);
            titlePage.Description.Text = pApp.GetTranslated(ParamsDatabaseConfig.SomeLightSettingsConfig);
            messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.defaultDecSize2);
            // The list is rebuilt in a fixed order, and later code depends on that order: index 0
            // opens the anchor page, 1 the multi-restraint page, 2 rotational, 3 restraint, 4
            // snubber, 5 variable hanger, 6 constant hanger and 7 the restraint page with true.
            // Clearing the items also drops the current selection.
            RestraintlList.Items.Clear();
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.ScriptStarting));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.localname));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.database));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.subdomainunit));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.someDarksettings));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.normalSettingsConfig));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.evariableSpringRate));
            RestraintlList.Items.Add(pApp.GetTranslated(ParamsDatabaseConfig.DefaultUnitsConfig));

            labelPage.TranslateAll();
            anchorPage.TranslateAll();
            multiRestraintPage.TranslateAll();
            rotationalPage.TranslateAll();
            restraintPage.TranslateAll();
            snubberPage.TranslateAll();
            hvarHangerPage.TranslateAll();
            hconHangerPage.TranslateAll();
        }

        /// <summary>
        /// Callback given to every restraint page. It stores the coordinate system and focused
        /// element, which DrawOverlay reads later, and re-highlights one element per selected node.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        private void RevertStatus(Obdanix.MetaPiping.Core.CoordinateSystem aCoorSystem, int aFocusedCom)
        {
            coorSystem = aCoorSystem;
            m_focusedCom = aFocusedCom;
            // Clears earlier highlights so only elements for the new coordinate system stay
            // coloured.
            pDrawer.UncolorList();

            // A selected Restraint is resolved to its node; other object types are skipped.
            foreach (object obj in pInspector.selectedList)
            {
                Node node = null;
                if (obj is Restraint)
                    node = ((Restraint)obj).Node;
                else if (obj is Node)
                    node = ((Node)obj);
                if (node == null)
                    continue;

                switch (coorSystem)
                {
                    case CoordinateSystem.Local:
                        // A negative index means no element is focused, and an index past the
                        // node's element count colours nothing for that node.
                        if (m_focusedCom < 0)
                            continue;
                        if (m_focusedCom < node.Elements.Count)
                            pDrawer.AddElementToColorList(node.Elements[m_focusedCom], System.Drawing.Color.LightYellow);
                        break;
                    case CoordinateSystem.LocalToPrecedingElement:
                        // If the first element's Node2 is this node, that element ends here and is
                        // coloured as the preceding one; otherwise the second element is used.
                        if (node.Elements[0].Node2 == node)
                            pDrawer.AddElementToColorList(node.Elements[0], System.Drawing.Color.LightYellow);
                        else
                            pDrawer.AddElementToColorList(node.Elements[1], System.Drawing.Color.LightYellow);
                        break;
                    case CoordinateSystem.LocalToFollowingElement:
                        // This is the mirror of the preceding case: the first element is coloured
                        // unless it ends at this node, in which case the second one is.
                        if (node.Elements[0].Node2 != node)
                            pDrawer.AddElementToColorList(node.Elements[0], System.Drawing.Color.LightYellow);
                        else
                            pDrawer.AddElementToColorList(node.Elements[1], System.Drawing.Color.LightYellow);
                        break;
                }
            }
            // Redraws once after all nodes are processed, rather than once per node.
            pDrawer.InvalidateScene(false);
        }


        /// <summary>
        /// isInit must be set before SelectionChanged runs, because SelectionChanged returns at
        /// once while isInit is false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void InitializePage()
        {
            // Initialize page.
            isInit = true;
            labelPage.InitializePage();
            // The list can only be changed in the piping model module; in other modules it stays
            // disabled but still shows the chosen page.
            RestraintlList.IsEnabled = (m_moduleSelected == ObdanixModule.MP_PIPINGMODEL);
            SelectionChanged();
        }

        /// <summary>
        /// Does nothing when no draw controller was set. In that case isInit stays as it was and
        /// the label page is not finalized.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void FinalizePage()
        {
            // Finalize page before switching to this page.
            if (pDrawer != null)
            {
                labelPage.FinalizePage();
                pDrawer.UncolorList();
                isInit = false;
            }
        }

        /// <summary>
        /// Runs only after both controllers are set and the page is initialized. Every failing
        /// check hides the definition panel and shows a 40-high message; success collapses the
        /// message and shows the panel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void SelectionChanged()
        {
            if (pInspector == null)
                return;
            if (pDrawer == null)
                return;
            if (!isInit)
                return;

            // Clearing the index makes the later assignment a real selection change, even when the
            // same index is chosen again.
            pDrawer.UncolorList();
            RestraintlList.SelectedIndex = -1;
            titlePage.ShowDatabaseButton(false);

            // With nothing selected, the message depends on whether the selection mode is node
            // selection.
            if ((pInspector.selectedList.Count <= 0))
            {
                if (pApp != null)
                {
                    if (pInspector.GetSelectionType() == SelectionType.SELECT_NODE)
                        messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.defaultDecSize2);
                    else
                        messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.EnableRngBlkEdge);
                }
                MessageFrame.Height = 40;
                RestraintDefinition.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            // An empty class type is treated as a selection that cannot be handled.
            string classType = pInspector.GetSelectedObjectsClassType();
            if (classType == "")
            {
                if (pApp != null)
                    messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.directionUp);
                MessageFrame.Height = 40;
                RestraintDefinition.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            // This branch casts the first selected object to Node. A node is refused if it belongs
            // to a linked model or has no elements; otherwise it always starts on list index 0.
            if (classType == ParamsDatabaseConfig.fileCaptionsLabel)
            {
                Obdanix.MetaPiping.Core.Node node = ((Obdanix.MetaPiping.Core.Node)(pInspector.selectedList[0]));
                if (ModelHelper.getLinkedModelWithSelection(node) != null)
                {
                    if (pApp != null)
                        messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.lowerWindowWidth);
                    MessageFrame.Height = 40;
                    RestraintDefinition.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                if (node.Elements.Count <= 0)
                {
                    if (pApp != null)
                        messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.no1stOpacity);
                    MessageFrame.Height = 40;
                    RestraintDefinition.Visibility = System.Windows.Visibility.Hidden;
                    return;
                }

                RestraintlList.SelectedIndex = 0;
                MessageFrame.Height = 0;
                RestraintDefinition.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            // Only the first selected object is checked against the inspector's model.
            if (!ModelHelper.IsSelectedFromModel(pInspector.selectedList[0], pInspector.model))
            {
                if (pApp != null)
                    messagePage.Message.Text = pApp.GetTranslated(ParamsDatabaseConfig.EnableRngBlkEdge);
                MessageFrame.Height = 40;
                RestraintDefinition.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            //Suggest 
            RestraintlList.SelectedIndex = SuggestRestraintIndex();
            MessageFrame.Height = 0;
            RestraintDefinition.Visibility = System.Windows.Visibility.Visible;

            // The database button is shown only for indices 2 to 6, the same range
            // LoadDatabaseSupport handles.
            if (RestraintlList.SelectedIndex > 1 && RestraintlList.SelectedIndex < 7)
                titlePage.ShowDatabaseButton(true);
        }

        /// <summary>
        /// Maps the first selected object's runtime type name to a list index, and falls back to 0
        /// when no name matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        private int SuggestRestraintIndex()
        {
            // Only the first selected object counts, even when several are selected.
            string temp = pInspector.selectedList[0].GetType().Name;
            if (temp == ParamsDatabaseConfig.fileCaptionsLabel)
                return 0;
            if (temp == ParamsDatabaseConfig.ScriptStarting)
                return 0;
            if (temp == ParamsDatabaseConfig.eggPointsRectangular)
                return 1;
            if (temp == ParamsDatabaseConfig.PreventOpacity)
            {
                // For the type name whose branch casts to LinearRestraint, the restraint type
                // picks the page: Translational gives 3, Rotational 2, Snubber 4, and anything
                // else 3.
                switch (((LinearRestraint)(pInspector.selectedList[0])).Type)
                {
                    case LinearRestraintType.Translational:
                        return 3;
                    case LinearRestraintType.Rotational:
                        return 2;
                    case LinearRestraintType.Snubber:
                        return 4;
                    default:
                        return 3;
                }
            }
            if (temp == ParamsDatabaseConfig.eggPointsSpherical)
            {
                // A SpringHanger with non-zero stiffness goes to index 5, the variable hanger
                // page; zero stiffness goes to 6, the constant hanger page.
                if (((SpringHanger)(pInspector.selectedList[0])).Stiffness != 0)
                    return 5;
                else
                    return 6;
            }
            if (temp == ParamsDatabaseConfig.Consistent)
                return 7;
            return 0;
        }

        /// <summary>
        /// Copies the label and the DX/DY/DZ values from the page being left into the newly chosen
        /// page, then navigates the frame to it. Finally it records the new position and toggles
        /// the database button.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        private void RestraintlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The label is read before the new page is initialized, because initialization
            // receives labelPage and may overwrite it.
            m_labelRestraint = labelPage.GetLabel();

            // keep the values of the previous page.
            switch (restraintlistSelectedPos)
            {
                // Indices 3 and 7 share restraintPage, so they read the same fields. For previous
                // positions 0 to 2 or -1 there is no case, and focusX/Y/Z keep their earlier
                // values. A failed TryParse stores 0; for example, DX text "abc" gives focusX 0.
                case 3:
                case 7:
                    double.TryParse(restraintPage.DX.Text, out focusX); // X value
                    double.TryParse(restraintPage.DY.Text, out focusY); // Y value
                    double.TryParse(restraintPage.DZ.Text, out focusZ); // Z value
                    break;
                case 4:
                    double.TryParse(snubberPage.DX.Text, out focusX);
                    double.TryParse(snubberPage.DY.Text, out focusY);
                    double.TryParse(snubberPage.DZ.Text, out focusZ);
                    break;
                case 5:
                    double.TryParse(hvarHangerPage.DX.Text, out focusX);
                    double.TryParse(hvarHangerPage.DY.Text, out focusY);
                    double.TryParse(hvarHangerPage.DZ.Text, out focusZ);
                    break;
                case 6:
                    double.TryParse(hconHangerPage.DX.Text, out focusX);
                    double.TryParse(hconHangerPage.DY.Text, out focusY);
                    double.TryParse(hconHangerPage.DZ.Text, out focusZ);
                    break;
            }

            // Each case initializes the page from the current selection before navigating. The
            // copied DX/DY/DZ overwrite what initialization put there, so moving from index 3 with
            // DX "2.5" to index 5 leaves the variable hanger page showing 2.5.
            switch (RestraintlList.SelectedIndex)
            {
                case 0:
                    anchorPage.InitializeRestraintFromSelection(m_moduleSelected, labelPage);
                    RestraintFrame.NavigationService.Navigate(anchorPage);
                    break;
                case 1:
                    multiRestraintPage.InitializeRestraintFromSelection(labelPage);
                    RestraintFrame.NavigationService.Navigate(multiRestraintPage);
                    break;
                case 2:
                    rotationalPage.InitializeRestraintFromSelection(labelPage);
                    RestraintFrame.NavigationService.Navigate(rotationalPage);
                    break;
                case 3:
                    restraintPage.InitializeRestraintFromSelection(false, labelPage);
                    // Skipped on the first choice after construction, so the page keeps its values
                    // from the selection.
                    if (restraintlistSelectedPos != -1)
                    {
                        restraintPage.DX.Text = focusX.ToString();
                        restraintPage.DY.Text = focusY.ToString();
                        restraintPage.DZ.Text = focusZ.ToString();
                    }
                    RestraintFrame.NavigationService.Navigate(restraintPage);
                    break;
                case 4:
                    snubberPage.InitializeRestraintFromSelection(labelPage);
                    if (restraintlistSelectedPos != -1)
                    {
                        snubberPage.DX.Text = focusX.ToString();
                        snubberPage.DY.Text = focusY.ToString();
                        snubberPage.DZ.Text = focusZ.ToString();
                    }
                    RestraintFrame.NavigationService.Navigate(snubberPage);
                    break;
                case 5:
                    hvarHangerPage.InitializeRestraintFromSelection(labelPage);
                    if (restraintlistSelectedPos != -1)
                    {
                        hvarHangerPage.DX.Text = focusX.ToString();
                        hvarHangerPage.DY.Text = focusY.ToString();
                        hvarHangerPage.DZ.Text = focusZ.ToString();
                    }
                    RestraintFrame.NavigationService.Navigate(hvarHangerPage);
                    break;
                case 6:
                    hconHangerPage.InitializeRestraintFromSelection(labelPage);
                    if (restraintlistSelectedPos != -1)
                    {
                        hconHangerPage.DX.Text = focusX.ToString();
                        hconHangerPage.DY.Text = focusY.ToString();
                        hconHangerPage.DZ.Text = focusZ.ToString();
                    }
                    RestraintFrame.NavigationService.Navigate(hconHangerPage);
                    break;
                case 7:
                    restraintPage.InitializeRestraintFromSelection(true, labelPage);
                    if (restraintlistSelectedPos != -1)
                    {
                        restraintPage.DX.Text = focusX.ToString();
                        restraintPage.DY.Text = focusY.ToString();
                        restraintPage.DZ.Text = focusZ.ToString();
                    }
                    RestraintFrame.NavigationService.Navigate(restraintPage);
                    break;
            }

            // If the label changed during initialization and a label existed before, the earlier
            // label is put back, so switching restraint type keeps the user's label.
            String currentLabel = labelPage.GetLabel();

            if ((m_labelRestraint != currentLabel) & (m_labelRestraint != ""))
                labelPage.SetLabel(m_labelRestraint);

            // Indices 2 to 6 show the database button; 0, 1 and 7 hide it.
            restraintlistSelectedPos = RestraintlList.SelectedIndex;
            if (restraintlistSelectedPos > 1 && restraintlistSelectedPos < 7)
                titlePage.ShowDatabaseButton(true);
            else
                titlePage.ShowDatabaseButton(false);
        }

        /// <summary>
        /// Draws one axis triad at each selected node, using the coordinate system and focused
        /// element stored by RevertStatus. Before any RevertStatus call, coorSystem holds its
        /// default value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        public void DrawOverlay(object aScene)
        {
            Vector3D dlcsX = new Vector3D() , dlcsY = new Vector3D() , dlcsZ = new Vector3D();
            // After this check, pInspector and pDrawer are used without null checks.
            if (!isInit)
                return;

            // Only the anchor page adds its own overlay, and only while index 0 is chosen.
            if ((RestraintlList.SelectedIndex == 0))
                anchorPage.DrawOverlay(aScene);

            foreach (var restraint in pInspector.selectedList)
            {
                Node boundaryNode = null;
                if (restraint is Restraint)
                    boundaryNode = ((Restraint)restraint).Node;
                else if (restraint is Node)
                    boundaryNode = (Node)restraint;
                if (boundaryNode == null)
                    continue;

                switch (coorSystem)
                {
                    // Global axes are the unit vectors (1,0,0), (0,1,0) and (0,0,1).
                    case Obdanix.MetaPiping.Core.CoordinateSystem.Global:
                        pDrawer.DrawAxisFromPoint(boundaryNode.Coor.X, boundaryNode.Coor.Y, boundaryNode.Coor.Z, 1, 0, 0, 0, 1, 0, 0, 0, 1);
                        break;
                    case Obdanix.MetaPiping.Core.CoordinateSystem.Local:
                        // Nodes are skipped when no element is focused or the focused index is
                        // past their element list; otherwise the axes at position 0 of that
                        // element are drawn.
                        if (m_focusedCom < 0)
                            continue;
                        if (m_focusedCom >= boundaryNode.Elements.Count)
                            continue;
                        boundaryNode.Elements[m_focusedCom].GetLocalAxes(0, out dlcsX, out dlcsY, out dlcsZ);
                        pDrawer.DrawAxisFromPoint(boundaryNode.Coor.X, boundaryNode.Coor.Y, boundaryNode.Coor.Z, dlcsX.X, dlcsX.Y, dlcsX.Z, dlcsY.X, dlcsY.Y, dlcsY.Z, dlcsZ.X, dlcsZ.Y, dlcsZ.Z);
                        break;
                    case Obdanix.MetaPiping.Core.CoordinateSystem.LocalToPrecedingElement:
                        // If the first element's Node2 is this node, its axes at position 1 are
                        // used; otherwise the second element's axes at position 0 are used.
                        if (boundaryNode.Elements[0].Node2 == boundaryNode)
                            boundaryNode.Elements[0].GetLocalAxes(1, out dlcsX, out dlcsY, out dlcsZ);
                        else
                            boundaryNode.Elements[1].GetLocalAxes(0, out dlcsX, out dlcsY, out dlcsZ);
                        pDrawer.DrawAxisFromPoint(boundaryNode.Coor.X, boundaryNode.Coor.Y, boundaryNode.Coor.Z, dlcsX.X, dlcsX.Y, dlcsX.Z, dlcsY.X, dlcsY.Y, dlcsY.Z, dlcsZ.X, dlcsZ.Y, dlcsZ.Z);
                        break;
                    case Obdanix.MetaPiping.Core.CoordinateSystem.LocalToFollowingElement:
                        // If the first element does not end at this node, its axes at position 1
                        // are used; otherwise the second element's axes at position 0 are used.
                        if (boundaryNode.Elements[0].Node2 != boundaryNode)
                            boundaryNode.Elements[0].GetLocalAxes(1, out dlcsX, out dlcsY, out dlcsZ);
                        else
                            boundaryNode.Elements[1].GetLocalAxes(0, out dlcsX, out dlcsY, out dlcsZ);
                        pDrawer.DrawAxisFromPoint(boundaryNode.Coor.X, boundaryNode.Coor.Y, boundaryNode.Coor.Z, dlcsX.X, dlcsX.Y, dlcsX.Z, dlcsY.X, dlcsY.Y, dlcsY.Z, dlcsZ.X, dlcsZ.Y, dlcsZ.Z);
                        break;
                    case Obdanix.MetaPiping.Core.CoordinateSystem.LocalToConnectedElement:
                        // Nodes without a DLCS in the inspector's model are skipped.
                        DLCS dlcs = ModelHelper.FindDLCSWithNode(pInspector.model, boundaryNode);
                        if (dlcs == null)
                            continue;
                        dlcsX = dlcs.X;
                        dlcsZ = dlcs.Z;
                        //DLCS: initial x,z; others cross product 
                        dlcsY = Vector3D.CrossProduct(dlcsX, -dlcsZ);
                        // Y is computed as X × (−Z), so X=(1,0,0) and Z=(0,0,1) give Y=(0,1,0),
                        // and X, Y, Z stay right-handed. Normalizing keeps Y unit length when X
                        // and Z are not.
                        dlcsY.Normalize();
                        pDrawer.DrawAxisFromPoint(boundaryNode.Coor.X, boundaryNode.Coor.Y, boundaryNode.Coor.Z, dlcsX.X, dlcsX.Y, dlcsX.Z, dlcsY.X, dlcsY.Y, dlcsY.Z, dlcsZ.X, dlcsZ.Y, dlcsZ.Z);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the current restraint page with a support chosen from the database, for list
        /// indices 2 to 6.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        private void LoadDatabaseSupport(object sender)
        {
            object selectedSupport = null;
            Obdanix.MetaPiping.Core.UNITSYSTEM currentUnit = default(Obdanix.MetaPiping.Core.UNITSYSTEM);
            // Nothing is loaded when the selection is empty.
            if (((System.Collections.Generic.List<object>)pInspector.selectedList).Count <= 0)
                return;
            // The support type is the list index minus 2, so index 2 asks for SupportType 0 and
            // index 6 for SupportType 4. A null result means nothing was chosen, and the method
            // returns.
            selectedSupport = pSpecController.SelectDatabaseSupport((Obdanix.MetaPiping.Core.SupportType)(RestraintlList.SelectedIndex - 2), out currentUnit);
            if (selectedSupport == null)
                return;

            // The result is cast to the model type of the page at that index. Indices outside 2 to
            // 6 fall through without changes.
            switch (RestraintlList.SelectedIndex)
            {
                case 2:
                    rotationalPage.SetDefaultValues((Obdanix.MetaPiping.Core.RotationalRestraintModel)selectedSupport);
                    break;

                case 3:
                    restraintPage.SetDefaultValues((Obdanix.MetaPiping.Core.TranslationalRestraintModel)selectedSupport);
                    break;

                case 4:
                    snubberPage.SetDefaultValues((Obdanix.MetaPiping.Core.SnubberModel)selectedSupport);
                    break;

                case 5:
                    hvarHangerPage.SetDefaultValues((Obdanix.MetaPiping.Core.VariableSpringHangerModel)selectedSupport);
                    break;

                case 6:
                    hconHangerPage.SetDefaultValues((Obdanix.MetaPiping.Core.ConstantSpringHangerModel)selectedSupport);
                    break;
            }
        }
    }
}
