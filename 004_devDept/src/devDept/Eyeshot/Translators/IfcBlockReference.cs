using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using devDept.Serialization;
using devDept.Eyeshot.Converters;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using System.Windows.Automation.Peers;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Represents an IFC block reference.
    /// </summary>
    [Serializable]
    public class IfcBlockReference : Entities.BlockReference, IIfcEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IfcBlockReference"/> class.
        /// </summary>
        /// <param name="blockName">The name of the block being referenced.</param>
        public IfcBlockReference(string blockName)
            : base(blockName)
        {
            // Init leaves GUID, Parent, Axes, Openings and both transformations null; only the
            // dictionaries and the systems list start empty.
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IfcBlockReference"/> class.
        /// </summary>
        /// <param name="t">The transformation to apply to the block reference.</param>
        /// <param name="blockName">The name of the block being referenced.</param>
        public IfcBlockReference(Geometry.Transformation t, string blockName)
            : base(t, blockName)
        {
            Init();
        }

        /// <summary>
        /// Used by Clone. The lists and dictionaries are reference types, so the copy shares them
        /// with the source: adding a property set to one shows up in the other.
        /// </summary>
        protected IfcBlockReference(IfcBlockReference another)
            : base(another)
        {
            GUID = another.GUID;
            Parent = another.Parent;
            Systems = another.Systems;
            Identification = another.Identification;
            Materials = another.Materials;
            Properties = another.Properties;
            Axes = another.Axes;
            Openings = another.Openings;
            GlobalTransformation = another.GlobalTransformation;
            LocalTransformation = another.LocalTransformation;
        }


        /// <summary>
        /// Each key must match a name written in GetObjectData, or SerializationInfo throws. Init
        /// is not called here, so a collection saved as null comes back null.
        /// </summary>
        public IfcBlockReference(SerializationInfo info, StreamingContext ctxt)
          : base(info, ctxt)
        {
            GUID = info.GetString("GUID");
            Parent = info.GetString("Parent");
            Systems = (List<string>)info.GetValue("Systems", typeof(List<string>));
            Identification = (Dictionary<string, string>)info.GetValue("Identification", typeof(Dictionary<string, string>));
            Materials = (Dictionary<string, double>)info.GetValue("Materials", typeof(Dictionary<string, double>));
            Properties = (Dictionary<string, Dictionary<string, object>>)info.GetValue("Properties", typeof(Dictionary<string, Dictionary<string, object>>));
            Axes = (List<ICurve>)info.GetValue("Axes", typeof(List<ICurve>));
            Openings = (List<IfcMesh>)info.GetValue("Openings", typeof(List<IfcMesh>));
            GlobalTransformation = (Geometry.Transformation)info.GetValue("GlobalTransformation", typeof(Geometry.Transformation));
            LocalTransformation = (Geometry.Transformation)info.GetValue("LocalTransformation", typeof(Geometry.Transformation));
        }

        /// <summary>
        /// Gets or sets the GUID of the block reference.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets the parent of the block reference.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Gets or sets the list of systems associated with the block reference.
        /// </summary>
        public List<string> Systems { get; set; }

        /// <summary>
        /// Gives Dump non-null collections to enumerate on freshly built instances.
        /// </summary>
        private void Init()
        {
            Identification = new Dictionary<string, string>();
            Materials = new Dictionary<string, double>();
            Properties = new Dictionary<string, Dictionary<string, object>>();
            Systems = new List<string>();
        }

        /// <summary>
        /// Gets or sets the dictionary containing the block reference identification.
        /// </summary>
        public Dictionary<string, string> Identification { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing the block reference materials.
        /// </summary>
        public Dictionary<string, double> Materials { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the block reference in the local object Cartesian System.
        /// </summary>
        public Geometry.Transformation LocalTransformation { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the block reference in the global Cartesian System.
        /// </summary>
        public Geometry.Transformation GlobalTransformation { get; set; }


        /// <summary>
        /// Gets or sets the dictionary containing the block reference properties.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        /// <summary>
        /// Gets or sets the collection containing the block reference axes.
        /// </summary>
        public List<ICurve> Axes { get; set; }

        /// <summary>
        /// Gets or sets the meshes of the block reference's openings.
        /// </summary>
        public List<IfcMesh> Openings { get; set; }

        /// <summary>
        /// Converts the block reference to an <see cref="IfcBlockReferenceSurrogate"/>.
        /// </summary>
        /// <returns>The converted surrogate.</returns>
        public override EntitySurrogate ConvertToSurrogate()
        {
            // Returning the IFC surrogate keeps GUID, identification and property data on the
            // surrogate save path, which the plain block reference surrogate would not carry.
            return new IfcBlockReferenceSurrogate(this);
        }

        /// <summary>
        /// Get additional information on the block reference object.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // The base entries must be written as well. These key names are the contract with the
            // deserialization constructor, so renaming one breaks loading of existing data.
            base.GetObjectData(info, ctxt);

            info.AddValue("GUID", GUID);
            info.AddValue("Parent", Parent);
            info.AddValue("Systems", Systems);
            info.AddValue("Identification", Identification);
            info.AddValue("Materials", Materials);
            info.AddValue("Properties", Properties);
            info.AddValue("Axes", Axes);
            info.AddValue("Openings", Openings);
            info.AddValue("GlobalTransformation", GlobalTransformation);
            info.AddValue("LocalTransformation", LocalTransformation);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public override object Clone()
        {
            // The result is always an IfcBlockReference, and it shares its collections with this
            // instance.
            return new IfcBlockReference(this);
        }

        /// <summary>
        /// The unit, layer, material and block arguments are not forwarded; base.Dump() is called
        /// with its defaults.
        /// </summary>
        public override string Dump(Geometry.linearUnitsType linearUnits = default(Geometry.linearUnitsType), Geometry.massUnitsType massUnits = default(Geometry.massUnitsType), LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            string result = base.Dump();

            result += "\r\nIfcEntity\r\n";
            result += "{\r\n";
            result += "\tGUID=" + GUID + "\r\n";

            // Identification, Materials and Properties must be non-null here, which holds after
            // Init but not necessarily after deserialization.
            foreach (string key in Identification.Keys)
            {
                // The key comes from the same dictionary during enumeration, so this lookup always
                // succeeds.
                Identification.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Material entries are printed under this heading, one per line. A key "A" with value
            // 2.5 prints as "\tA=2.5", or "\tA=2,5" under a culture that uses a decimal comma,
            // because interpolation formats with the current culture.
            result += "\r\nPropertySet\r\n";
            foreach (string key in Materials.Keys)
            {
                Materials.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Each property set prints its name on its own line, followed by one tab-indented
            // key=value line per property. An empty set prints only its name.
            foreach (var propertySetPair in Properties)
            {
                result += $"\r\n{propertySetPair.Key}\r\n";

                foreach (var propertyPair in propertySetPair.Value)
                {
                    // A null property value prints as nothing after "=", rather than throwing.
                    var valueString = propertyPair.Value != null ? propertyPair.Value.ToString() : string.Empty;
                    result += $"\t{propertyPair.Key}={valueString}\r\n";
                }
            }

            return result;
        }
    }
}
