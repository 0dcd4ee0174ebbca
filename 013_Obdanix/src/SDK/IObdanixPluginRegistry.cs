using System.Collections.Generic;

namespace Obdanix.SDK
{
    /// <summary>
    /// Enregistre les plugins chargés par le système
    /// </summary>
    public interface IObdanixPluginRegistry
    {
        /// <summary>
        /// Enumère tous les plugins qui implémentent le Type de plugin donné en
        /// générique
        /// Exemple : plugins.EnumPluginSupportingInterface&lt;ConverterPlugin&gt;()
        /// Exemple : plugins.EnumPluginSupportingInterface&lt;BaseAnalysisPlugin&gt;()
        /// </summary>
        /// <typeparam name="T">Type de plugin à retourner</typeparam>
        /// <returns>liste des plugins demandés</returns>
        IEnumerable<object> EnumPluginSupportingInterface<T>();
    }

}
