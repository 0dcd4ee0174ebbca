namespace Obdanix.MetaPiping.Core
{
    public class InsertValveCommand : BaseCommand
    {
        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool TestValue()
        {
            return true;
        }

        internal static bool EnableValue()
        {
            return false;
        }
    }
}
