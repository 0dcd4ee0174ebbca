using System.Threading.Tasks;
using System.Windows.Threading;

namespace Obdanix.SDK
{
    /// <summary>
    /// Classe de base Plugin. N'est pas destinée à être implémentée directement
    /// </summary>
    public interface IObdanixPlugin
    {
        /// <summary>
        /// Titre du Plugin
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Description du Plugin
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gives the plugin its host application; declared here, so every plugin, including
        /// deferred ones, receives it through the same call.
        /// </summary>
        void SetApplication(IObdanixApplication application);
    }

    /// <summary>
    /// Plugins à initialisation différée
    /// </summary>
    public interface IObdanixPluginAsync : IObdanixPlugin
    {
        /// <summary>
        /// Plugin initialisé en mode asynchrone
        /// Ces plugins ne supportent pas de recevoir le GUI
        /// </summary>
        Task InitPluginAsync(Dispatcher aDispatcher);
    }
}
