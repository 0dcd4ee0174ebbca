namespace Obdanix.SDK
{
    /// <summary>
    /// Observe le projet
    /// </summary>
    public interface IObdanixProjectObserver
    {
        /// <summary>
        /// Called when the project's data source folder changes, with the new directory.
        /// </summary>
        void CurrentProjectDataSourceChanged(string aNewDataSourceDirectory);
        /// <summary>
        /// Appelé lorsque l'utilisateur change de projet
        /// </summary>
        /// <param name="aNewProjectDirectory">Nouveau projet ouvert</param>
        void CurrentProjectChange(string aNewProjectDirectory);

        /// <summary>
        /// Indique que le nom de l'étude courante a changé
        /// </summary>
        /// <param name="NewStudyName">nouveau nom de l'étude</param>
        void CurrentStudyChange(string NewStudyName);

        /// <summary>
        /// get the absolute path for the study ( allow overriding standard structure ) 
        /// </summary>
        string GetStudyDirectory(string aStudyName);
        /// <summary>
        /// Creates a project in the given directory with its default study directory, study name
        /// and module.
        /// </summary>
        void CreateNewProject(string aNewProjectDirectory,string aDefaultStudyDirectory, string aDefaultStudyName, ObdanixModule aModule);
        /// <summary>
        /// Deletes the project stored at the given directory.
        /// </summary>
        void DeleteProject(string aProjectDirectory);

        /// <summary>
        /// Exports the project at the given directory; ImportProject takes the folder to import
        /// from.
        /// </summary>
        void ExportProject(string aProjectDirectory);
        void ImportProject(string aFolderDirectory);

    }
}
