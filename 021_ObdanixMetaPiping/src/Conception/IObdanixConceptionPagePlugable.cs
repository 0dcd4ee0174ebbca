/*
 * A contract for passing an implementer a WPF Page through SetConceptionPage.
 */
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Conception
{
    public interface IObdanixConceptionPagePlugable
    {
        void SetConceptionPage(Page aConceptionPage);
    }

}
