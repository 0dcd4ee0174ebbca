/*
 * Pairs a title string with a WPF bitmap image, both settable, without validation.
 */
namespace Obdanix.MetaPiping.Pages
{
    public class Thumbnail
    {
        public string Title { get; set; }

        public System.Windows.Media.Imaging.BitmapImage ImageData { get; set; }
    }
}
