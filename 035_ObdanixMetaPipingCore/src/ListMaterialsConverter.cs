/*
 * Writes a list of Material objects as a JSON array of wrapper entries carrying each material's
 * runtime type name, a format version and the material body, and rebuilds the concrete material
 * classes from those entries on read. It uses the same wrapper keys and version rule as the
 * element list converter and recognizes three material classes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Obdanix.Wrappers.AnnotationInterpreter;

namespace Obdanix.MetaPiping.Core
{
    public class ListMaterialsConverter : JsonConverter
    {
        /// <summary>
        /// Written into each entry; only entries whose version is 1 are decoded on read.
        /// </summary>
        private int m_Version = 1;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
           
            List<Material> list = (List<Material>)value;          

            JArray array = new JArray();

            foreach (Material mat in list)
            {
            
                var prop = mat.GetType();
                JObject obj = new JObject();
               
                obj.Add(HiddenString(7052), prop.Name);
                obj.Add(HiddenString(7056), m_Version);
                // The body goes through the caller's serializer, so its settings apply to nested
                // members.
                obj.Add(HiddenString(7060), JToken.FromObject(mat, serializer));
                array.Add(obj);
            }

            array.WriteTo(writer);

        }

        public override object ReadJson(JsonReader reader, Type objectType,
                                    object existingValue, JsonSerializer serializer)
        {

            List<Material> list = new List<Material>();
            Material mat = null;            

            if (reader.TokenType != JsonToken.StartArray) return list;

        
            foreach (JObject obj in JArray.Load(reader))
            {
                string type = (string)obj[HiddenString(7052)];
                // Cleared on each pass so an unknown name or another version gives null rather
                // than the previous material.
                mat = null;
          
                if ((int)obj[HiddenString(7056)] == 1)
                {
                    if (type == HiddenString(7072))
                    {
                        mat = obj[HiddenString(7060)].ToObject<RegularMaterial>(serializer);
                    }
                    else if (type == HiddenString(7080))
                    {
                        mat = obj[HiddenString(7060)].ToObject<RCCMRxMaterial>(serializer);
                    }
                    else if (type == HiddenString(7076))
                    {
                        mat = obj[HiddenString(7060)].ToObject<HDPEMaterial>(serializer);
                    }
                }

                // Null is added for unrecognized entries, so the list has one item per array
                // entry.
                list.Add(mat);
            }

            return list;
        }


        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<Material>);
        }
    }


}
