using Obdanix.MetaPiping.Core;

#pragma warning disable

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// Notified when the current project is replaced. The argument is the new project model.
    /// </summary>
    public interface IObdanixProjectModelObserver
    {
        void ProjectChanged(ProjectModel aNewProject);
    }
}
