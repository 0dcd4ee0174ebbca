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
        
        public bool ExecuteScript(string aScript, object aParameter, string aParameterName)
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

            using (Py.GIL())
            {
                using (PyModule scope = Py.CreateScope())
                {
                    try
                    {
                        scope.Set(aParameterName, aParameter.ToPython());
                        scope.Exec(aScript);
                    }
                    catch (PythonException ex)
                    {
                        // Only Python errors are caught; any other exception skips Shutdown and
                        // leaves _isRunning set, which blocks later calls.
                        if(ex.Message != "")
                            MessageBox.Show(ex.Message);
                    }
                }
            }

            PythonEngine.Shutdown();
            _isRunning = false;

            return true;
        }
    }
}
