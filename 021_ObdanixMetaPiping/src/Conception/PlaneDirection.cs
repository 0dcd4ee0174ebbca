using System.Windows.Controls;
using devDept.Geometry;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Conception
{
    /// <summary>
    /// NoPlane is first and so is the default value, 0.
    /// </summary>
    public enum PlaneDirection
    {
        NoPlane,
        Horizontal,
        Vertical
    }
}
