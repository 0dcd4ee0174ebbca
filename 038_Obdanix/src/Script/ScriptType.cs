/*
 * Lists the kinds of script this program distinguishes, as plain enum values.
 */
namespace Obdanix.Script
{
  public enum ScriptType
  {
    Project,
    Design,
    Information,
    Python,
    SOLVER,
    PIPING

  }
}
