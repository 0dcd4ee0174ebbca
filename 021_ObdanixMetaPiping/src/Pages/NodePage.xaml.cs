/*
 * Shows and edits one selected node of a piping model in a WPF side page. It covers the node's
 * coordinates, name, joint type with its mismatch, fillet and TMax values, and an attached lumped
 * mass, and it also creates new nodes from typed coordinates. The host supplies the application
 * and the controllers through the Set methods, then InitializePage activates the page.
 * SelectionChanged rebuilds every control in two phases: it first resets them to defaults taken
 * from the specification controller's current piping values, then fills in the node's own data
 * when exactly one Node is selected. The button handlers convert text to MKS through the model's
 * units and pass each edit to the CommandController as a command. Afterwards they either refresh
 * the page directly or clear the selection and notify plugins. A nested LocalXZPage gets the same
 * application, selection and draw controllers and is activated, refreshed, translated and drawn
 * alongside this page.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for NodePage.xaml
    /// </summary>

    public partial class NodePage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Builds the message, title and local XZ child pages and shows each in its frame. The
        /// application and the selection, draw and spec controllers are still unset afterwards and
        /// must be supplied through the Set methods before the page does any work.
        /// </summary>
        public NodePage(CommandController aCommandController, Action<double, double, double, string> aNodeAddedAction, ObdanixModule aModule)
        {
            InitializeComponent();
            commandController = aCommandController;
            nodeAddedAction = aNodeAddedAction;
            module = aModule;
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            // Title and description start empty; SelectionChanged and TranslateAll fill them.
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            // The nested page shares this page's command controller, so its edits go through the
            // same command list.
            localXZPage = new LocalXZPage(aCommandController);
            LocalXZFrame.NavigationService.Navigate(localXZPage);
        }
        private CommandController commandController;

        private DrawController drawController;

        private IObdanixApplication application;

        private MessagePage messagePage;

        private TitlePage titlePage;

        private SelectionController selectionController;

        private SpecController specController;

        private LocalXZPage localXZPage;

        /// <summary>
        /// The node whose values are on screen. SelectionChanged sets it only when exactly one Node
        /// is selected and leaves it null otherwise; every node handler does nothing while it is
        /// null.
        /// </summary>
        private Node currentNode;

        /// <summary>
        /// The lumped mass found for currentNode, or null when it has none; ModifyMassButton_Click
        /// and RemoveMassButton_Click act only when it is set.
        /// </summary>
        private LumpedMass currentLumpedMass;

        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage; SelectionChanged and DrawOverlay do
        /// nothing while it is false.
        /// </summary>
        private bool isPageActive = false;

        /// <summary>
        /// Height given back to LocalXZFrame when a node of a non-linked model is shown in select
        /// mode; SelectionChanged collapses the frame to 0 in every other case.
        /// </summary>
        private double localXZFrameHeight = 315;

        /// <summary>
        /// True selects the layout for editing the selected node; false selects the layout for
        /// adding a new node.
        /// </summary>
        private bool selectMode = false;

        /// <summary>
        /// In the Editor module ModifyButton_Click only renames the node; in any other module it
        /// also applies mismatch, fillet, TMax and joint type.
        /// </summary>
        private ObdanixModule module = ObdanixModule.Editor;

        /// <summary>
        /// Called with the new node's MKS coordinates and name after its AddNodeCommand has been
        /// queued.
        /// </summary>
        private Action<double, double, double, string> nodeAddedAction;
   
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SetApplication(IObdanixApplication application)
        {          
            this.application = application;
            // Forwarded so the nested page can translate its own texts.
            localXZPage.SetApplication(application);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SetSelectionController(SelectionController aSelectionController)
        {       
            selectionController = aSelectionController;
            // The nested page reads the same selection, so both pages react to the same selected
            // objects.
            localXZPage.SetSelectionController(selectionController);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SetDrawController(DrawController aDrawController)
        {           
            drawController = aDrawController;
            localXZPage.SetDrawController(drawController);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SetSpecificationController(SpecController aSpecController)
        {        
            // Supplies the current piping values: the defaults shown when no node is selected and
            // the base values for new nodes.
            specController = aSpecController;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void InitializeSelectMode(bool aSelectMode)
        {        
            // Only stored here; the layout changes on the next SelectionChanged.
            selectMode = aSelectMode;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void InitializePage()
        {         
            // Leaves the page inactive when InvokeReponse(912) returns true.
            if (ParamsDatabaseConfig.InvokeReponse(912))
            {
                return;
            }
            // Without a selection controller the page stays inactive and no tooltips are set.
            if (selectionController == null)
            {
                return;
            }
            // Must be set before calling SelectionChanged, which returns at once while the page is
            // inactive.
            isPageActive = true;
            localXZPage.InitializePage();
            SelectionChanged();

            // ShowOnDisabled keeps the unit tooltip visible on disabled fields, which matters
            // because JointCombo_SelectionChanged can disable Mismatch, Fillet and TMax.
            X.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            // Unit labels are read once here, so a later change of the model's units shows only
            // after InitializePage runs again.
            X.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            Y.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Y.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            Z.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Z.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            Mismatch.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mismatch.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);
            Fillet.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Fillet.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);
            TMax.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TMax.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);
            Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Mass);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void FinalizePage()
        {
            localXZPage.FinalizePage();
            isPageActive = false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SelectionChanged()
        {
            // Refreshes only when InvokeReponse(916) returns true. This is the opposite sense from
            // the check in InitializePage.
            if (!ParamsDatabaseConfig.InvokeReponse(916))
            {
                return;
            }
            if (!isPageActive)
            {
                return;
            }
            if (application == null)
            {
                return;
            }

            // The nested page is refreshed first, whether or not a node is selected.
            localXZPage.SelectionChanged();

            // Select mode collapses NodePanel to height 0; add mode shows it at 125.
            if (selectMode)
            {
                NodePanel.Height = 0;
                titlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(856));
            }
            else
            {
                NodePanel.Height = 125;
                titlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(988));
            }
            titlePage.Description.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(136));

            // Reset phase: every control goes back to the add-node default state, so nothing from
            // a previously shown node survives before new data is written.
            MessageFrame.Height = 0;
            NodeFrame.Visibility = Visibility.Visible;
            CopyButton.Visibility = Visibility.Hidden;

            Coordinates.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(992));
            TextX.Text = ParamsDatabaseConfig.HiddenString(996);
            TextY.Text = ParamsDatabaseConfig.HiddenString(1000);
            TextZ.Text = ParamsDatabaseConfig.HiddenString(1004);
            X.Text = ParamsDatabaseConfig.HiddenString(140);
            Y.Text = ParamsDatabaseConfig.HiddenString(140);
            Z.Text = ParamsDatabaseConfig.HiddenString(140);

            ModifyButton.Visibility = Visibility.Hidden;
            RemoveButton.Visibility = Visibility.Hidden;
            LocalXZFrame.Height = 0;
            LumpPanel.Visibility = Visibility.Hidden;

            // Cleared so the handlers act on nothing unless a single node is found below.
            currentNode = null;
            currentLumpedMass = null;

            // Index -1 clears the combo's selection before the list is rebuilt.
            JointCombo.SelectedIndex = -1;
            NodePropertiesPanel.Visibility = Visibility.Hidden;

            // The entry for a new name is shown and the existing-name field hidden; select mode
            // shows Name again only when a node is selected.
            NewName.Text = "";
            NewName.Visibility = Visibility.Visible;
            NewNameText.Visibility = Visibility.Visible;
            Name.Visibility = Visibility.Hidden;
            NameText.Visibility = Visibility.Hidden;

            Mismatch.Text = ParamsDatabaseConfig.HiddenString(140);
            Fillet.Text = ParamsDatabaseConfig.HiddenString(140);
            TMax.Text = ParamsDatabaseConfig.HiddenString(140);
            Mass.Text = ParamsDatabaseConfig.HiddenString(140);

            CreateMassButton.Visibility = Visibility.Visible;
            ModifyMassButton.Visibility = Visibility.Hidden;
            RemoveMassButton.Visibility = Visibility.Hidden;

            // Joint choices come from the family of the spec's material, with Steel used when the
            // spec has no material.
            IEnumerable<String> connectionJointTexts;
            if (specController.currentPipingValues.SpecMaterial == null)
            {
                connectionJointTexts = ConnectionHelper.GetConnectionTypeTexts(application, MaterialFamily.Steel, true);
            }
            else
            {
                connectionJointTexts = ConnectionHelper.GetConnectionTypeTexts(application, specController.currentPipingValues.SpecMaterial.GetFamily(), true);
            }

            // The item list is rebuilt on every refresh, which also drops whatever was selected
            // before.
            JointCombo.Items.Clear();
            foreach (String connection in connectionJointTexts)
            {
                JointCombo.Items.Add(connection);
            }

            // Preselects the spec's default joint type. Setting SelectedItem can raise
            // JointCombo_SelectionChanged, which enables or disables the three dependent fields.
            JointCombo.SelectedItem = ConnectionHelper.GetConnectionTypeString(application, specController.currentPipingValues.NodeJointType);

            // Spec defaults are stored in MKS and converted to display strings in the model's
            // units.
            Mismatch.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, specController.currentPipingValues.MKS_NodeMismatch, 20);
            Fillet.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, specController.currentPipingValues.MKS_NodeFilletLength, 20);
            TMax.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, specController.currentPipingValues.MKS_NodeTMax, 20);

            // With nothing selected the page stays in its default add-node state.
            if (selectionController.selectedList.Count == 0)
            {
                return;
            }

            // With two or more objects selected, the message frame is opened to 40, a message is
            // shown, the node frame is hidden and editing is unavailable.
            if (selectionController.selectedList.Count != 1)
            {
                messagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));
                titlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(856));
                MessageFrame.Height = 40;
                NodeFrame.Visibility = Visibility.Hidden;
                return;
            }

            // A single selected object that is not a Node leaves the defaults in place.
            if (!(selectionController.selectedList[0] is Node))
            {                
                return;
            }

            currentNode = (Node)selectionController.selectedList[0];

            // Nodes of a linked model never show the local XZ frame, the lumped-mass panel or the
            // properties panel.
            Boolean isLinkedModel = ModelHelper.getLinkedModelWithSelection(currentNode) != null;

            // Coordinates are floored to three decimals for the description, without unit
            // conversion. For example, 1.23456 gives 1.234, while -1.23456 gives Floor(-1234.56) /
            // 1000 = -1.235, so negative values move away from zero.
            Double x0 = System.Math.Floor(currentNode.Coor.X * 1000.0) / 1000.0;
            Double y0 = System.Math.Floor(currentNode.Coor.Y * 1000.0) / 1000.0;
            Double z0 = System.Math.Floor(currentNode.Coor.Z * 1000.0) / 1000.0;

            titlePage.Description.Text = String.Format(ParamsDatabaseConfig.HiddenString(1008), x0, y0, z0);

            // For a node with elements, the joint list is rebuilt from the material family of the
            // first element; a node without elements keeps the spec-based list.
            if (currentNode.Elements.Count > 0)
            {
                MaterialFamily materialFamily = specController.GetMaterialFamily(currentNode.Elements[0].Material);

                IEnumerable<String> currJointTexts = ConnectionHelper.GetConnectionTypeTexts(application, materialFamily, true);

                JointCombo.Items.Clear();
                foreach (String connection in currJointTexts)
                {
                    JointCombo.Items.Add(connection);
                }
            }

            // Replaces the coordinate labels set in the reset phase with the variant used while a
            // node is selected.
            Coordinates.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(1012));
            TextX.Text = ParamsDatabaseConfig.HiddenString(1016);
            TextY.Text = ParamsDatabaseConfig.HiddenString(1020);
            TextZ.Text = ParamsDatabaseConfig.HiddenString(1024);

            if (selectMode)
            {
                Name.Text = currentNode.Name;
                Name.Visibility = Visibility.Visible;
                NameText.Visibility = Visibility.Visible;
            }

            // The node's own values replace the spec defaults that were written in the reset
            // phase.
            Mismatch.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, currentNode.Mismatch, 20);
            Fillet.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, currentNode.FilletLength, 20);
            TMax.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, currentNode.TMax, 20);
            // Takes effect only when the node's joint string is among the items just added to the
            // combo.
            JointCombo.SelectedItem = ConnectionHelper.GetConnectionTypeString(application, currentNode.JointType);

            // Modify is offered in select mode; Remove is offered only for a node that no element
            // uses.
            if (selectMode)
            {
                ModifyButton.Visibility = Visibility.Visible;
                if (currentNode.Elements.Count == 0)
                {
                    RemoveButton.Visibility = Visibility.Visible;
                }
            }

            if (!isLinkedModel && selectMode)
            {
                LocalXZFrame.Height = localXZFrameHeight;
                LumpPanel.Visibility = Visibility.Visible;
                NodePropertiesPanel.Visibility = Visibility.Visible;
            }

            // When no lumped mass is found, Create stays visible and Mass keeps its reset text.
            currentLumpedMass = ModelHelper.FindLumpMassWithNode(selectionController.model, currentNode);

            if (currentLumpedMass != null)
            {
                Mass.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, currentLumpedMass.Mass, 20);

                CreateMassButton.Visibility = Visibility.Hidden;
                ModifyMassButton.Visibility = Visibility.Visible;
                RemoveMassButton.Visibility = Visibility.Visible;
            }

            // Copy is offered for any single selected node, in either mode.
            CopyButton.Visibility = Visibility.Visible;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void AddNodeButton_Click(Object sender, RoutedEventArgs e)
        {
            Double x = 0.0, y = 0.0, z = 0.0;

            // Adds nothing unless InvokeReponse(920) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(920))
            {
                return;
            }

            // The typed coordinates are converted from the model's length unit to MKS.
            x = selectionController.model.Units.ConvertToMKS(UNIT.Length, X.Text);
            y = selectionController.model.Units.ConvertToMKS(UNIT.Length, Y.Text);
            z = selectionController.model.Units.ConvertToMKS(UNIT.Length, Z.Text);

            // Works on a clone so the overrides below leave the spec's current values unchanged.
            CurrentPipingValues lastvalues = specController.currentPipingValues.Clone();

            // With a node selected, the typed values are offsets from it and the new node takes
            // its joint type and values. For example, a node at (2, 0, 1) with (0.5, 0, 0) typed
            // gives (2.5, 0, 1).
            if (currentNode != null)
            {
                Node referenceNode = (Node)selectionController.selectedList[0];
                x = x + referenceNode.Coor.X;
                y = y + referenceNode.Coor.Y;
                z = z + referenceNode.Coor.Z;
                lastvalues.NodeJointType = referenceNode.JointType;
                lastvalues.MKS_NodeMismatch = referenceNode.Mismatch;
                lastvalues.MKS_NodeFilletLength = referenceNode.FilletLength;
                lastvalues.MKS_NodeTMax = referenceNode.TMax;
            }

            // A name already used in the model rejects the add with a message.
            if (ModelHelper.NodeNameExists(selectionController.model, NewName.Text))
            {
                MessageBox.Show(application.GetTranslated(ParamsDatabaseConfig.HiddenString(1028)));

                return;
            }

            // A node found at the target point with 0.001 as the tolerance also rejects the add,
            // with the same message as a duplicate name.
            if (ModelHelper.FindNode(selectionController.model, x, y, z, 0.001) != null)
            {
                MessageBox.Show(application.GetTranslated(ParamsDatabaseConfig.HiddenString(1028)));

                return;
            }

            AddNodeCommand lastCommand = new AddNodeCommand(commandController.model, x, y, z, NewName.Text, true, lastvalues, -1);

            commandController.AddCommand(lastCommand);

            // The callback gets the final absolute MKS coordinates, not the typed offsets.
            nodeAddedAction(x, y, z, NewName.Text);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void TranslateAll()
        {         
            // Resets the title, description and message texts. Anything SelectionChanged wrote
            // there is replaced until the next refresh.
            titlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(1032));
            titlePage.Description.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(992));
            messagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.HiddenString(316));

            Button.Content = application.GetTranslated(ParamsDatabaseConfig.HiddenString(1036));

            localXZPage.TranslateAll();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void SpecificationChanged()
        {            
            // A full refresh is needed because the defaults and the joint list both come from the
            // spec.
            SelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        public void DrawOverlay(Object aScene)
        {         
            // The nested page draws only while this page is active.
            if (!isPageActive)
            {
                return;
            }
            localXZPage.DrawOverlay(aScene);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void ModifyButton_Click(Object sender, RoutedEventArgs e)
        {             
            Boolean nameOK = true;

            // Does nothing unless InvokeReponse(924) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(924))
            {
                return;
            }

            if (currentNode == null)
            {
                return;
            }

            // The name is checked only when it changed, so keeping the current name never clashes
            // with the node itself.
            if (currentNode.Name != Name.Text)
            {
                nameOK = !ModelHelper.NodeNameExists(selectionController.model, Name.Text);
            }

            if (!nameOK)
            {
                MessageBox.Show(application.GetTranslated(ParamsDatabaseConfig.HiddenString(132)));

                return;
            }

            // The Editor module queues only a rename. Other modules queue a full modification
            // built from the converted field texts and the joint type selected in the combo.
            if (this.module == ObdanixModule.Editor)
            {
                ModifyNodeNameCommand lastNameCommand = new ModifyNodeNameCommand(selectionController.model, currentNode, Name.Text);

                commandController.AddCommand(lastNameCommand);
            }
            else
            {
                Double mismatch = selectionController.model.Units.ConvertToMKS(UNIT.Force, Mismatch.Text);
                Double fillet = selectionController.model.Units.ConvertToMKS(UNIT.Force, Fillet.Text);
                Double tmax = selectionController.model.Units.ConvertToMKS(UNIT.Force, TMax.Text);
                JointType jointType = ConnectionHelper.GetConnectionTypeFromString(application, (String)JointCombo.SelectedItem);

                ModifyNodeCommand lastCommand = new ModifyNodeCommand(selectionController.model, currentNode, Name.Text, mismatch, fillet, tmax, jointType);

                commandController.AddCommand(lastCommand);
            }

            // Clears the selection and tells all plugins, instead of refreshing this page
            // directly.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void CreateMassButton_Click(Object sender, RoutedEventArgs e)
        {
            Double mass;
            AddLumpedMassCommand lastCommand;           

            // A lumped mass can be added only to a selected node.
            if (currentNode == null)
            {
                return;
            }

            // The text is converted from the model's mass unit to MKS before the command is built.
            mass = selectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);

            lastCommand = new AddLumpedMassCommand(selectionController.model, currentNode, mass);

            commandController.AddCommand(lastCommand);

            // Runs SelectionChanged again so the page looks up the lumped mass anew and swaps
            // Create for Modify and Remove when one is found.
            SelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void ModifyMassButton_Click(Object sender, RoutedEventArgs e)
        {                  
            Double mass;
            ModifyLumpedMassCommand lastCommand;

            // Acts only when SelectionChanged found a lumped mass on the current node.
            if (currentLumpedMass == null)
            {
                return;
            }

            mass = selectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);

            lastCommand = new ModifyLumpedMassCommand(selectionController.model, currentLumpedMass, mass);

            commandController.AddCommand(lastCommand);

            // Like ModifyButton_Click, this ends by clearing the selection and notifying plugins.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void RemoveMassButton_Click(Object sender, RoutedEventArgs e)
        {        
            RemoveLumpedMassCommand lastCommand;

            if (currentLumpedMass == null)
            {
                return;
            }

            lastCommand = new RemoveLumpedMassCommand(selectionController.model, currentLumpedMass);

            commandController.AddCommand(lastCommand);

            // Refreshes so the mass buttons and Mass text return to their reset state when the
            // mass is no longer found.
            SelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void RemoveButton_Click(Object sender, RoutedEventArgs e)
        {       
            RemoveEmptyNodeCommand lastCommand;

            if (currentNode == null)
            {
                return;
            }

            // The command takes a list; here it holds just the current node, which has no elements
            // since Remove is shown only then.
            lastCommand = new RemoveEmptyNodeCommand(selectionController.model, new List<Node>() { currentNode });
           
            commandController.AddCommand(lastCommand);

            // Plugins are notified of the cleared selection before this page rebuilds itself.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();

            SelectionChanged();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void JointCombo_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {       
            MaterialFamily materialFamily = MaterialFamily.NONSPECIFIE;

            // Leaves the fields as they are when InvokeReponse(928) returns true.
            if (ParamsDatabaseConfig.InvokeReponse(928))
            {
                return;
            }

            // Resolves the material family the same way SelectionChanged does: from the spec
            // material, else Steel, then from the current node's first element when it has one.
            if (specController.currentPipingValues.SpecMaterial != null)
            {
                materialFamily = specController.currentPipingValues.SpecMaterial.GetFamily();
            }
            else
            {
                materialFamily = MaterialFamily.Steel;
            }

            if (currentNode != null && currentNode.Elements.Count > 0)
            {
                materialFamily = specController.GetMaterialFamily(currentNode.Elements[0].Material);
            }

            JointType jointType = ConnectionHelper.GetConnectionTypeFromString(application, (String)JointCombo.SelectedItem);

            // Each field is enabled only when ConnectionHelper allows it for this joint type and
            // material family.
            Mismatch.IsEnabled = ConnectionHelper.IsMismatchEnabled(jointType, materialFamily);
            Fillet.IsEnabled = ConnectionHelper.IsFilletEnabled(jointType, materialFamily);
            TMax.IsEnabled = ConnectionHelper.IsTMaxEnabled(jointType, materialFamily);

            // A disabled field gets the reset text, so ModifyButton_Click does not apply a stale
            // value for a joint type that has no use for it.
            if (!Mismatch.IsEnabled)
            {
                Mismatch.Text = ParamsDatabaseConfig.HiddenString(140);
            }

            if (Fillet.IsEnabled == false)
            {
                Fillet.Text = ParamsDatabaseConfig.HiddenString(140);
            }

            if (TMax.IsEnabled == false)
            {
                TMax.Text = ParamsDatabaseConfig.HiddenString(140);
            }

        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1031:Do not catch general exception types", Justification = "Unhandled exception: Contact developer")]
        private void CopyButton_Click(Object sender, RoutedEventArgs e)
        {
            // Stores the node's raw coordinates as the draw controller's copyPoint; does nothing
            // when the draw controller or the node is missing.
            if (drawController != null)
            {
                if (currentNode != null)
                {
                    drawController.copyPoint = new Point3D(currentNode.Coor.X, currentNode.Coor.Y, currentNode.Coor.Z);
                }
            }

        }

    }
}
