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
    private string m_VisitorPage;

    /// <summary>
    /// Visitor class input parameter.Note that the order of constructor input parameters
    /// </summary>
    private object[] _ParameterPage;

    /// <summary>
    /// Visitor class
    /// </summary>
    private BaseCommand m_ConfigPage;

    public SubCommand(string aCommandName, object[] aCommandParams) {
      m_VisitorPage = aCommandName;
      _ParameterPage = aCommandParams;
    }

    /// <summary>
    /// Sub commands：execute
    /// </summary>
    public void Redo() {
      // The command is built on first Redo only; later Redo calls reuse the same instance so Undo
      // reverts the same object.
      if (m_ConfigPage == null) { //Lazy loading，The actual invocation is made the first time it is executed
        m_ConfigPage = (BaseCommand)CommandFactory.Instance.Create(m_VisitorPage, _ParameterPage);
        // A failed build leaves the field null, so the next Redo tries again and Undo does
        // nothing.
        if (m_ConfigPage == null) {
          MessageBox.Show(Obdanix.Wrappers.AnnotationInterpreter.ExcludeIssuer(8) + m_VisitorPage);
          return;
        }
      }

      m_ConfigPage.Redo();
    }

    /// <summary>
    /// Sub commands：revoke
    /// </summary>
    public void Undo() {
      // Undo before any successful Redo is a no-op.
      if (m_ConfigPage != null) {
        m_ConfigPage.Undo();
      }
    }
    #endregion
  }
}
