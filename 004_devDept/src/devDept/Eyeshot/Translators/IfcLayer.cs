using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Serialization = devDept.Serialization;
using Rhino = devDept.Geometry;
using Pen = System.Drawing.Pen;
using Color = System.Drawing.Color;
using FontFamily = System.Drawing.FontFamily;
using FontStyle = System.Drawing.FontStyle;
using devDept.Compatibility;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Represents an Ifc layer.
    /// </summary>
    [Serializable]
    public class IfcLayer : Layer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IfcLayer"/> class.
        /// </summary>
        /// <param name="name">The name of the layer.</param>
        public IfcLayer(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IfcLayer"/> class.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public IfcLayer(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Key names must match those written in GetObjectData.
            Description = info.GetString("Description");
            Identifier = info.GetString("Identifier");
        }

        /// <summary>
        /// Used by Clone. Strings are immutable, so sharing the references leaves the copy
        /// independent.
        /// </summary>
        protected IfcLayer(IfcLayer another)
            : base(another)
        {
            Description = another.Description;
            Identifier = another.Identifier;
        }

        #endregion //Constructor

        /// <summary>
        /// Gets or sets the layer description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the layer identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Converts the layer to <see cref="Serialization.LayerSurrogate"/>.
        /// </summary>
        /// <returns>The converted surrogate.</returns>
        public override Serialization.LayerSurrogate ConvertToSurrogate()
        {
            // The IFC layer surrogate is returned so Description and Identifier take part in
            // surrogate-based saving.
            return new Serialization.IfcLayerSurrogate(this);
        }

        /// <summary>
        /// Get additional information on the object.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The base layer data is written first; the two extra keys are read back by the
            // serialization constructor.
            base.GetObjectData(info, context);

            info.AddValue("Description", Description);
            info.AddValue("Identifier", Identifier);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public override object Clone()
        {
            // Always yields an IfcLayer through the protected copy constructor.
            return new IfcLayer(this);
        }
    }
}
