/*
 * Holds one fastener for display in the user's unit system. SetSelected deep-clones an MKS
 * fastener and converts the clone to user units, while GetSelected returns a deep clone converted
 * back to MKS. The page is built in code as a two-row grid, with a top panel above a tree view.
 * Checkbox events from the tree change the held fastener, save the model to _FilePath and refresh
 * the page; events raised while _IsRefreshing is set are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.Treeview;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Page showing the properties of a fastener
    /// </summary>
    public partial class FastenerPropertiesPage
       : Page
    {
        #region Construction and Initialization ##################################################
        public FastenerPropertiesPage()
        {
            // MainGrid, TopPanel and TreeView are created here, so they are available once the
            // constructor returns.
            InitializeComponent();
        }

        /// <summary>
        /// Row 0 takes the top panel's own height and row 1 gives the tree view all the remaining
        /// space.
        /// </summary>
        public void InitializeComponent()
        {
            MainGrid = new Grid();
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            TopPanel = new StackPanel();
            Grid.SetRow(TopPanel, 0);
            MainGrid.Children.Add(TopPanel);

            TreeView = new ExtendedTreeview();
            Grid.SetRow(TreeView, 1);
            MainGrid.Children.Add(TreeView);

            Content = MainGrid;
        }
        #endregion Construction and Initialization

        #region Access Functions - Get/Set Selected ###############################################
        public Fastener GetSelected()
        {
            // There is no model after SetSelected was called with a null fastener, so null is
            // returned.
            if (m_FastenerModel == null ||
                m_FastenerModel.fastener == null)
                return null;
            // Cloning before the conversion keeps the held fastener in user units for the page.
            var element = m_FastenerModel.fastener.DeepClone();
            element.ConvertToMKS(m_UserUnits);
            return element;
        }

        public void SetSelected(UNITSYSTEM aUserUnits, Fastener aMKSFastener)
        {
            var tempElement = aMKSFastener?.DeepClone();
            // The unit system is stored first because GetSelected uses the same value to convert
            // back to MKS.
            m_UserUnits = aUserUnits;
            if (m_FastenerModel == null)
                m_FastenerModel = new FastenerModel(@"");
            // A null fastener discards the model that was just created, so GetSelected returns
            // null until a fastener is set again.
            if (tempElement == null)
                m_FastenerModel = null;
            else
            {
                m_FastenerModel.fastener = tempElement;
                // The clone arrives in MKS and is converted to the user's units for display.
                m_FastenerModel.fastener.ConvertFromMKS(m_UserUnits);
            }
            Refresh();
        }
        #endregion Access Functions - Get/Set Selected

        #region Events ###########################################################################
        /// <summary>
        /// Ignored while _IsRefreshing is set. Each handled event saves the model and
        /// refreshes the page.
        /// </summary>
        void CheckBoxClicked(ExtendedTreeviewItem item, CheckBox checkBox, string eventName, int index)
        {
            if (_IsRefreshing)
                return;

            // Checked copies each Cr value into its Ucr counterpart, for example SCr into SUcr,
            // and unchecked sets all five Ucr fields to zero.
            if (eventName == @"checkbox_clicked")
            {
                if (checkBox.IsChecked.Value)
                {
                    m_FastenerModel.fastener.HminUcr = m_FastenerModel.fastener.HminCr;
                    m_FastenerModel.fastener.SminUcr = m_FastenerModel.fastener.SminCr;
                    m_FastenerModel.fastener.CUcr = m_FastenerModel.fastener.CCr;
                    m_FastenerModel.fastener.CminUcr = m_FastenerModel.fastener.CminCr;
                    m_FastenerModel.fastener.SUcr = m_FastenerModel.fastener.SCr;
                }
                else
                {
                    m_FastenerModel.fastener.HminUcr = 0;
                    m_FastenerModel.fastener.SminUcr = 0;
                    m_FastenerModel.fastener.CUcr = 0;
                    m_FastenerModel.fastener.CminUcr = 0;
                    m_FastenerModel.fastener.SUcr = 0;
                }
                // Each handled branch saves, refreshes and returns, so one event triggers at most
                // one branch.
                m_FastenerModel.SaveToFile(_FilePath);
                Refresh();
                return;
            }

            if (eventName == @"BeforeLoad")
            {
                // Whatever the checkbox state, H1, Ccrsp1, H2, Ccrsp2 and Ccrsp are cleared.
                m_FastenerModel.fastener.ConcreteThicknessDependence = checkBox.IsChecked.Value;
                m_FastenerModel.fastener.H1 = 0;
                m_FastenerModel.fastener.Ccrsp1 = 0;
                m_FastenerModel.fastener.H2 = 0;
                m_FastenerModel.fastener.Ccrsp2 = 0;
                m_FastenerModel.fastener.Ccrsp = 0;
                m_FastenerModel.SaveToFile(_FilePath);
                Refresh();
                return;
            }
        }
        #endregion Events
    }
}
