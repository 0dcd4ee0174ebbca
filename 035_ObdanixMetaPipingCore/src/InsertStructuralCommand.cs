namespace Obdanix.MetaPiping.Core
{
    public class InsertStructuralCommand : BaseCommand
    {
        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool RunValue()
        {
            return true;
        }

        internal static bool RestartValue()
        {
            return false;
        }
    }
}
