/*
 * Lets the user create, convert or remove multi-point restraints on the current selection. The
 * constructor embeds a LocalCoordinatePage in LOFrame, and the Set methods inject the application,
 * selection controller and layer controller, forwarding the first two to that child page.
 * InitializeRestraintFromSelection fills the direction boxes, level and label from the first
 * selected item and chooses which of the create, modify and remove buttons to show. Each handler
 * reads the form, builds a command for the command controller, then clears the selection, notifies
 * plugins and finalizes the coordinate page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Layers;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// MultiRestraintPage.xaml 的交互逻辑
    /// </summary>
    public partial class MultiRestraintPage : Page
    {
        #region models

        /// <summary>
        /// Supplies GetTranslated; it stays null until SetApplication runs, so TranslateAll must
        /// not be called before that.
        /// </summary>
        private IObdanixApplication m_application = null;
        private CommandController m_commandController = null;
        private SelectionController m_selectionController = null;
        private LayerController m_layerController = null;

        /// <summary>
        /// The callback is handed to the LocalCoordinatePage created here, so that child page
        /// exists from construction and the Set methods can forward to it.
        /// </summary>
        public MultiRestraintPage(CommandController aCommandController, Action<CoordinateSystem, Int32> aOnLocalCoordinateChange)
        {
            m_commandController = aCommandController;

            InitializeComponent();

            m_localCoordinatePage = new LocalCoordinatePage(aOnLocalCoordinateChange);
            LOFrame.NavigationService.Navigate(m_localCoordinatePage);
        }

        public void SetApplication(IObdanixApplication application)
        {
            this.m_application = application;
            m_localCoordinatePage.SetApplication(application);
        }

        /// <summary>
        /// InitializeRestraintFromSelection does nothing while this controller is null, and the
        /// handlers read its model and selectedList.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_selectionController = aSelectionController;

            m_localCoordinatePage.SetSelectionController(aSelectionController);
        }

        /// <summary>
        /// The create and modify handlers pass this controller's CurrentLayer to their commands.
        /// </summary>
        public void SetLayerController(LayerController aLayerController)
        {
            m_layerController = aLayerController;
        }
        #endregion

        #region functions

        /// <summary>
        /// Needs SetApplication first, because every caption goes through m_application, and it
        /// also translates the embedded coordinate page.
        /// </summary>
        public void TranslateAll()
        {
            Title.Text = m_application.GetTranslated("创建/修改多点约束");
            LevelText.Text = m_application.GetTranslated("等级:");
            CreateRestraint.Content = m_application.GetTranslated("创建");
            ModifyRestraint.Content = m_application.GetTranslated("修改");
            RemoveRestraint.Content = m_application.GetTranslated("删除");
            m_localCoordinatePage.TranslateAll();
        }

        /// <summary>
        /// Only selectedList[0] is inspected, so the selection must not be empty; the label page is
        /// taken on only after the null check passes, so an early return leaves the previous one in
        /// place.
        /// </summary>
        public void InitializeRestraintFromSelection(LabelPage aLabelPage)
        {
            if (m_selectionController == null) return;

            m_localCoordinatePage.InitializePage(false);
            m_labelPage = aLabelPage;
            m_labelPage.InitializePage();

            // Type index 1 is the only case cast to MultiRestraint below; any other index resets
            // all six boxes and the level before the buttons are chosen.
            if (ModelHelper.GetRestraintTypeIndex(m_selectionController.selectedList[0]) != 1)
            {
                DX.IsChecked = false;
                DY.IsChecked = false;
                DZ.IsChecked = false;
                RX.IsChecked = false;
                RY.IsChecked = false;
                RZ.IsChecked = false;
                Level.Text = "";

                // A selected Restraint can be converted or removed, so only those buttons show;
                // anything else, such as a node, can only receive a new restraint.
                if (m_selectionController.selectedList[0] is Restraint)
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
            else
            {
                MultiRestraint restraint = (MultiRestraint)m_selectionController.selectedList[0];
                // A box is checked when converting the stored stiffness gives the same text that
                // GetStiffnessValues converts back for a checked box, so reading and saving stay
                // symmetric.
                DX.IsChecked = m_selectionController.model.ConvertTrStiffnessFromMKS("N/mm", restraint.Kx) == "";
                DY.IsChecked = m_selectionController.model.ConvertTrStiffnessFromMKS("N/mm", restraint.Ky) == "";
                DZ.IsChecked = m_selectionController.model.ConvertTrStiffnessFromMKS("N/mm", restraint.Kz) == "";
                RX.IsChecked = m_selectionController.model.ConvertRoStiffnessFromMKS("N/(m*rad)", restraint.Krx) == "";
                RY.IsChecked = m_selectionController.model.ConvertRoStiffnessFromMKS("N/(m*rad)", restraint.Kry) == "";
                RZ.IsChecked = m_selectionController.model.ConvertRoStiffnessFromMKS("N/(m*rad)", restraint.Krz) == "";
                // Level and label are copied as stored, so the modify handler writes them back
                // unchanged unless the user edits them.
                Level.Text = restraint.Level;
                m_labelPage.SetLabel(restraint.Label);

                CreateRestraint.Visibility = Visibility.Hidden;
                ModifyRestraint.Visibility = Visibility.Visible;
                RemoveRestraint.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region components

        /// <summary>
        /// Created once in the constructor, while m_labelPage is replaced by each
        /// InitializeRestraintFromSelection call and may still be null when a handler runs.
        /// </summary>
        private LocalCoordinatePage m_localCoordinatePage = null;
        private LabelPage m_labelPage = null;
        /// <summary>
        /// 收集创建或修改支架时增加刚度参数值
        /// </summary>
        private void GetStiffnessValues(out double DX, out double DY, out double DZ, out double RX, out double RY, out double RZ)
        {
            // An unchecked box always yields 0 and a checked one the converted value, and the six
            // outputs come in the same order as the command constructors' stiffness arguments.
            DX = this.DX.IsChecked.Value ? m_selectionController.model.ConvertTrStiffnessToMKS("N/mm", "") : 0;//指定的刚度信息
            DY = this.DY.IsChecked.Value ? m_selectionController.model.ConvertTrStiffnessToMKS("N/mm", "") : 0;
            DZ = this.DZ.IsChecked.Value ? m_selectionController.model.ConvertTrStiffnessToMKS("N/mm", "") : 0;
            RX = this.RX.IsChecked.Value ? m_selectionController.model.ConvertRoStiffnessToMKS("N/(m*rad)", "") : 0;
            RY = this.RY.IsChecked.Value ? m_selectionController.model.ConvertRoStiffnessToMKS("N/(m*rad)", "") : 0;
            RZ = this.RZ.IsChecked.Value ? m_selectionController.model.ConvertRoStiffnessToMKS("N/(m*rad)", "") : 0;
        }
        /// <summary>
        /// 创建多点约束
        /// </summary>
        private void ViewStatus(object sender, RoutedEventArgs e)
        {
            double DX;
            double DY;
            double DZ;
            double RX;
            double RY;
            double RZ;

            GetStiffnessValues(out DX, out DY, out DZ, out RX, out RY, out RZ);
            // When all six values are 0 no command is queued and only a message appears.
            if (DX == 0 && DY == 0 && DZ == 0 && RX == 0 && RY == 0 && RZ == 0)
            {
                MessageBox.Show("请至少选择一个约束方向");
                return;
            }
            // Without a label page the restraint gets an empty label.
            string tag = (this.m_labelPage != null) ? this.m_labelPage.GetLabel() : "";
            // Cast<Node> throws InvalidCastException if any selected item is not a Node, and the
            // same node list is used to look up the attached elements.
            CreateMultiRestraintCommand aRestraint = new CreateMultiRestraintCommand(m_selectionController.model, m_selectionController.selectedList.Cast<Node>().ToList(), m_localCoordinatePage.GetSelectedCoordinateSystem(), m_localCoordinatePage.GetSelectedAttachedElements(m_selectionController.selectedList.Cast<Node>().ToList()), 
                this.Level.Text, DX, DY, DZ, RX, RY, RZ,
                m_layerController.CurrentLayer, tag);
            // The command is queued before the selection is cleared, because the lists passed to
            // it were built from that selection; plugins and the selection type are refreshed
            // afterwards so other views drop the old selection.
            m_commandController.AddCommand(aRestraint);
            m_selectionController.UnselectList();
            m_selectionController.NotifyAllPluginsFromSelectionChanged();
            m_selectionController.RefreshSelectionType();
            m_localCoordinatePage.FinalizePage();
        }
        /// <summary>
        /// 多选修改
        /// </summary>
        private void NewStatus(object sender, RoutedEventArgs e)
        {
            double DX;
            double DY;
            double DZ;
            double RX;
            double RY;
            double RZ;
            GetStiffnessValues(out DX, out DY, out DZ, out RX, out RY, out RZ);
            if (DX == 0 && DY == 0 && DZ == 0 && RX == 0 && RY == 0 && RZ == 0)
            {
                MessageBox.Show("请至少选择一个约束方向");
                return;
            }

            string tag = this.m_labelPage != null ? this.m_labelPage.GetLabel() : "";
            // Uses the same Restraint filter as OfType below and keeps the selection order, so
            // each entry here is the node of the restraint at the same position; items that are
            // not restraints are skipped in both lists.
            List<Node> nodeList = new List<Node>();
            foreach (var item in m_selectionController.selectedList)
            {
                Restraint restraint = item as Restraint;
                if (restraint != null)
                {
                    nodeList.Add(restraint.Node);
                }
            }
            // Converts the selected restraints into one multi-point restraint with the form's
            // values.
            ModifyRestraintsToMultiRestraintCommand aRestraint = new ModifyRestraintsToMultiRestraintCommand(
                    m_selectionController.model,
                    m_selectionController.selectedList.OfType<Restraint>().ToList(),
                    m_localCoordinatePage.GetSelectedCoordinateSystem(),
                    m_localCoordinatePage.GetSelectedAttachedElements(nodeList),
                    this.Level.Text,
                    DX, DY, DZ, RX, RY, RZ,
                    m_layerController.CurrentLayer, tag);
            m_commandController.AddCommand(aRestraint);
            m_selectionController.UnselectList();
            m_selectionController.NotifyAllPluginsFromSelectionChanged();
            m_selectionController.RefreshSelectionType();
            m_localCoordinatePage.FinalizePage();
        }

        /// <summary>
        /// 删除约束
        /// </summary>
        private void GetStatus(object sender, RoutedEventArgs e)
        {
            // Cast<Restraint> requires every selected item to be a Restraint, otherwise it throws
            // InvalidCastException.
            RemoveRestraintCommand aRestraint = new RemoveRestraintCommand(
                m_selectionController.model, 
                m_selectionController.selectedList.Cast<Restraint>().ToList());
            m_commandController.AddCommand(aRestraint);
            // After removal the selection is cleared and plugins are notified, as in the other two
            // handlers.
            m_selectionController.UnselectList();
            m_selectionController.NotifyAllPluginsFromSelectionChanged();
            m_localCoordinatePage.FinalizePage();
        }
        #endregion
    }
}
