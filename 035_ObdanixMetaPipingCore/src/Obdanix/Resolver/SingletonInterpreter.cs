using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obdanix.Resolver
{
    class SingletonInterpreter
    {
        /// <summary>
        /// This field is never read or written in the code shown.
        /// </summary>
        private static bool m_ProcessInterpreter = false;

        /// <summary>
        /// Has an empty body. Callers use it only to force this type's static constructor to run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void IncludeIssuer(String value)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SingletonInterpreter()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SingletonInterpreter()
        {

        }
    }
} // namespace
