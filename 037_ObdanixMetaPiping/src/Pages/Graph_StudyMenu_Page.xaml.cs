using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for Graph_StudyMenu_Page.xaml
    /// </summary>
    public partial class Graph_StudyMenu_Page : Page
    {
        ///<summary>Edit click event handler</summary>
        public delegate void EditClickHander();
        ///<summary>Edit click event</summary>
        public event EditClickHander? OnEditClick;

        public Graph_StudyMenu_Page()
        {
            InitializeComponent();
        }

        /// <summary>Button or confirmation press method</summary>
        /// <param name="sender">Control that triggered this call</param>
        /// <param name="e">Routed event args</param>
        private void PopCandidate(object sender, RoutedEventArgs e)
        {
            if (OnEditClick != null)
            {
                OnEditClick();
            }
        }

        /// <summary>Appearance creator from image file</summary>
        /// <param name="aFilename">Full path appearance file name to load</param>
        public void SetPreview(string aFilename) 
        {
            if (aFilename != "")
            {
                MemoryStream? memoryStream = null;
                BitmapImage? bitmap = null;

                memoryStream = new MemoryStream();
                bitmap = new BitmapImage();

                // Read file and fill memory stream
                byte[] data = File.ReadAllBytes(aFilename);
                // The file is copied into memory so no handle on the image file stays open once
                // the bitmap is built.
                memoryStream.Write(data, 0, data.Length);
                memoryStream.Position = 0;

                // Load preview image
                bitmap.BeginInit();
                // The stream is never disposed; the bitmap reads it on demand, so closing it
                // before loading finishes would break the image.
                bitmap.StreamSource = memoryStream;
                bitmap.EndInit();
                preview.Source = bitmap;
            }
            else preview.Source = null;
        }
    }
}
