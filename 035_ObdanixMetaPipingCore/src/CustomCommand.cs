using System;
using System.Collections.Generic;
using System.Linq;


namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// User defined commands
  /// </summary>
  public class CustomCommand : BaseCommand {
    #region private:
    private List<SubCommand> facadePage = new List<SubCommand>();

    /// <summary>
    /// A command made of sub-commands added by name (addSubCommand); aCommandName names it.
    /// </summary>
    public CustomCommand(Model aConceptionModel, string aCommandName)
      : base(aConceptionModel) {
      commandInfos = new CommandInfos { Name = aCommandName, Params = new Dictionary<string, string>() };
    }

    #endregion

    #region public:
    /// <summary>
    /// Add subcommand
    /// </summary>
    /// <param name="aCommandName">Visitor class name</param>
    /// <param name="aCommandParams">Visitor class input parameter</param>
    /// <returns>succeed true, false Failure</returns>
    public bool addSubCommand(string aCommandName, object[] aCommandParams) {
      // Slot 0 always holds conceptionModel, so every sub-command constructor must take the model
      // as its first parameter; with two parameters the array has three entries.
      object[] _ElementPage = new object[aCommandParams.Length + 1];
      _ElementPage[0] = conceptionModel;
      for (int _AdapterModel = 0; _AdapterModel < aCommandParams.Length; _AdapterModel++) {
        var _AdapterPage = aCommandParams[_AdapterModel];             //Element

        //Type determination and conversion
        if (_AdapterPage != null && _AdapterPage.GetType().Name == Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(12)) {
          // Values of the matched type are converted to int so they can bind to an int constructor
          // parameter.
          _AdapterPage = Convert.ToInt32(_AdapterPage);
        }

        _ElementPage[_AdapterModel + 1] = _AdapterPage;
      }

      // Sub-commands run in the order they are added.
      facadePage.Add(new SubCommand(aCommandName, _ElementPage));
      return true;
    }
    #endregion

    #region public override:
    public override void Redo() {
      foreach (var _InfoPage in facadePage) {
        _InfoPage.Redo();
      }
    }

    public override void Undo() {
      // Reverse order undoes later steps first, since they may depend on the effects of earlier
      // ones.
      foreach (var _InfoPage in facadePage.Reverse<SubCommand>()) {
        _InfoPage.Undo();
      }
    }
    #endregion
  }
}
