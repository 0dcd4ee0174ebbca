/*
 * Abstract base for a material's fixed data: its name, kind, target, thermal expansion option,
 * reference temperature, density, Poisson ratio, maximum temperature and description. Subclasses
 * decide how properties vary with temperature and an optional duration. GetProperties writes the
 * fixed data plus the concrete class name under CLASS. SetProperties reads it back and requires
 * every key except TARGET to be present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obdanix.MetaPiping.Core
{
    public abstract class Material : PSObject, ISerializable
    {
        protected Material()
        {
        }

        protected Material(int line)
            : base(line)
        {
        }

        /// <summary>
        /// Offset between Celsius and Kelvin, left to subclasses for their temperature conversions.
        /// </summary>
        protected const double Kelvin = 273.15;

        // Property keys 011 reads from a material's property table.
        public const string ALPHA = "ALPHA";
        /// <summary>
        /// The same text is the key GetProperties uses for the Poisson value.
        /// </summary>
        public const string POISSON = "POISSON";
        /// <summary>
        /// Duration defaults to 0.0, so callers that omit it set the value for zero duration.
        /// </summary>
        public abstract void SetProperty(string property, double value, double temperature, double duration = 0.0);
        public abstract void SetProperties(Dictionary<string, double> properties, double temperature, double duration = 0.0);
        /// <summary>
        /// Reads a property at the given temperature and duration. The meaning of each key and of
        /// unknown keys is left to the subclass.
        /// </summary>
        public abstract double GetProperty(string property, double temperature, double duration = 0.0);
        public abstract bool DefinedThermalProperties();

        private string _Name;
        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        private MaterialType _Type;
        public MaterialType Type
        {
            get => _Type;
            set => _Type = value;
        }

        private MaterialTarget _Target;
        public MaterialTarget Target
        {
            get => _Target;
            set => _Target = value;
        }

        private int _MatTEOP;
        public int ThermalExpansionOption
        {
            get => this._MatTEOP;
            set => this._MatTEOP = value;
        }

        private double _Tref;
        public double RefTemperature
        {
            get => _Tref;
            set => _Tref = value;
        }

        private double _Density;
        public double Density
        {
            get => _Density;
            set => _Density = value;
        }

        private double _Poisson;
        public double Poisson
        {
            get => this._Poisson;
            set => this._Poisson = value;
        }


        private double _MaxTemperature;
        public double MaxTemperature
        {
            get => this._MaxTemperature;
            set => this._MaxTemperature = value;
        }

        private string _Description;
        public string Description
        {
            get => this._Description;
            set => this._Description = value;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> lProperties = base.GetProperties(aModel);
            // GetType gives the runtime subclass name, not "Material", so a reader can tell which
            // concrete class wrote the table.
            lProperties.Add("CLASS", this.GetType().Name);
            lProperties.Add("NAME", Name);
            lProperties.Add("TYPE", Type);
            // TARGET is written only when set. SetProperties maps its absence back to
            // MaterialTarget.None.
            if (Target != MaterialTarget.None) lProperties.Add("TARGET", Target);
            lProperties.Add("TEOPT", this.ThermalExpansionOption);
            lProperties.Add("TREF", RefTemperature);
            lProperties.Add("DENSITY", Density);
            lProperties.Add("POISSON", Poisson);
            lProperties.Add("TEMP_MAX", MaxTemperature);
            lProperties.Add("DESIGNATION", Description);
            return lProperties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // These indexers throw KeyNotFoundException when a key is missing, unlike the optional
            // TARGET read below.
            Name = (string)aProperties["NAME"];
            // The value is unboxed as int and then converted, so it must be a boxed int or an enum
            // whose underlying type is int.
            Type = (MaterialType)(int)aProperties["TYPE"];
            object lValue;
            Target = aProperties.TryGetValue("TARGET", out lValue) ? (MaterialTarget)lValue : MaterialTarget.None;
            ThermalExpansionOption = (int)aProperties["TEOPT"];
            RefTemperature = (double)aProperties["TREF"];
            Density = (double)aProperties["DENSITY"];
            Poisson = (double)aProperties["POISSON"];
            MaxTemperature = (double)aProperties["TEMP_MAX"];
            Description = (string)aProperties["DESIGNATION"];
        }
    }
}
