using System.Windows;
using System.Windows.Controls.Ribbon;

namespace Obdanix.SDK
{
    /// <summary>
    /// Manages ribbon tabs by name; tabs are looked up by their name string, so two plugins using
    /// the same name share one tab.
    /// </summary>
    public interface IObdanixRibbonObservable
    {
        /// <summary>
        /// Retourne le Ruban associé à Obdanix pour y ajouter des boutons
        /// </summary>
        /// <param name="aRibbonTabName">Le nom du ruban voulu</param>
        /// <param name="aPreviousRibbonTabName">Le nom de l'ancien ruban (ou un vide sous la forme "")</param>
        /// <returns>le ruban principal de Obdanix</returns>
        RibbonTab GetOrCreateRibbonTab(string aRibbonTabName, string aPreviousRibbonTabName = "");

        /// <summary>
        /// Permet de changer le ruban affiché à l'écran à partir de son nom
        /// </summary>
        /// <param name="aRibbonTabName">le nom du ruban à activer à l'écran</param>
        void SetCurrentRibbonTab(string aRibbonTabName);

        /// <summary>
        /// Retourne le nom du ruban courant
        /// </summary>
        /// <returns>le nom du ruban actif à l'écran</returns>
        string GetCurrentRibbonTabName();

        /// <summary>
        /// Vide un RibbonTab du contenu que les modules/plugins y ont ajouté
        /// </summary>
        /// <param name="aRibbonTabName">le tab à vider</param>
        void ClearRibbonTab(string aRibbonTabName);

        /// <summary>
        /// Change la visibilité de tous elements du Ribbon présents après le Tab
        /// </summary>
        /// <param name="aRibbonTabName"> le tab avant la première modification</param>
        /// <param name="aVisibility">nouvelle visibilité</param>
        void ChangeVisibilityOfAllRibbonAfterName(string aRibbonTabName, Visibility aVisibility);

        /// <summary>
        /// Change la visibilité du tab spécifié
        /// </summary>
        /// <param name="aRibbonTabName">le tab</param>
        /// <param name="aVisibility">nouvelle visibilité</param>
        void ChangeRibbonVisibility(string aRibbonTabName, Visibility aVisibility);

    }
}
