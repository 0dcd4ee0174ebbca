// Stand-in for MiscUtil's Cast (the library is not served by a registry): the member the program calls.
using System;

namespace MiscUtil
{
    public static class Cast
    {
        /// <summary>The default value of a type: null for a reference type, zero for a value type.</summary>
        public static object DefaultValue(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
