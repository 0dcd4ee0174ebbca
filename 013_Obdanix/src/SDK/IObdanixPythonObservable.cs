using System.Collections.Generic;

namespace Obdanix.SDK
{
    /// <summary>
    /// Exposes the Python runtime chosen by the host; the controller comes back as object, so
    /// callers must cast it to the type they expect.
    /// </summary>
    public interface IObdanixPythonObservable
    {
        /// <summary>
        /// Retourne le dll courant de python
        /// </summary>
        string GetCurrentPythonDll(string aVersion = "37");

        /// <summary>
        /// Retourne toutes les versions de python enregistrées dans la réguste de Windows
        /// </summary>
        /// <returns>la liste de toutes les versions de python</returns>
        List<string> GetInstalledPythonVersions();

        /// <summary>
        /// Retourne le controleur de Python qui peut executer des scripts ou du code
        /// </summary>
        /// <returns> le controleur de Python</returns>
        object GetCurrentPythonController();

    }
}
