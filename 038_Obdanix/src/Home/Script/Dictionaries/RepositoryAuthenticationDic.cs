/*
 * Holds a static flag that nothing here reads or writes, plus two static methods with empty
 * bodies, so calling either one has no effect.
 */
namespace Obdanix.Home.Script.Dictionaries
{
  internal class RepositoryAuthenticationDic
  {
    private static bool helperItem;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void FlushItem(string value) { return; }
  }
}
