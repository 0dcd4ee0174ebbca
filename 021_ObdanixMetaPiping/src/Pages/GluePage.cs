/*
 * Wraps one glue checkbox and exposes its state as a bool through GetGlue and SetGlue.
 * InitializePage and FinalizePage both uncheck it, so each use of the page starts unchecked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for GluePage.xaml
    /// </summary>
    public partial class GluePage : Page
    {

        #region Constructor / Destructor
        public GluePage()
        {
            InitializeComponent();
        }
        #endregion
        #region Application Interface
        #region Application Interface Function
        #region Basic Function
        public void TranslateAll()
        {

        }
        public void InitializePage()
        {

            SetGlue(false);

        }

        public void FinalizePage()
        {
            SetGlue(false);
        }
        #endregion
        #region Common Function
        public bool GetGlue()
        {
            // Reading .Value needs IsChecked to be non-null. An indeterminate (null) checkbox
            // state would throw InvalidOperationException.
            return GlueCheckBox.IsChecked.Value;
        }
        public void SetGlue(bool aValue)
        {
            GlueCheckBox.IsChecked = aValue;
        }
        #endregion
        #endregion
        #endregion
    }
}
