using System.Windows;

namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// A single sub-command within a CustomCommand
  /// </summary>
  public class SubCommand {
    #region public:
    /// <summary>
    /// Visitor class name
    /// </summary>
    private string m_CommandName;

    /// <summary>
    /// Visitor class input parameter.Note that the order of constructor input parameters
    /// </summary>
    private object[] m_CommandParams;

    /// <summary>
    /// Visitor class
    /// </summary>
    private BaseCommand m_Command;

    public SubCommand(string aCommandName, object[] aCommandParams) {
      m_CommandName = aCommandName;
      m_CommandParams = aCommandParams;
    }

    /// <summary>
    /// Sub commands：execute
    /// </summary>
    public void Redo() {
      // The command is built on first Redo only; later Redo calls reuse the same instance so Undo
      // reverts the same object.
      if (m_Command == null) { //Lazy loading，The actual invocation is made the first time it is executed
        m_Command = (BaseCommand)CommandFactory.Instance.Create(m_CommandName, m_CommandParams);
        // A failed build leaves the field null, so the next Redo tries again and Undo does
        // nothing.
        if (m_Command == null) {
          MessageBox.Show(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8) + m_CommandName);
          return;
        }
      }

      m_Command.Redo();
    }

    /// <summary>
    /// Sub commands：revoke
    /// </summary>
    public void Undo() {
      // Undo before any successful Redo is a no-op.
      if (m_Command != null) {
        m_Command.Undo();
      }
    }
    #endregion
  }
}
