/*
 * Shows and edits the tee at a single selected node in a WPF page. The selection controller
 * supplies the node and the model's units, and the specification controller supplies the material
 * and catalog data. InitializePage runs only after the three setters; it marks the page loaded and
 * calls SelectionChanged. SelectionChanged resets the public NodeTeeStatus and Tee fields,
 * rebuilds the type combo with FillTeeTypes, picks an index through GetTeeTypeIndex and fills the
 * boxes from the model tee or from the specification. PublishPool shows the boxes that fit the
 * combo index and material, and GetTeeValuesInMKS reads the boxes back into model units.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for TeePage.xaml
    /// </summary>
    public partial class TeePage : Page
    {

        public TeePage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Passed to ModelHelper.GetTeeTypeTranslatedText for every combo item, so it must be set
        /// before the list is first filled.
        /// </summary>
        IObdanixApplication m_Application;

        /// <summary>
        /// Supplies the spec material used to choose the list and the catalog lookups for three
        /// bare pipes; SelectionChanged does not check it for null, so it must be set before a
        /// single node can be shown.
        /// </summary>
        SpecController m_SpecificationController;
        /// <summary>
        /// Source of the selection and of the model whose Units convert between MKS values and
        /// display text; while it is null, InitializePage does nothing and SelectionChanged stops
        /// right after its reset.
        /// </summary>
        SelectionController m_SelectionController;

        /// <summary>
        /// Gate read by SelectionChanged: while false, that method resets the public fields but
        /// leaves every control untouched.
        /// </summary>
        private bool m_PageIsLoaded = false;

        /// <summary>
        /// Classification of the last node examined, readable by callers; SelectionChanged resets
        /// it to Other before examining the node, and PublishPool overwrites it too.
        /// </summary>
        public NodeTeeStatus NodeTeeStatus;

        /// <summary>
        /// Tee found at the selected node through the out parameter of GetNodeTeeStatus, or null
        /// after a reset.
        /// </summary>
        public Tee Tee;

        /// <summary>
        /// The three setters only store references and refresh nothing, so call them before
        /// InitializePage.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecificationController = aSpecController;
        }

        public void TranslateAll()
        {
        }

        public void InitializePage()
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1108) && m_SelectionController != null)
            {
                // Set before SelectionChanged, because that method returns early while the flag is
                // false.
                m_PageIsLoaded = true;

                SelectionChanged();

                // ShowOnDisabled lets the unit tooltip appear even when a box is disabled; each
                // box's tooltip names the unit its text is written in.
                this.TN.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.TN.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.RP.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.RP.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.PD.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.PD.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.R2.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.R2.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.RX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.RX.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.RE.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.RE.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
                this.CL.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                // CL and BL take the length unit, while the other boxes, L1 included, take the
                // diameter unit, matching the conversions in SelectionChanged and
                // GetTeeValuesInMKS.
                this.CL.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                this.BL.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.BL.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                this.L1.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                this.L1.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            }
        }

        public void FinalizePage()
        {
            // Afterwards SelectionChanged still clears NodeTeeStatus and Tee but leaves the
            // controls alone until InitializePage runs again.
            m_PageIsLoaded = false;
        }

        public void SelectionChanged()
        {
            if (!ParamsDatabaseConfig.InvokeReponse(1112)) return;

            // Reset before the loaded check, so even while the page is unloaded the public fields
            // do not keep the tee of an earlier selection.
            NodeTeeStatus = NodeTeeStatus.Other;
            Tee = null;

            if (m_SelectionController == null || m_PageIsLoaded == false) return;

            // Cleared first so that an early return below leaves no stale type selected.
            TeeType.SelectedIndex = -1;
            TeeType.IsEnabled = true;

            // Only one selected node is edited; zero or several items leave no type selected and
            // the combo enabled.
            if (m_SelectionController.selectedList.Count != 1) return;

            Node node = m_SelectionController.selectedList[0] as Node;
            if (node == null) return;

            NodeTeeStatus = ModelHelper.GetNodeTeeStatus(m_SelectionController.model, node, out Tee);

            // The list has to be rebuilt for this tee's material before GetTeeTypeIndex computes an
            // index into it.
            FillTeeTypes(Tee);

            // The index is set before the boxes are filled: if PublishPool runs on the index
            // change, it empties every box, and the values written afterwards survive.
            if (NodeTeeStatus == NodeTeeStatus.Tee)
            {
                TeeType.SelectedIndex = GetTeeTypeIndex(Tee, Tee.Type);

                // Model values are stored in MKS and are shown converted to display units; CL and
                // BL take the lengths of the Run1 and Branch pipes.
                TN.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.TN, 20, false);
                RP.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.RP, 20, false);
                PD.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.PD, 20, false);
                R2.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.R2, 20, false);
                RX.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.RX, 20, false);
                RE.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.RE, 20, false);
                L1.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, Tee.L1, 20, false);
                CL.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, Tee.Run1.DL.Length, 20, false);
                BL.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, Tee.Branch.DL.Length, 20, false);

                ChkVar.IsChecked = Tee.Taper;

                // This second call, without the out tee, decides whether the combo is editable: it
                // stays enabled only when that status is ThreePipesRegular, and otherwise the
                // existing tee's type is locked.
                TeeType.IsEnabled = (ModelHelper.GetNodeTeeStatus(m_SelectionController.model, node) == NodeTeeStatus.ThreePipesRegular);
            }
            else if (NodeTeeStatus == NodeTeeStatus.ThreePipesRegular)
            {
                // Three pipes with no tee yet: WeldingTee is the default, replaced only if the
                // specification yields a tee for these sizes.
                TeeType.SelectedIndex = GetTeeTypeIndex(Tee, Obdanix.MetaPiping.Core.TeeType.WeldingTee);

                // Each element is first initialized in the specification, and then its diameter
                // and thickness are matched to a pipe group whose DN serves as a catalog key.
                m_SpecificationController.InitializeSelectionSpecificationOfElement(Tee.Run1, null, 0);
                PipeGroupModel pipeGroup = m_SpecificationController.GetPipeGroupByDimensions(Tee.Run1.Section.Diameter, Tee.Run1.Section.Thickness, true);
                if (pipeGroup != null)
                {
                    string dn = pipeGroup.DN;
                    m_SpecificationController.InitializeSelectionSpecificationOfElement(Tee.Run2, null, 0);
                    pipeGroup = m_SpecificationController.GetPipeGroupByDimensions(Tee.Run2.Section.Diameter, Tee.Run2.Section.Thickness, true);
                    if (pipeGroup != null)
                    {
                        string dn2 = pipeGroup.DN;
                        // Only equal run DNs lead to a catalog lookup; with different run sizes
                        // the WeldingTee default stays and the boxes keep the values they already
                        // had.
                        if (dn == dn2)
                        {
                            m_SpecificationController.InitializeSelectionSpecificationOfElement(Tee.Branch, null, 0);
                            // dn2 now holds the branch DN, read from currentPipingValues after the
                            // branch was initialized, so the lookup below is keyed by run DN and
                            // branch DN.
                            dn2 = m_SpecificationController.currentPipingValues.SpecSection.DN;

                            SpecificationTeeItem existingTee = m_SpecificationController.GetTeeByPipeNames(dn, dn2);

                            // A catalog tee fills every field; otherwise WeldingTeeExists can
                            // still supply the collector and branch lengths.
                            if (existingTee != null)
                            {
                                TeeType.SelectedIndex = GetTeeTypeIndex(Tee, existingTee.Type);
                                TN.Text = existingTee.TN_TB_Y.ToString();
                                RP.Text = existingTee.RP.ToString();
                                PD.Text = existingTee.PD.ToString();
                                R2.Text = existingTee.R2.ToString();
                                RX.Text = existingTee.RX.ToString();
                                RE.Text = existingTee.RE.ToString();
                                L1.Text = existingTee.L1.ToString();
                                CL.Text = existingTee.CollectorLength.ToString();
                                BL.Text = existingTee.BranchLength.ToString();
                                ChkVar.IsChecked = (existingTee.ThicknessType == 1);
                            }
                            else
                            {
                                double collectorLength = 0;
                                double branchLength = 0;
                                double limitLength = 0;

                                // If this returns false, no field is filled and the WeldingTee
                                // default set above remains.
                                if (m_SpecificationController.WeldingTeeExists(dn, dn2, out collectorLength, out branchLength, out limitLength))
                                {
                                    TeeType.SelectedIndex = GetTeeTypeIndex(Tee, Obdanix.MetaPiping.Core.TeeType.WeldingTee);
                                    CL.Text = collectorLength.ToString();
                                    BL.Text = branchLength.ToString();
                                    ChkVar.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            else if (NodeTeeStatus != NodeTeeStatus.Other)
            {
                // Any other recognised status gets the Fabricated type; ThreePipesRegular was
                // handled by the branch above, so this comparison disables the combo here.
                TeeType.SelectedIndex = GetTeeTypeIndex(Tee, Obdanix.MetaPiping.Core.TeeType.Fabricated);
                TeeType.IsEnabled = (NodeTeeStatus == NodeTeeStatus.ThreePipesRegular);
            }
        }

        /// <summary>
        /// Builds the combo list in a fixed order, and that order is a contract. GetTeeTypeIndex casts
        /// a TeeType to an int to get a list index, and PublishPool switches on the index. Both
        /// only line up when the items are added in enum order.
        /// </summary>
        private void FillTeeTypes(Tee tee)
        {
            if (ParamsDatabaseConfig.InvokeReponse(1116))
            {
                return;
            }

            // Cleared and rebuilt on each call so that the items follow the material of the
            // current tee.
            TeeType.Items.Clear();

            // GetTeeTypeIndex derives the material the same way, which keeps the list and the
            // computed index in step.
            MaterialType pairMaterial = ModelHelper.GetTeeMaterialType(tee, m_SpecificationController.currentPipingValues.SpecMaterial);

            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.WeldingTee);

            // HDPE stops after two items, which is why GetTeeTypeIndex maps HDPE types to 0 or 1.
            if (pairMaterial == MaterialType.HDPE)
            {
                AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.Fabricated);
                return;
            }

            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.WeldingTee);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.Fabricated);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.FabricatedReinfXsBranch);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.ExtrudedOutlet);

            // Composite stops after five items, so its indices end at 4, and 4 is the only
            // PublishPool case that tests for composite.
            if (pairMaterial == MaterialType.Composite)
            {
                return;
            }

            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.Weldolet);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.SweepoletFlush);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.BranchConnection);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.WeldedInContourInsert);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.ExtrudedOutlet);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.ForgedTee);
            AddTeeTypeItem(pairMaterial, Obdanix.MetaPiping.Core.TeeType.SocketWeldTee);
        }

        /// <summary>
        /// The enum value is kept in Tag, so GetTeeValuesInMKS reads the chosen type back from the
        /// item rather than from its index. Inside this class the simple name TeeType in an
        /// expression means the combo, so enum values are written with the full namespace; as the
        /// parameter's type it names the enum.
        /// </summary>
        private void AddTeeTypeItem(MaterialType material, TeeType type)
        {
            TeeType.Items.Add(new ComboBoxItem() { Content = ModelHelper.GetTeeTypeTranslatedText(m_Application, material, type), Tag = type });
        }

        /// <summary>
        /// Returns the combo index for a tee type, given the list that FillTeeTypes built for the same
        /// material. For polyethylene, any type other than WeldingTee maps to 1. For example,
        /// ExtrudedTee gives 1 there but gives its enum value for other materials.
        /// </summary>
        private int GetTeeTypeIndex(Tee tee, TeeType reference)
        {
            MaterialType pairMaterial = ModelHelper.GetTeeMaterialType(tee, m_SpecificationController.currentPipingValues.SpecMaterial);

            if (pairMaterial == MaterialType.HDPE)
            {
                return (reference != Obdanix.MetaPiping.Core.TeeType.WeldingTee) ? 1 : 0;
            }

            // For every other material the enum's integer value is taken as the position in the
            // list.
            return (int)reference;
        }

        /// <summary>
        /// Decides which dimension boxes the selected combo index shows. It hides and empties every
        /// box, re-reads the single selected node to learn the pair material, and then shows the
        /// boxes that index needs.
        /// </summary>
        private void PublishPool(object sender, SelectionChangedEventArgs e)
        {
            if (ParamsDatabaseConfig.InvokeReponse(1120))
            {
                return;
            }

            TNText.Visibility = Visibility.Hidden;
            TN.Visibility = Visibility.Hidden;
            RPText.Visibility = Visibility.Hidden;
            RP.Visibility = Visibility.Hidden;
            PDText.Visibility = Visibility.Hidden;
            PD.Visibility = Visibility.Hidden;
            RXText.Visibility = Visibility.Hidden;
            RX.Visibility = Visibility.Hidden;
            R2Text.Visibility = Visibility.Hidden;
            R2.Visibility = Visibility.Hidden;
            REText.Visibility = Visibility.Hidden;
            RE.Visibility = Visibility.Hidden;
            L1Text.Visibility = Visibility.Hidden;
            L1.Visibility = Visibility.Hidden;
            CLText.Visibility = Visibility.Hidden;
            CL.Visibility = Visibility.Hidden;
            BLText.Visibility = Visibility.Hidden;
            BL.Visibility = Visibility.Hidden;
            VarText.Visibility = Visibility.Hidden;
            ChkVar.Visibility = Visibility.Hidden;

            // Because the texts are emptied here, whatever changes the combo index must fill the
            // boxes afterwards, as SelectionChanged does.
            TN.Text = "";
            RP.Text = "";
            PD.Text = "";
            R2.Text = "";
            RX.Text = "";
            RE.Text = "";
            L1.Text = "";
            CL.Text = "";
            BL.Text = "";
            ChkVar.IsChecked = false;

            // Carbon steel is the fallback when the selection is not exactly one node, so the
            // general visibility rules apply.
            MaterialType pairMaterial = MaterialType.CarbonSteel;

            if (m_SelectionController.selectedList.Count == 1)
            {
                Node node = m_SelectionController.selectedList[0] as Node;
                if (node != null)
                {
                    // This also overwrites the public NodeTeeStatus and Tee fields that
                    // SelectionChanged set.
                    NodeTeeStatus = ModelHelper.GetNodeTeeStatus(m_SelectionController.model, node, out Tee);
                    pairMaterial = ModelHelper.GetTeeMaterialType(Tee, m_SpecificationController.currentPipingValues.SpecMaterial);
                }
            }

            // HDPE and composite keep the boxes hidden for indices 0, 1 and 3, and composite alone
            // shows RP at index 4.
            bool isSpecialMaterial = pairMaterial == MaterialType.HDPE || pairMaterial == MaterialType.Composite;

            // Indices 2 and 5, -1 after a reset, and any index without a case leave every box
            // hidden. For example, index 7 on carbon steel shows only RX.
            switch (TeeType.SelectedIndex)
            {
                case 0:
                    if (!isSpecialMaterial)
                    {
                        L1Text.Visibility = Visibility.Visible;
                        L1.Visibility = Visibility.Visible;
                        TNText.Visibility = Visibility.Visible;
                        TN.Visibility = Visibility.Visible;
                        RPText.Visibility = Visibility.Visible;
                        RP.Visibility = Visibility.Visible;
                        R2Text.Visibility = Visibility.Visible;
                        R2.Visibility = Visibility.Visible;
                        VarText.Visibility = Visibility.Visible;
                        ChkVar.Visibility = Visibility.Visible;
                    }
                    break;
                case 1:
                    if (!isSpecialMaterial)
                    {
                        TNText.Visibility = Visibility.Visible;
                        TN.Visibility = Visibility.Visible;
                        RXText.Visibility = Visibility.Visible;
                        RX.Visibility = Visibility.Visible;
                        CLText.Visibility = Visibility.Visible;
                        CL.Visibility = Visibility.Visible;
                        BLText.Visibility = Visibility.Visible;
                        BL.Visibility = Visibility.Visible;
                    }
                    break;
                case 3:
                    if (!isSpecialMaterial)
                    {
                        PDText.Visibility = Visibility.Visible;
                        PD.Visibility = Visibility.Visible;
                        REText.Visibility = Visibility.Visible;
                        RE.Visibility = Visibility.Visible;
                    }
                    break;
                case 4:
                    if (pairMaterial == MaterialType.Composite)
                    {
                        RPText.Visibility = Visibility.Visible;
                        RP.Visibility = Visibility.Visible;
                    }
                    break;
                case 6:
                case 10:
                case 11:
                    L1Text.Visibility = Visibility.Visible;
                    L1.Visibility = Visibility.Visible;
                    TNText.Visibility = Visibility.Visible;
                    TN.Visibility = Visibility.Visible;
                    RPText.Visibility = Visibility.Visible;
                    RP.Visibility = Visibility.Visible;
                    R2Text.Visibility = Visibility.Visible;
                    R2.Visibility = Visibility.Visible;
                    VarText.Visibility = Visibility.Visible;
                    ChkVar.Visibility = Visibility.Visible;
                    break;
                case 7:
                    RXText.Visibility = Visibility.Visible;
                    RX.Visibility = Visibility.Visible;
                    break;
                case 8:
                    TNText.Visibility = Visibility.Visible;
                    TN.Visibility = Visibility.Visible;
                    RXText.Visibility = Visibility.Visible;
                    RX.Visibility = Visibility.Visible;
                    break;
                case 9:
                    RPText.Visibility = Visibility.Visible;
                    RP.Visibility = Visibility.Visible;
                    break;
            }
        }

        public void SpecificationChanged()
        {
            // The spec material and catalog shape the list and the defaults, so a specification
            // change reruns the whole selection refresh.
            SelectionChanged();
        }

        /// <summary>
        /// Builds a CurrentTeeValues in model units from the combo and the boxes. The type comes
        /// from the Tag of the selected item, so an item must be selected. Text that fails to parse
        /// with the current culture becomes 0 before conversion; for example, an empty TN box gives
        /// 0, which is then converted like any other number.
        /// </summary>
        public CurrentTeeValues GetTeeValuesInMKS()
        {
            TeeType Type = (TeeType)((ComboBoxItem)TeeType.SelectedItem).Tag;
            double tn;
            if (!double.TryParse(TN.Text, out tn))
            {
                tn = 0;
            }

            double rp;
            if (!double.TryParse(RP.Text, out rp))
            {
                rp = 0;
            }

            double pd;
            if (!double.TryParse(PD.Text, out pd))
            {
                pd = 0;
            }

            double r2;
            if (!double.TryParse(R2.Text, out r2))
            {
                r2 = 0;
            }

            double rX;
            if (!double.TryParse(RX.Text, out rX))
            {
                rX = 0;
            }

            double re;
            if (!double.TryParse(RE.Text, out re))
            {
                re = 0;
            }

            double l1;
            if (!double.TryParse(L1.Text, out l1))
            {
                l1 = 0;
            }

            bool taper = ChkVar.IsChecked.Value;

            // The parsed numbers are in display units; L1 uses the diameter unit, like its tooltip
            // in InitializePage.
            tn = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, tn);
            rp = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, rp);
            pd = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, pd);
            r2 = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, r2);
            rX = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, rX);
            re = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, re);
            l1 = m_SelectionController.model.Units.ConvertToMKS(UNIT.Diameter, l1);

            // CL and BL are passed as raw text to a string overload of ConvertToMKS, so their
            // parsing is left to the unit service rather than the zero fallback above.
            double cl = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, CL.Text);
            double bl = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, BL.Text);

            return new CurrentTeeValues(Type, tn, rp, pd, r2, rX, re, l1, taper, cl, bl);
        }
    }
}
