/*
 * Finds Python runtimes installed in folders under the application's settings directory and gives
 * out the library path for one of them. SetApplication must run first: it stores the application
 * and fills _pythonVersions by matching each subfolder name against a pattern, keeping a folder
 * only if a file named from its captured version exists. GetCurrentPythonDll resolves a version
 * through that map, and GetCurrentPythonController passes the result to a PythonController.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Obdanix.Python.Importers;
using Obdanix.SDK;

namespace Obdanix.Python
{
    public class Python : IObdanixPlugin, IObdanixPythonObservable
    {
        private IObdanixApplication _application;
        /// <summary>
        /// Maps a folder name to the file name found inside it; stays empty until SetApplication
        /// runs.
        /// </summary>
        private Dictionary<string, string> _pythonVersions = new Dictionary<string, string>();
        
        public string Title => ValueRecordImporter.WriteTask(0);
        public string Description => ValueRecordImporter.WriteTask(4);

        public void SetApplication(IObdanixApplication application)
        {
            _application = application;
            var value = Path.Combine(_application.GetSettingsDirectory(), ValueRecordImporter.WriteTask(8));
            var regex = new Regex(ValueRecordImporter.WriteTask(12));
            var directories = Directory.GetDirectories(value);

            int idx = 0;
            while (idx < directories.Length)
            {
                var dir = directories[idx];
                var key = Path.GetFileName(dir);
                var match = regex.Match(key);
                if (match.Success)
                {
                    // The first capture group gives the version text, placed between two fixed
                    // strings to form the file name.
                    var version = match.Groups[1].Value;
                    var file = ValueRecordImporter.WriteTask(16) + version + ValueRecordImporter.WriteTask(20);
                    if (File.Exists(Path.Combine(dir, file)))
                    {
                        _pythonVersions.Add(key, file);
                    }
                }

                idx++;
            }
        }

        /// <summary>
        /// The key is a fixed prefix plus aVersion. An empty string means no usable library, so
        /// PythonController keeps the engine's existing library setting.
        /// </summary>
        public string GetCurrentPythonDll(string aVersion = "37")
        {
            var value = Path.Combine(_application.GetSettingsDirectory(), ValueRecordImporter.WriteTask(8));
            if (!Directory.Exists(value))
                return "";
            string key = ValueRecordImporter.WriteTask(24) + aVersion;
            if (!_pythonVersions.ContainsKey(key))
            {
                if (_pythonVersions.Count == 0)
                    return "";
                // With no entry for the requested version, the first stored entry is used instead,
                // re-checked on disk.
                var demoOption = _pythonVersions.ElementAt(0);
                var fallbackDir = Path.Combine(value, demoOption.Key);
                if (!Directory.Exists(fallbackDir))
                    return "";
                var fallback = Path.Combine(fallbackDir, demoOption.Value);
                if (!File.Exists(fallback))
                    return "";
                return fallback;
            }

            value = Path.Combine(value, key);
            if (!Directory.Exists(value))
                return "";
            var target = Path.Combine(value, _pythonVersions[key]);
            if (!File.Exists(target))
                return "";
            return target;
        }

        public object GetCurrentPythonController()
        {
            // Uses the default version argument, so "37" is the version requested.
            return new PythonController(GetCurrentPythonDll());
        }

        public List<string> GetInstalledPythonVersions()
        {
            List<string> lst = new List<string>();
            foreach (var option in _pythonVersions)
            {
                lst.Add(option.Key);
            }
            return lst;
        }
    }
}
