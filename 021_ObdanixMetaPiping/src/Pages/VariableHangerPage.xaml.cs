/*
 * Drives a WPF page that creates, modifies or removes variable spring hangers on the current
 * selection. The host builds it with a command controller and a local-coordinate callback, then
 * calls SetApplication, SetSelectionController and SetLayerController, because translation,
 * loading and the button handlers use those objects. InitializeRestraintFromSelection fills the
 * direction, stiffness, force and level fields from the first selected item and picks which action
 * buttons show. Each handler parses the fields, converts values to MKS units where needed and
 * queues a command on the command controller, then clears the selection and lets the embedded
 * LocalCoordinatePage finish.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    public partial class VariableHangerPage : Page
    {
        /// <summary>
        /// Null until SetApplication runs; TranslateAll reads it to translate every caption, so
        /// translating earlier would throw.
        /// </summary>
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        private SelectionController m_SelectionController;
        /// <summary>
        /// Null until SetLayerController runs; the create and modify handlers pass its CurrentLayer
        /// into the command they build.
        /// </summary>
        private LayerController m_LayerController;

        /// <summary>
        /// Child page shown inside LOFrame; it supplies the chosen coordinate system and attached
        /// elements to each command.
        /// </summary>
        private LocalCoordinatePage m_CoordinatePage;
        /// <summary>
        /// Only set by InitializeRestraintFromSelection; while still null, the handlers use an
        /// empty label instead.
        /// </summary>
        private LabelPage m_LabelPage;

        public VariableHangerPage(CommandController aCommandController,
                                  Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            // Runs before InitializeComponent and before any child page is built, so the
            // configuration is ready before the page uses it.
            ValDatabaseConfig.EnsureInitialized();
            m_CommandController = aCommandController;

            InitializeComponent();
            // The callback is not used here; it is handed to the coordinate page, which is then
            // shown in LOFrame.
            m_CoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(m_CoordinatePage);
        }

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            // Passed on so the coordinate page gets the same application object as this page.
            m_CoordinatePage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_CoordinatePage.SetSelectionController(aSelectionController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        public void TranslateAll()
        {
            // Depending on this check's result, the page may keep its current captions and skip
            // translating both itself and the coordinate page.
            if (ParamsDatabaseConfig.InvokeReponse(1228))
                return;
            m_CoordinatePage.TranslateAll();
            // Each caption is a string from ParamsDatabaseConfig run through the application's
            // GetTranslated.
            Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1352));
            ForceText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1124));
            LevelText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1084));
            CreateRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1036));
            ModifyRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1088));
            RemoveRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1092));
        }

        public void InitializeRestraintFromSelection(LabelPage aLabelPage)
        {
            SpringHanger springHanger;
            // Unlike TranslateAll, this method stops when the check returns false.
            if (!ParamsDatabaseConfig.InvokeReponse(1232))
                return;
            // With no selection controller set yet, the form is left as it was.
            if (m_SelectionController == null)
                return;
            m_CoordinatePage.InitializePage(false);
            m_LabelPage = aLabelPage;
            m_LabelPage.InitializePage();
            // Lets the direction, force and stiffness tooltips show even while those boxes are
            // disabled.
            DX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            DY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            DZ.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            FO.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            // The force and stiffness tooltips show the model's current unit labels, so users know
            // which units to type.
            FO.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Force);
            SP.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            SP.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            // Only the first selected item is checked, so the selection must hold at least one
            // item. A type index of 5 is read as a SpringHanger, and its stored values fill the
            // form.
            if (ModelHelper.GetRestraintTypeIndex(m_SelectionController.selectedList[0]) == 5)
            {
                springHanger = (SpringHanger)m_SelectionController.selectedList[0];
                DX.Text = springHanger.Direction.X.ToString();
                DY.Text = springHanger.Direction.Y.ToString();
                DZ.Text = springHanger.Direction.Z.ToString();
                // Stiffness is stored in MKS and turned back into display units by the model
                // before it is shown.
                SP.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1356),
                    springHanger.Stiffness);
                FO.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Force, springHanger.Force, 20, false);
                Level.Text = springHanger.Level;
                m_LabelPage.SetLabel(springHanger.Label);
                // When the selection is already a hanger, only Modify and Remove are offered.
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
            }
            else
            {
                // For anything other than a hanger, the direction and force boxes get preset
                // strings, and stiffness and level are cleared.
                DX.Text = ParamsDatabaseConfig.HiddenString(312);
                DY.Text = ParamsDatabaseConfig.HiddenString(140);
                DZ.Text = ParamsDatabaseConfig.HiddenString(140);
                SP.Text = "";
                Level.Text = "";
                FO.Text = ParamsDatabaseConfig.HiddenString(140);
                // Any other restraint can be turned into a hanger, so Modify and Remove show. A
                // plain selection only offers Create.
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
            if (!ParamsDatabaseConfig.InvokeReponse(1236))
                return;
            double dx;
            // Text that does not parse counts as 0. For example, DX "abc", DY "" and DZ "0" all
            // become 0.
            if (!double.TryParse(DX.Text, out dx))
                dx = 0.0;
            double dy;
            if (!double.TryParse(DY.Text, out dy))
                dy = 0.0;
            double dz;
            if (!double.TryParse(DZ.Text, out dz))
                dz = 0.0;
            // That all-zero case ends at the message box, so no command is built when the
            // direction is a zero vector.
            if (dx == 0.0 &&
                dy == 0.0 &&
                dz == 0.0)
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(1128));
            }
            else
            {
                double force;
                if (!double.TryParse(FO.Text, out force))
                    force = 0.0;
                // Stiffness text goes to the model's converter as it was typed. Force is parsed
                // first (0 if the text is invalid) and then converted to MKS.
                double stiffness = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1356), SP.Text);
                force = m_SelectionController.model.Units.ConvertToMKS(UNIT.Force, force);
                string label;
                if (m_LabelPage == null)
                    label = "";
                else
                    label = m_LabelPage.GetLabel();
                // Every selected item is cast to Node, so a selection holding anything else throws
                // here. The same node list also goes to the coordinate page to resolve attached
                // elements.
                CreateVariableHangerCommand lCommand =
                    new CreateVariableHangerCommand(m_SelectionController.model,
                                             m_SelectionController.selectedList.Cast<Node>().ToList(),
                                             m_CoordinatePage.GetSelectedCoordinateSystem(),
                                             m_CoordinatePage.GetSelectedAttachedElements(m_SelectionController.selectedList.Cast<Node>().ToList()),
                                             Level.Text, dx, dy, dz, stiffness, force,
                                             PinnedCase.Design, m_LayerController.CurrentLayer, label);
                // After the command is queued, the selection is cleared and plugins are notified.
                // The selection type is then refreshed from the now-empty selection, and the
                // coordinate page is reset.
                m_CommandController.AddCommand(lCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                m_SelectionController.RefreshSelectionType();
                m_CoordinatePage.FinalizePage();
            }
        }

        private void ModifyRestraint_Click(object sender, RoutedEventArgs e)
        {
            // Which result makes this handler return early is the reverse of the create handler's
            // check.
            if (ParamsDatabaseConfig.InvokeReponse(1240))
                return;
            double tx;
            if (!double.TryParse(DX.Text, out tx))
                tx = 0.0;
            double ty;
            if (!double.TryParse(DY.Text, out ty))
                ty = 0.0;
            double tz;
            if (!double.TryParse(DZ.Text, out tz))
                tz = 0.0;
            // Same zero-direction rule as Create: a vector of (0, 0, 0) only shows a message.
            if (tx == 0.0 &&
                ty == 0.0 &&
                tz == 0.0)
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(1128));
            }
            else
            {
                double force;
                if (!double.TryParse(FO.Text, out force))
                    force = 0.0;
                double stiffness = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1356), SP.Text);
                force = m_SelectionController.model.Units.ConvertToMKS(UNIT.Force, force);
                string label;
                if (m_LabelPage == null)
                    label = "";
                else
                    label = m_LabelPage.GetLabel();
                // Attached elements are worked out from the nodes that the selected restraints sit
                // on, not from the selection itself. Items that are not restraints add no node.
                List<Node> lAttachedElements = new List<Node>();
                foreach (object selected in m_SelectionController.selectedList)
                {
                    if (selected is Restraint)
                    {
                        Restraint restraint = (Restraint)selected;
                        lAttachedElements.Add(restraint.Node);
                    }
                }
                // The whole selection is cast to Restraint here, so every selected item must be
                // one.
                ModifyRestraintsToVariableHangerCommand lCommand =
                    new ModifyRestraintsToVariableHangerCommand(m_SelectionController.model,
                                                         m_SelectionController.selectedList.Cast<Restraint>().ToList(),
                                                         m_CoordinatePage.GetSelectedCoordinateSystem(),
                                                         m_CoordinatePage.GetSelectedAttachedElements(lAttachedElements),
                                                         Level.Text, tx, ty, tz,
                                                         stiffness, force, PinnedCase.Design,
                                                         m_LayerController.CurrentLayer, label);
                m_CommandController.AddCommand(lCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                m_SelectionController.RefreshSelectionType();
                m_CoordinatePage.FinalizePage();
            }
        }

        private void RemoveRestraint_Click(object sender, RoutedEventArgs e)
        {
            // No field is read; the command only needs the model and the selected items cast to
            // Restraint.
            RemoveRestraintCommand lCommand =
                new RemoveRestraintCommand(m_SelectionController.model,
                                    m_SelectionController.selectedList.Cast<Restraint>().ToList());
            m_CommandController.AddCommand(lCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            // Unlike Create and Modify, this path does not call RefreshSelectionType after
            // unselecting.
            m_CoordinatePage.FinalizePage();
        }

        public void SetDefaultValues(VariableSpringHangerModel aDefaultItem)
        {
            // Only stiffness gets a default. It is written with the default ToString formatting
            // and no unit conversion.
            SP.Text = aDefaultItem.Stiffness.ToString();
        }
    }
}
