/*
 * Shows the given templates as clickable thumbnails in a modal window and returns the clicked one,
 * or null if the window closes without a click.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdanix.SDK;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    public partial class SelectTemplateWindow : Window
    {
        FEABaseTemplate _SelectedTemplate;
        List<FEABaseTemplate> _TemplateList;
        public SelectTemplateWindow(IObdanixApplication aApplication, List<FEABaseTemplate> aTemplateList)
        {
            InitializeComponent();
            // Stays null unless a thumbnail is clicked, so ShowModal returns null when the window
            // is closed any other way.
            _SelectedTemplate = null;
            _TemplateList = aTemplateList;
            Title = aApplication.GetTranslated(StrategyVisitorWrapper.HiddenString(3116));
        }
        public FEABaseTemplate ShowModal()
        {
            List<Thumbnail> lThumbails = new List<Thumbnail>();
            foreach (var lTemplate in _TemplateList)
            {
                // Data holds the template itself, so a click can map back to it.
                Thumbnail lThumbnail = new Thumbnail() { ImageData = lTemplate.image, Title = lTemplate.description, Data = (lTemplate) };
                lThumbails.Add(lThumbnail);
            }
            Thumbnails.ItemsSource = lThumbails;
            // Blocks until the window closes, so the click handler has set the result before this
            // returns.
            ShowDialog();
            return _SelectedTemplate;
        }

        private void OnThumbnailMouseDown(object aSender, MouseButtonEventArgs e)
        {
            Close();
            // The sender's Tag must hold an FEABaseTemplate, or this cast throws.
            _SelectedTemplate = (FEABaseTemplate)((Image)aSender).Tag;
        }
    }
}
