using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using MetaPiping;
using Obdanix.Python;
using Obdanix.SDK;
using Xunit;


namespace MetaPiping.Tests
{
    // The Python plug-in as the host registry creates it, running code in-process through pythonnet
    // on the machine's libpython (pythonnet's PYTHONNET_PYDLL setting names it).
    public class PythonTests : TestHost
    {
        private readonly MainViewModel host;

        public PythonTests() : base("python")
        {
            host = NewHost();
            host.Initialize();
        }

        [Fact]
        public void ControllerRunsCodeAndTheScriptWritesBack()
        {
            string library = Directory.GetDirectories("/usr/lib", "*-linux-gnu").Select(d => Path.Combine(d, "libpython3.11.so.1.0")).First(File.Exists);
            Environment.SetEnvironmentVariable("PYTHONNET_PYDLL", library);
            IObdanixPythonObservable python = (IObdanixPythonObservable)Assert.Single(host.EnumPluginSupportingInterface<IObdanixPythonObservable>());
            PythonController controller = Assert.IsType<PythonController>(python.GetCurrentPythonController());

            // The script's folder is searched for imports.
            string scriptDirectory = Path.Combine(folder, "script");
            Directory.CreateDirectory(scriptDirectory);
            File.WriteAllText(Path.Combine(scriptDirectory, "helper.py"), "def answer(x):\n    return x * 7\n");
            var values = new List<string>();
            Assert.True(controller.ExecuteScript("import helper\nvalues.Add(str(helper.answer(6)))", values, scriptDirectory, "values", false));
            Assert.Equal(new[] { "42" }, values);
        }

        [Fact]
        public void NoRuntimeUnderTheSettingsFolderGivesNoLibrary()
        {
            IObdanixPythonObservable python = (IObdanixPythonObservable)Assert.Single(host.EnumPluginSupportingInterface<IObdanixPythonObservable>());
            Assert.Equal("", python.GetCurrentPythonDll("311"));
            Assert.Empty(python.GetInstalledPythonVersions());
        }
    }
}
