/*
 * Drives the beam side panel. The constructor creates the sub-pages and shows each one in its
 * frame. The Set* methods keep the application and the drawing, selection, layer and specification
 * controllers, and pass them on to the sub-pages that take them. TranslateAll fills the titles and
 * choice lists with translated text. The handlers at the end act on the single selected item: a
 * length edit refreshes the insertion preview, a section choice is written into the current piping
 * values, and the modify and remove buttons queue commands. The setters must have run before
 * TranslateAll or any handler uses the fields they set.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour BeamPage.xaml
    /// </summary>
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        /// <summary>
        /// Controllers and application are null after construction and are filled only by the Set*
        /// methods below.
        /// </summary>
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        private DrawController drawController;
        private SelectionController selectionController;
        private LayerController layerController;
        private SpecController specController;

        /// <summary>
        /// Created once in the constructor and kept, so that the setters and TranslateAll reach the
        /// same page instances that the frames display.
        /// </summary>
        private TitlePage titlePage;
        private MessagePage messagePage;
        private LocalXPage localXPage;
        private OrientationPage orientationPage;
        private InsertionPage insertionPage;
        private MaterialPage materialPage;
        private NextNodePage nextNodePage;
        private LabelPage labelPage;

        private Point3D selectedNodeCoordinates = new Point3D();
        private Vector3D textOverlayOffset;
        private Vector3D nodeDirection;

        private bool m_HasValues;

        /// <summary>
        /// Read from the XAML layout at the end of the constructor.
        /// </summary>
        private double orientationFrameHeight;
        private double insertionFrameHeight;
        private double beamPanelHeight;
        private double nextNodeFrameHeight;
        private double structurePanelHeight;
        private double graphicalEndingGridHeight;
        private double hoveredBeamDistance;

        private bool m_HasChanged;

        private ObdanixModule m_Module;
        private Node selectedNode;
        private Beam selectedBeam;

        private Joint beamJoint1;
        private Joint beamJoint2;
        private Joint copiedJoint;
        private MaterialModel beamMaterial;
        private MaterialModel copiedPlateMaterial;
        private MaterialModel joint1PlateMaterial;
        private MaterialModel joint1BoltMaterial;
        private MaterialModel joint1WeldMaterial;
        private MaterialModel joint2PlateMaterial;
        private MaterialModel joint2BoltMaterial;
        private MaterialModel joint2WeldMaterial;
        private MaterialModel copiedBoltMaterial;
        private BeamSection currentBeamSection;
        private MaterialModel copiedWeldMaterial;

        private double regionTF;

        private DataPoint hoveredBeamPoint;

        /// <summary>
        /// The beam page: its controls come from BeamPage.xaml, its sub-pages are shown in their
        /// frames, and the orientation and insertion pages call back to create or insert a beam.
        /// </summary>
        public BeamPage(CommandController aCommandController, ObdanixModule aModule)
        {
            // Must run first: the frames and panels used below are created by InitializeComponent,
            // and touching them earlier would find null.
            InitializeComponent();
            m_CommandController = aCommandController;
            m_Module = aModule;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            localXPage = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(localXPage);
            orientationPage = new OrientationPage(AddBeamFromNode);
            OrientationFrame.NavigationService.Navigate(orientationPage);
            insertionPage = new InsertionPage(InsertBeamAtNode);
            InsertionFrame.NavigationService.Navigate(insertionPage);
            materialPage = new MaterialPage();
            MaterialFrame.NavigationService.Navigate(materialPage);
            nextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(nextNodePage);
            labelPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(labelPage);
            // The designed heights, restored when the panels are shown again.
            orientationFrameHeight = OrientationFrame.Height;
            insertionFrameHeight = InsertionFrame.Height;
            beamPanelHeight = BeamPanel.Height;
            nextNodeFrameHeight = NextNodeFrame.Height;
            structurePanelHeight = StructurePanel.Height;
            graphicalEndingGridHeight = GraphicalEndingGrid.Height;
        }

        /// <summary>
        /// Stores the application before forwarding it, because TranslateAll reads m_Application
        /// and throws a NullReferenceException if it is called before this. The sub-page fields
        /// must already hold their pages when this runs, or the forwarding calls throw.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;

            // Only these five sub-pages take the application; the text of the title and message
            // pages is written directly by TranslateAll.
            localXPage.SetApplication(application);
            orientationPage.SetApplication(application);
            insertionPage.SetApplication(application);
            materialPage.SetApplication(application);
            nextNodePage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            selectionController = aSelectionController;
            // The orientation page is the only sub-page given the selection controller.
            orientationPage.SetSelectionController(selectionController);
        }

        /// <summary>
        /// The layer controller is read only by FillSingleton, which stamps its current layer onto
        /// the values of a modified beam.
        /// </summary>
        public void SetLayerController(LayerController aLayerController) { layerController = aLayerController; }

        public void SetDrawController(DrawController aDrawController)
        {
            drawController = aDrawController;

            // The orientation, insertion and local X pages take the draw controller; the material
            // page instead gets the specification controller.
            orientationPage.SetDrawController(aDrawController);
            insertionPage.SetDrawController(aDrawController);
            localXPage.SetDrawController(aDrawController);
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            specController = aSpecController;
            materialPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Needs SetApplication first, since every text comes through m_Application. It can be run
        /// again after a language change, because each list is cleared before it is refilled and so
        /// never holds duplicates.
        /// </summary>
        public void TranslateAll()
        {
            // These texts go straight into the controls of the title and message pages.
            titlePage.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(212));
            titlePage.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(216));
            messagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(208));

            localXPage.TranslateAll();
            orientationPage.TranslateAll();
            insertionPage.TranslateAll();
            nextNodePage.TranslateAll();

            // BeamType holds plain strings, so a choice there is known only by its position, and
            // the order of these adds fixes each index.
            BeamType.Items.Clear();
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(220)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(224)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(228)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(232)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(236)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(240)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(244)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(248)));
            BeamType.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(252)));

            Extremity1Combo.Items.Clear();
            // Each extremity item carries its BeamExtremity value in Tag, so a reader of the
            // choice can use the Tag instead of the translated text, which changes with the
            // language.
            Extremity1Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(76)), Tag = BeamExtremity.None });
            Extremity1Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(256)), Tag = BeamExtremity.Straight });
            Extremity1Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(260)), Tag = BeamExtremity.Miter });
            Extremity1Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(264)), Tag = BeamExtremity.Notched });
            // The Extended entry uses the same text key, 252, as the last BeamType entry.
            Extremity1Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(252)), Tag = BeamExtremity.Extended });

            Extremity2Combo.Items.Clear();
            Extremity2Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(76)), Tag = BeamExtremity.None });
            Extremity2Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(256)), Tag = BeamExtremity.Straight });
            Extremity2Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(260)), Tag = BeamExtremity.Miter });
            Extremity2Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(264)), Tag = BeamExtremity.Notched });
            Extremity2Combo.Items.Add(new ComboBoxItem() { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(252)), Tag = BeamExtremity.Extended });

            // Joint entries are plain strings, so each choice is identified only by its position;
            // both joint lists get the same four entries in the same order.
            Joint1Combo.Items.Clear();
            Joint1Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(268)));
            Joint1Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(272)));
            Joint1Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(276)));
            Joint1Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(280)));

            Joint2Combo.Items.Clear();
            Joint2Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(268)));
            Joint2Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(272)));
            Joint2Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(276)));
            Joint2Combo.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(280)));

            // The first entry uses the same text key, 76, as the BeamExtremity.None items.
            LTBCombobox.Items.Clear();
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(76)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(284)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(288)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(292)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(296)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(300)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(304)));
            LTBCombobox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(308)));

            // The label page is translated last, after the lists of this page are refilled.
            labelPage.TranslateAll();
        }

        /// <summary>
        /// Each change in the length box restarts the insertion preview with the new length, for
        /// a node between two elements.
        /// </summary>
        private void ForgotSingleton(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless exactly one item is selected, since there must be a single
            // node to preview at.
            if (selectionController == null || selectionController.selectedList.Count != 1)
                return;
            Node node = selectionController.selectedList[0] as Node;
            // Only a node joining exactly two elements gets a preview. A free end with one
            // element, or a branch with three, is ignored, and the insertion page keeps its
            // previous state.
            if (node != null && node.Elements.Count == 2)
            {
                // The typed text is converted through the model's units, so the insertion page
                // always gets the length in MKS units, whatever units the model shows.
                double length = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
                insertionPage.InitializePage(node, length);
            }
        }

        /// <summary>
        /// The section picked in the list (structure panel) is the one the next beam is made with.
        /// </summary>
        private void ComputeSingleton(object sender, SelectionChangedEventArgs e)
        {
            // The change is ignored before SetSpecificationController has run, or when nothing is
            // selected, which is the case while the list is being cleared.
            if (specController == null || SectionCombobox.SelectedItem == null)
                return;
            // The item's ToString is stored; for string items that is the section name itself.
            specController.currentPipingValues.SectionName = SectionCombobox.SelectedItem.ToString();
        }

        /// <summary>
        /// Modify: the selected beam takes the local X axis, layer, label and current values.
        /// </summary>
        private void FillSingleton(object sender, RoutedEventArgs e)
        {
            // Modify works only on a single selection.
            if (selectionController.selectedList.Count != 1)
                return;
            // The cast gives null when the one selected item is a node or another kind of element,
            // and that ends the handler.
            Beam beam = selectionController.selectedList[0] as Beam;
            if (beam == null)
                return;
            // The three components of the local X axis come from the local X page through out
            // parameters.
            localXPage.GetValues(out double localX, out double localY, out double localZ);
            // Layer and label are written into the shared currentPipingValues before the command
            // is built, so the command sees them. They also stay in those values after this
            // handler returns.
            specController.currentPipingValues.Layer = layerController.CurrentLayer;
            specController.currentPipingValues.Label = labelPage.GetLabel();
            // The beam's own mass model and mass are passed back unchanged, so only the axis and
            // the piping values come from the panel.
            m_CommandController.AddCommand(new ModifyBeamCommand(selectionController.model, beam, beam.MassModel, beam.Mass, localX, localY, localZ, specController.currentPipingValues));
            // The selection is cleared before the plugins are notified, so every listener sees the
            // empty selection and not the beam that was just modified.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Remove: the selected beam is removed with its isolated nodes.
        /// </summary>
        private void AwakeSingleton(object sender, RoutedEventArgs e)
        {
            // Remove works only on a single selection.
            if (selectionController.selectedList.Count != 1)
                return;
            // A selected node or other non-beam element makes the cast return null, and nothing is
            // removed.
            Beam beam = selectionController.selectedList[0] as Beam;
            if (beam == null)
                return;
            // RemoveElementCommand takes a list, so the single beam is wrapped in a new one-item
            // list of Element.
            m_CommandController.AddCommand(new RemoveElementCommand(selectionController.model, new System.Collections.Generic.List<Element>() { beam }, true));
            // As in FillSingleton, the selection is emptied first so that the notification reports
            // no selected item.
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }
    }
}
