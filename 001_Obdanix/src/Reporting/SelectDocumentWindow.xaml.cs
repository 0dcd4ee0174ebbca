/*
 * Shows a ReportingSettingPage inside a frame as a modal dialog and returns the document file name
 * chosen there. The OK and Cancel handlers set DialogResult, which ShowModal turns into either the
 * page's documentFilename or an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Reporting
{
    /// <summary>
    /// Interaction logic for SelectDocumentWindow.xaml
    /// </summary>
    
    public partial class SelectDocumentWindow : Window
    {
        private ReportingSettingPage m_SettingPage; 

        public SelectDocumentWindow(Obdanix.SDK.IObdanixApplication aApplication, HierarchyVisiblePage aVisiblePage) {
            
            InitializeComponent(); 
            // The page gets the application before it is shown in the frame.
            m_SettingPage = new ReportingSettingPage(aVisiblePage);
            m_SettingPage.SetApplication(aApplication);
            ReportingSettingFrame.Navigate(m_SettingPage);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ShowModal() {
            
            // In WPF, closing the window through its title bar also makes ShowDialog return false,
            // so that case returns "" too.
            if (ShowDialog().Value)
            {
               
                return m_SettingPage.documentFilename;
            }
            else
            {
                return ""; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OKButton_Click(object p, RoutedEventArgs s) {
            // Setting DialogResult to true is what makes ShowModal return the page's file name.
            DialogResult = new System.Nullable<bool>(true);
            Close(); }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object p, RoutedEventArgs s) {
          
            DialogResult = false; 
            Close(); }
    }
}
