using System.Runtime.InteropServices;
using System.Windows;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Moves the pointer onto a point of a control given in the 3D view's screen coordinates
    /// (device pixels, Y counted from the bottom).
    /// </summary>
    internal static class MouseUtils
    {
        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        internal static void MoveMouse(FrameworkElement aControl, double aHeight, double aX, double aY, float aScreenScale)
        {
            Point screenPoint = aControl.PointToScreen(new Point(aX / aScreenScale, aHeight - aY / aScreenScale));
            SetCursorPos((int)screenPoint.X, (int)screenPoint.Y);
        }
    }
}
