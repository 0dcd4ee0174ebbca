using System;

namespace Obdanix.Messages
{
    internal class RuleReponseMessage
    {
        /// <summary>
        /// Tokens resolve against the first module of this assembly only.
        /// </summary>
        internal static RuntimeTypeHandle GetTypeHandle(int token) => m_FilterTag.GetRuntimeTypeHandleFromMetadataToken(token);

        internal static RuntimeFieldHandle GetFieldHandle(int token) => m_FilterTag.GetRuntimeFieldHandleFromMetadataToken(token);

        /// <summary>
        /// The type handles point into the assembly that also holds the embedded libraries.
        /// </summary>
        internal static System.ModuleHandle m_FilterTag = typeof(RuleReponseMessage).Assembly.GetModules()[0].ModuleHandle;

        internal static bool WriteAlgo() => true;

        internal static bool DeleteAlgo() => false;
    }
}
