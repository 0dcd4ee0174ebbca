using System.Windows;
using Obdanix.SDK;
using Obdanix.Python.Importers;
using Python.Runtime;

namespace Obdanix.Python
{
    public class PythonController
    {
        private string _pythonHome;
        private bool _isEnabled;
        private bool _isRunning;

        /// <summary>
        /// Points the embedded engine at the given Python library; with none, pythonnet's own
        /// setting (PYTHONNET_PYDLL) names it. Enabled when a library is known.
        /// </summary>
        public PythonController(string aPythonDll)
        {
            if (!string.IsNullOrEmpty(aPythonDll) && !PythonEngine.IsInitialized)
                Runtime.PythonDLL = aPythonDll;
            _pythonHome = System.IO.Path.GetDirectoryName(Runtime.PythonDLL ?? "");
            _isEnabled = !string.IsNullOrEmpty(Runtime.PythonDLL);
        }

        public bool ExecuteScript(string aScript, object aParameter, string aScriptDirectory, string aParameterName, bool aKeepEngineRunning)
        {
            if (!_isEnabled)
                return false;

            // Stops re-entrant calls while a script is running.
            if (_isRunning)
            {
                return false;
            }

            _isRunning = true;
            // The engine is started and shut down on every call, so no Python state carries over
            // between scripts.
            PythonEngine.Initialize();

            try
            {
            using (Py.GIL())
            {
                using (PyModule scope = Py.CreateScope())
                {
                    try
                    {
                        // The script's folder is searched first, so modules beside it import.
                        if (!string.IsNullOrEmpty(aScriptDirectory))
                            Py.Import("sys").GetAttr("path").InvokeMethod("insert", new PyInt(0), new PyString(aScriptDirectory));
                        scope.Set(aParameterName, aParameter.ToPython());
                        scope.Exec(aScript);
                    }
                    catch (PythonException ex)
                    {
                        // Only Python errors are caught here; any other exception propagates after
                        // the engine is shut down and _isRunning is cleared.
                        if(ex.Message != "")
                            MessageBox.Show(ex.Message);
                    }
                }
            }

            }
            finally
            {
                if (!aKeepEngineRunning)
                    PythonEngine.Shutdown();
                _isRunning = false;
            }

            return true;
        }
    }
}
