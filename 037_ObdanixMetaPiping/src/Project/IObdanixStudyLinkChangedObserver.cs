#pragma warning disable

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Notified when the link of a study changes. No details are passed.
    /// </summary>
    public interface IObdanixStudyLinkChangedObserver
    {
        void StudyLinkChanged();
    }
}
