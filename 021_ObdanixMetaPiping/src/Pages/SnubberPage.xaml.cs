/*
 * Drives a WPF page that turns selected model items into snubbers. The host wires it up through
 * the setters for the application, the selection controller and the layer controller, then calls
 * TranslateAll and InitializeRestraintFromSelection. That call fills the direction, stiffness and
 * level fields from the first selected item and shows either the create button or the modify and
 * remove buttons. Each button handler reads those fields, builds a command object, hands it to the
 * shared CommandController, clears the selection and finalizes the embedded LocalCoordinatePage,
 * which supplies the coordinate system and attached elements.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Layers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Page for creating, modifying and removing snubbers on the selected elements.
    /// </summary>
    public partial class SnubberPage : Page
    {
        /// <summary>
        /// Needed by TranslateAll, so SetApplication must be called before it or the first
        /// GetTranslated call throws a NullReferenceException.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Receives every command built by the button handlers.
        /// </summary>
        private CommandController m_CommandController;
        /// <summary>
        /// Source of the model, the unit conversions and the selected items that the handlers act
        /// on.
        /// </summary>
        private SelectionController m_SelectionController;
        /// <summary>
        /// Only its CurrentLayer is read; the create and modify handlers dereference it, so
        /// SetLayerController must run before either button is clicked.
        /// </summary>
        private LayerController m_LayerController;
        /// <summary>
        /// Child page shown inside LOFrame; it is created once in the constructor and lives as long
        /// as this page.
        /// </summary>
        private LocalCoordinatePage m_LocalCoordinatePage;
        /// <summary>
        /// Stays null until InitializeRestraintFromSelection runs, which is why the handlers check
        /// it before reading a label.
        /// </summary>
        private LabelPage m_LabelPage;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SnubberPage(CommandController aCommandController, Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            ValDatabaseConfig.EnsureInitialized();
            m_CommandController = aCommandController;

            InitializeComponent();

            // Created after InitializeComponent because LOFrame is only assigned once the XAML has
            // been loaded.
            m_LocalCoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(m_LocalCoordinatePage);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            // Forwarded so the child page shares this page's application, which its own
            // TranslateAll relies on.
            m_LocalCoordinatePage.SetApplication(application);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_LocalCoordinatePage.SetSelectionController(aSelectionController);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLayerController(LayerController aLayerController)
        {
            m_LayerController = aLayerController;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            // The child page's texts are translated at the same time, so a language change needs
            // only this one call.
            LevelText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1084));
            CreateRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1036));
            ModifyRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1088));
            RemoveRestraint.Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1092));
            m_LocalCoordinatePage.TranslateAll();

            Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1320));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializeRestraintFromSelection(LabelPage aLabelPage)
        {
            // Nothing happens when no selection controller has been set yet, so the fields keep
            // whatever they showed before.
            if (ParamsDatabaseConfig.InvokeReponse(1212) == true && m_SelectionController != null)
            {
                m_LocalCoordinatePage.InitializePage(false);

                m_LabelPage = aLabelPage;
                m_LabelPage.InitializePage();

                // Lets the tooltips appear even when these boxes are disabled, so the stiffness
                // unit stays visible.
                DX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                DY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                DZ.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                SP.SetValue(ToolTipService.ShowOnDisabledProperty, true);

                // The tooltip names the model's display unit for translational stiffness, which is
                // the unit SP.Text is written and read in.
                SP.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.TranslationStiffness);

                // Only the first selected item decides how the form is filled, so the selection
                // must hold at least one item or the index throws.
                if (ModelHelper.GetRestraintTypeIndex(m_SelectionController.selectedList[0]) == 4)
                {
                    // When the helper returns 4, the item is cast to LinearRestraint and its
                    // values are shown, so the user edits the existing snubber rather than
                    // starting from defaults.
                    LinearRestraint aRestraint = (LinearRestraint)m_SelectionController.selectedList[0];

                    DX.Text = aRestraint.Direction.X.ToString();
                    DY.Text = aRestraint.Direction.Y.ToString();
                    DZ.Text = aRestraint.Direction.Z.ToString();
                    // Stiffness is stored in MKS and converted to the model's display unit for the
                    // text box.
                    SP.Text = m_SelectionController.model.ConvertTrStiffnessFromMKS(ParamsDatabaseConfig.HiddenString(1344), aRestraint.Stiffness);

                    Level.Text = aRestraint.Level;
                    m_LabelPage.SetLabel(aRestraint.Label);

                    CreateRestraint.Visibility = Visibility.Hidden;
                    ModifyRestraint.Visibility = Visibility.Visible;
                    RemoveRestraint.Visibility = Visibility.Visible;
                }
                else
                {
                    // Any other item resets the form to the page's default direction texts and
                    // empty stiffness and level.
                    DX.Text = ParamsDatabaseConfig.HiddenString(312);
                    DY.Text = ParamsDatabaseConfig.HiddenString(140);
                    DZ.Text = ParamsDatabaseConfig.HiddenString(140);
                    SP.Text = "";
                    Level.Text = "";

                    // A restraint of another kind can still be converted, so the modify and remove
                    // buttons are offered instead of create.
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
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateRestraint_Click(object sender, RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1216))
                return;

            double dx; double dy; double dz; double stiffness;

            // Text that fails to parse counts as 0, so the zero-direction check below also rejects
            // empty or non-numeric input.
            if (double.TryParse(DX.Text, out dx) == false) dx = 0;
            if (double.TryParse(DY.Text, out dy) == false) dy = 0;
            if (double.TryParse(DZ.Text, out dz) == false) dz = 0;

            // For example DX "abc", DY "" and DZ "0" all end as 0 and the message is shown; DX "1"
            // alone is enough to continue.
            if (dx == 0 && dy == 0 && dz == 0)
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(1128));
                return;
            }
            // The reverse of the display conversion: the typed value is converted back to MKS
            // before it reaches the command.
            stiffness = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1344), SP.Text);

            string label;
            if (m_LabelPage != null)
                label = m_LabelPage.GetLabel();
            else
                label = "";

            // Every selected item is cast to Node, so this handler expects the selection to
            // contain only nodes; a non-node item makes Cast throw.
            CreateSnubberCommand command = new CreateSnubberCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Node>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(),
                                                     m_LocalCoordinatePage.GetSelectedAttachedElements(m_SelectionController.selectedList.Cast<Node>().ToList()), Level.Text, dx, dy, dz, stiffness, m_LayerController.CurrentLayer, label);
            m_CommandController.AddCommand(command);

            // Clearing the selection, notifying plugins and refreshing the selection type run in
            // this order after the command is queued, so listeners see the updated model.
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();

            // Called last, after the command has already read the coordinate system and attached
            // elements from the child page.
            m_LocalCoordinatePage.FinalizePage();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ModifyRestraint_Click(object sender, RoutedEventArgs e)
        {
            if (ParamsDatabaseConfig.InvokeReponse(1220))
                return;

            double dx; double dy; double dz; double stiffness;

            if (double.TryParse(DX.Text, out dx) == false) dx = 0;
            if (double.TryParse(DY.Text, out dy) == false) dy = 0;
            if (double.TryParse(DZ.Text, out dz) == false) dz = 0;
            if (dx == 0 && dy == 0 && dz == 0)
            {
                MessageBox.Show(ParamsDatabaseConfig.HiddenString(1128));
                return;
            }
            // Uses the same conversion as the create path, so both commands receive stiffness in
            // MKS.
            stiffness = m_SelectionController.model.ConvertTrStiffnessToMKS(ParamsDatabaseConfig.HiddenString(1344), SP.Text);

            string label;
            if (m_LabelPage != null)
                label = m_LabelPage.GetLabel();
            else
                label = "";
            // Attached elements are looked up from the nodes that the selected restraints sit on,
            // not from the restraints themselves; items that are not restraints are skipped here.
            List<Node> nodes = new List<Node>();

            foreach (Object item in m_SelectionController.selectedList)
            {
                Restraint restraint = item as Restraint;
                if (restraint == null) continue;
                nodes.Add(restraint.Node);
            }

            ModifyRestraintsToSnubberCommand command = new ModifyRestraintsToSnubberCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList(), m_LocalCoordinatePage.GetSelectedCoordinateSystem(),
                                                         m_LocalCoordinatePage.GetSelectedAttachedElements(nodes), Level.Text, dx, dy, dz, stiffness, m_LayerController.CurrentLayer, label);
            m_CommandController.AddCommand(command);

            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            m_SelectionController.RefreshSelectionType();

            m_LocalCoordinatePage.FinalizePage();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveRestraint_Click(object sender, RoutedEventArgs e)
        {
            // No field is read here; the command only needs the model and the selected restraints.
            RemoveRestraintCommand command = new RemoveRestraintCommand(m_SelectionController.model, m_SelectionController.selectedList.Cast<Restraint>().ToList());
            m_CommandController.AddCommand(command);

            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();

            m_LocalCoordinatePage.FinalizePage();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDefaultValues(SnubberModel aDefaultItem)
        {
            // Only the stiffness box is prefilled, using the default item's value as plain text;
            // the direction and level boxes keep their current text.
            SP.Text = aDefaultItem.Stiffness.ToString();
        }
    }
}
