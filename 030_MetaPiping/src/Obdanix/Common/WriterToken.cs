using MetaPiping.Annotations;
using MetaPiping.Mappers;

namespace Obdanix.Common
{
    /// <summary>
    /// Static helpers that hand out the licence mapper and a table style.
    /// </summary>
    static class WriterToken
    {
        /// <summary>
        /// Always returns null, never an ObserverParamsMapper instance.
        /// </summary>
        public static ObserverParamsMapper CustomizeComposer()
        {
            return null;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public static LegendTableStyle DefineComposer()
        {
            return null;
        }

        /// <summary>
        /// Calls ConfigurationParamsMapper.PrintMapper on first access to the class.
        /// </summary>
        static WriterToken()
        {
            ConfigurationParamsMapper.PrintMapper();
        }
    }
}
