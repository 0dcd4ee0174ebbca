using Obdanix;
using Obdanix.MetaPiping.Core;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Holds a list of elements, though no Redo or Undo is defined in this class.
    /// </summary>
    public class ChangeElementLengthCommand : BaseCommand
    {
        #region Variables

        List<Element> elements;

        #endregion

        internal static bool CancelOrder()
        {
            return true;
        }

        internal static bool VisitOrder()
        {
            return false;
        }

    }
}
