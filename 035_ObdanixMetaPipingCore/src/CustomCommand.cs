using System;
using System.Collections.Generic;
using System.Linq;


namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// User defined commands
  /// </summary>
  public class CustomCommand : BaseCommand {
    #region private:
    private List<SubCommand> subCommands = new List<SubCommand>();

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
      object[] parameters = new object[aCommandParams.Length + 1];
      parameters[0] = conceptionModel;
      for (int i = 0; i < aCommandParams.Length; i++) {
        var parameter = aCommandParams[i];             //Element

        //Type determination and conversion
        if (parameter != null && parameter.GetType().Name == Obdanix.Wrappers.AnnotationInterpreter.HiddenString(12)) {
          // Values of the matched type are converted to int so they can bind to an int constructor
          // parameter.
          parameter = Convert.ToInt32(parameter);
        }

        parameters[i + 1] = parameter;
      }

      // Sub-commands run in the order they are added.
      subCommands.Add(new SubCommand(aCommandName, parameters));
      return true;
    }
    #endregion

    #region public override:
    public override void Redo() {
      foreach (var subCommand in subCommands) {
        subCommand.Redo();
      }
    }

    public override void Undo() {
      // Reverse order undoes later steps first, since they may depend on the effects of earlier
      // ones.
      foreach (var subCommand in subCommands.Reverse<SubCommand>()) {
        subCommand.Undo();
      }
    }
    #endregion
  }
}
