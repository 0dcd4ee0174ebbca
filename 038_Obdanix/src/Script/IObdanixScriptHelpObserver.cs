/*
 * Defines named button placements and a callback interface through which an observer receives a
 * help Frame.
 */
using System.Windows.Controls;

namespace Obdanix.Script
{
  public enum ButtonLocation
  {
    Test,
    Design,
    Load,
    Review,
    Analysis

  }

  public interface IObdanixScriptHelpObserver
  {
    void SetHelpFrame(Frame aHelpFrame);
  }
}
