/*
 * Declares a single parameterless callback, ApplicationStarted, for implementers to provide.
 */
using System.Windows;

namespace Obdanix.SDK
{
    public interface IObdanixStartApplicationObserver
    {
        void ApplicationStarted();
    }
}
