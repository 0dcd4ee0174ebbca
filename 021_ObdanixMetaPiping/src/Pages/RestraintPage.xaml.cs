/*
 * Backs a WPF page for creating, modifying and removing linear and non-linear restraints on the
 * current selection. The constructor embeds a LocalCoordinatePage. SetApplication,
 * SetSelectionController and SetLayerController supply the shared controllers that later calls
 * dereference. InitializeRestraintFromSelection fills the fields from the first selected item,
 * sets the nonLinearRestraint mode and chooses which buttons are visible. The three button
 * handlers read the text boxes, convert values to MKS units and build a command for the command
 * controller. After a command is queued they clear the selection and finalize the coordinate page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.MetaPiping.Layers;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for RestraintPage.xaml
    /// </summary>
    public partial class RestraintPage : Page
    {
        /// <summary>
        /// Set by SetApplication and read by TranslateAll, so it must be assigned before any
        /// translation call.
        /// </summary>
        private IObdanixApplication app;
        private CommandController commandController;
        /// <summary>
        /// Stays null until SetSelectionController runs; InitializeRestraintFromSelection checks
        /// for that, but the button handlers dereference it directly.
        /// </summary>
        private SelectionController selectionController;
        /// <summary>
        /// Supplies CurrentLayer to every create and modify command.
        /// </summary>
        private LayerController layerController;
        private LocalCoordinatePage localCoordinatePage;
        /// <summary>
        /// Assigned by InitializeRestraintFromSelection; the handlers fall back to an empty label
        /// while it is null.
        /// </summary>
        private LabelPage labelPage;

        /// <summary>
        /// Set only by InitializeRestraintFromSelection, and it decides both whether the non-linear
        /// panel is shown and which command type the create and modify handlers build.
        /// </summary>
        private bool nonLinearRestraint;
        /// <summary>
        /// Holds the panel's designed height so the panel can be collapsed to 0 and later restored
        /// to its original size.
        /// </summary>
        private double nonLinearPanelHeight;
        /*
            *  Constructor 
        */
        public RestraintPage(CommandController aCommandController, Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            commandController = aCommandController;
           
            // Must run before the child page is navigated to and before NonLinearPanel is read,
            // because those XAML elements are created here.
            InitializeComponent();

            localCoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(localCoordinatePage);

            // Captured once, right after InitializeComponent, while the panel still has its XAML
            // height and has not yet been collapsed.
            nonLinearPanelHeight = NonLinearPanel.Height;
        }

        /*
            *  Set Application 
        */
        public void SetApplication(IObdanixApplication application) 
        {
            app = application;
            // The embedded coordinate page needs the same application, so it is passed on here.
            localCoordinatePage.SetApplication(application);
        }

        /*
            *  Set Selection Controller 
        */
        public void SetSelectionController(SelectionController aSelectionController)
        {
            selectionController = aSelectionController;
            // The coordinate page also needs the selection controller, and it is passed on here.
            localCoordinatePage.SetSelectionController(aSelectionController);
        }

        /*
            *  Set Layer Controller
        */
        public void SetLayerController(LayerController aLayerController) 
        {
            layerController = aLayerController;
            
        }
        
        /*
            *  Set Title of Control Panel, Labels
        */
        public void TranslateAll() 
        {
            localCoordinatePage.TranslateAll();
            // Each visible caption is looked up by its English text as the key.
            Title.Text = app.GetTranslated("Restraints");
            LevelText.Text = app.GetTranslated("Level");
            CreateRestraint.Content = app.GetTranslated("Create Restraint");
            ModifyRestraint.Content = app.GetTranslated("Modify Restraint");
            RemoveRestraint.Content = app.GetTranslated("Remove Selection");
        }

        /*
            *  Initialize Restraint page for selected restraint or restraint candidate
        */
        public void InitializeRestraintFromSelection(bool aNonLinearRestraint, LabelPage aLabelPage)
        {
            // Without a selection controller there is no model or selection to read, so the page
            // is left as it is.
            if (selectionController == null)
            {
                return;
            }

            nonLinearRestraint = aNonLinearRestraint;

            localCoordinatePage.InitializePage(false);

            labelPage = aLabelPage;
            labelPage.InitializePage();

            // ShowOnDisabled keeps the unit tooltips set below visible even when a style disables
            // these inputs.
            DX.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            DY.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            DZ.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            SP.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            GappTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            K1pTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            FLpTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            K2pTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            K1mTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            FLmTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            K2mTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.
            GapmTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true); // Prevent the style setting IsEnabled = False doesn't show tooltip.

            // Each input's tooltip is the unit label of the quantity it holds, taken from the
            // model's unit settings; the direction boxes and MuTextBox get no unit tooltip.
            K2mTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            K2pTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            SP.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            GapmTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            K1mTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            FLmTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);
            GappTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            K1pTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            FLpTextBox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);

            // Setting Height to 0 collapses the non-linear inputs, and restoring the saved height
            // shows them again.
            if (!aNonLinearRestraint)
            {
                NonLinearPanel.Height = 0;
            }
            else
            {
                NonLinearPanel.Height = nonLinearPanelHeight;
            }

            // Only selectedList[0] is read, so the list must not be empty, and with a multiple
            // selection the fields show the first item's values.
            var restraintTypeIndex = ModelHelper.GetRestraintTypeIndex(selectionController.selectedList[0]);
            if (restraintTypeIndex == 3)
            {
                // In this branch the item is read as a LinearRestraint, and its stiffness is read
                // through an AxialRestraint cast.
                var restraint = selectionController.selectedList[0] as LinearRestraint;
                DX.Text = restraint.Direction.X.ToString();
                DY.Text = restraint.Direction.Y.ToString();
                DZ.Text = restraint.Direction.Z.ToString();
                // Stored stiffness is in MKS and is converted to the display unit using the
                // "kgf/mm" argument; the handlers use the same argument for the reverse
                // conversion.
                SP.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", (restraint as AxialRestraint).Stiffness);
                Level.Text = restraint.Level;
                labelPage.SetLabel(restraint.Label);
                CreateRestraint.Visibility = System.Windows.Visibility.Hidden;
                ModifyRestraint.Visibility = System.Windows.Visibility.Visible;
                RemoveRestraint.Visibility = System.Windows.Visibility.Visible;
            }
            else if (restraintTypeIndex == 7)
            {
                // In this branch the same fields are filled, plus the gap, stiffness and force
                // limit of each side and the friction value.
                var restraint = selectionController.selectedList[0] as NonLinearRestraint;
                DX.Text = restraint.Direction.X.ToString();
                DY.Text = restraint.Direction.Y.ToString();
                DZ.Text = restraint.Direction.Z.ToString();
                SP.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", restraint.Stiffness);
                Level.Text = restraint.Level;
                labelPage.SetLabel(restraint.Label);
                // Gaps and force limits are converted to strings through the model's Units, while
                // the K values go through ConvertTrStiffnessFromMKS like SP.
                GapmTextBox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, restraint.Gapm, 20, false);
                K1mTextBox.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", restraint.K1m);
                K2mTextBox.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", restraint.K2m);
                FLmTextBox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, restraint.FLm, 20, false);
                GappTextBox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, restraint.Gapp, 20, false);
                K1pTextBox.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", restraint.K1p);
                K2pTextBox.Text = selectionController.model.ConvertTrStiffnessFromMKS("kgf/mm", restraint.K2p);
                FLpTextBox.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Force, restraint.FLp, 20, false);
                // Mu is shown as a raw number with no unit conversion.
                MuTextBox.Text = restraint.Mu.ToString();
                CreateRestraint.Visibility = System.Windows.Visibility.Hidden;
                ModifyRestraint.Visibility = System.Windows.Visibility.Visible;
                RemoveRestraint.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // For any other type index the common fields are cleared, and the buttons depend
                // only on whether the item is already a restraint.
                DX.Text = "";
                DY.Text = "";
                DZ.Text = "";
                SP.Text = "";
                Level.Text = "";
                // An existing restraint gets Modify and Remove; anything else, such as a node,
                // gets only Create.
                if (selectionController.selectedList[0] is Restraint || selectionController.selectedList[0] is NonLinearRestraint)
                {
                    CreateRestraint.Visibility = System.Windows.Visibility.Hidden;
                    ModifyRestraint.Visibility = System.Windows.Visibility.Visible;
                    RemoveRestraint.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    CreateRestraint.Visibility = System.Windows.Visibility.Visible;
                    ModifyRestraint.Visibility = System.Windows.Visibility.Hidden;
                    RemoveRestraint.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /*
            *  Enable Pool for restraints to add new restraints
        */
        private void EnablePool(object sender, System.Windows.RoutedEventArgs e)
        {
            // Double.TryParse leaves 0 when parsing fails, so blank or unreadable direction boxes
            // count as zero.
            double dx, dy, dz, sp;
            string label;
            Double.TryParse(DX.Text, out dx);
            Double.TryParse(DY.Text, out dy);
            Double.TryParse(DZ.Text, out dz);

            // A zero direction vector is rejected. For example, DX "abc", DY "" and DZ "0" all
            // read as 0, so the message appears and no command is built.
            if (dx == 0 && dy == 0 && dz == 0)
            {
                System.Windows.MessageBox.Show("Please set properly restraint direction");
                return;
            }

            // SP text is converted from the display unit back to MKS with the same "kgf/mm"
            // argument used when it was filled in.
            sp = selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", SP.Text);

            if (labelPage != null)
            {
                label = labelPage.GetLabel();
            }
            else
            {
                label = "";
            }

            BaseCommand command = null;

            // Create New Restraint
            if (!nonLinearRestraint)
            {
                // Every selected item is cast to Node, so the create path expects a selection made
                // only of nodes; Cast throws InvalidCastException on any other item.
                command = new CreateRestraintCommand(
                    selectionController.model, selectionController.selectedList.Cast<Node>().ToList(),
                    localCoordinatePage.GetSelectedCoordinateSystem(),
                    localCoordinatePage.GetSelectedAttachedElements(selectionController.selectedList.Cast<Node>().ToList()),
                    Level.Text,
                    dx, dy, dz, sp,
                    layerController.CurrentLayer, label);
            }
            else
            {
                // Blank K boxes are mapped to 0 before conversion, while gap and force texts are
                // passed straight to ConvertToMKS.
                var gapm = selectionController.model.Units.ConvertToMKS(UNIT.Length, GapmTextBox.Text);
                var K1m = K1mTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K1mTextBox.Text); ;
                var FLm = selectionController.model.Units.ConvertToMKS(UNIT.Force, FLmTextBox.Text);
                var gapp = selectionController.model.Units.ConvertToMKS(UNIT.Length, GappTextBox.Text);
                var K2m = K2mTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K2mTextBox.Text); ;
                var K1p = K1pTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K1pTextBox.Text); ;
                var FLp = selectionController.model.Units.ConvertToMKS(UNIT.Force, FLpTextBox.Text);
                var K2p = K2pTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K2pTextBox.Text); ;
                double mu;
                Double.TryParse(MuTextBox.Text, out mu);

                // At least one of K1p and K1m must be non-zero. For example, K1p blank and K1m "5"
                // passes, but both blank leave command null, so the message shows and nothing is
                // queued.
                if (K1p != 0 || K1m != 0)
                {
                    command = new CreateNonLinearRestraintCommand(
                        selectionController.model, selectionController.selectedList.Cast<Node>().ToList(),
                        localCoordinatePage.GetSelectedCoordinateSystem(),
                        localCoordinatePage.GetSelectedAttachedElements(selectionController.selectedList.Cast<Node>().ToList()),
                        Level.Text,
                        dx, dy, dz, sp,
                        gapm, K1m, K2m, FLm, gapp, K1p, K2p, FLp, mu,
                        layerController.CurrentLayer, label);
                }
                else
                {
                    System.Windows.MessageBox.Show("Axial stiffness cannot be zero.");
                }
            }

            // These steps run only when a command was built: the command is queued, then the
            // selection is cleared, plugins are notified, the selection type is refreshed and the
            // coordinate page is finalized.
            if (command != null)
            {
                commandController.AddCommand(command);
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
                selectionController.RefreshSelectionType();
                localCoordinatePage.FinalizePage();
            }
        }

        /*
            *  Restart Pool of modifying selected restraints
        */
        private void RestartPool(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads and checks the same inputs as EnablePool, but builds modify commands for the
            // selected restraints instead of create commands.
            double dx, dy, dz, sp;
            string label;
            double gapm, K1m, FLm, gapp, K2m, K1p, FLp, K2p, mu;

            Double.TryParse(DX.Text, out dx);
            Double.TryParse(DY.Text, out dy);
            Double.TryParse(DZ.Text, out dz);
            if (dx == 0 && dy == 0 && dz == 0)
            {
                System.Windows.MessageBox.Show("Please set properly restraint direction");
                return;
            }

            sp = selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", SP.Text);

            if (labelPage != null)
            {
                label = labelPage.GetLabel();
            }
            else
            {
                label = "";
            }

            // The attached-element lookup needs nodes, so the node of each selected Restraint is
            // gathered; items that are not a Restraint are left out of this list.
            var restraintNodes = new List<Node>();
            foreach (var item in selectionController.selectedList) 
            {

                var restraint = item as Restraint;
                if (restraint != null)
                {
                    restraintNodes.Add(restraint.Node);
                }                
            }
            
            BaseCommand command = null;
            // The page mode, not the current type of each restraint, decides whether the selection
            // is turned into non-linear restraints or linear ones.
            if (nonLinearRestraint)
            {
                gapm = selectionController.model.Units.ConvertToMKS(UNIT.Length, GapmTextBox.Text);
                K1m = K1mTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K1mTextBox.Text);
                FLm = selectionController.model.Units.ConvertToMKS(UNIT.Force, FLmTextBox.Text);
                gapp = selectionController.model.Units.ConvertToMKS(UNIT.Length, GappTextBox.Text);
                K2m = K2mTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K2mTextBox.Text);
                K1p = K1pTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K1pTextBox.Text);
                FLp = selectionController.model.Units.ConvertToMKS(UNIT.Force, FLpTextBox.Text);
                K2p = K2pTextBox.Text == "" ? 0 : selectionController.model.ConvertTrStiffnessToMKS("kgf/mm", K2pTextBox.Text);
                // Mu falls back to 0 when the text cannot be parsed.
                Double.TryParse(MuTextBox.Text, out mu);

                // The same rule as in EnablePool applies here: at least one of K1p and K1m must be
                // non-zero, or only the message is shown.
                if (K1p != 0 || K1m != 0)
                {
                    command = new ModifyRestraintToNonLinearRestraintCommand(
                    selectionController.model, selectionController.selectedList.Cast<Restraint>().ToList(),
                    localCoordinatePage.GetSelectedCoordinateSystem(),
                    localCoordinatePage.GetSelectedAttachedElements(restraintNodes),
                    Level.Text,
                    dx, dy, dz, sp,
                    gapm, K1m, K2m, FLm, gapp, K1p, K2p, FLp, mu,
                    layerController.CurrentLayer, label);
                }
                else
                {
                    System.Windows.MessageBox.Show("Axial stiffness cannot be zero.");
                }
            }
            else
            {
                command = new ModifyRestraintsToRestraintCommand(
                    selectionController.model, selectionController.selectedList.Cast<Restraint>().ToList(),
                    localCoordinatePage.GetSelectedCoordinateSystem(),
                    localCoordinatePage.GetSelectedAttachedElements(restraintNodes),
                    Level.Text,
                    dx, dy, dz, sp,
                    layerController.CurrentLayer, label);
            }

            // As in EnablePool, a rejected stiffness leaves command null, so the selection and the
            // coordinate page are left untouched.
            if (command != null)
            {
                commandController.AddCommand(command);
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
                selectionController.RefreshSelectionType();
                localCoordinatePage.FinalizePage();
            }
        }

        /*
            *  Delete Pool of selected restraints
        */
        private void LogoutPool(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every selected item is cast to Restraint and the whole list is removed by one
            // command.
            var command = new RemoveRestraintCommand(selectionController.model, selectionController.selectedList.Cast<Restraint>().ToList());

            commandController.AddCommand(command);

            // The selection is cleared and plugins are notified after the removal is queued;
            // unlike the create and modify handlers, this one does not refresh the selection type.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();

            localCoordinatePage.FinalizePage();
        }

        /*
            *  Set Default Values to Restraint page, such as Axial Stiffness
        */
        public void SetDefaultValues(TranslationalRestraintModel aDefaultItem)
        {
            // The default stiffness is written with ToString and no unit conversion, unlike the
            // ConvertTrStiffnessFromMKS formatting used when a restraint is loaded.
            SP.Text = aDefaultItem.Stiffness.ToString();
        }
    }
}
