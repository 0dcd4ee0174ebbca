using System;

namespace Obdanix.MetaPiping.Core.Templates
{
    /// <summary>
    /// Holds no-op hooks. Their bodies are empty, so calling them has no effect.
    /// </summary>
    class PoolAttr
    {
        internal static void Noop()
        {
        }

        internal static void CountCollection(String name)
        {
        }

        static bool m_ObserverAttr;
    }
}
