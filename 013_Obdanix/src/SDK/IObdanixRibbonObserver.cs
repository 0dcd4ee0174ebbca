using System.Windows.Controls.Ribbon;

namespace Obdanix.SDK
{
    /// <summary>
    /// Plugin ou application voulant se mêler de la gestion du RibbonTab qui ne
    /// sont pas Analyse ou Process onlylement
    /// </summary>
    public interface IObdanixRibbonObserver
    {
        /// <summary>
        /// Callback appelé juste avant que le ribbon ne soit modifié
        /// </summary>
        /// <param name="aTab">le tab</param>
        /// <param name="aRibbonTabName">le nom du tab</param>
        void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName);

        /// <summary>
        /// Indique que le RibbonTab Visible a changé. cette fonction est appelée
        /// en premier. permet de vider le root ruban pendant une analyse ou un
        /// process avant le remplissage par le plugin
        /// </summary>
        /// <param name="aRibbonTabName">le nom du tab</param>
        void PreviewRibbonTabChange(string aRibbonTabName);

        /// <summary>
        /// Indique que le RibbonTab Visible a changé
        /// </summary>
        /// <param name="aRibbonTabName">le nom du tab</param>
        void RibbonTabChange(string aRibbonTabName);

        /// <summary>
        /// Routine appelée juste avant que le ruban en cours ne soit modifié
        /// </summary>
        /// <param name="aPagename">le nom du ruban en cours</param>
        void HidingPage(string aPagename);

        /// <summary>
        /// Routine appelée au moment d'ajouter le boutton des outils dans le menu
        /// </summary>
        /// <param name="aRibbon">ruban où les boutons sont ajoutés</param>
        void AddRibbonTabToRibbon(Ribbon aRibbon);

    }
}
