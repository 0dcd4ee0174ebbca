using Obdanix.MetaPiping.Core;
using System.Windows.Media;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception;
namespace Obdanix.MetaPiping.Revision
{
    #region Class BaseSectionBased

    /// <summary>
    /// Holds the display data shared by section types: a WPF brush, a name and a description.
    /// </summary>
    public class BaseSectionBased
    {
        #region Properties
        /// <summary>
        /// Gets or sets the brush.
        /// </summary>
        public SolidColorBrush Brush { get; set; }
        /// <summary>
        /// Gets or sets the name of of the element.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name and Description stay null until set.
        /// </summary>
        public string Description { get; set; }
        #endregion

    }

    #endregion
}
