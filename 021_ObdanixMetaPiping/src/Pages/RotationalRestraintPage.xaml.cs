/*
 * Drives a WPF page that creates, modifies or removes rotational restraints on the current
 * selection. After construction, the host must supply the application, selection and layer
 * controllers through the setters. InitializeRestraintFromSelection then fills the fields from the
 * first selected item and shows either the Create button or the Modify and Remove pair. Each
 * button handler parses the RX, RY and RZ text and converts the stiffness text to MKS. It wraps
 * these in a command for the CommandController, then clears the selection and notifies plugins. An
 * embedded LocalCoordinatePage, shown in LOFrame, supplies the coordinate system and attached
 * elements for every command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for RotationalRestraintPage.xaml
    /// </summary>
    public partial class RotationalRestraintPage : Page
    {
        /// <summary>
        /// Set only by SetApplication; TranslateAll dereferences it, so SetApplication must come
        /// first.
        /// </summary>
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        private SelectionController m_SelectionController;
        private LayerController m_LayerController;
        private LocalCoordinatePage m_LocalCoordinatePage;
        /// <summary>
        /// Stays null until InitializeRestraintFromSelection supplies it; the Create and Modify
        /// handlers then fall back to an empty label.
        /// </summary>
        private LabelPage m_LabelPage;

        /// <summary>
        /// Creates the coordinate subpage and navigates LOFrame to it here, so it exists before
        /// SetApplication and SetSelectionController forward their controllers to it.
        /// </summary>
        public RotationalRestraintPage(CommandController aCommandController, Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            m_CommandController = aCommandController;
            // InitializeComponent creates the named controls, including LOFrame, so it must run
            // before the navigation below.
            InitializeComponent();

            m_LocalCoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(m_LocalCoordinatePage);
        }

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_LocalCoordinatePage.SetApplication(application);
        }

        /// <summary>
        /// Also forwards the controller to the subpage, which uses it alongside this page.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_LocalCoordinatePage.SetSelectionController(aSelectionController);           
        }
        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        /// <summary>
        /// Translates the subpage first, then this page's title, level caption and the three button
        /// captions.
        /// </summary>
        public void TranslateAll()
        {
            m_LocalCoordinatePage.TranslateAll();

            Title.Text = m_Application.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1320));
            LevelText.Text = m_Application.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1084));
            CreateRestraint.Content = m_Application.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1036));
            ModifyRestraint.Content = m_Application.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1088));
            RemoveRestraint.Content = m_Application.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1092));
        }

        /// <summary>
        /// Returns early if the configuration check is true or no selection controller is set. It
        /// reads only selectedList[0], so the selection must hold at least one item.
        /// </summary>
        public void InitializeRestraintFromSelection(LabelPage aLabelPage)
        {
            LinearRestraint lRestraint;
            if (Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1196) == true)
                return;
            if (m_SelectionController == null)
                return;

            m_LocalCoordinatePage.InitializePage(false);
            m_LabelPage = aLabelPage;
            m_LabelPage.InitializePage();

            // Lets the tooltips of the four inputs show even when the inputs are disabled; SP's
            // tooltip carries the model's rotation stiffness unit label.
            RX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            RY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            RZ.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            SP.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            SP.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);

            // A type index of 2 means the first item already holds these values, so its direction
            // components, its stiffness converted back from MKS, its level and its label are
            // loaded, and Modify and Remove are shown.
            if (ModelHelper.GetRestraintTypeIndex(m_SelectionController.selectedList[0]) == 2)
            {
                lRestraint = (LinearRestraint)m_SelectionController.selectedList[0];

                RX.Text = lRestraint.Direction.X.ToString();
                RY.Text = lRestraint.Direction.Y.ToString();
                RZ.Text = lRestraint.Direction.Z.ToString();
                SP.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1336), lRestraint.Stiffness);
                Level.Text = lRestraint.Level;
                m_LabelPage.SetLabel(lRestraint.Label);

                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
            }
            else
            {
                // Otherwise the direction fields get default strings and the stiffness and level
                // are cleared. A Restraint of another type still gets Modify and Remove, so it can
                // be converted. Anything else gets only Create, whose handler treats the selection
                // as nodes.
                RX.Text = Conception.Configurations.ParamsDatabaseConfig.HiddenString(312);
                RY.Text = Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
                RZ.Text = Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
                SP.Text = "";
                Level.Text = "";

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
            double lRX;
            double lRY;
            double lRZ;

            if (Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1200) == true)
                return;

            // An unparsable component counts as 0, so RX "abc", RY "1" and an empty RZ give
            // direction (0, 1, 0).
            if (!double.TryParse(RX.Text, out lRX))
            {
                lRX = 0;
            }
            if (!double.TryParse(RY.Text, out lRY))
            {
                lRY = 0;
            }
            if (!double.TryParse(RZ.Text, out lRZ))
            {
                lRZ = 0;
            }
            // An all-zero direction is refused with a message, and no command is built.
            if (lRX == 0 && lRY == 0 && lRZ == 0)
            {
                MessageBox.Show(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1128));
                return;
            }
            // SP holds stiffness in the model's display units; the command receives it in MKS.
            double lStiffness = m_SelectionController.model.ConvertRoStiffnessToMKS(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1336), SP.Text);
            string label;
            if (m_LabelPage != null)
                label = m_LabelPage.GetLabel();
            else
                label = "";
            // Every selected item is cast to Node. The same node list is handed to the subpage so
            // it can pick attached elements, and the restraint goes on the layer that is current
            // at this moment.
            CreateRotationalRestraintCommand lCreateRotationalRestraintCommand =
                new CreateRotationalRestraintCommand(m_SelectionController.model, 
                    (m_SelectionController.selectedList.Cast<Node>()).ToList(),
                    m_LocalCoordinatePage.GetSelectedCoordinateSystem(),
                    m_LocalCoordinatePage.GetSelectedAttachedElements((m_SelectionController.selectedList.Cast<Node>()).ToList()),
                    Level.Text,
                    lRX,
                    lRY,
                    lRZ,
                    lStiffness, 
                    m_LayerController.CurrentLayer,
                    label);                       

            // The command is handed to the controller; this page does not apply any change to the
            // model itself.
            m_CommandController.AddCommand(lCreateRotationalRestraintCommand);

            // Clearing and announcing the selection, refreshing its type and finalizing the
            // subpage reset the panel for the next pick.
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();

            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }

        private void ModifyRestraint_Click(object sender, RoutedEventArgs e)
        {
            double lRX;
            double lRY;
            double lRZ;

            // Unlike the create handler, this guard proceeds only when the check returns true.
            if (!Conception.Configurations.ParamsDatabaseConfig.InvokeReponse(1204))
                return;

            if (!double.TryParse(RX.Text, out lRX))
            {
                lRX = 0;
            }

            if (!double.TryParse(RY.Text, out lRY))
            {
                lRY = 0;
            }
            if (!double.TryParse(RZ.Text, out lRZ))
            {
                lRZ = 0;
            }
            // Keeps the same rule as create: the values are refused only when all three components
            // are zero.
            if (lRX == 0)
            {
                if (lRY == 0 && lRZ == 0)
                {

                    MessageBox.Show(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1128));
                    return;
                }
            }
            double lStiffness = m_SelectionController.model.ConvertRoStiffnessToMKS(Conception.Configurations.ParamsDatabaseConfig.HiddenString(1336), SP.Text);
            string label;
            if (m_LabelPage != null)
                label = m_LabelPage.GetLabel();
            else
                label = "";
            // Collects the node of each selected Restraint and skips any other item, so the
            // subpage chooses attached elements from those nodes.
            List<Node> nodeList = new List<Node>();
            foreach (var restraint in m_SelectionController.selectedList)
            {
                var aRestraint = restraint as Restraint;
                if (aRestraint != null)
                    nodeList.Add(aRestraint.Node);
            }
            // The whole selection, cast to Restraint, is replaced by rotational restraints built
            // from the same parsed values and layer as in create.
            ModifyRestraintsToRotationalRestraintCommand lModifyRotationalRestraint =
                new ModifyRestraintsToRotationalRestraintCommand(m_SelectionController.model,
                    (m_SelectionController.selectedList.Cast<Restraint>()).ToList(),
                    m_LocalCoordinatePage.GetSelectedCoordinateSystem(),
                    m_LocalCoordinatePage.GetSelectedAttachedElements(nodeList),
                    Level.Text,
                    lRX,
                    lRY,
                    lRZ,
                    lStiffness,
                    m_LayerController.CurrentLayer,
                    label);

            // As in create, the change reaches the model only through the command controller.
            m_CommandController.AddCommand(lModifyRotationalRestraint);

            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();

            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// Runs without a guard or validation: every selected item is cast to Restraint and queued
        /// for removal, then the selection is cleared and plugins are notified.
        /// </summary>
        private void RemoveRestraint_Click(object sender, RoutedEventArgs e)
        {
            RemoveRestraintCommand lRemoveRestraintCommand = new RemoveRestraintCommand(m_SelectionController.model, (m_SelectionController.selectedList.Cast<Restraint>()).ToList());
            m_CommandController.AddCommand(lRemoveRestraintCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_LocalCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// Only the stiffness default is applied, written with ToString and no unit conversion,
        /// unlike the MKS conversion used when loading an existing restraint.
        /// </summary>
        public void SetDefaultValues(RotationalRestraintModel aDefaultItem)
        {
            SP.Text = aDefaultItem.Stiffness.ToString();
        }
    }
}
