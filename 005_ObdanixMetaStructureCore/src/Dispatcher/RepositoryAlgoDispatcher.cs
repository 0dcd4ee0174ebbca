using System.Runtime.CompilerServices;

namespace Obdanix.MetaStructure.Core.Dispatcher
{
  internal class RepositoryAlgoDispatcher
  {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunInvocation(string b)
        {
        }

        /// <summary>
        /// Because this static constructor is explicit, it runs exactly at the first access to the
        /// type, even though its body is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static RepositoryAlgoDispatcher()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RepositoryAlgoDispatcher()
        {
        }

        private static bool _IssuerMethod;
  }
}
