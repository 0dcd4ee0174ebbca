/*
 * Serializes a list of restraints as a JSON array, wrapping each restraint in an object with its
 * runtime type name and a format version. It reads such an array back into concrete restraint
 * subclasses. WriteJson and ReadJson must agree on the three property keys taken from
 * AnnotationInterpreter.HiddenString(7052), (7056) and (7060). Reading keeps one list slot per
 * array element, so positions match the written list even when an entry cannot be rebuilt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Wrappers;
    using Obdanix.Resolver;

    public class ListRestraintsConverter : JsonConverter
    {
        /// <summary>
        /// Written into every entry; ReadJson only rebuilds entries whose version is 1, so raising
        /// this value without extending ReadJson makes freshly written entries read back as null.
        /// </summary>
        int _formatVersion = 1;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            List<Restraint> _mylist = (List<Restraint>)value;

            JArray _myJarr = new JArray();
            foreach (var item in _mylist)
            {
                Type _myType = item.GetType();
                //create new JObject
                JObject _myTypes = new JObject();
                // Type.Name is the short class name without namespace, and that short name is what
                // ReadJson compares against.
                _myTypes.Add(AnnotationInterpreter.HiddenString(7052), _myType.Name);
                _myTypes.Add(AnnotationInterpreter.HiddenString(7056), _formatVersion);
                // The payload goes through the same serializer, so its settings and converters
                // apply to each restraint.
                _myTypes.Add(AnnotationInterpreter.HiddenString(7060), JToken.FromObject(item, serializer));
                //add to array
                _myJarr.Add(_myTypes);          
            }

            _myJarr.WriteTo(writer);
            return;
        }

        public override object ReadJson(JsonReader reader, Type objectType,
                                        object existingValue, JsonSerializer serializer)
        {
            List<Restraint> restraints = new List<Restraint>();
            Restraint restraint = null;

            // A null token, or anything other than the start of an array, yields an empty list
            // rather than null.
            if (reader.TokenType == JsonToken.Null || reader.TokenType != JsonToken.StartArray)
            {
                return restraints;
            }

            JToken _myJToken = JToken.Load(reader);
            // Each array element is cast to JObject, so an element that is not an object throws
            // InvalidCastException.
            foreach (JObject jt in (JArray)_myJToken)
            {
                string typeName = (string)jt[AnnotationInterpreter.HiddenString(7052)];
                restraint = null;

                // Only entries whose version field equals 1 are rebuilt; others add null.
                if ((int)jt[AnnotationInterpreter.HiddenString(7056)] == 1)
                {
                    // The type name is matched against a fixed set of subclass names; an unmatched
                    // name also adds null.
                    if (typeName == AnnotationInterpreter.HiddenString(6968))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<LinearRestraint>(serializer);
                    }
                    else if (typeName == AnnotationInterpreter.HiddenString(4180))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<NonLinearRestraint>(serializer);
                    }
                    else if (typeName == AnnotationInterpreter.HiddenString(4216))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<GappedRestraint>(serializer);
                    }
                    else if (typeName == AnnotationInterpreter.HiddenString(4220))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<SpringHanger>(serializer);
                    }
                    else if (typeName == AnnotationInterpreter.HiddenString(4232))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<MultiRestraint>(serializer);
                    }
                    else if (typeName == AnnotationInterpreter.HiddenString(4236))
                    {
                        restraint = jt[AnnotationInterpreter.HiddenString(7060)].ToObject<Anchor>(serializer);
                    }
                }

                // A null restraint is still added, keeping the list the same length as the array.
                restraints.Add(restraint);
            }

            return restraints;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact type List<Restraint> matches, not derived lists or other collection
            // types.
            return objectType == typeof(List<Restraint>);
        }
    }
}
