/*
 * Keeps the handle of this assembly's first module and turns metadata tokens into runtime type and
 * field handles against it. The static constructor runs ForgotRecord and then sets the handle,
 * before either method can use it.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using Obdanix.SDK.Managers;

namespace Obdanix.Shared
{
    internal class GlobalInfo
    {
        internal static ModuleHandle prototypeInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return prototypeInfo.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return prototypeInfo.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GlobalInfo()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GlobalInfo()
        {
            ImporterResolverManager.ForgotRecord();
            // In a single-module assembly this is its only module, and tokens passed to the two
            // methods must come from that module's metadata.
            prototypeInfo = typeof(GlobalInfo).Assembly.GetModules()[0].ModuleHandle;
        }

        internal static bool DisableTest()
        {
            return true;
        }

        internal static bool CreateTest()
        {
            return false;
        }
    }
}
