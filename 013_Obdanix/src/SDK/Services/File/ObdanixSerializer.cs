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
        /// The file that Serialize writes and Deserialize reads.
        /// </summary>
        private string m_Filename;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObdanixSerializer(string aFilename)
        {
            m_Filename = aFilename;
        }

        /// <summary>
        /// Writes the dictionary, its nested dictionaries and lists as a JSON object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(Dictionary<string, object> aObjectProperties)
        {
            System.IO.File.WriteAllText(m_Filename, JsonConvert.SerializeObject(aObjectProperties, Formatting.Indented));
        }

        /// <summary>
        /// Deserializes a file to a Object.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> Deserialize()
        {
            return ReadFile(m_Filename);
        }

        /// <summary>
        /// Reads the JSON object of a file: objects come back as dictionaries, arrays as lists,
        /// whole numbers as int (long when too large), other numbers as double.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> ReadFile(string aFilename)
        {
            return ReadObject(JObject.Parse(System.IO.File.ReadAllText(aFilename)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> ReadObject(JObject aObject)
        {
            var result = new Dictionary<string, object>();
            foreach (var property in aObject.Properties())
                result.Add(property.Name, ReadToken(property.Value));
            return result;
        }

        private object ReadToken(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ReadObject((JObject)t);
                case JTokenType.Array: return ReadArray((JArray)t);
                case JTokenType.Integer:
                    long l = t.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Null: return null;
                default: return ((JValue)t).Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> RestartRecord(Dictionary<string, object> f)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<object> ReadArray(JArray aArray)
        {
            var result = new List<object>();
            foreach (var t in aArray)
                result.Add(ReadToken(t));
            return result;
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
