using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.SDK
{
    /// <summary>
    /// Model used to store structure and logic data modifications and manipulations.
    /// </summary>
    public class DataSourceModel
    {
        /// <summary>
        /// The datasource version.
        /// </summary>
        public int Version { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The stored projects directories.
        /// </summary>
        public List<string> ProjectsDirectories { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The stored current projects directories.
        /// </summary>
        public string CurrentProjectsDirectory { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The stored datas directories.
        /// </summary>
        public List<string> DatasDirectories { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// The stored current datas directories.
        /// </summary>
        public string CurrentDatasDirectory { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Do not use, for Serialization only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataSourceModel()
        {
            ProjectsDirectories = new List<string>();
            DatasDirectories = new List<string>();
        }

        /// <summary>
        /// Adds a Project Directory.
        /// </summary>
        /// <param name="aProjectDirectory">The project directory.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddProjectDirectory(string aProjectDirectory)
        {
            if (!ProjectsDirectories.Contains(aProjectDirectory))
                ProjectsDirectories.Add(aProjectDirectory);
        }

        /// <summary>
        /// Deletes a project directory.
        /// </summary>
        /// <param name="aProjectDirectory">The project directory.</param>
        /// <returns>Whether the deletion was successful.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteProjectDirectory(string aProjectDirectory)
        {
            return ProjectsDirectories.Remove(aProjectDirectory);
        }

        /// <summary>
        /// Adds an Datas Directory.
        /// </summary>
        /// <param name="aDatasDirectory">The current datas directory.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDatasDirectory(string aDatasDirectory)
        {
            if (!DatasDirectories.Contains(aDatasDirectory))
                DatasDirectories.Add(aDatasDirectory);
        }

        /// <summary>
        /// Deletes a datas directory.
        /// </summary>
        /// <param name="aDatasDirectory">The datas directory.</param>
        /// <returns>Whether the deletion was successful.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteDatasDirectory(string aDatasDirectory)
        {
            return DatasDirectories.Remove(aDatasDirectory);
        }

        /// <summary>
        /// Sets the current project directory.
        /// </summary>
        /// <param name="aProjectDirectory">The project directory.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentProjectDirectory(string aProjectDirectory)
        {
            CurrentProjectsDirectory = aProjectDirectory;
        }

        /// <summary>
        /// Gets the current project directory.
        /// </summary>
        /// <returns>The current project directory.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentProjectDirectory()
        {
            return CurrentProjectsDirectory;
        }

        /// <summary>
        /// Sets the current datas directory.
        /// </summary>
        /// <param name="aDatasDirectory">The datas directory.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentDatasDirectory(string aDatasDirectory)
        {
            CurrentDatasDirectory = aDatasDirectory;
        }

        /// <summary>
        /// Gets the current datas directory.
        /// </summary>
        /// <returns>The current datas directory.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentDatasDirectory()
        {
            return CurrentDatasDirectory;
        }

        /// <summary>
        /// Internal helper with a fixed true result; nothing in this class calls it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EnablePrinter()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool UpdatePrinter()
        {
            return true;
        }

        /// <summary>
        /// Runs before the parameterless constructor on first use, including when a JSON serializer
        /// creates an instance.
        /// </summary>
        static DataSourceModel()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }
}
