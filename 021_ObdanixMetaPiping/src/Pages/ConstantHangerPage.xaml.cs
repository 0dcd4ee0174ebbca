/*
 * Runs a WPF page that creates, modifies or removes a constant hanger restraint on the current
 * selection. The host builds the page with a command controller and a local coordinate callback.
 * It then injects the application and the selection and layer controllers through setters, before
 * InitializeRestraintFromSelection fills the fields from the first selected item. Each button
 * handler reads the fields, turns them into a command for the command controller, clears the
 * selection, notifies plugins and finalizes the embedded coordinate page. Force is typed in
 * display units but passed to commands in MKS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.MetaPiping.Layers;
using Configurations = Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for ConstantHangerPage.xaml
    /// </summary>
    public partial class ConstantHangerPage : Page
    {
        // Services
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        /// <summary>
        /// Supplies the model, its units and selectedList; it stays null until
        /// SetSelectionController runs, and InitializeRestraintFromSelection returns early while it
        /// is null.
        /// </summary>
        private SelectionController m_SelectionController;
        /// <summary>
        /// Read only for CurrentLayer when a create or modify command is built, so
        /// SetLayerController must run before either of those buttons is clicked.
        /// </summary>
        private LayerController m_LayerController;
        // Visual
        private LocalCoordinatePage m_LocalCoordinatePage;
        /// <summary>
        /// Handed in by InitializeRestraintFromSelection rather than the constructor; while it is
        /// null the create and modify handlers use an empty label.
        /// </summary>
        private LabelPage m_LabelPage;
        public ConstantHangerPage(CommandController aCommandController, Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            m_CommandController = aCommandController;
            // InitializeComponent creates LOFrame and the other named controls, so it must run
            // before the coordinate subpage is built and navigated to.
            InitializeComponent();
            m_LocalCoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(m_LocalCoordinatePage);
        }
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            // The coordinate subpage gets the same application so it can translate its own text.
            m_LocalCoordinatePage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            // The selection controller is shared with the coordinate subpage, which uses it when
            // it is initialized and finalized.
            m_LocalCoordinatePage.SetSelectionController(aSelectionController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        /// <summary>
        /// Needs SetApplication to have been called first, since it reads translated text through
        /// m_Application.
        /// </summary>
        public void TranslateAll()
        {
            // The coordinate subpage is translated first, then this page's title, field captions
            // and button captions.
            m_LocalCoordinatePage.TranslateAll();

            Title.Text = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1120));
            ForceText.Text = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1124));
            LevelText.Text = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1084));

            CreateRestraint.Content = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1036));
            ModifyRestraint.Content = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1088));
            RemoveRestraint.Content = m_Application.GetTranslated(Configurations.ParamsDatabaseConfig.HiddenString(1092));
        }

        /// <summary>
        /// Fills the form from selectedList[0] only, indexing it without a count check, so the
        /// selection must not be empty; the remaining items affect only the commands the buttons
        /// build later.
        /// </summary>
        public void InitializeRestraintFromSelection(LabelPage aLabelPage)
        {
            if (m_SelectionController == null)
            {
                return;
            }

            // Both subpages are reset before any field is filled, so stale coordinate or label
            // values do not carry over from a previous selection.
            m_LocalCoordinatePage.InitializePage(false);
            m_LabelPage = aLabelPage;
            m_LabelPage.InitializePage();

            DX.SetValue(ToolTipService.ShowOnDisabledProperty, true); // To enable tooltips on disabled textboxes
            DY.SetValue(ToolTipService.ShowOnDisabledProperty, true); // To enable tooltips on disabled textboxes
            DZ.SetValue(ToolTipService.ShowOnDisabledProperty, true); // To enable tooltips on disabled textboxes
            FO.SetValue(ToolTipService.ShowOnDisabledProperty, true); // To enable tooltips on disabled textboxes
            // The tooltip shows the model's force unit label, which is the unit FO is read and
            // written in.
            FO.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Force);

            // When the helper returns index 6, the first item is cast to SpringHanger and its
            // direction, level, force and label fill the form; modify and remove are offered
            // instead of create.
            if (ModelHelper.GetRestraintTypeIndex(m_SelectionController.selectedList[0]) == 6)
            {
                SpringHanger spring = (SpringHanger)m_SelectionController.selectedList[0];
                DX.Text = spring.Direction.X.ToString();
                DY.Text = spring.Direction.Y.ToString();
                DZ.Text = spring.Direction.Z.ToString();
                SP.Text = Configurations.ParamsDatabaseConfig.HiddenString(140);
                Level.Text = spring.Level;
                // The stored force is in MKS and is shown in display units; CreateRestraint_Click
                // and ModifyRestraint_Click convert it back with the same UNIT.Force.
                FO.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Force, spring.Force, 20);
                m_LabelPage.SetLabel(spring.Label);
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
            }
            else
            {
                // Any other item gets preset strings from the configuration, and SP and Level are
                // emptied.
                DX.Text = Configurations.ParamsDatabaseConfig.HiddenString(312);
                DY.Text = Configurations.ParamsDatabaseConfig.HiddenString(140);
                DZ.Text = Configurations.ParamsDatabaseConfig.HiddenString(140);
                SP.Text = "";
                Level.Text = "";
                FO.Text = Configurations.ParamsDatabaseConfig.HiddenString(140);
                // A restraint of another type still gets modify and remove, so it can be turned
                // into a constant hanger; a non-restraint item gets only create.
                if (m_SelectionController.selectedList[0] is Restraint)
                {
                    CreateRestraint.Visibility = Visibility.Hidden;
                    ModifyRestraint.Visibility = Visibility.Visible;
                    RemoveRestraint.Visibility = Visibility.Visible;
                }
                else
                {
                    CreateRestraint.Visibility = Visibility.Visible;
                    ModifyRestraint.Visibility = Visibility.Hidden;
                    RemoveRestraint.Visibility = Visibility.Hidden;
                }
            }
        }

        private void CreateRestraint_Click(object sender, RoutedEventArgs e)
        {
            // Text that does not parse counts as 0, so a blank direction component becomes zero
            // rather than an error.
            double directionX = double.TryParse(DX.Text, out double dx) ? dx : 0;
            double directionY = double.TryParse(DY.Text, out double dy) ? dy : 0;
            double directionZ = double.TryParse(DZ.Text, out double dz) ? dz : 0;
            // A zero vector gives no direction: the user gets a message and no command is built.
            if (directionX == 0 && directionY == 0 && directionZ == 0)
            {
                MessageBox.Show(Configurations.ParamsDatabaseConfig.HiddenString(1128));
                return;
            }
            double force = double.TryParse(FO.Text, out double fo) ? fo : 0;
            // Creation always passes zero movement; SP is read only when modifying.
            double movement = 0;
            // The force is typed in display units and converted to MKS before it reaches the
            // command; the page shows it again with ConvertFromMKSToString, so both directions
            // must use UNIT.Force.
            force = m_SelectionController.model.Units.ConvertToMKS(UNIT.Force, force);
            string label = m_LabelPage != null ? m_LabelPage.GetLabel() : "";
            // Every selected item is cast to Node, so this path expects a selection made only of
            // nodes; the same node list picks the attached elements.
            var command = new CreateConstantHangerCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Node>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElements(m_SelectionController.selectedList.Cast<Node>().ToList()), Level.Text, directionX, directionY, directionZ, movement, force, default(PinnedCase), m_LayerController.CurrentLayer, label);
            m_CommandController.AddCommand(command);
            // After the command is queued, the selection is cleared, plugins are notified and the
            // selection type is refreshed. The subpage is then finalized, so the page keeps no
            // reference to the old selection.
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }
        private void ModifyRestraint_Click(object sender, RoutedEventArgs e)
        {
            double directionX = double.TryParse(DX.Text, out double dx) ? dx : 0;
            double directionY = double.TryParse(DY.Text, out double dy) ? dy : 0;
            double directionZ = double.TryParse(DZ.Text, out double dz) ? dz : 0;
            if (directionX == 0 && directionY == 0 && directionZ == 0)
            {
                MessageBox.Show(Configurations.ParamsDatabaseConfig.HiddenString(1128));
                return;
            }
            // Movement is taken from SP as entered, with no unit conversion, unlike force.
            double movement = double.TryParse(SP.Text, out double sp) ? sp : 0;
            double force = double.TryParse(FO.Text, out double fo) ? fo : 0;
            force = m_SelectionController.model.Units.ConvertToMKS(UNIT.Force, force);

            string label = m_LabelPage != null ? m_LabelPage.GetLabel() : "";

            // The node of each selected restraint is collected, skipping other items, so attached
            // elements are found by node. The command itself receives the whole selection cast to
            // Restraint.
            var restraints = new List<Node>();
            foreach (object item in m_SelectionController.selectedList)
            {
                Restraint restraint = item as Restraint;
                if (restraint == null)
                    continue;
                restraints.Add(restraint.Node);
            }
            var command = new ModifyRestraintsToConstantHangerCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElements(restraints), Level.Text, directionX, directionY, directionZ, movement, force, default(PinnedCase), m_LayerController.CurrentLayer, label);
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }
        private void RemoveRestraint_Click(object sender, RoutedEventArgs e)
        {
            // Removal reads no fields and builds no label. Unlike the other two handlers, it does
            // not call RefreshSelectionType after clearing the selection.
            var command = new RemoveRestraintCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList());
            m_CommandController.AddCommand(command);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_LocalCoordinatePage.FinalizePage();
        }

        public void SetDefaultValues(ConstantSpringHangerModel aDefaultItem)
        {
            // Only the movement field is reset here; all other fields keep their current text.
            SP.Text = "";
        }
    }
}
