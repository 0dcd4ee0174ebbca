using MetaPiping.Log;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Obdanix.Registry
{
    /// <summary>
    /// The plug-ins of the program: every class of the program that implements IObdanixPlugin,
    /// and those of the assemblies in the extensions folder. A plug-in that can't be created is
    /// left out, one that can't be started is kept; both are logged and the others go on.
    /// </summary>
    public class PluginRegistry
    {
        /// <summary>
        /// The plug-ins, in the order they were created.
        /// </summary>
        private readonly List<IObdanixPlugin> plugins = new List<IObdanixPlugin>();

        /// <summary>
        /// The folder searched for plug-in assemblies besides the program.
        /// </summary>
        public string ExtensionsDirectory { get; }

        /// <summary>
        /// Creates every plug-in of the program and of the extensions folder.
        /// </summary>
        /// <param name="aExtensionsDirectory">The extensions folder; it may not exist.</param>
        /// <param name="aProgress">Told the share of the assemblies done, from 0 to 1; may be null.</param>
        public PluginRegistry(string aExtensionsDirectory, Action<double> aProgress = null)
        {
            ExtensionsDirectory = aExtensionsDirectory;
            List<Assembly> assemblies = new List<Assembly> { typeof(PluginRegistry).Assembly };
            if (!string.IsNullOrEmpty(aExtensionsDirectory) && Directory.Exists(aExtensionsDirectory))
            {
                foreach (string file in Directory.GetFiles(aExtensionsDirectory, "*.dll"))
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file);
                        if (!assemblies.Contains(assembly))
                            assemblies.Add(assembly);
                    }
                    catch (Exception e)
                    {
                        DebugViewLog.LogMessage("Extension " + file + " not loaded: " + e.Message);
                    }
                }
            }
            for (int i = 0; i < assemblies.Count; i++)
            {
                foreach (Type type in GetTypes(assemblies[i]))
                {
                    if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && typeof(IObdanixPlugin).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        try
                        {
                            plugins.Add((IObdanixPlugin)Activator.CreateInstance(type));
                        }
                        catch (Exception e)
                        {
                            DebugViewLog.LogMessage("Plug-in " + type.FullName + " not created: " + (e.InnerException ?? e).Message);
                        }
                    }
                }
                aProgress?.Invoke((i + 1) / (double)assemblies.Count);
            }
        }

        /// <summary>
        /// The types of an assembly, less those that can't be loaded.
        /// </summary>
        private static IEnumerable<Type> GetTypes(Assembly aAssembly)
        {
            try
            {
                return aAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Hands the application to every plug-in; a plug-in that fails stays registered.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            foreach (IObdanixPlugin plugin in plugins)
            {
                try
                {
                    plugin.SetApplication(aApplication);
                }
                catch (Exception e)
                {
                    DebugViewLog.LogMessage("Plug-in " + plugin.GetType().FullName + " not started: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The plug-ins that implement T.
        /// </summary>
        public IEnumerable<object> EnumPluginSupportingInterface<T>()
        {
            return plugins.Where(p => p is T).Cast<object>().ToList();
        }
    }
}
