/*
 * Offers a dialog for picking one earlier analysis from a list of templates. Each list item shows
 * the template's analysis name and carries the template in its Tag. Choosing an item loads that
 * template's data and lists it as key and value lines. OK sets DialogResult to true, after which
 * the caller reads the choice from GetSelectedTemplate.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;using System.Runtime.CompilerServices;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for SelectAnalysisWindow.xaml
    /// </summary>
    public partial class SelectAnalysisWindow : Window
    {
        FEABaseTemplate m_SelectedTemplate = null;

        public SelectAnalysisWindow()
        {
            InitializeComponent();
        }

        /// <summary>The earlier analyses to choose from, one list item each, carrying its template.</summary>
        public SelectAnalysisWindow(Obdanix.SDK.IObdanixApplication aApplication, List<FEABaseTemplate> aTemplates) : this()
        {
            // OK stays disabled until the first selection change.
            OKButton.IsEnabled = false;
            foreach (FEABaseTemplate template in aTemplates)
            {
                lbAnalysis.Items.Add(new ListBoxItem { Content = template.analyseName, Tag = template });
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FEABaseTemplate GetSelectedTemplate()
        {
            // This returns null until an item has been selected, and it returns the last selection
            // even after Cancel.
            return m_SelectedTemplate;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void LbAnalysis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK is enabled on every selection change; if the selection becomes empty, the
            // null-conditional yields a null template, the results are cleared and
            // GetSelectedTemplate returns null.
            OKButton.IsEnabled = true;

            m_SelectedTemplate = (FEABaseTemplate)((ListBoxItem)this.lbAnalysis.SelectedItem)?.Tag;

            lbResults.Items.Clear();

            if (m_SelectedTemplate == null)
                return;

            // LoadData runs again on each selection change, adding one line per pair with the key
            // and value joined by a separator.
            foreach (KeyValuePair<string, string> lPair in m_SelectedTemplate.LoadData())
                lbResults.Items.Add(lPair.Key + StrategyVisitorWrapper.HiddenString(3108) + lPair.Value);
        }
    }
}
