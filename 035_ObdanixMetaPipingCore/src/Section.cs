using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A section contains properties that all sections have in common. This includes cross sectional area, thickness of wall and so on. As mentioned, this class has several inheritors that derive from it. 
    /// </summary>
    public abstract class Section : PSObject, ISerializable
    {
        public string Name { get; set; }

        /// <summary>
        /// True for a pipe section; the specification sync takes only these from the model.
        /// </summary>
        public bool IsPipingSection()
        {
            return this is PipeSection;
        }

        /// <summary>
        /// Cross sectional area 
        /// </summary>
        public double A { get; set; }
        /// <summary>
        /// Axial area for shear in x direction 
        /// </summary>
        public double Ax { get; set; }
        /// <summary>
        /// Axial area for shear in y direction 
        /// </summary>
        public double Ay { get; set; }

        /// <summary>
        /// Moment of inertia for bending around the X-axis.
        /// </summary>
        public double Ix { get; set; }

        /// <summary>
        /// Moment of inertia for bending around the Y-axis.
        /// </summary>
        public double Iy { get; set; }

        /// <summary>
        /// Moment of inertia for torsion.
        /// </summary>
        public double It { get; set; }

        /// <summary>
        /// Linear mass of this section
        /// </summary>
        public double LinearMass { get; set; }

        /// <summary>
        /// Description for this section  
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Section constructor
        /// </summary>
        public Section()
        {
        }

        public Section(int line, string name)
            : base(line)
        {
            Name = name;
        }
        /// <inheritdoc />
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // Base entries go in first, and Dictionary.Add throws if a key is already present, so
            // a base class must not write any of the keys added below.
            var obj = base.GetProperties(aModel);
            // This records the runtime class name, for example "PipeSection", rather than
            // "Section". A, Ax, Ay, Ix, Iy and It are not saved here.
            obj.Add(EncyclopediaIndex.Type, this.GetType().Name);
            obj.Add(EncyclopediaIndex.Name, Name);
            obj.Add(EncyclopediaIndex.LinearMass, LinearMass);
            // A null or empty description is left out. On load, a missing key becomes "", so a
            // null Description comes back as an empty string.
            if (!string.IsNullOrEmpty(Description))
                obj.Add(EncyclopediaIndex.Description, Description);
            return obj;
        }
        /// <inheritdoc />
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // Name and LinearMass are required. A missing key throws KeyNotFoundException, and the
            // value must be a boxed double, because an unboxing cast from a boxed int throws.
            Name = (string)aProperties[EncyclopediaIndex.Name];
            LinearMass = (double)aProperties[EncyclopediaIndex.LinearMass];
            Description = aProperties.TryGetValue(EncyclopediaIndex.Description, out object value) ? (string)value : "";
        }
    }
}
