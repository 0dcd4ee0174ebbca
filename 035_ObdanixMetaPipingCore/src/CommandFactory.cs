/*
 * Maps class names to the concrete BaseCommand subclasses found in BaseCommand's assembly under
 * one namespace, and creates instances from that map by name with constructor arguments. The
 * shared instance is built when the type initializes, and its constructor calls Initialize to fill
 * the map. Create throws for a name that is not in the map and returns null when construction
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;


namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// Creates command instances by class name
  /// </summary>
  public partial class CommandFactory {
    #region private：
    private Dictionary<string, Type> _commandTypes;
    private static CommandFactory _instance = new CommandFactory();

    #endregion

    #region interface：
    /// <summary>
    /// Single case
    /// </summary>
    public static CommandFactory Instance {
      get { return _instance; }
    }

    private CommandFactory() {
      Initialize();
    }

    public void Initialize() {
      // Replaces the map, so calling Initialize again rescans the assembly instead of adding
      // duplicate keys.
      _commandTypes = new Dictionary<string, Type>();
      RegisterCommandTypes();
    }

    public object Create(string aClassName, params object[] parameters) {
      Type commandType;
      if (!_commandTypes.TryGetValue(aClassName, out commandType)) {
        throw new Exception(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(0) + aClassName);
      }

      //Create an instance with a constructor with parameters：
      try {
        // Activator picks a constructor matching the argument types, and any failure is swallowed,
        // so the caller gets null.
        return Activator.CreateInstance(commandType, parameters);
      } catch { }

      return null;
    }

    private void RegisterCommandTypes() {
      NamespaceFilter filter = new NamespaceFilter();
      filter.nameSpace = Obdanix.Wrappers.AnnotationInterpreter.HiddenString(4);
      Type[] types = Assembly.GetAssembly(typeof(BaseCommand)).GetTypes().Where(filter.IsCommandInNamespace).ToArray();

      for (int i = 0; i < types.Length; i++) {
        var type = types[i];

        // Entries are keyed by the simple type Name, and Add throws if two matching types share
        // one.
        _commandTypes.Add(type.Name, type);
      }
    }

    private sealed class NamespaceFilter {
      public string nameSpace;

      internal bool IsCommandInNamespace(Type t) {
        if (t.IsSubclassOf(typeof(BaseCommand))
          && t.IsClass
          && !t.IsAbstract
          && string.Equals(t.Namespace, nameSpace, StringComparison.Ordinal)) return true;
        return false;
      }
    }
    #endregion
  }
}
