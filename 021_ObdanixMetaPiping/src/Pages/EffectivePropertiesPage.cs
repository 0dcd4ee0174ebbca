/*
 * Shows the effective outer diameter and wall thickness of a single selected piping element, but
 * only when the applicable piping code is class C1. The host passes in the application, selection
 * controller and frame through the setters before calling InitializePage. SelectionChanged hides
 * and clears the page, then reopens it for one selected node, or for one piping element whose code
 * is C1. GetMKSProperties reads the edited text back and converts it to MKS units. The m_IsActive
 * flag stops the expander handler from resizing the frame while the page is inactive or being
 * refreshed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for EffectivePropertiesPage.xaml
    /// </summary>
    public partial class EffectivePropertiesPage : Page
    {
        #region Application Interface
        #region Application Interface Function
        #region Basic Function
        internal SDK.IObdanixApplication m_Application;
        internal Selection.SelectionController m_SelectionController;

        /// <summary>
        /// Set false before InitializePage and after FinalizePage. SelectionChanged also clears it
        /// while it sets the expander, so that the expander handler leaves the frame height alone.
        /// </summary>
        bool m_IsActive;
        System.Windows.Controls.Frame m_Frame;

        public void SetApplication(SDK.IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetSelectionController(Selection.SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void SetFrame(System.Windows.Controls.Frame aFrame)
        {
            m_Frame = aFrame;
        }
        public void TranslateAll()
        {

        }
        public void InitializePage()
        {
            m_IsActive = true;
            SelectionChanged();
            // Both tooltips show the Diameter unit label, because the thickness is also converted
            // with the Diameter unit in SelectionChanged and GetMKSProperties.
            OD.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Core.UNIT.Diameter);
            WT.ToolTip = m_SelectionController.model.Units.GetUnitLabel(Core.UNIT.Diameter);

        }

        public void FinalizePage()
        {
            m_IsActive = false;
        }
        #endregion

        #region Common Function
        public void SelectionChanged()
        {
            if (!m_IsActive)
                return;
            if (m_SelectionController == null)
                return;

            // The frame is collapsed and the fields are cleared first, so any selection that
            // misses the C1 cases below leaves the page hidden and empty.
            m_Frame.Height = 0;
            // Setting the expander below raises Expander_ExpandedChanged. With the flag cleared,
            // that handler skips its resize and keeps the heights chosen here. The flag is
            // restored at the end of the method.
            m_IsActive = false;
            expander.IsExpanded = false;
            OD.Text = "";
            WT.Text = "";

            if (m_SelectionController.selectedList.Count == 1)
            {
                // The model-wide calculation code is the default. A piping element's own code,
                // when it is not null, replaces it.
                var pCode = (Core.PipingCode)m_SelectionController.model.CalculationCode;
                Core.Piping target = null;
                // A selected node opens the page at height 50 when the model code is C1, but its
                // fields stay empty.
                if (m_SelectionController.selectedList[0] is Core.Node)
                {
                    if (pCode.Class == Core.PipingClass.C1)
                    {
                        m_Frame.Height = 50;
                        expander.IsExpanded = true;
                    }
                }
                else
                {
                    target = m_SelectionController.selectedList[0] as Core.Piping;
                    if (target != null)
                    {
                        if (target.PipingCode != null)
                        {
                            pCode = target.PipingCode;
                        }

                        if (pCode.Class == Core.PipingClass.C1)
                        {
                            m_Frame.Height = 50;
                            expander.IsExpanded = true;
                            // An effective value of 0 counts as unset and is shown as empty text
                            // rather than as a converted zero.
                            if (target.EffectiveDiameter != 0)
                                OD.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Core.UNIT.Diameter, target.EffectiveDiameter, 20, false);
                            else
                                OD.Text = "";
                            if (target.EffectiveThickness != 0)
                                WT.Text = m_SelectionController.model.Units.ConvertFromMKSToString(Core.UNIT.Diameter, target.EffectiveThickness, 20, false);
                            else
                                WT.Text = "";
                        }
                    }
                }
            }

            m_IsActive = true;
        }

        public void GetMKSProperties(out double aMKSEffectiveDiameter, out double aMKSeffectiveThickness)
        {
            double effectiveDiameter, effectiveWallThickness;
            // Empty or unparsable text is parsed as 0.0 before conversion. For example, a cleared
            // OD field gives ConvertToMKS(Diameter, 0.0).
            if (!double.TryParse(OD.Text, out effectiveDiameter))
                effectiveDiameter = 0.0;
            if (!double.TryParse(WT.Text, out effectiveWallThickness))
            {
                effectiveWallThickness = 0.0;
            }

            aMKSEffectiveDiameter = m_SelectionController.model.Units.ConvertToMKS(Core.UNIT.Diameter, effectiveDiameter);
            aMKSeffectiveThickness = m_SelectionController.model.Units.ConvertToMKS(Core.UNIT.Diameter, effectiveWallThickness);
        }
        #endregion
        #region Event Handler
        private void Expander_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            if (m_IsActive)
            {
                // Only user toggles while the page is active resize the frame: 50 when expanded,
                // 25 when collapsed.
                m_Frame.Height = expander.IsExpanded ? 50 : 25;
            }
        }
        #endregion
        #endregion
        #endregion

        public EffectivePropertiesPage()
        {
            InitializeComponent();
        }
    }

}
