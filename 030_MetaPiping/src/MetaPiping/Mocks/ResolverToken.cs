using MetaPiping.Mappers;
using System;

namespace MetaPiping.Mocks
{
    /// <summary>
    /// Attribute for classes and structs only; each type may carry it once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    sealed class ResolverToken : Attribute
    {
        /// <summary>
        /// Runs ConfigurationParamsMapper.PrintMapper once, when the type is first used.
        /// </summary>
        static ResolverToken()
        {
            ConfigurationParamsMapper.PrintMapper();
        }

       /// <summary>
       /// Always returns true.
       /// </summary>
       internal static bool RestartMapping()
            {
              return true;
            }

            internal static bool DeleteMapping()
            {
              return true;
            }
    }
}
