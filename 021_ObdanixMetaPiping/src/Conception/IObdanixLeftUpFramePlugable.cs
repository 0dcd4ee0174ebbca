/*
 * A contract for passing an implementer a WPF Frame through SetLeftUpFrame.
 */
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Conception
{
    public interface IObdanixLeftUpFramePlugable
    {
        void SetLeftUpFrame(Frame aLeftUpFrame);
    }
}
