/*
 * Keeps the project-folder and data-folder lists in a JSON settings file and gives callers access
 * to them. The constructor stores the settings path and default data folder, then loads the file.
 * Loading deserializes the model, forces the first data folder to be the default one, and fills an
 * empty list with a default folder, creating it on disk and saving. When the file is absent,
 * saving builds a fresh model with both defaults and writes it. Each successful change goes to the
 * shared model and then rewrites the whole file through AutoSave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Obdanix.SDK;
using Newtonsoft.Json;
using File = System.IO.File;

namespace Obdanix.DataSource
{
    public partial class DataSourceViewModel
    {
        #region Datamembers

        /// <summary>
        /// Model shared by every accessor; it is null until LoadFromFile deserializes it or
        /// SaveToFile builds it, and the accessors dereference it directly.
        /// </summary>
        private DataSourceModel _Model;
        /// <summary>
        /// AutoSave always writes to this path, even if LoadFromFile or SaveToFile was called with
        /// another file name.
        /// </summary>
        private string _SettingsFilename;
        /// <summary>
        /// Kept as the first entry of the data folder list whenever the file is loaded.
        /// </summary>
        private string _DefaultDatasDirectory;

        /// <summary>
        /// Folder of the default projects folder, under the machine-wide application data.
        /// </summary>
        private static readonly string RegistryDirectory = Path.Combine("Obdanix", "MetaPiping", "projects");
        #endregion

        /// <summary>
        /// Reads the folder lists from the settings file, or writes it with the defaults.
        /// </summary>
        public DataSourceViewModel(string aSettingsFilename, string aDefaultDatasDirectory)
        {
            // Both fields must be set before LoadFromFile, which reads the default data folder and
            // may call SaveToFile.
            _SettingsFilename = aSettingsFilename;
            _DefaultDatasDirectory = aDefaultDatasDirectory;
            LoadFromFile(aSettingsFilename);
        }

        #region Members
        #region Public
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string aFilename)
        {
            // A missing file goes to the else branch, which writes the defaults and still returns
            // false.
            if (File.Exists(aFilename))
            {
                try
                {
                    string contents = File.ReadAllText(aFilename);
                    _Model = JsonConvert.DeserializeObject<DataSourceModel>(contents);
                    // An empty data list gets the default folder, created if absent, added and
                    // made current, then the file is saved.
                    if (_Model.DatasDirectories.Count == 0) 
                    {
                        if (!Directory.Exists(_DefaultDatasDirectory)) 
                        {
                            Directory.CreateDirectory(_DefaultDatasDirectory);
                        }
                        _Model.AddDatasDirectory(_DefaultDatasDirectory);
                        _Model.SetCurrentDatasDirectory(_DefaultDatasDirectory);
                        SaveToFile(aFilename);
                    }
                    else if (_Model.DatasDirectories[0] != _DefaultDatasDirectory)
                    {
                        // Only index 0 is replaced, so ["D:\old", "E:\x"] with default "C:\data"
                        // becomes ["C:\data", "E:\x"], and the current data folder is left as it
                        // was.
                        _Model.DatasDirectories[0] = _DefaultDatasDirectory;
                        SaveToFile(aFilename);
                    }
                    // An empty project list is seeded with the projects folder under the
                    // machine-wide application data folder.
                    if (_Model.ProjectsDirectories.Count == 0)
                    {
                        string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RegistryDirectory);
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        _Model.AddProjectDirectory(directory);
                        _Model.SetCurrentProjectDirectory(directory);
                        SaveToFile(aFilename);
                    }
                    // True only means the file was read; it may also have been rewritten above.
                    return true;
                }
                catch (InvalidCastException)
                {
                    // Unreadable or malformed content returns false without rewriting the file.
                    return false;
                }
                catch (JsonException)
                {
                    return false;
                }
            }
            else
            {
                // With no model yet, this creates the default model and writes it to the file.
                SaveToFile(aFilename);

            }
        
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            // Defaults are built only when no model exists; a loaded model is written as it is.
            if (_Model == null)
            {
                _Model = new DataSourceModel();
                string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), RegistryDirectory);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                _Model.AddProjectDirectory(directory);
                _Model.SetCurrentProjectDirectory(directory);
                if (!Directory.Exists(_DefaultDatasDirectory))
                {
                    Directory.CreateDirectory(_DefaultDatasDirectory);
                }
                _Model.AddDatasDirectory(_DefaultDatasDirectory);
                _Model.SetCurrentDatasDirectory(_DefaultDatasDirectory);

            }
            // The whole model is serialized each time, replacing the file's previous contents.
            string contents = JsonConvert.SerializeObject(_Model);
            File.WriteAllText(aFilename, contents);
           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AutoSave()
        {
            SaveToFile(_SettingsFilename);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentProjectsDirectory()
        {
            // The current folder is stored in the model, not derived from the list here.
            return _Model.GetCurrentProjectDirectory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentProjectsDirectory(string aValue)
        {
            _Model.SetCurrentProjectDirectory(aValue);
            // Each setter saves immediately, so the file always holds the latest choice.
            AutoSave();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentDatasDirectory()
        {
            return _Model.GetCurrentDatasDirectory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentDatasDirectory(string aValue)
        {
            _Model.SetCurrentDatasDirectory(aValue);
            AutoSave();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetProjectsDirectories()
        {
            return _Model.ProjectsDirectories;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetDatasDirectories()
        {
            return _Model.DatasDirectories;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProjectsDirectoryByIndex(int aIndex)
        {
            // An out-of-range index yields "" instead of throwing: with 2 entries, index 2 or -1
            // returns "".
            string lResult = "";

            if ((aIndex > -1) && (aIndex < _Model.ProjectsDirectories.Count))
            {
               return _Model.ProjectsDirectories[aIndex];
            }
            return lResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProjectsDirectoryByIndex(int aIndex, string aValue)
        {
            // An out-of-range index is ignored and nothing is saved.
            if ((aIndex > -1) && (aIndex < _Model.ProjectsDirectories.Count))
            {
                _Model.ProjectsDirectories[aIndex] = aValue;
                AutoSave();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddProjectsDirectory(string aDirectory)
        {
            _Model.AddProjectDirectory(aDirectory);
            AutoSave();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteProjectsDirectory(string aDirectory)
        {
            // The model decides what happens when the folder is not in the list; the file is saved
            // either way.
            _Model.DeleteProjectDirectory(aDirectory);
            AutoSave();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDatasDirectory(string aDirectory)
        {
            _Model.AddDatasDirectory(aDirectory);
            AutoSave();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteDatasDirectory(string aDirectory)
        {
            _Model.DeleteDatasDirectory(aDirectory);
            AutoSave();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDatasDirectoryByIndex(int aIndex)
        {
            string lResult = "";

            if ((aIndex > -1) && (aIndex < _Model.DatasDirectories.Count))
            {
                return _Model.DatasDirectories[aIndex];
            }
            return lResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDatasDirectoryByIndex(int aIndex, string aValue)
        {
            if ((aIndex > -1) && (aIndex < _Model.DatasDirectories.Count))
            {
                // A new value at index 0 lasts only until the next load, which puts the default
                // folder back there.
                _Model.DatasDirectories[aIndex] = aValue;
                AutoSave();
            }
        }
        #endregion
        #endregion
    }
}
