/*
 * Six line colours, numbered by declaration order from Black = 0 to Yellow = 5.
 */
using System.Windows.Controls;
using devDept.Geometry;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Conception
{
    public enum DrawLineColor
    {
        Black,
        Red,
        Green,
        Blue,
        Fuchsia,
        Yellow
    }
}
