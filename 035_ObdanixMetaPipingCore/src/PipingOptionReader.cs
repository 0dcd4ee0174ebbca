using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Media.Media3D;
using Microsoft.VisualBasic;
using MiscUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// PipingOption version provided for interoperability with AutoPIPE
    /// </summary>
    public class PipingOptionReader
    {
         /// <summary>
        /// Deserialize a list of objects
        /// </summary>
        /// <param name="aValues">Values</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>Deserialized list</returns>
        public static List<T> GetList<T>(List<Object> aValues)
        {
            List<T> res = new List<T>(aValues.Count);
            // Every element must be a dictionary, or the foreach cast throws. A NodeType that is
            // not handled yields a null entry for reference types and throws for value types.
            foreach (Dictionary<string, Object> tmp in aValues) res.Add((T)DeserializeToType(typeof(T), tmp));
            return res;
        }


        /// <summary>
        /// Deserialize a dictionary from the json parser without explicit types
        /// </summary>
        /// <param name="aValues">String obect or null</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>Defailt value or deserialized value</returns>
        public static T Deserialize<T>(Dictionary<string, Object> aValues)
        {
            return (T)DeserializeToType(typeof(T), aValues);
        }

        /// <summary>
        /// Deserialize a dictionary from the json parser without explicit types
        /// </summary>
        /// <param name="aValues">String obect or null</param>
        /// <param name="aModel">Model to deserialize from</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>Defailt value or deserialized value</returns>
        public static T Deserialize<T>(Dictionary<string, Object> aValues, Model aModel)
        {
            return (T)DeserializeToType(typeof(T), aValues, aModel);
        }

        /// <summary>
        /// Deserialize a dictionary from the json parser without explicit types
        /// </summary>
        /// <param name="aTargetType">Target type</param>
        /// <param name="aValue">String obect or null</param>
        /// <returns>Defailt value or deserialized value</returns>
        public static Object DeserializeToType(Type aTargetType, Dictionary<string, Object> aValue)
        {
            // A null input returns the default of the target type, so reference targets get null.
            if (aValue == null) return Cast.DefaultValue(aTargetType);

            // Dispatch uses the NodeType key alone; aTargetType is used only for the null case. A
            // missing NodeType key throws.
            switch (aValue["NodeType"])
            {
                case "AnchorPlate":
                    {
                        // A null model is passed, so material indexes cannot be resolved and both
                        // materials load as null.
                        AnchorPlate res = new AnchorPlate(0, null, CoordinateSystem.Global, null);
                        res.SetProperties(aValue, null, 0);
                        return res;
                    }
                case "Node":
                    {
                        Node res = new Node(null, null);
                        res.SetProperties(aValue, null, 0);
                        return res;
                    }
            }
            // Unknown node types return null instead of throwing.
            return null;
        }

        /// <summary>
        /// Deserialize a dictionary from the json parser without explicit types
        /// </summary>
        /// <param name="aTargetType">Target type</param>
        /// <param name="aValue">String obect or null</param>
        /// <param name="aModel">Model to deserialize from</param>
        /// <returns>Defailt value or deserialized value</returns>
        public static Object DeserializeToType(Type aTargetType, Dictionary<string, Object> aValue, Model aModel)
        {
            // Same dispatch as the overload above; aModel lets material indexes and entity links
            // resolve.
            if (aValue == null) return Cast.DefaultValue(aTargetType);

            switch (aValue["NodeType"])
            {
                case "AnchorPlate":
                    {
                        AnchorPlate res = new AnchorPlate(0, null, CoordinateSystem.Global, null);
                        res.SetProperties(aValue, aModel, 0);
                        return res;
                    }
                case "Node":
                    {
                        Node res = new Node(null, null);
                        res.SetProperties(aValue, aModel, 0);
                        return res;
                    }
            }
            return null;
        }
    }
}
