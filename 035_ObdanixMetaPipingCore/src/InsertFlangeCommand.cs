
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Defines no Redo or Undo of its own, so it behaves exactly as BaseCommand does.
    /// </summary>
    public class InsertFlangeCommand : BaseCommand
    {
    }

}
