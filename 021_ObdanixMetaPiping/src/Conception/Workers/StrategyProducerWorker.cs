/*
 * Turns metadata tokens into runtime type and field handles, resolved against this assembly's
 * first module. visitorStub captures that module's handle once, when the type is initialized, and
 * the two methods resolve tokens against it. Type.GetTypeFromHandle can then turn a type handle
 * into a Type, as ReponseStub does to reach the assembly that holds its resources.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.Wrappers;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Conception.Workers
{
    class StrategyProducerWorker
    {
        #region Public methods

        /// <summary>
        /// GetModules()[0] is read once, at type initialization, and every later lookup reuses the
        /// same handle.
        /// </summary>
        internal static ModuleHandle visitorStub = typeof(StrategyProducerWorker).Assembly.GetModules()[0].ModuleHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            // The token must name a type in that module; the handle comes straight from the
            // module's metadata.
            return visitorStub.GetRuntimeTypeHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeFieldHandle GetFieldHandle(int token)
        {
            return visitorStub.GetRuntimeFieldHandleFromMetadataToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyProducerWorker()
        {
        }

        internal static bool RunMock()
        {
            return true;
        }

        internal static bool RestartMock()
        {
            return false;
        }

        #endregion
    }
}
