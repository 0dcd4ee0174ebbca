namespace Obdanix.MetaPiping.Core
{
    public class AddBranchCommand : BaseCommand
    {
        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool ComputeValue()
        {
            return true;
        }

        internal static bool WriteValue()
        {
            return false;
        }
    }
}
