namespace Obdanix.FEA
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Analysis page.
    /// </summary>
    public partial class FEAAnalysisPage : Page
    {
        private Action OnAnalysisButtonClick = null;

        /// <summary>
        /// Contructor
        /// </summary>
        public FEAAnalysisPage()
        {
            InitializeComponent();
        }

        /// <summary>The analysis button, which runs the solver through the window.</summary>
        public FEAAnalysisPage(Action aOnAnalysisButtonClick) : this()
        {
            OnAnalysisButtonClick = aOnAnalysisButtonClick;
        }

        /// <summary>
        /// Invokes the analysis callback
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The callback is optional; with none set, the click does nothing.
            if (OnAnalysisButtonClick != null)
            {
                OnAnalysisButtonClick();
            }
        }
    }
}
