/*
 * Holds two internal static methods with empty bodies, so calling them has no effect.
 */
namespace Obdanix.Managers
{
    class TokenClassManager
    {
        internal static void WarmUp()
        {
        }

        internal static void PrintTest(string e)
        {
        }
    }
}
