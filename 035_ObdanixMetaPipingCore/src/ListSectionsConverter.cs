/*
 * Converts a List<Section> to a JSON array and back, wrapping each section in an object that holds
 * its runtime type name, a tag and the section body. The writer serializes each body with the same
 * serializer it was given. The reader loads the whole array and picks PipeSection or BeamSection
 * from the recorded type name. For any entry it cannot map, the reader adds null instead of
 * skipping it, so list positions match the JSON array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class ListSectionsConverter : JsonConverter
    {
        private int m_SectionTag = 1;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            List<Section> sections = (List<Section>)value;
            JArray jarray = new JArray();
            foreach (Section section in sections)
            {
                JObject obj;

                Type sectionType = section.GetType();
                obj = new JObject();
                obj.Add(Strings.IdTypeName, sectionType.Name);

                // Every section is written with tag 1, the tag the reader deserializes.
                obj.Add(Strings.IdSectionTag, m_SectionTag);
                // The section body is serialized as its runtime type, so the reader can
                // deserialize it back into the subclass named beside it.
                obj.Add(Strings.IdCatalogSection, JToken.FromObject(section, serializer));

                jarray.Add(obj);
            }
            jarray.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<Section> listSection = new List<Section>();
            Section section = null;

            if (reader.TokenType == JsonToken.Null)
                return listSection;

            // If the token is neither null nor an array, it is not read at all, and the result is
            // an empty list.
            if (reader.TokenType != JsonToken.StartArray)
                return listSection;

            // Each array element is cast to JObject, so a non-object entry throws
            // InvalidCastException instead of being skipped.
            foreach (JObject obj in JArray.Load(reader))
            {
                string type = (string)obj[Strings.IdTypeName];
                section = null;

                // Only entries tagged 1 are deserialized; others, and unknown type names, add null.
                if ((int)obj[Strings.IdSectionTag] == 1)
                {
                    if (type == Strings.IdPipeSection)
                    {
                        section = obj[Strings.IdCatalogSection].ToObject<PipeSection>(serializer);
                    }
                    else if (type == Strings.IdBeamSection)
                    {
                        section = obj[Strings.IdCatalogSection].ToObject<BeamSection>(serializer);
                    }
                }

                // Null is added on purpose: it keeps each index of the result aligned with the
                // same index in the JSON array.
                listSection.Add(section);
            }
            return listSection;
        }

        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(List<Section>));
        }
    }
}
