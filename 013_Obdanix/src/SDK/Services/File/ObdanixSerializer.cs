using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Obdanix.SDK.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Type = System.Type;

namespace Obdanix.SDK.Services.File
{
    /// <summary>
    /// Serializes an Object to a Json file format.
    /// </summary>
    public class ObdanixSerializer
    {
        /// <summary>
        /// Assigned nowhere in the members shown, so it stays null for every instance.
        /// </summary>
        private string m_Strategy;

        /// <summary>
        /// aFilename is not stored, so later Serialize and Deserialize calls have no file to work
        /// on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObdanixSerializer(string aFilename)
        {
        }

        /// <summary>
        /// Writes nothing; the dictionary is neither read nor kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(Dictionary<string, object> aObjectProperties)
        {
        }

        /// <summary>
        /// Deserializes a file to a Object.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> Deserialize()
        {
            // Returns null rather than an empty dictionary, so TryGetValue on the result throws.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> WriteRecord(string f)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> CloneRecord(JObject f)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> RestartRecord(Dictionary<string, object> f)
        {
            return null;
        }

        /// <summary>
        /// Returns null for any array, empty ones included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<object> CallRecord(JArray f)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InvokeTest()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OrderTest()
        {
            return true;
        }

        /// <summary>
        /// Static constructor, run once before the first serializer is constructed.
        /// </summary>
        static ObdanixSerializer()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }
}
