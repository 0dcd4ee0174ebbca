using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using MetaPiping;
using Obdanix.Communication;
using Obdanix.Registry;
using Obdanix.SDK;
using Obdanix.Settings;
using Obdanix.Translation;
using Xunit;

namespace MetaPiping.Tests
{
    // Plug-ins of an extension assembly: the tests copy this assembly into the extensions folder.
    public class UnstartablePlugin : IObdanixPlugin
    {
        public string Title => "";
        public string Description => "";
        public void SetApplication(IObdanixApplication application) => throw new InvalidOperationException("no page here");
    }

    public class MessageObserverPlugin : IObdanixPlugin, IObdanixMessageObserver
    {
        public IObdanixApplication Application;
        public readonly List<string> Messages = new List<string>();
        public readonly ManualResetEventSlim Received = new ManualResetEventSlim();
        public string Title => "Messages";
        public string Description => "";
        public void SetApplication(IObdanixApplication application) => Application = application;
        public string DecodeExternalMessage(string aMessage)
        {
            Messages.Add(aMessage);
            Received.Set();
            return "done";
        }
    }

    public class StartObserverPlugin : IObdanixPlugin, IObdanixStartApplicationObserver, IObdanixDatasObserver
    {
        public int Started;
        public string DatasDirectory;
        public void CurrentDataSourceChanged(string NewDataSourceDirectory) => DatasDirectory = NewDataSourceDirectory;
        public string Title => "Start";
        public string Description => "";
        public void SetApplication(IObdanixApplication application) { }
        public void ApplicationStarted() => Started++;
    }

    public class UncreatablePlugin : IObdanixPlugin
    {
        public UncreatablePlugin() => throw new InvalidOperationException("no page here");
        public string Title => "";
        public string Description => "";
        public void SetApplication(IObdanixApplication application) { }
    }

    // The start after the licence check, as App.OnStartup and MainWindow join it, without a window.
    public class StartTests : TestHost
    {
        public StartTests() : base("start")
        {
            Directory.CreateDirectory(Path.Combine(folder, "Extensions"));
            File.Copy(typeof(StartTests).Assembly.Location, Path.Combine(folder, "Extensions", "Plugins.dll"));
        }

        private MainViewModel StartHost(PluginRegistry registry)
        {
            MainViewModel host = new MainViewModel(null, null, new Translator(), null, registry, null, "MetaPiping");
            host.Initialize();
            return host;
        }

        [Fact]
        public void RegistryCreatesThePluginsAndAnswersByInterface()
        {
            PluginRegistry registry = new PluginRegistry(Path.Combine(folder, "Extensions"));

            // Every plug-in class of the program whose constructor runs here is created.
            Type[] types;
            try { types = typeof(MainViewModel).Assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type type in types.Where(t => typeof(IObdanixPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                bool creatable;
                try { Activator.CreateInstance(type); creatable = true; } catch (Exception) { creatable = false; }
                Assert.Equal(creatable, registry.EnumPluginSupportingInterface<IObdanixPlugin>().Any(p => p.GetType() == type));
            }
            Assert.DoesNotContain(registry.EnumPluginSupportingInterface<IObdanixPlugin>(), p => p is UncreatablePlugin);

            MainViewModel host = StartHost(registry);

            MessageObserverPlugin messages = Assert.Single(host.EnumPluginSupportingInterface<IObdanixMessageObserver>().OfType<MessageObserverPlugin>());
            Assert.Same(host, messages.Application);
            // A plug-in whose SetApplication throws stays registered; the ones after it are started.
            Assert.Single(host.EnumPluginSupportingInterface<IObdanixPlugin>().OfType<UnstartablePlugin>());
            Assert.DoesNotContain(host.EnumPluginSupportingInterface<IObdanixMessageObserver>(), p => p is StartObserverPlugin);
            StartObserverPlugin start = Assert.Single(host.EnumPluginSupportingInterface<IObdanixStartApplicationObserver>().OfType<StartObserverPlugin>());
            Assert.All(host.EnumPluginSupportingInterface<IObdanixStartApplicationObserver>(), p => Assert.IsAssignableFrom<IObdanixStartApplicationObserver>(p));

            host.StartApplication(new string[0]);
            Assert.Equal(1, start.Started);
        }

        [Fact]
        public void HiddenImportableExtensionRegistersNothing()
        {
            // PCF's extension, key and description are hidden strings, "" here.
            Obdanix.MetaPiping.Pcf.Pcf pcf = new Obdanix.MetaPiping.Pcf.Pcf();
            pcf.SetApplication(StartHost(new PluginRegistry(null)));
            pcf.ApplicationStarted();
        }

        [Fact]
        public void SettingsAreReadAndWrittenBack()
        {
            MainViewModel host = StartHost(new PluginRegistry(null));
            IObdanixSettingsController settings = host.GetSettingsController();
            settings.AddSettingCheckbox("Display", "Model", "Axes", 1);
            settings.AddSettingStringList("Display", "Model", "Units", new List<string> { "SI", "US" }, 1);
            settings.SetSettingValue("Display", "Axes", 0, ControlType.CheckBox);
            host.CloseApplication();

            SettingsController read = new SettingsController(Path.Combine(host.GetSettingsDirectory(), "Settings.json"));
            // A setting read from the file keeps its value when a plug-in adds it again.
            read.AddSettingCheckbox("Display", "Model", "Axes", 1);
            Assert.Equal(0, Convert.ToInt32(read.GetSettingValue("Display", "Axes")));
            Assert.Equal("US", read.GetSettingValue("Display", "Units"));
            Assert.Equal(new List<string> { "SI", "US" }, read.GetSettingData("Display", "Units"));
            Assert.Null(read.GetSettingValue("Display", "Grid"));
        }

        [Fact]
        public void ExternalMessageReachesTheObservers()
        {
            MainViewModel host = StartHost(new PluginRegistry(Path.Combine(folder, "Extensions")));
            MessageObserverPlugin observer = host.EnumPluginSupportingInterface<IObdanixMessageObserver>().OfType<MessageObserverPlugin>().Single();
            string pipe = "MetaPiping.Tests." + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (CommunicationServer server = new CommunicationServer(pipe, message => host.DecodeExternalMessage((string)message)))
            {
                CommunicationServer.Send(pipe, "open study A", 5000);
                Assert.True(observer.Received.Wait(5000));
            }
            Assert.Equal(new[] { "open study A" }, observer.Messages);
        }

        [Fact]
        public void DataFolderChangeReachesTheObservers()
        {
            MainViewModel host = StartHost(new PluginRegistry(Path.Combine(folder, "Extensions")));
            StartObserverPlugin observer = host.EnumPluginSupportingInterface<IObdanixDatasObserver>().OfType<StartObserverPlugin>().Single();
            string datas = Path.Combine(folder, "Datas");
            host.SetDatasDirectory(datas);
            Assert.Equal(datas, observer.DatasDirectory);
            Assert.Equal(datas, host.GetDatasDirectory());
        }
    }
}
