namespace Obdanix.MetaPiping.Core
{
    public class InsertSocketCommand : BaseCommand
    {
        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool InitValue()
        {
            return true;
        }

        internal static bool DeleteValue()
        {
            return false;
        }
    }
}
