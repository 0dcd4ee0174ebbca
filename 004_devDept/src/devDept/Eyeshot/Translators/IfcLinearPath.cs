using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using devDept.Serialization;
using devDept.Eyeshot.Converters;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Represents an linear path in the Ifc format.
    /// </summary>
    [Serializable]
    public class IfcLinearPath : LinearPath, IIfcEntity
    {                
        /// <summary>
        /// Constructor  where the wire is converted from a CAD system.
        /// </summary>
        /// <param name="a">Source 3D curve.</param>
        internal IfcLinearPath(Geometry.Entities.GLinearPath a) : base(a)
        {
            // After conversion from the source curve the IFC data is empty, and GUID, Parent,
            // Axes, Openings and the transformations are null.
            Init();
        }

        /// <summary>
        /// Constructs an IfcLinearPath from the original LinearPath.
        /// </summary>
        public IfcLinearPath(LinearPath another)
            : base(another)
        {
            // A plain LinearPath has no IFC data, so the new path starts with empty
            // identification, materials, properties and systems.
            Init();
        }

        /// <summary>
        /// Only the geometry comes from the surrogate here; the IFC collections are reset to empty
        /// by Init.
        /// </summary>
        protected internal IfcLinearPath(Serialization.IfcLinearPathSurrogate surrogate)
            : base(surrogate)
        {
            Init();
        }


        /// <summary>
        /// Keys must match those written in GetObjectData, or SerializationInfo throws. Init is
        /// skipped, so collections saved as null stay null.
        /// </summary>
        public IfcLinearPath(SerializationInfo info, StreamingContext ctxt)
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
        /// Collections are assigned by reference, so a clone and its source share the same lists
        /// and dictionaries.
        /// </summary>
        protected IfcLinearPath(IfcLinearPath another)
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
        /// Gets or sets the GUID of the linear path.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets the parent of the linear path.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Gets or sets the list of systems associated with the linear path.
        /// </summary>
        public List<string> Systems { get; set; }

        /// <summary>
        /// Ensures Dump can enumerate the dictionaries; the other IFC members stay null until set.
        /// </summary>
        private void Init()
        {
            Identification = new Dictionary<string, string>();
            Materials = new Dictionary<string, double>();
            Properties = new Dictionary<string, Dictionary<string, object>>();
            Systems = new List<string>();
        }

        /// <summary>
        /// Gets or sets the dictionary containing the linear path identification.
        /// </summary>
        public Dictionary<string, string> Identification { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing the linear path materials.
        /// </summary>
        public Dictionary<string, double> Materials { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the linear path in the local object Cartesian System.
        /// </summary>
        public Geometry.Transformation LocalTransformation { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the linear path in the global Cartesian System.
        /// </summary>
        public Geometry.Transformation GlobalTransformation { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing the linear path properties.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        /// <summary>
        /// Gets or sets the collection containing the entity axes.
        /// </summary>
        public List<ICurve> Axes { get; set; }

        /// <summary>
        /// Gets or sets the collection containing the meshes of the entity's openings.
        /// </summary>
        public List<IfcMesh> Openings { get; set; }

        /// <summary>
        /// Converts the linear path to an <see cref="Serialization.IfcLinearPathSurrogate"/>.
        /// </summary>
        /// <returns>The converted surrogate.</returns>
        public override EntitySurrogate ConvertToSurrogate()
        {
            // Keeps the IFC-specific members on the surrogate save path.
            return new Serialization.IfcLinearPathSurrogate(this);
        }

        /// <summary>
        /// Get additional information on the linear path object.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // These key names must stay in step with the deserialization constructor.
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
            return new IfcLinearPath(this);
        }

        /// <summary>
        /// None of the arguments is passed on; the base text uses default units.
        /// </summary>
        public override string Dump(Geometry.linearUnitsType linearUnits = default(Geometry.linearUnitsType), Geometry.massUnitsType massUnits = default(Geometry.massUnitsType), LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            string result = base.Dump();

            result += "\r\nIfcEntity\r\n";
            result += "{\r\n";
            result += "\tGUID=" + GUID + "\r\n";

            // Identification, Materials and Properties must be non-null here.
            foreach (string key in Identification.Keys)
            {

                // The key was just enumerated from this dictionary, so the lookup always finds it.
                Identification.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Materials print under this heading as tab-indented key=value lines. Doubles are
            // formatted with the current culture, so 0.5 may print as "0,5".
            result += "\r\nPropertySet\r\n";
            foreach (string key in Materials.Keys)
            {

                Materials.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Each set name gets its own line, followed by its properties. An empty set prints its
            // name alone.
            foreach (var propertySetPair in Properties)
            {
                result += $"\r\n{propertySetPair.Key}\r\n";

                foreach (var propertyPair in propertySetPair.Value)
                {
                    // A null value prints as an empty right-hand side.
                    var valueString = propertyPair.Value != null ? propertyPair.Value.ToString() : string.Empty;
                    result += $"\t{propertyPair.Key}={valueString}\r\n";
                }
            }

            return result;
        }

    }
}
