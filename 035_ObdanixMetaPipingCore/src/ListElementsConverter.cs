/*
 * Writes a list of Element objects as a JSON array of wrapper entries, each holding the element's
 * runtime type name, a format version and the element body, and reads such an array back into the
 * matching concrete element classes. WriteJson fills the three keys built by HiddenString(7052),
 * (7056) and (7060), and ReadJson reads the same keys, so both methods must keep them in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Obdanix.Wrappers.AnnotationInterpreter;

namespace Obdanix.MetaPiping.Core
{
    public class ListElementsConverter : JsonConverter
    {

        /// <summary>
        /// Stamped on every written entry; ReadJson decodes only entries whose version equals 1, so
        /// changing this value without a matching read path makes every entry read back as null.
        /// </summary>
        private int m_Version = 1;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
          
            // A null value passes this cast but then fails at the foreach.
            List<Element> list = (List<Element>)value;

            JArray array = new JArray();

            foreach (Element el in list)
            {
               
                JObject obj = new JObject();
           
                // The short class name, without namespace, is stored, so a subclass of Pipe is
                // written under its own name and needs its own branch in ReadJson.
                var prop = el.GetType();
                obj.Add(HiddenString(7052), prop.Name);
                obj.Add(HiddenString(7056), m_Version);
                // The element body goes through the caller's serializer, so its settings and
                // registered converters apply to the element's members.
                obj.Add(HiddenString(7060), JToken.FromObject(el, serializer));
                array.Add(obj);
              
            }
            array.WriteTo(writer);
     
        }

        public override object ReadJson(JsonReader reader, Type objectType,
                                    object existingValue, JsonSerializer serializer)
        {

            List<Element> list = new List<Element>();
            Element el = null;

            // A null or any other non-array token yields an empty list instead of an error.
            if (reader.TokenType != JsonToken.StartArray) return list;

              // Each item is cast to JObject, so an item that is not a JSON object stops the read
              // with a cast exception.
              foreach (JObject obj in JArray.Load(reader))
            {
                string type = (string)obj[HiddenString(7052)];
                // Reset on each pass so that an entry matching no branch does not reuse the
                // previous entry's element.
                el = null;
                if ((int)obj[HiddenString(7056)] == 1)
                {
                    // Each branch compares the stored name with one AnnotationInterpreter.HiddenString value, and the
                    // first match wins. Adding a new element type requires a branch here that
                    // matches the name written by WriteJson.
                    if (type == HiddenString(1104))
                    {
                        el = obj[HiddenString(7060)].ToObject<Pipe>(serializer);
                    }
                    else if (type == HiddenString(1212))
                    {
                        el = obj[HiddenString(7060)].ToObject<Flange>(serializer);
                    }
                    else if (type == HiddenString(1120))
                    {
                        el = obj[HiddenString(7060)].ToObject<Bend>(serializer);
                    }
                    else if (type == HiddenString(1160))
                    {
                        el = obj[HiddenString(7060)].ToObject<Reducer>(serializer);
                    }
                    else if (type == HiddenString(1308))
                    {
                        el = obj[HiddenString(7060)].ToObject<Beam>(serializer);
                    }
                    else if (type == HiddenString(1280))
                    {
                        el = obj[HiddenString(7060)].ToObject<Bellow>(serializer);
                    }
                    else if (type == HiddenString(1188))
                    {
                        el = obj[HiddenString(7060)].ToObject<Valve>(serializer);
                    }
                    else if (type == HiddenString(1236))
                    {
                        el = obj[HiddenString(7060)].ToObject<Spring>(serializer);
                    }
                    else if (type == HiddenString(1272))
                    {
                        el = obj[HiddenString(7060)].ToObject<Matrix>(serializer);
                    }
                    else if (type == HiddenString(1224))
                    {
                        el = obj[HiddenString(7060)].ToObject<Socket>(serializer);
                    }
                    else if (type == HiddenString(1116))
                    {
                        el = obj[HiddenString(7060)].ToObject<Branch>(serializer);
                    }
                    else if (type == HiddenString(1232))
                    {
                        el = obj[HiddenString(7060)].ToObject<Rigid>(serializer);
                    }
                    else if (type == HiddenString(1228))
                    {
                        el = obj[HiddenString(7060)].ToObject<Structural>(serializer);
                    }
                }
                // Unmatched entries are still added as null, so positions stay aligned: three
                // entries whose second has version 2 read back as a three-item list with null at
                // index 1.
                list.Add(el);
            }

            return list;

        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<Section>);
        }

    }
}
