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
using devDept.Geometry;
using devDept.Compatibility;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Represents a triangle mesh in the Ifc format.
    /// </summary>
    [Serializable]
    public class IfcMesh : Entities.Mesh, IIfcEntity
    {        
        /// <summary>
        /// ctor
        /// </summary>
        public IfcMesh()
        {
            // Starts with no geometry and empty IFC collections. GUID, Parent, Axes, Openings and
            // the transformations stay null.
            Init();
        }
        

        /// <summary>
        /// Constructor  where the mesh is converted from a CAD system.
        /// </summary>
        /// <param name="a">Source triangle mesh.</param>
        internal IfcMesh(Geometry.Entities.GMesh a): base(a)
        {
            // Converted geometry carries no IFC data, so the collections start empty.
            Init();
        }

        /// <summary>
        /// Builds a mesh from vertex and triangles
        /// </summary>
        public IfcMesh(IList<Geometry.Point3D> vertices, IList<Geometry.IndexTriangle> triangles) : base(vertices, triangles)
        {
            // Vertices and triangles go to the base mesh. The IFC members are initialised as for
            // the other constructors.
            Init();
        }

        /// <summary>
        /// Only mesh geometry is restored from the surrogate; identification, materials, properties
        /// and systems are reset to empty.
        /// </summary>
        protected internal IfcMesh(Serialization.IfcMeshSurrogate surrogate)
            : base(surrogate)
        {
            Init();
        }

        /// <summary>
        /// Every key read here must have been written by GetObjectData, or SerializationInfo
        /// throws. Collections saved as null come back null, because Init is not called.
        /// </summary>
        public IfcMesh(SerializationInfo info, StreamingContext ctxt)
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
        /// Used by Clone. The collections, including the Openings meshes, are shared with the
        /// source rather than duplicated.
        /// </summary>
        protected IfcMesh(IfcMesh another)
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
        /// Gets or sets the GUID of the mesh.
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// Gets or sets the parent of the mesh.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Gets or sets the list of systems associated with the mesh.
        /// </summary>
        public List<string> Systems { get; set; }

        /// <summary>
        /// Provides non-null dictionaries for Dump on newly built meshes.
        /// </summary>
        private void Init()
        {
            Identification = new Dictionary<string, string>();
            Materials = new Dictionary<string, double>();
            Properties = new Dictionary<string, Dictionary<string, object>>();
            Systems = new List<string>();
        }

        /// <summary>
        /// Gets or sets the dictionary containing the mesh identification.
        /// </summary>
        public Dictionary<string, string> Identification { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing the mesh materials.
        /// </summary>
        public Dictionary<string, double> Materials { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the mesh in the local object Cartesian System.
        /// </summary>
        public Geometry.Transformation LocalTransformation { get; set; }

        /// <summary>
        /// Gets or sets the transformation of the mesh in the global Cartesian System.
        /// </summary>
        public Geometry.Transformation GlobalTransformation { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing the mesh properties.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        /// <summary>
        /// Gets or sets the collection containing the mesh axes.
        /// </summary>
        public List<ICurve> Axes { get; set; }

        /// <summary>
        /// Gets or sets the collection containing meshes of the mesh's openings.
        /// </summary>
        public List<IfcMesh> Openings { get; set; }

        /// <summary>
        /// Converts the mesh to an <see cref="Serialization.IfcMeshSurrogate"/>
        /// </summary>
        /// <returns>The converted surrogate.</returns>
        public override EntitySurrogate ConvertToSurrogate()
        {
            // Routes saving through the IFC mesh surrogate so the IFC members are not dropped.
            return new Serialization.IfcMeshSurrogate(this);
        }
        
        /// <summary>
        /// Get additional information on the mesh object.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Key names must stay identical to those read in the serialization constructor.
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
            // Always returns an IfcMesh that shares its collections with this one.
            return new IfcMesh(this);
        }
                
        public override string Dump(Geometry.linearUnitsType linearUnits = default(Geometry.linearUnitsType), Geometry.massUnitsType massUnits = default(Geometry.massUnitsType), LayerKeyedCollection layers = null, MaterialKeyedCollection materials = null, BlockKeyedCollection blocks = null)
        {
            // Units and materials are forwarded to the base dump, but layers are replaced by null
            // and blocks are not passed.
            string result = base.Dump(linearUnits, massUnits, null, materials);

            result += "\r\nIfcEntity\r\n";
            result += "{\r\n";
            result += "\tGUID=" + GUID + "\r\n";
            
            // Identification, Materials and Properties must be non-null, as Init guarantees but
            // deserialization does not.
            foreach (string key in Identification.Keys)
            {

                // The key comes from this dictionary, so the lookup cannot fail.
                Identification.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Material entries follow this heading. A key "A" with value 1.25 prints as
            // "\tA=1.25", with the decimal separator taken from the current culture.
            result += "\r\nPropertySet\r\n";
            foreach (string key in Materials.Keys)
            {

                Materials.TryGetValue(key, out var value);

                result += $"\t{key}={value}\r\n";
            }

            // Each property set prints its name on its own line, then one tab-indented key=value
            // line per property.
            foreach (var propertySetPair in Properties)
            {
                result += $"\r\n{propertySetPair.Key}\r\n";

                foreach (var propertyPair in propertySetPair.Value)
                {
                    // Null property values print as empty text instead of throwing.
                    var valueString = propertyPair.Value != null ? propertyPair.Value.ToString() : string.Empty;
                    result += $"\t{propertyPair.Key}={valueString}\r\n";
                }
            }

            return result;
        }

    }
}
