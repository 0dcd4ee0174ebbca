/*
 * Drives a side panel for drawing, branching, modifying and removing pipes, hosting sub-pages in
 * frames. Controllers and the current study are injected through setters after construction, and
 * each setter forwards its controller to the sub-pages that use it. SelectionChanged decides what
 * shows: a single node enables drawing from it, a pipe enables modification, and anything else
 * shows a message. When the orientation page reports a chosen next point, NextNodeSelected sends
 * it to DrawPipe, or to AddBranch if the node is a regular tee. Frames are hidden by setting their
 * height to zero and restored from heights captured at construction.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interface logic for PipePage.xaml
    /// </summary>
    /// 
    public partial class PipePage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Needs the command controller that runs the drawing and editing commands and the
        /// conception draw controller that tracks the drawing start point. The other controllers
        /// arrive later through the Set methods, so they are null until those are called.
        /// </summary>
        public PipePage(CommandController aCommandController, Obdanix.MetaPiping.Conception.DrawController aConceptionDrawController)
        {
            // InitializeComponent must run first because the frames used below are created from
            // the XAML.
            InitializeComponent();
            commandController = aCommandController;
            conceptionDrawController = aConceptionDrawController;
            // Each sub-page is built once and navigated into its own frame. The page keeps its own
            // reference so it can read values and forward calls later.
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            bendPage = new BendPage();
            BendFrame.NavigationService.Navigate(bendPage);
            teePage = new TeePage();
            TeeFrame.NavigationService.Navigate(teePage);
            reducerPage = new ReducerPage();
            ReducerFrame.NavigationService.Navigate(reducerPage);
            // The orientation page gets two callbacks. NextNodeSelected fires when the user picks
            // the next point, and SnapChanged fires on snap changes; the latter is an empty method
            // here.
            orientationPage = new OrientationPage(NextNodeSelected, SnapChanged);
            OrientationFrame.NavigationService.Navigate(orientationPage);
            sectionPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(sectionPage);
            localXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(localXPage);
            longWeldPage = new LongWeldPage();
            LongWeldFrame.NavigationService.Navigate(longWeldPage);
            nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(nextNodePage);
            labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(labelPage);
            gluePage = new GluePage();
            GlueFrame.NavigationService.Navigate(gluePage);
            // Captures the frame heights from the XAML layout after navigation. SelectionChanged
            // collapses frames by setting Height to 0, then restores them from these saved values.
            // The local X page height comes from the page itself, not its frame.
            bendFrameHeight = BendFrame.Height;
            teeFrameHeight = TeeFrame.Height;
            orientationFrameHeight = OrientationFrame.Height;
            reducerFrameHeight = ReducerFrame.Height;
            nextNodeFrameHeight = NextNodeFrame.Height;
            glueFrameHeight = GlueFrame.Height;
            localXHeight = localXPage.Height;
        }
        Obdanix.SDK.IObdanixApplication obdanixApplication;
        Obdanix.MetaPiping.Core.CommandController commandController;
        Obdanix.MetaPiping.Conception.DrawController conceptionDrawController;
        Obdanix.MetaPiping.Draw.DrawController drawController;
        Obdanix.MetaPiping.Selection.SelectionController selectionController;
        Obdanix.MetaPiping.Specification.SpecController specController;
        Obdanix.MetaPiping.Layers.LayerController layerController;

        // Some added pages
        Obdanix.MetaPiping.Pages.TitlePage titlePage;
        Obdanix.MetaPiping.Pages.MessagePage messagePage;
        Obdanix.MetaPiping.Pages.BendPage bendPage;
        Obdanix.MetaPiping.Pages.TeePage teePage;
        Obdanix.MetaPiping.Pages.ReducerPage reducerPage;
        Obdanix.MetaPiping.Pages.OrientationPage orientationPage;
        Obdanix.MetaPiping.Pages.SectionPage sectionPage;
        Obdanix.MetaPiping.Pages.LocalXPage localXPage;
        Obdanix.MetaPiping.Pages.LongWeldPage longWeldPage;
        Obdanix.MetaPiping.Pages.NextNodePage nextNodePage;
        Obdanix.MetaPiping.Pages.LabelPage labelPage;
        Obdanix.MetaPiping.Pages.GluePage gluePage;

        // Page variables
        double bendFrameHeight, teeFrameHeight, orientationFrameHeight, reducerFrameHeight, nextNodeFrameHeight, glueFrameHeight;
        /// <summary>
        /// Saved heights used to restore collapsed sub-pages, and the flags that record what the
        /// current selection allows. isBranchMode decides whether a picked point adds a tee branch
        /// or a plain pipe. startNode is the selected node that a new pipe or branch starts from.
        /// </summary>
        double localXHeight;
        bool isActive = false;
        bool isPipeSelected = false;
        Obdanix.MetaPiping.Core.StudyModel studyModel;
        string workingDirectory;
        Obdanix.MetaPiping.Core.Pipe selectedPipe;
        bool isBranchMode = false;
        Obdanix.MetaPiping.Draw.SnapType snapType;
        Obdanix.MetaPiping.Core.Node startNode = null;

        /// <summary>
        /// Stores the application, which TranslateAll uses for translated text, and passes it to
        /// the sub-pages that take it. The reducer, label, glue, title and message pages do not
        /// receive it.
        /// </summary>
        public void SetApplication(Obdanix.SDK.IObdanixApplication application)
        {
            obdanixApplication = application;
            orientationPage.SetApplication(application);
            bendPage.SetApplication(application);
            teePage.SetApplication(application);
            sectionPage.SetApplication(application);
            localXPage.SetApplication(application);
            longWeldPage.SetApplication(application);
            nextNodePage.SetApplication(application);
        }

        /// <summary>
        /// Also needed by DrawPipe, AddBranch, DrawOverlay and SelectionChanged for the model and
        /// the selected list. InitializePage and SelectionChanged do nothing while this is null.
        /// </summary>
        public void SetSelectionController(Obdanix.MetaPiping.Selection.SelectionController aSelectionController)
        {
            selectionController = aSelectionController;

            orientationPage.SetSelectionController(selectionController);
            teePage.SetSelectionController(selectionController);
            sectionPage.SetSelectionController(selectionController);
            longWeldPage.SetSelectionController(selectionController);
            bendPage.SetSelectionController(selectionController);
        }

        /// <summary>
        /// Only the orientation and local X pages draw to the scene, so only they get the draw
        /// controller. This page uses it for node-name text overlays and for scene invalidation.
        /// </summary>
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            drawController = aDrawController;

            orientationPage.SetDrawController(aDrawController);
            localXPage.SetDrawController(aDrawController);
        }
        /// <summary>
        /// Holds the current piping values, which DrawPipe changes in place and AddBranch clones.
        /// SelectionChanged reads the spec pipe and material from it, and the reducer and bend
        /// lookups also go through it.
        /// </summary>
        public void SetSpecificationController(Obdanix.MetaPiping.Specification.SpecController aSpecController)
        {
            specController = aSpecController;

            bendPage.SetSpecificationController(aSpecController);
            reducerPage.SetSpecificationController(aSpecController);
            teePage.SetSpecificationController(aSpecController);
            sectionPage.SetSpecificationController(aSpecController);
            longWeldPage.SetSpecificationController(aSpecController);
        }
        /// <summary>
        /// The current layer is copied onto each new pipe in DrawPipe.
        /// </summary>
        public void SetLayerController(Obdanix.MetaPiping.Layers.LayerController aLayerController)
        {
            layerController = aLayerController;
        }
        /// <summary>
        /// Only stores the study and working directory; nothing else on this page reads them.
        /// </summary>
        public void SetCurrentStudy(string aWorkingDirectory, Obdanix.MetaPiping.Core.StudyModel aStudyModel)
        {
            studyModel = aStudyModel;
            workingDirectory = aWorkingDirectory;
        }

        /// <summary>
        /// Called back by the orientation page with the offset from the start node and an optional
        /// existing target node. isBranchMode was set by SelectionChanged, and only when the
        /// selected node is a regular two- or three-pipe tee.
        /// </summary>
        private void NextNodeSelected(double aDeltaX, double aDeltaY, double aDeltaZ, Core.Node aNextNode)
        {
            if (isBranchMode) AddBranch(aDeltaX, aDeltaY, aDeltaZ, aNextNode);
            else DrawPipe(aDeltaX, aDeltaY, aDeltaZ, aNextNode);
        }
        /// <summary>
        /// Creates a pipe from startNode to the picked point. It exits early if
        /// ParamsDatabaseConfig.InvokeReponse returns false, if no start node is selected, or if
        /// the next-node page rejects its values.
        /// </summary>
        private void DrawPipe(double aDeltaX, double aDeltaY, double aDeltaZ, Core.Node aNextNode)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(952)) return;
            if (startNode == null) return;

            double aStartX = startNode.Coor.X;
            double aStartY = startNode.Coor.Y;
            double aStartZ = startNode.Coor.Z;

            // Reads the local X axis components entered on the local X page; they are passed
            // straight to the command.
            localXPage.GetValues(out double x, out double y, out double z);
            longWeldPage.GetMKSLongWeldProperties(out Core.LongWeldType aLongWeldType, out double aLongWeldMismatch);

            // This is the spec controller's shared object, not a copy, so the changes below
            // persist into later pipes.
            Obdanix.MetaPiping.Core.CurrentPipingValues aCurrentPipingValues = specController.currentPipingValues;

            // A zero ReducerFrame height means SelectionChanged decided no reducer is needed. In
            // that case every reducer field is set to 0 and the reducer page's inputs are ignored.
            aCurrentPipingValues.MKS_ReducerLength = ReducerFrame.Height == 0 ? 0 : reducerPage.GetcurrentMKSReducerLength();
            aCurrentPipingValues.MKS_ReducerAngle = ReducerFrame.Height == 0 ? 0 : reducerPage.GetcurrentMKSReducerAngle();
            aCurrentPipingValues.MKS_ReducerFlexibilityFactor = ReducerFrame.Height == 0 ? 0 : reducerPage.GetcurrentMKSReducerFlexibility();
            aCurrentPipingValues.MKS_ReducerR12 = ReducerFrame.Height == 0 ? 0 : reducerPage.GetcurrentMKSReducerR12();
            aCurrentPipingValues.MKS_ReducerL12 = ReducerFrame.Height == 0 ? 0 : reducerPage.GetcurrentMKSReducerL12();
            aCurrentPipingValues.LongWeldType = aLongWeldType;
            aCurrentPipingValues.MKS_LongWeldMismatch = aLongWeldMismatch;
            aCurrentPipingValues.IsGlue = gluePage.GetGlue();

            bendPage.SetPropertiesToCurrentPipingValues(aCurrentPipingValues);
            // The next-node page may refuse its inputs. In that case nothing is drawn, though the
            // changes above have already been written into the shared values.
            if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, aCurrentPipingValues)) return;
            aCurrentPipingValues.Layer = layerController.CurrentLayer;
            aCurrentPipingValues.Label = labelPage.GetLabel();

            // Selection is turned off while the command runs and set back to node selection
            // afterwards, so the command runs with node selection off.
            selectionController.SetSelectionType(Selection.SelectionType.None);

            DrawPipingCommand aDrawPipingCommand = new DrawPipingCommand(selectionController.model, startNode, aNextNode, aDeltaX, aDeltaY, aDeltaZ, x, y, z, aCurrentPipingValues);

            commandController.AddCommand(aDrawPipingCommand);
            selectionController.SetSelectionType(Selection.SelectionType.Node);

            // Moves the drawing start point to the new pipe's end so drawing can continue from
            // there. For example, start (1, 2, 3) with delta (0.5, 0, 0) gives (1.5, 2, 3).
            conceptionDrawController.SetStartPoint(aStartX + aDeltaX, aStartY + aDeltaY, aStartZ + aDeltaZ);

            nextNodePage.InitializeCurrentPipingValues(aCurrentPipingValues);
        }
        /// <summary>
        /// Adds a branch pipe from the tee at the selected node. Unlike DrawPipe, it works on a
        /// clone of the current piping values, so the tee branch does not change the values used
        /// for later pipes.
        /// </summary>
        private void AddBranch(double aDeltaX, double aDeltaY, double aDeltaZ, Core.Node aNextNode)
        {
            // Unlike DrawPipe, there is no startNode null check here. The method relies on
            // isBranchMode being set only when SelectionChanged has set startNode to a node.
            if (!ParamsDatabaseConfig.InvokeReponse(956)) return;

            double aStartX = startNode.Coor.X;
            double aStartY = startNode.Coor.Y;
            double aStartZ = startNode.Coor.Z;

            // The tee values from the tee page are already converted to MKS units, and the command
            // also gets the tee the tee page is working on.
            CurrentTeeValues aTeeValuesInMKS = teePage.GetTeeValuesInMKS();
            CurrentPipingValues aCurrentPipingValues = specController.currentPipingValues.Clone();
            aCurrentPipingValues.Label = labelPage.GetLabel();
            if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, aCurrentPipingValues)) return;

            selectionController.SetSelectionType(Selection.SelectionType.None);

            AddBranchCommand aAddBranchCommand = new AddBranchCommand(selectionController.model, teePage.Tee, aNextNode, aDeltaX, aDeltaY, aDeltaZ, aTeeValuesInMKS, aCurrentPipingValues);

            commandController.AddCommand(aAddBranchCommand);

            selectionController.SetSelectionType(Selection.SelectionType.Node);

            // As in DrawPipe, the start point moves by the picked offset so the next segment
            // starts at the branch end.
            conceptionDrawController.SetStartPoint(aStartX + aDeltaX, aStartY + aDeltaY, aStartZ + aDeltaZ);

            nextNodePage.InitializeCurrentPipingValues(aCurrentPipingValues);
        }
        /// <summary>
        /// Lets the bend and reducer pages refresh their displayed defaults after the shared piping
        /// values change.
        /// </summary>
        public void CurrentPipingValuesChanged()
        {
            bendPage.CurrentPipingValuesChanged();
            reducerPage.CurrentPipingValuesChanged();
        }
        /// <summary>
        /// Draws the drawing preview and, when a pipe is selected, the names of its two end nodes.
        /// It returns at once if ParamsDatabaseConfig.InvokeReponse returns true or the page is
        /// inactive.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (ParamsDatabaseConfig.InvokeReponse(960)) return;
            if (!isActive) return;

            // If the section page returns no section, the preview falls back to the current spec
            // pipe below.
            Core.PipeSection userPipeSection = sectionPage.GetSection(selectionController.model);

            if (userPipeSection == null && specController != null && selectionController.model != null && specController.currentPipingValues.SpecPipe != null)
            {
                // Builds a temporary section with id -1 and an empty name. It takes the spec
                // pipe's outside diameter and thickness, converted from model units to MKS, so the
                // preview has a size before a section is chosen.
                userPipeSection = new Core.PipeSection(-1, "", selectionController.model.Units.ConvertToMKS(Core.UNIT.Diameter, specController.currentPipingValues.SpecPipe.OutsideDiameter),
                    selectionController.model.Units.ConvertToMKS(Core.UNIT.Diameter, specController.currentPipingValues.SpecPipe.Thickness));
            }

            orientationPage.DrawOverlay(aScene, userPipeSection, localXPage.GetXDir());
            localXPage.DrawOverlay(aScene);

            // Only the first selected entry is used, and only if it is an Element, so a pipe's end
            // node names are drawn at each node's coordinates.
            if (isPipeSelected && (selectionController.selectedList.Count > 0))
            {
                Core.Element aElement = selectionController.selectedList[0] as Core.Element;

                if (aElement != null)
                {
                    drawController.DrawTextOverlay(aElement.Node1.Coor.X, aElement.Node1.Coor.Y, aElement.Node1.Coor.Z, aElement.Node1.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                    drawController.DrawTextOverlay(aElement.Node2.Coor.X, aElement.Node2.Coor.Y, aElement.Node2.Coor.Z, aElement.Node2.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                }
            }
        }
        /// <summary>
        /// Applies the sub-page inputs to the selected pipe. It starts from values read back from
        /// the pipe, then overwrites section, material, long weld, glue and label. It does nothing
        /// if ParamsDatabaseConfig.InvokeReponse returns true or no pipe is selected.
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            if (ParamsDatabaseConfig.InvokeReponse(964)) return;
            if (selectedPipe == null) return;

            longWeldPage.GetMKSLongWeldProperties(out Core.LongWeldType aLongWeldType, out double aLongWeldMismatch);
            sectionPage.GetSection(out Core.PipeModel aPipeModel, out Core.SpecificationPipe aSpecificationPipe);
            sectionPage.GetMaterial(out string aMaterialName, out Core.MaterialModel aMaterialModel);
            localXPage.GetValues(out double x, out double y, out double z);

            Obdanix.MetaPiping.Core.CurrentPipingValues aCurrentPipingValues = Obdanix.MetaPiping.Core.CurrentPipingValues.CreateCurrentPipingValuesFromPiping(selectionController.model, selectedPipe);
            aCurrentPipingValues.SpecSection = aSpecificationPipe;
            // The section name is taken from the specification section's ID, so GetSection must
            // return a non-null specification pipe here.
            aCurrentPipingValues.SectionName = aSpecificationPipe.ID;
            aCurrentPipingValues.SpecPipe = aPipeModel;
            aCurrentPipingValues.MaterialName = aMaterialName;
            aCurrentPipingValues.SpecMaterial = aMaterialModel;
            aCurrentPipingValues.LongWeldType = aLongWeldType;
            aCurrentPipingValues.MKS_LongWeldMismatch = aLongWeldMismatch;
            aCurrentPipingValues.IsGlue = gluePage.GetGlue();
            aCurrentPipingValues.Label = labelPage.GetLabel();

            Obdanix.MetaPiping.Core.ModifyPipeCommand aModifyPipeCommand = new Obdanix.MetaPiping.Core.ModifyPipeCommand(selectionController.model, selectedPipe, x, y, z, aCurrentPipingValues);

            // After the command runs, the selection is cleared and plugins are told, so the panel
            // no longer points at the modified pipe.
            commandController.AddCommand(aModifyPipeCommand);
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }
        /// <summary>
        /// Removes the selected pipe as a single-element list through the command controller, then
        /// clears the selection and notifies plugins, as Modify_Click does.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (selectedPipe == null) return;
            Obdanix.MetaPiping.Core.RemoveElementCommand aRemoveElementCommand = new RemoveElementCommand(selectionController.model, new List<Obdanix.MetaPiping.Core.Element>() { selectedPipe }, true);

            commandController.AddCommand(aRemoveElementCommand);
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }
        private void SnapChanged(Obdanix.MetaPiping.Draw.SnapType aSnapType, object aSnapObject)
        {

        }
        private void StepChanged(int aStep)
        {

        }

        /// <summary>
        /// Clicks in the scene reach the orientation page only while this panel is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (isActive)
                orientationPage.MouseDownWithSelection(aSelectedObject);
        }

        /// <summary>
        /// Sets the title, description and message texts and has each sub-page translate itself.
        /// The reducer and orientation pages are not asked to translate. Requires SetApplication to
        /// have been called.
        /// </summary>
        public void TranslateAll()
        {
            if (!ParamsDatabaseConfig.InvokeReponse(944)) return;

            titlePage.Title.Text = obdanixApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1056));
            titlePage.Description.Text = obdanixApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1060));
            messagePage.Message.Text = obdanixApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1064));

            bendPage.TranslateAll();
            teePage.TranslateAll();
            sectionPage.TranslateAll();
            localXPage.TranslateAll();
            longWeldPage.TranslateAll();
            nextNodePage.TranslateAll();
            labelPage.TranslateAll();
            gluePage.TranslateAll();
        }

        /// <summary>
        /// Rebuilds the panel from the selection first, then lets the spec-dependent sub-pages
        /// reload their own lists.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
            bendPage.SpecificationChanged();
            teePage.SpecificationChanged();
            reducerPage.SpecificationChanged();
            sectionPage.SpecificationChanged();
            longWeldPage.SpecificationChanged();
        }

        /// <summary>
        /// Activates the panel. isActive must be set before SelectionChanged, which returns when
        /// the page is inactive.
        /// </summary>
        public void InitializePage()
        {
            if (!ParamsDatabaseConfig.InvokeReponse(948)) return;
            if (selectionController == null) return;

            isActive = true;
            bendPage.InitializePage();
            teePage.InitializePage();
            reducerPage.InitializePage();
            // The section page is the only sub-page initialised with an argument, here 0.
            sectionPage.InitializePage(0);
            longWeldPage.InitializePage();
            nextNodePage.InitializePage();
            labelPage.InitializePage();
            gluePage.InitializePage();
            SelectionChanged();

            // The workplane is placed at the conception start point if one exists, otherwise at
            // the origin.
            if (conceptionDrawController.startPoint != null)
                conceptionDrawController.SetCurrentWorkplane(conceptionDrawController.startPoint.X, conceptionDrawController.startPoint.Y, conceptionDrawController.startPoint.Z, PlaneDirection.NoPlane, true);
            else
                conceptionDrawController.SetCurrentWorkplane(0, 0, 0, PlaneDirection.NoPlane, true);

            // When exactly one node is selected, the orientation page is reopened at its
            // coordinates. SelectionChanged has already done this unless it returned early because
            // no spec pipe is set.
            if (selectionController.selectedList.Count == 1)
            {
                Obdanix.MetaPiping.Core.Node aNode = selectionController.selectedList[0] as Obdanix.MetaPiping.Core.Node;
                if (aNode != null)
                {
                    orientationPage.SetActive(true);
                    orientationPage.InitializePage(aNode.Coor.X, aNode.Coor.Y, aNode.Coor.Z, false);
                }
            }
        }
        /// <summary>
        /// Deactivates the panel and finalises the sub-pages; the title and message pages are not
        /// finalised. It does nothing if the panel was never activated.
        /// </summary>
        public void FinalizePage()
        {
            if (!isActive) return;

            gluePage.FinalizePage();
            labelPage.FinalizePage();
            nextNodePage.FinalizePage();
            longWeldPage.FinalizePage();
            sectionPage.FinalizePage();
            reducerPage.FinalizePage();
            teePage.FinalizePage();
            orientationPage.FinalizePage();

            // DrawOverlay draws node names only while isPipeSelected is true. Clearing the flag
            // and invalidating the scene removes those labels.
            if (isPipeSelected)
            {
                isPipeSelected = false;
                drawController.InvalidateScene(false);
            }
            isActive = false;
        }

        /// <summary>
        /// Rebuilds the panel for the current selection. It first resets every pipe-related state
        /// and hides the frames, then turns on only what the selection allows. The end of the
        /// method decides between the draw layout, the modify layout and the message.
        /// </summary>
        public void SelectionChanged()
        {
            Obdanix.MetaPiping.Core.Node aNode;
            Obdanix.MetaPiping.Core.Piping aPiping;
            Obdanix.MetaPiping.Core.Material aMaterial;
            double aDN, aThickness, aLinearMass, aSpecDiameterInMetres, ReducerLength, ReducerAngle, ReducerMinR12, ReducerMinL12;
            Obdanix.MetaPiping.Core.Reducer aReducer;
            Obdanix.MetaPiping.Core.PipeGroupModel aPipeGroup;
            Obdanix.MetaPiping.Core.PipeModel aPipeModel;
            string aName;
            Obdanix.MetaPiping.Core.SpecificationBend aSpecBend;

            if (!ParamsDatabaseConfig.InvokeReponse(940)) return;
            if (selectionController == null) return;
            if (!isActive) return;

            // A single selected node with no spec pipe set leaves the panel as it was. This also
            // means that in the node branch below, SpecPipe is never null when its diameter and
            // thickness are read.
            if (selectionController.selectedList.Count == 1 && selectionController.selectedList[0] is Obdanix.MetaPiping.Core.Node
                && specController.currentPipingValues.SpecPipe == null) return;

            // Resets all selection-dependent state so a previous pipe or node never carries over
            // into the new selection.
            conceptionDrawController.currentPipingValues.SelectedPipe = null;
            isPipeSelected = false;
            PipeFrame.Visibility = System.Windows.Visibility.Hidden;
            ModifyPipeFrame.Visibility = System.Windows.Visibility.Hidden;
            LabelFrame.Visibility = System.Windows.Visibility.Hidden;
            selectedPipe = null;
            isBranchMode = false;
            GlueFrame.Height = 0;
            startNode = null;

            // With nothing selected, the orientation preview is closed. The code after the
            // if-chain then shows the message frame.
            if (selectionController.selectedList.Count == 0)
            {
                orientationPage.FinalizePage();
            }
            else if (selectionController.selectedList.Count == 1)
            {
                LabelFrame.Visibility = System.Windows.Visibility.Visible;

                aNode = selectionController.selectedList[0] as Obdanix.MetaPiping.Core.Node;
                if (aNode != null)
                {
                    startNode = aNode;
                    orientationPage.InitializePage(aNode.Coor.X, aNode.Coor.Y, aNode.Coor.Z, false);
                    // A new start node clears the local X axis values and collapses every optional
                    // frame. The checks below reopen only the frames the node allows.
                    localXPage.SetValues(0, 0, 0, null);

                    BendFrame.Height = 0;
                    TeeFrame.Height = 0;
                    ReducerFrame.Height = 0;
                    NextNodeFrame.Height = 0;
                    GlueFrame.Height = 0;
                    localXPage.Height = 0;

                    PipeDiameterTextBox.Text = specController.currentPipingValues.SpecPipe.OutsideDiameter.ToString();
                    PipeDiameterTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    PipeDiameterTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(Core.UNIT.Diameter);
                    PipeThicknessTextBox.Text = specController.currentPipingValues.SpecPipe.Thickness.ToString();
                    PipeThicknessTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    PipeThicknessTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(Core.UNIT.Diameter);

                    // The glue option applies only to plastic material in the current
                    // specification.
                    if (specController.currentPipingValues.SpecMaterial.GetFamily() == Core.MaterialFamily.Plastic)
                        GlueFrame.Height = glueFrameHeight;

                    // A node with one connected element is a free end. The new pipe continues from
                    // that element's section, and the code picks a bend or a reducer to match.
                    if (aNode.Elements.Count == 1)
                    {
                        aPiping = aNode.Elements[0] as Obdanix.MetaPiping.Core.Piping;

                        if (aPiping != null)
                        {
                            aMaterial = aPiping.Material;
                            aDN = aPiping.Section.Diameter;
                            aThickness = aPiping.Section.Thickness;
                            aLinearMass = aPiping.Section.LinearMass;

                            // A reducer ending on the node continues with its second section
                            aReducer = aPiping as Obdanix.MetaPiping.Core.Reducer;
                            // For a reducer whose second node is this node, the continuing section
                            // is the reducer's second section rather than its first.
                            if (aReducer != null && aReducer.Node2 == aNode)
                            {
                                aDN = aReducer.Section2.Diameter;
                                aThickness = aReducer.Section2.Thickness;
                                aLinearMass = aReducer.Section2.LinearMass;
                            }

                            aPipeGroup = specController.GetPipeGroupByDimensions(aDN, aThickness, false);
                            aPipeModel = specController.GetPipeModelByDimensions(aDN, aThickness, aLinearMass, false);

                            aSpecDiameterInMetres = specController.model.Units.ConvertToMKS(Core.UNIT.Diameter, specController.currentPipingValues.SpecPipe.OutsideDiameter);
                            aName = specController.currentPipingValues.SpecPipe.DN;

                            // If the end section's diameter matches the current spec pipe diameter
                            // in MKS within 1e-9, the pipe continues straight and only the bend
                            // frame shows. For example, 0.1143 against 0.1143 shows the bend
                            // frame, while 0.1143 against 0.0603 shows the reducer frame.
                            if (Compare.Equal(aDN, aSpecDiameterInMetres, 1e-9))
                            {
                                BendFrame.Height = bendFrameHeight;
                            }
                            else
                            {
                                // Reducer dimensions are looked up from the spec for the pair
                                // (current spec DN, existing group DN). They fall back to 0 when
                                // no pipe group matches the existing section.
                                ReducerLength = (aPipeGroup != null) ? specController.GetReducerLength(aName, aPipeGroup.DN) : 0;
                                ReducerAngle = (aPipeGroup != null) ? specController.GetReducerAngle(aName, aPipeGroup.DN) : 0;
                                ReducerMinR12 = (aPipeGroup != null) ? specController.GetReducerMinR1R2(aName, aPipeGroup.DN) : 0;
                                ReducerMinL12 = (aPipeGroup != null) ? specController.GetReducerMinL1L2(aName, aPipeGroup.DN) : 0;

                                // The shared values store MKS units, while the reducer page shows
                                // the raw spec values in model units. The angle is stored as is in
                                // both.
                                specController.currentPipingValues.MKS_ReducerLength = specController.model.Units.ConvertToMKS(Core.UNIT.Length, ReducerLength);
                                specController.currentPipingValues.MKS_ReducerAngle = ReducerAngle;
                                specController.currentPipingValues.MKS_ReducerR12 = specController.model.Units.ConvertToMKS(Core.UNIT.Diameter, ReducerMinR12);
                                specController.currentPipingValues.MKS_ReducerL12 = specController.model.Units.ConvertToMKS(Core.UNIT.Length, ReducerMinL12);

                                reducerPage.currentReducerLength = ReducerLength;
                                reducerPage.currentReducerAngle = ReducerAngle;

                                reducerPage.UserLength.Text = ReducerLength.ToString();
                                reducerPage.Angle.Text = ReducerAngle.ToString();
                                reducerPage.R12.Text = ReducerMinR12.ToString();
                                reducerPage.L12.Text = ReducerMinL12.ToString();

                                ReducerFrame.Height = reducerFrameHeight;
                                BendFrame.Height = 0;
                            }

                            // A spec bend needs both the group and the model of the existing
                            // section, matched with the existing pipe's material description.
                            if (aPipeGroup != null && aPipeModel != null)
                                aSpecBend = specController.GetPipeBendByName(aPipeGroup.DN, aPipeModel.PN, aMaterial.Description, false);
                            else
                                aSpecBend = null;

                            if (aSpecBend != null)
                            {
                                specController.currentPipingValues.SpecBend = aSpecBend;

                                bendPage.RadioSR.IsEnabled = true;
                                bendPage.RadioLR.IsEnabled = true;

                                bendPage.SRadius.Text = aSpecBend.SR.ToString();
                                bendPage.LRadius.Text = aSpecBend.LR.ToString();
                                bendPage.UserRadius.Text = "";
                                bendPage.UserRadius2.Text = bendPage.UserRadius.Text;

                                bendPage.CurrentPipingValuesChanged();
                            }
                            else
                            {
                                // Without a spec bend, the short and long radius options are
                                // disabled. A user radius is forced, defaulting to the spec pipe
                                // diameter formatted in model length units.
                                bendPage.UserRadius.Text = specController.model.Units.ConvertFromMKSToString(Core.UNIT.Length, aSpecDiameterInMetres, 20, false);
                                bendPage.UserRadius2.Text = bendPage.UserRadius.Text;
                                bendPage.RadioUR.IsChecked = true;

                                bendPage.SRadius.Text = "";
                                bendPage.LRadius.Text = "";

                                bendPage.RadioSR.IsEnabled = false;
                                bendPage.RadioLR.IsEnabled = false;
                            }
                        }
                    }
                    else if (aNode.Elements.Count > 1)
                    {
                        // With several elements on the node, the tee page classifies it. Only the
                        // two- or three-pipe regular cases show the tee frame and switch picked
                        // points to AddBranch.
                        teePage.SelectionChanged();
                        if (teePage.NodeTeeStatus == Obdanix.MetaPiping.Core.NodeTeeStatus.TwoPipesRegular || teePage.NodeTeeStatus == Obdanix.MetaPiping.Core.NodeTeeStatus.ThreePipesRegular)
                        {
                            TeeFrame.Height = teeFrameHeight;
                            isBranchMode = true;
                        }
                    }
                }
                else if (selectionController.selectedList[0] is Obdanix.MetaPiping.Core.Pipe)
                {
                    // A selected pipe clears startNode, so the method ends in the modify layout
                    // below.
                    isPipeSelected = true;
                    selectedPipe = (Obdanix.MetaPiping.Core.Pipe)selectionController.selectedList[0];

                    // The glue option follows the material chosen on the section page, not the
                    // pipe's own material, and shows the pipe's glue flag.
                    sectionPage.GetMaterial(out string aMaterialName, out Obdanix.MetaPiping.Core.MaterialModel aMaterialModel);

                    if (aMaterialModel != null && aMaterialModel.GetFamily() == Core.MaterialFamily.Plastic)
                    {
                        GlueFrame.Height = glueFrameHeight;
                        gluePage.SetGlue(selectedPipe.Glue);
                    }
                    else
                        GlueFrame.Height = 0;

                    labelPage.SetLabel(selectedPipe.Label);
                }
            }

            // A start node means drawing mode: the message is hidden and the next-node, local X
            // and orientation parts are restored to their saved heights.
            if (startNode != null)
            {
                MessageFrame.Height = 0;
                PipeFrame.Visibility = System.Windows.Visibility.Visible;
                NextNodeFrame.Height = nextNodeFrameHeight;
                localXPage.Height = localXHeight;
                OrientationFrame.Height = orientationFrameHeight;
                orientationPage.SetActive(true);
                return;
            }

            // Otherwise every drawing frame collapses and the orientation page stops reacting.
            BendFrame.Height = 0;
            TeeFrame.Height = ReducerFrame.Height = 0;
            NextNodeFrame.Height = 0;
            localXPage.Height = 0;
            OrientationFrame.Height = 0;
            orientationPage.SetActive(false);
            PipeFrame.Visibility = System.Windows.Visibility.Hidden;

            // With neither a start node nor a pipe, only the message frame shows, at a fixed
            // height of 40.
            if (selectedPipe == null)
            {
                MessageFrame.Height = 40;
                return;
            }

            // For a selected pipe, only the modify frame and the local X page show, and the local
            // X page loads the pipe's current X direction.
            ModifyPipeFrame.Visibility = System.Windows.Visibility.Visible;
            MessageFrame.Height = 0;
            localXPage.Height = localXHeight;

            localXPage.SetValues(selectedPipe.XDir.X, selectedPipe.XDir.Y, selectedPipe.XDir.Z, selectedPipe);
            // The local axis can only be edited on a pipe that is not connected to a tee
            bool aIsConnectedToTee = specController.model.Tees.TryGetValue(selectedPipe.Node1, out Obdanix.MetaPiping.Core.Tee aTee1)
                || specController.model.Tees.TryGetValue(selectedPipe.Node2, out Obdanix.MetaPiping.Core.Tee aTee2);
            localXPage.EnableValues(!aIsConnectedToTee);
        }
    }
}
