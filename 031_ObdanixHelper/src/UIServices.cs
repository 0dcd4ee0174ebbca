using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Obdanix.Helper
{
    /// <summary>
    /// Shows the wait cursor while a long task runs on the UI thread; the cursor goes back to
    /// normal once the dispatcher is idle again.
    /// </summary>
    public static class UIServices
    {
        static bool s_IsBusy;

        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        static void SetBusyState(bool aBusy)
        {
            if (aBusy == s_IsBusy)
                return;
            s_IsBusy = aBusy;
            Mouse.OverrideCursor = aBusy ? Cursors.Wait : null;
            if (aBusy && Application.Current != null)
            {
                DispatcherTimer timer = new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, OnIdle, Application.Current.Dispatcher);
                timer.Start();
            }
        }

        static void OnIdle(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            SetBusyState(false);
        }
    }
}
