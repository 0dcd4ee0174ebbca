/*
 * Drives a WPF page that creates, modifies or removes an anchor restraint for the current
 * selection, with an optional anchor plate attached. The constructor hosts a LocalCoordinatePage
 * in LOFrame, and the Set* methods then inject the controllers the page depends on.
 * InitializeRestraintFromSelection reads the first selected item and fills the six stiffness
 * fields, the level, the label and the plate controls from it. The click handlers convert the
 * fields back to MKS, wrap them in a command passed to CommandController, and clear the selection.
 * The working plate, its materials and a copy buffer are fields shared by all handlers, and only
 * SetCurrentStudy empties the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for AnchorPage.xaml
    /// </summary>
    public partial class AnchorPage : Page
    {
        #region Private Variables
        /// <summary>
        /// Host application, used for translations and modal windows; it stays null until
        /// SetApplication runs.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Every create, modify and remove action goes to this controller as a command instead of
        /// editing the model directly.
        /// </summary>
        private readonly CommandController m_CommandController;
        private SelectionController m_SelectionController;
        private LayerController m_LayerController;
        private SpecController m_SpecController;
        private DrawController m_DrawController;
        /// <summary>
        /// Child page shown in LOFrame; it supplies the selected coordinate system and the attached
        /// element(s) that every command receives.
        /// </summary>
        LocalCoordinatePage m_LocalCoordinatePage;

        /// <summary>
        /// Designed height of the plate panel, kept so the panel can be collapsed to 0 in the loads
        /// module and restored for other modules.
        /// </summary>
        private double m_AnchorPlatePanelHeight;
        /// <summary>
        /// Working plate being edited. For an existing plate it is a deep clone, so edits reach the
        /// model only through a command.
        /// </summary>
        private AnchorPlate m_AnchorPlate;
        /// <summary>
        /// Copy buffer for Paste. InitializeRestraintFromSelection does not reset it, so a plate
        /// copied from one selection can be pasted onto the next.
        /// </summary>
        private AnchorPlate m_CopiedAnchorPlate;
        /// <summary>
        /// Plate and weld materials chosen in the definition window during this edit; null means
        /// none was picked here.
        /// </summary>
        private MaterialModel m_PlateMaterial;
        private MaterialModel m_WeldMaterial;
        /// <summary>
        /// Materials stored with the copy buffer, restored together with the copied plate on paste.
        /// </summary>
        private MaterialModel m_CopiedPlateMaterial;
        private MaterialModel m_CopiedWeldMaterial;
        /// <summary>
        /// Node the restraint sits on, or will be created at; it is null when the selection is
        /// neither a restraint nor a node.
        /// </summary>
        private Node m_Node;
        /// <summary>
        /// Restraint object taken from the model (not a clone) when a restraint is selected; null
        /// while creating on a bare node.
        /// </summary>
        private Restraint m_Restraint;

        /// <summary>
        /// Outer callback that receives every coordinate change after this page has applied it to
        /// the working plate.
        /// </summary>
        private Action<CoordinateSystem, int> m_OnLocalCoordinateChange;
        /// <summary>
        /// Label page supplied by InitializeRestraintFromSelection; the click handlers fall back to
        /// an empty label while it is null.
        /// </summary>
        private LabelPage m_LabelPage;
        #endregion

        /// <summary>
        /// Initialises the validation database config before anything else, builds the XAML tree,
        /// then routes the child page's coordinate changes through OnLocalCoordinateChanged.
        /// </summary>
        public AnchorPage(CommandController aCommandController, Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            ValDatabaseConfig.EnsureInitialized();
            m_CommandController = aCommandController;

            InitializeComponent();

            m_OnLocalCoordinateChange = aOnLocalCoordinateChange;
            m_LocalCoordinatePage = new LocalCoordinatePage(OnLocalCoordinateChanged);
            LOFrame.NavigationService.Navigate(m_LocalCoordinatePage);

            // Read right after InitializeComponent, before any collapse, so this is the height the
            // XAML gives the panel.
            m_AnchorPlatePanelHeight = AnchorPlatePanel.Height;
        }

        /// <summary>
        /// Passes the application on to the child page and reads the plate panel height again.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_LocalCoordinatePage.SetApplication(application);
            m_AnchorPlatePanelHeight = AnchorPlatePanel.Height;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_LocalCoordinatePage.SetSelectionController(aSelectionController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_LocalCoordinatePage.SetDrawController(m_DrawController);
        }

        /// <summary>
        /// Switching study drops the copied plate, so Paste stays disabled until something new is
        /// copied.
        /// </summary>
        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            m_CopiedAnchorPlate = null;
        }

        /// <summary>
        /// Reads m_Application, so SetApplication must run first; the child page is translated
        /// first, then this page's captions.
        /// </summary>
        public void TranslateAll()
        {
            m_LocalCoordinatePage.TranslateAll();
            Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1080));
            LevelText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1084));
            CreateRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1036));
            ModifyRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1088));
            RemoveRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1092));
        }

        /// <summary>
        /// Keeps the working plate in step with the child page. aElementIndex indexes
        /// m_Node.Elements, so an index of 1 binds the second element at the node as the attached
        /// element.
        /// </summary>
        private void OnLocalCoordinateChanged(CoordinateSystem aCoordinateSystem, int aElementIndex)
        {
            if (m_AnchorPlate != null && m_Node != null)
            {
                ((Restraint)m_AnchorPlate).LCS = aCoordinateSystem;
                ((Restraint)m_AnchorPlate).AttachedElement = m_Node.Elements[aElementIndex];
            }
            // Forwarded even when no plate is being edited.
            if (m_OnLocalCoordinateChange != null)
                m_OnLocalCoordinateChange(aCoordinateSystem, aElementIndex);
        }

        /// <summary>
        /// Rebuilds the whole page from selectedList[0] only; other selected items are read later
        /// by the click handlers. The method returns before touching anything when no selection
        /// controller is set. Indexing element 0 requires a non-empty selection. Each call clears
        /// the per-selection state and restarts both child pages.
        /// </summary>
        public void InitializeRestraintFromSelection(ObdanixModule aModule, LabelPage aLabelPage)
        {
            if (m_SelectionController == null)
                return;

            // The loads module hides the plate panel by giving it zero height; any other module
            // restores the height captured earlier.
            AnchorPlatePanel.Height = aModule == ObdanixModule.eLoads ? 0 : m_AnchorPlatePanelHeight;

            // The copy buffer is not reset here, unlike the working plate and materials.
            m_AnchorPlate = null;
            m_PlateMaterial = null;
            m_WeldMaterial = null;
            m_Restraint = null;
            m_Node = null;
            m_LocalCoordinatePage.InitializePage(true);
            m_LabelPage = aLabelPage;
            m_LabelPage.InitializePage();

            // Each field's tooltip shows the unit label, and ShowOnDisabled keeps it visible when
            // the field is disabled by its checkbox.
            KX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            KX.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            KY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            KY.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            KZ.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            KZ.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);
            MX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            MX.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            MY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            MY.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);
            MZ.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            MZ.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.RotationStiffness);

            // The plate test runs before the plain anchor test, so a selected plate always takes
            // this branch and returns from it.
            var anchorPlate = m_SelectionController.selectedList[0] as AnchorPlate;
            if (anchorPlate != null)
            {
                // The clone is the one edited and passed on as the new plate, while m_Restraint
                // keeps the model object that the modify command targets.
                m_AnchorPlate = anchorPlate.DeepClone();
                m_Restraint = anchorPlate;
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                // Stiffnesses are stored in MKS and shown in the model's display units.
                KX.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Kx);
                KY.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Ky);
                KZ.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Kz);
                MX.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Krx);
                MY.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Kry);
                MZ.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), ((Anchor)m_AnchorPlate).Krz);
                // A checkbox is checked exactly when the stored value equals Model.ANCH_TSTIFF
                // (rotations compare with ANCH_RSTIFF); its text box is then disabled.
                KxCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Kx == Model.ANCH_TSTIFF;
                KyCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Ky == Model.ANCH_TSTIFF;
                KzCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Kz == Model.ANCH_TSTIFF;
                KrxCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Krx == Model.ANCH_RSTIFF;
                KryCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Kry == Model.ANCH_RSTIFF;
                KrzCheckbox.IsChecked = ((Anchor)m_AnchorPlate).Krz == Model.ANCH_RSTIFF;
                KX.IsEnabled = !KxCheckbox.IsChecked.Value;
                KY.IsEnabled = !KyCheckbox.IsChecked.Value;
                KZ.IsEnabled = !KzCheckbox.IsChecked.Value;
                MX.IsEnabled = !KrxCheckbox.IsChecked.Value;
                MY.IsEnabled = !KryCheckbox.IsChecked.Value;
                MZ.IsEnabled = !KrzCheckbox.IsChecked.Value;
                Level.Text = ((Restraint)m_AnchorPlate).Level;
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
                AnchorPlateCheckbox.IsChecked = true;
                AnchorPlateCheckbox.Visibility = Visibility.Visible;
                AnchorPlateEditButton.Visibility = Visibility.Visible;
                CopyAnchorPlateButton.Visibility = Visibility.Visible;
                PasteAnchorPlateButton.Visibility = Visibility.Visible;
                AnchorPlateEditButton.IsEnabled = true;
                CopyAnchorPlateButton.IsEnabled = true;
                // Paste is offered only if something has been copied.
                PasteAnchorPlateButton.IsEnabled = m_CopiedAnchorPlate != null;
                // The node is read from the model object, not from the clone.
                m_Node = ((Restraint)anchorPlate).Node;
                m_LabelPage.SetLabel(((Restraint)anchorPlate).Label);
                return;
            }

            // Plain anchor: m_AnchorPlate stays null, the plate checkbox is unchecked and every
            // plate button is disabled.
            var anchor = m_SelectionController.selectedList[0] as Anchor;
            if (anchor != null)
            {
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                m_Restraint = anchor;
                KX.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Kx);
                KY.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Ky);
                KZ.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Kz);
                MX.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Krx);
                MY.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Kry);
                MZ.Text = m_SelectionController.model.ConvertRoStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1096), anchor.Krz);
                KxCheckbox.IsChecked = anchor.Kx == Model.ANCH_TSTIFF;
                KyCheckbox.IsChecked = anchor.Ky == Model.ANCH_TSTIFF;
                KzCheckbox.IsChecked = anchor.Kz == Model.ANCH_TSTIFF;
                KrxCheckbox.IsChecked = anchor.Krx == Model.ANCH_RSTIFF;
                KryCheckbox.IsChecked = anchor.Kry == Model.ANCH_RSTIFF;
                KrzCheckbox.IsChecked = anchor.Krz == Model.ANCH_RSTIFF;
                KX.IsEnabled = !KxCheckbox.IsChecked.Value;
                KY.IsEnabled = !KyCheckbox.IsChecked.Value;
                KZ.IsEnabled = !KzCheckbox.IsChecked.Value;
                MX.IsEnabled = !KrxCheckbox.IsChecked.Value;
                MY.IsEnabled = !KryCheckbox.IsChecked.Value;
                MZ.IsEnabled = !KrzCheckbox.IsChecked.Value;
                Level.Text = ((Restraint)anchor).Level;
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
                AnchorPlateCheckbox.IsChecked = false;
                AnchorPlateEditButton.IsEnabled = false;
                CopyAnchorPlateButton.IsEnabled = false;
                PasteAnchorPlateButton.IsEnabled = false;
                m_Node = ((Restraint)anchor).Node;
                m_LabelPage.SetLabel(((Restraint)anchor).Label);
                return;
            }

            // Neither an anchor nor a plate: every direction starts checked, all fields are
            // emptied and the plate controls are hidden.
            KxCheckbox.IsChecked = true;
            KyCheckbox.IsChecked = true;
            KzCheckbox.IsChecked = true;
            KrxCheckbox.IsChecked = true;
            KryCheckbox.IsChecked = true;
            KrzCheckbox.IsChecked = true;
            KX.IsEnabled = !KxCheckbox.IsChecked.Value;
            KY.IsEnabled = !KyCheckbox.IsChecked.Value;
            KZ.IsEnabled = !KzCheckbox.IsChecked.Value;
            MX.IsEnabled = !KrxCheckbox.IsChecked.Value;
            MY.IsEnabled = !KryCheckbox.IsChecked.Value;
            MZ.IsEnabled = !KrzCheckbox.IsChecked.Value;
            KX.Text = "";
            KY.Text = "";
            KZ.Text = "";
            MX.Text = "";
            MY.Text = "";
            MZ.Text = "";
            Level.Text = "";
            AnchorPlateCheckbox.IsChecked = false;
            AnchorPlateCheckbox.Visibility = Visibility.Hidden;
            AnchorPlateEditButton.IsEnabled = false;
            AnchorPlateEditButton.Visibility = Visibility.Hidden;
            CopyAnchorPlateButton.IsEnabled = false;
            PasteAnchorPlateButton.IsEnabled = false;
            CopyAnchorPlateButton.Visibility = Visibility.Hidden;
            PasteAnchorPlateButton.Visibility = Visibility.Hidden;

            // A restraint of another kind can be turned into an anchor through Modify. A bare node
            // offers Create instead.
            if (m_SelectionController.selectedList[0] is Restraint)
            {
                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
                m_Restraint = (Restraint)m_SelectionController.selectedList[0];
                m_Node = ((Restraint)m_SelectionController.selectedList[0]).Node;
            }
            else if (m_SelectionController.selectedList[0] is Node)
            {
                CreateRestraint.Visibility = Visibility.Visible;
                ModifyRestraint.Visibility = Visibility.Hidden;
                RemoveRestraint.Visibility = Visibility.Hidden;
                m_Node = (Node)m_SelectionController.selectedList[0];
            }

            // For any other selected type m_Node stays null, so the plate controls stay hidden and
            // the method ends.
            if (m_Node == null)
                return;

            AnchorPlateCheckbox.Visibility = Visibility.Visible;
            AnchorPlateEditButton.Visibility = Visibility.Visible;
            CopyAnchorPlateButton.Visibility = Visibility.Visible;
            PasteAnchorPlateButton.Visibility = Visibility.Visible;
            // The checkbox was set to false above, so this gives false: Paste is disabled until
            // the user ticks the plate checkbox.
            PasteAnchorPlateButton.IsEnabled = AnchorPlateCheckbox.IsChecked.Value && m_CopiedAnchorPlate != null;
            // Only a model without a vertical Z axis, in the hull module, preselects entry 1 of
            // the child page's LO list.
            if (m_SelectionController.model.ZVertical)
                return;
            if (m_DrawController.currentModule != ObdanixModule.eHull)
                return;
            m_LocalCoordinatePage.LO.SelectedIndex = 1;
        }

        /// <summary>
        /// Converts all six fields to MKS, then queues either a plate command for m_Node or an
        /// anchor command for the whole selection. The anchor path casts every selected item to
        /// Node, so a mixed selection throws InvalidCastException.
        /// </summary>
        private void CreateRestraint_Click(object sender, RoutedEventArgs args)
        {
            var kx = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KX.Text);
            var ky = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KY.Text);
            var kz = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KZ.Text);
            var krx = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MX.Text);
            var kry = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MY.Text);
            var krz = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MZ.Text);
            // The label is read before branching so both commands get the same value.
            string aLabel = m_LabelPage != null ? m_LabelPage.GetLabel() : "";
            bool? isChecked = AnchorPlateCheckbox.IsChecked;
            // Plate path: a plate material must come from this edit or already sit on the working
            // plate, otherwise a message is shown and nothing is queued.
            if (isChecked.Value)
            {
                if (m_PlateMaterial == null && m_AnchorPlate.PlateMaterial == null)
                {
                    MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1100)));
                    return;
                }
                ((Restraint)m_AnchorPlate).Label = aLabel;
                CreateAnchorPlateCommand anchorPlateCommand = new CreateAnchorPlateCommand(m_SelectionController.model, m_Node, m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElement(m_Node), Level.Text, kx, ky, kz, krx, kry, krz, m_LayerController.CurrentLayer, m_AnchorPlate, m_PlateMaterial, m_WeldMaterial);
                m_CommandController.AddCommand(anchorPlateCommand);
            }
            else
            {
                CreateAnchorCommand anchorCommand = new CreateAnchorCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Node>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElements(m_SelectionController.selectedList.Cast<Node>().ToList()), Level.Text, kx, ky, kz, krx, kry, krz, m_LayerController.CurrentLayer, aLabel);
                m_CommandController.AddCommand(anchorCommand);
            }
            // After queuing, the selection is cleared, plugins are notified, the selection type is
            // refreshed and the child page is finalised, in that order.
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// Follows the same conversions as Create. The plate path needs both the checkbox and an
        /// existing m_Restraint. For example, a checked box with m_Restraint null falls through to
        /// the anchor command.
        /// </summary>
        private void ModifyRestraint_Click(object sender, RoutedEventArgs args)
        {
            var kx = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KX.Text);
            var ky = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KY.Text);
            var kz = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), KZ.Text);
            var krx = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MX.Text);
            var kry = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MY.Text);
            var krz = m_SelectionController.model.ConvertRoStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1096), MZ.Text);
            string str = m_LabelPage != null ? m_LabelPage.GetLabel() : "";
            bool? isChecked = AnchorPlateCheckbox.IsChecked;
            // The plate command modifies m_Restraint from the model and replaces it with the
            // working plate and the chosen materials.
            if (isChecked.Value && m_Restraint != null)
            {
                if (m_PlateMaterial == null && m_AnchorPlate.PlateMaterial == null)
                {
                    MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1100)));
                    return;
                }
                ((Restraint)m_AnchorPlate).Label = str;
                ModifyRestraintsToAnchorPlateCommand platePlateCommand = new ModifyRestraintsToAnchorPlateCommand(m_SelectionController.model, m_Restraint, m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElement(m_Restraint.Node), Level.Text, kx, ky, kz, krx, kry, krz, m_LayerController.CurrentLayer, m_AnchorPlate, m_PlateMaterial, m_WeldMaterial);
                m_CommandController.AddCommand(platePlateCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                m_SelectionController.RefreshSelectionType();
            }
            else
            {
                // Collects one node for each selected restraint, in selection order, so the child
                // page can resolve one attached element per restraint.
                List<Node> aAttachedNodeList = new List<Node>();
                foreach (object selected in m_SelectionController.selectedList)
                {
                    Restraint restraint = selected as Restraint;
                    if (restraint != null)
                        aAttachedNodeList.Add(restraint.Node);
                }
                // Cast<Restraint> covers the whole list, so every selected item must be a
                // Restraint even though the loop above skips others.
                ModifyRestraintsToAnchorCommand anchorCommand = new ModifyRestraintsToAnchorCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(), m_LocalCoordinatePage.GetSelectedAttachedElements(aAttachedNodeList), Level.Text, kx, ky, kz, krx, kry, krz, m_LayerController.CurrentLayer, str);
                m_CommandController.AddCommand(anchorCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                m_SelectionController.RefreshSelectionType();
            }
            // Finalised on both paths, after the selection refresh.
            m_LocalCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// Removes every selected item, each of which must be a Restraint for the cast to succeed.
        /// </summary>
        private void RemoveRestraint_Click(object sender, RoutedEventArgs args)
        {
            RemoveRestraintCommand removeRestraintCommand = new RemoveRestraintCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList());
            m_CommandController.AddCommand(removeRestraintCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();
            m_LocalCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// Checking the box starts a new, empty plate bound to the node, coordinate system and
        /// attached element selected now, and discards earlier plate edits and materials. Copy
        /// stays disabled until the definition window is accepted.
        /// </summary>
        private void AnchorPlateCheckbox_Click(object sender, RoutedEventArgs args)
        {
            bool? isChecked = AnchorPlateCheckbox.IsChecked;
            if (isChecked.Value)
            {
                AnchorPlateEditButton.IsEnabled = true;
                CopyAnchorPlateButton.IsEnabled = false;
                PasteAnchorPlateButton.IsEnabled = m_CopiedAnchorPlate != null;
                m_AnchorPlate = new AnchorPlate();
                ((Restraint)m_AnchorPlate).Node = m_Node;
                ((Restraint)m_AnchorPlate).LCS = m_LocalCoordinatePage.GetSelectedCoordinateSystem();
                ((Restraint)m_AnchorPlate).AttachedElement = m_LocalCoordinatePage.GetSelectedAttachedElement(m_Node);
                m_PlateMaterial = null;
                m_WeldMaterial = null;
            }
            else
            {
                // Unchecking disables the plate buttons and restarts the child page, but leaves
                // m_AnchorPlate as it is.
                AnchorPlateEditButton.IsEnabled = false;
                CopyAnchorPlateButton.IsEnabled = false;
                PasteAnchorPlateButton.IsEnabled = false;
                m_LocalCoordinatePage.InitializePage(true);
            }
        }

        /// <summary>
        /// Copy does nothing without a working plate.
        /// </summary>
        private void CopyAnchorPlateButton_Click(object sender, RoutedEventArgs args)
        {
            if (m_AnchorPlate == null)
                return;
            // A deep clone keeps later edits of the working plate out of the buffer. The materials
            // are assigned, not cloned.
            m_CopiedAnchorPlate = m_AnchorPlate.DeepClone();
            m_CopiedPlateMaterial = m_PlateMaterial;
            m_CopiedWeldMaterial = m_WeldMaterial;
            PasteAnchorPlateButton.IsEnabled = true;
            MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1104)));
        }

        /// <summary>
        /// Paste clones the buffer again, so the same copy can be pasted several times.
        /// </summary>
        private void PasteAnchorPlateButton_Click(object sender, RoutedEventArgs args)
        {
            if (m_CopiedAnchorPlate == null)
                return;
            m_AnchorPlate = m_CopiedAnchorPlate.DeepClone();
            m_PlateMaterial = m_CopiedPlateMaterial;
            m_WeldMaterial = m_CopiedWeldMaterial;
            ((Restraint)m_AnchorPlate).Node = m_Node;
            ((Restraint)m_AnchorPlate).LCS = m_LocalCoordinatePage.GetSelectedCoordinateSystem();
            ((Restraint)m_AnchorPlate).AttachedElement = m_LocalCoordinatePage.GetSelectedAttachedElement(m_Node);
            m_AnchorPlate.CheckPlateWithNewAttachedElement(m_SelectionController.model);
            MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1108)));
        }

        /// <summary>
        /// Syncs each field with its checkbox: a checked direction disables and clears its field,
        /// and an unchecked one enables it. For example, unchecking Kx with KX empty fills KX with
        /// the default string, while checking Ky empties KY.
        /// </summary>
        private void StiffnessCheckbox_Click(object sender, RoutedEventArgs args)
        {
            KX.IsEnabled = !KxCheckbox.IsChecked.Value;
            KY.IsEnabled = !KyCheckbox.IsChecked.Value;
            KZ.IsEnabled = !KzCheckbox.IsChecked.Value;
            MX.IsEnabled = !KrxCheckbox.IsChecked.Value;
            MY.IsEnabled = !KryCheckbox.IsChecked.Value;
            MZ.IsEnabled = !KrzCheckbox.IsChecked.Value;

            // Defaults go only into fields that are enabled and empty, so values already typed are
            // kept.
            if (KX.IsEnabled && KX.Text == "")
                KX.Text = ParamsDatabaseConfig.HiddenString(140);
            if (KY.IsEnabled && KY.Text == "")
                KY.Text = ParamsDatabaseConfig.HiddenString(140);
            if (KZ.IsEnabled && KZ.Text == "")
                KZ.Text = ParamsDatabaseConfig.HiddenString(140);
            if (MX.IsEnabled && MX.Text == "")
                MX.Text = ParamsDatabaseConfig.HiddenString(140);
            if (MY.IsEnabled && MY.Text == "")
                MY.Text = ParamsDatabaseConfig.HiddenString(140);
            if (MZ.IsEnabled && MZ.Text == "")
                MZ.Text = ParamsDatabaseConfig.HiddenString(140);

            // Disabled fields are cleared after the default pass; since enabled and disabled sets
            // are disjoint, the two passes never touch the same field.
            if (!KX.IsEnabled)
                KX.Text = "";
            if (!KY.IsEnabled)
                KY.Text = "";
            if (!KZ.IsEnabled)
                KZ.Text = "";
            if (!MX.IsEnabled)
                MX.Text = "";
            if (!MY.IsEnabled)
                MY.Text = "";
            if (!MZ.IsEnabled)
                MZ.Text = "";
        }

        /// <summary>
        /// Needs a node, and the attached element chosen on the child page must be a Beam;
        /// otherwise a message is shown and no window opens.
        /// </summary>
        private void AnchorPlateEditButton_Click(object sender, RoutedEventArgs args)
        {
            if (m_Node == null)
                return;
            Element attachedElement = m_LocalCoordinatePage.GetSelectedAttachedElement(m_Node);
            Beam attachedBeam = attachedElement as Beam;
            if (attachedBeam == null)
            {
                MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1112)));
                return;
            }
            // The window gets the working plate and current materials. Only when it returns true
            // are its plate (cloned again), materials and the Copy button taken over; a cancel
            // changes nothing.
            AnchorPlateDefinitionWindow definitionWindow = new AnchorPlateDefinitionWindow(m_SpecController, m_DrawController);
            if (definitionWindow.ShowModal(m_Application, m_SelectionController.model, m_AnchorPlate, attachedBeam, m_PlateMaterial, m_WeldMaterial))
            {
                m_AnchorPlate = definitionWindow.anchorPlate.DeepClone();
                m_PlateMaterial = definitionWindow.plateMaterial;
                m_WeldMaterial = definitionWindow.weldMaterial;
                CopyAnchorPlateButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The child page always draws its overlay. The attachment arrow and node square are drawn
        /// only for an existing restraint, so creating on a bare node shows the child overlay
        /// alone.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            m_LocalCoordinatePage.DrawOverlay(aScene);
            if (m_Restraint == null)
                return;
            Element attachedElement = m_LocalCoordinatePage.GetSelectedAttachedElement(m_Restraint.Node);
            // The arrow runs from Node2 to Node1 of the attached element and is skipped when no
            // element is selected.
            if (attachedElement != null)
                m_DrawController.DrawArrowOverlay(attachedElement.Node2.Coor.X, attachedElement.Node2.Coor.Y, attachedElement.Node2.Coor.Z, attachedElement.Node1.Coor.X, attachedElement.Node1.Coor.Y, attachedElement.Node1.Coor.Z, System.Drawing.Color.Orange, 3f, 0.25);
            m_DrawController.DrawSquareOverlay(m_Restraint.Node.Coor.X, m_Restraint.Node.Coor.Y, m_Restraint.Node.Coor.Z, 10.0, System.Drawing.Color.Orange, 1f);
        }
    }
}
