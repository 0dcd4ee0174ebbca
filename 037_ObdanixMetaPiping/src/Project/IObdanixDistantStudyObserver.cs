#pragma warning disable

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Notified with the project name and the directory when a distant study is created.
    /// </summary>
    public interface IObdanixDistantStudyObserver
    {
        void DistantStudyCreated(string aProjectName, string aDistantStudyDirectory);
    }
}
