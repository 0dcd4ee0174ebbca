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
    /// <summary>
    /// Maps a class name to its command type; names must be unique, since a duplicate name makes
    /// Add throw.
    /// </summary>
    private Dictionary<string, Type> _StubPage;
    private static CommandFactory pagePage = new CommandFactory();

    #endregion

    #region interface：
    /// <summary>
    /// Single case
    /// </summary>
    public static CommandFactory Instance {
      get { return pagePage; }
    }

    private CommandFactory() {
      Initialize();
    }

    public void Initialize() {
      _StubPage = new Dictionary<string, Type>();
      ReadStub();
    }

    /// <summary>
    /// Throws when the name is not registered; returns null when construction fails, because every
    /// constructor exception is swallowed.
    /// </summary>
    public object Create(string aClassName, params object[] parameters) {
      Type _ComponentPage;
      if (!_StubPage.TryGetValue(aClassName, out _ComponentPage)) {
        throw new Exception(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(0) + aClassName);
      }

      //Create an instance with a constructor with parameters：
      try {
        // Arguments must match a constructor's parameter order and types exactly, or the call
        // fails and falls through to null.
        return Activator.CreateInstance(_ComponentPage, parameters);
      } catch { }

      return null;
    }

    private void ReadStub() {
      RecordSpecificationPage _QueuePage = new RecordSpecificationPage();
      _QueuePage.nameSpace = Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(4);
      // Only concrete BaseCommand subclasses in one namespace of the BaseCommand assembly are
      // registered.
      Type[] _AdapterPage = Assembly.GetAssembly(typeof(BaseCommand)).GetTypes().Where(_QueuePage.PostConfig).ToArray();

      for (int _AssetPage = 0; _AssetPage < _AdapterPage.Length; _AssetPage++) {
        var _InfoPage = _AdapterPage[_AssetPage];

        _StubPage.Add(_InfoPage.Name, _InfoPage);
      }
    }

    private sealed class RecordSpecificationPage {
      public string nameSpace;

      internal bool PostConfig(Type t) {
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
