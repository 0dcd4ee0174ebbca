/*
 * Shows a study preview card that passes its displayed study title to the callback given to its
 * constructor when the card is double-clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaktionslogik für StudyPreview.xaml
    /// </summary>
    public partial class StudyPreview : UserControl
    {
        Action<string> clickEvent = null;
        /// <param name="aClickEvent">study name</param>
        public StudyPreview(Action<string> aClickEvent)
        {
            this.clickEvent = aClickEvent;
            InitializeComponent();
        }

        private void StudyBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (clickEvent != null)
            {
                // Only a double click calls back; single clicks and a null callback do nothing.
                if (e.ClickCount == 2)
                {
                    this.clickEvent(this.StudyTitle.Text);
                }
            }
        }
    }
}
