using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Provides methods to handle a reducer in a <see cref="Specification"/>.
    /// </summary>
    public class SpecificationReducerItem
    {
        /// <summary>
        /// Gets or sets the <see cref="PipeModel"/> diameter key.
        /// </summary>
        public string DN { get; set; }

        /// <summary>
        /// Gets or sets the reducer length. The value is depending on the unit system.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Gets or sets the reducer mass. The value is depending on the unit system.
        /// </summary>
        public double Mass { get; set; }

        /// <summary>
        /// Gets or sets the reducer angle. The value is depending on the unit system.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Gets or sets the minimum required R1 and R2 extremities size. The value is depending on the unit system.
        /// </summary>
        public double MinR1R2 { get; set; }

        /// <summary>
        /// Gets or sets the minimum required L1 and L2 extremities size. The value is depending on the unit system.
        /// </summary>
        public double MinL1L2 { get; set; }

        /// <summary>
        /// Gets or sets the reducer extremity 1 diameter. The value is depending on the unit system.
        /// </summary>
        public double Diameter1 { get; set; }

        /// <summary>
        /// Gets or sets the reducer extremity 2 diameter. The value is depending on the unit system.
        /// </summary>
        public double Diameter2 { get; set; }

        /// <summary>
        /// Gets or sets the reducer material description.
        /// </summary>
        /// <seealso cref="Material"/>
        public string Material { get; set; }

        /// <summary>
        /// Fills the spec reducer with the values of another <see cref="SpecificationReducerItem"/>.
        /// </summary>
        /// <param name="source">The source <see cref="SpecificationReducerItem"/> to copy the values from.</param>
        public void Clone(SpecificationReducerItem source)
        {
            // Copies every stored value as it stands, with no unit conversion, so both entries are
            // expected to share a unit system.
            DN = source.DN;
            Length = source.Length;
            Mass = source.Mass;
            Angle = source.Angle;
            MinR1R2 = source.MinR1R2;
            MinL1L2 = source.MinL1L2;
            Diameter1 = source.Diameter1;
            Diameter2 = source.Diameter2;
            Material = source.Material;
        }

        /// <summary>
        /// Fills the spec reducer with the values of another <see cref="PipeReducerItem"/>.
        /// </summary>
        /// <param name="source">The source <see cref="PipeReducerItem"/> to copy the values from.</param>
        /// <param name="pipesource1">The <see cref="PipeModel"/> that corresponds to <paramref name="source"/> diameter 1.</param>
        /// <param name="pipesource2">The <see cref="PipeModel"/> that corresponds to <paramref name="source"/> diameter 2.</param>
        /// <param name="aMaterialDescription">The <see cref="Material.Description"/> of the reducer.</param>
        public void Clone(PipeReducerItem source, PipeModel pipesource1, PipeModel pipesource2, string aMaterialDescription)
        {
            DN = source.DN;
            Length = source.Length;
            Mass = source.Mass;
            // The pipe reducer gives no angle or minimum extremity sizes, so these are reset to
            // zero rather than left with earlier values.
            Angle = 0;
            MinR1R2 = 0;
            MinL1L2 = 0;
            Diameter1 = pipesource1.OutsideDiameter;
            // A missing second pipe gives a diameter of zero. With a zero Diameter2, the
            // two-extremity check can only pass against a modelled section of zero diameter.
            Diameter2 = pipesource2 != null ? pipesource2.OutsideDiameter : 0;
            Material = aMaterialDescription;
        }

        /// <summary>
        /// Tests equality between this <see cref="SpecificationReducerItem"/> and another.
        /// </summary>
        /// <param name="other">The other <see cref="SpecificationReducerItem"/>.</param>
        /// <returns><see langword="true"/> if both are equals, otherwise <see langword="false"/>.</returns>
        public bool Equal(SpecificationReducerItem other)
        {
            // Doubles are compared exactly, with no tolerance, so values that have been through a
            // conversion round trip may not compare equal.
            return DN == other.DN && Length == other.Length && Mass == other.Mass && Angle == other.Angle && MinR1R2 == other.MinR1R2 && MinL1L2 == other.MinL1L2 && Diameter1 == other.Diameter1 && Diameter2 == other.Diameter2 && Material == other.Material;
        }

        /// <summary>
        /// Converts this <see cref="SpecificationReducerItem"/> value of <paramref name="currentUnits"/> unit system into the unit system of <paramref name="aModel"/>.
        /// </summary>
        /// <param name="aModel">The <see cref="Model"/> to get the current unit system from.</param>
        /// <param name="currentUnits">The current unit system of this <see cref="SpecificationReducerItem"/>.</param>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Unlike the bend, this converts every time, even when the model already uses
            // currentUnits. The callers must pass the true current units so the values are not
            // scaled twice.
            Units u = new Units(currentUnits);
            Length = aModel.Units.ConvertFrom(u, UNIT.Length, Length);
            Mass = aModel.Units.ConvertFrom(u, UNIT.Mass, Mass);
            // The angle goes through the unit system as well, so its stored number depends on the
            // angle unit of that system.
            Angle = aModel.Units.ConvertFrom(u, UNIT.Angle, Angle);
            // MinR1R2 and MinL1L2 are converted as diameters, like the extremity diameters
            // themselves.
            MinR1R2 = aModel.Units.ConvertFrom(u, UNIT.Diameter, MinR1R2);
            MinL1L2 = aModel.Units.ConvertFrom(u, UNIT.Diameter, MinL1L2);
            Diameter1 = aModel.Units.ConvertFrom(u, UNIT.Diameter, Diameter1);
            Diameter2 = aModel.Units.ConvertFrom(u, UNIT.Diameter, Diameter2);
        }

        /// <summary>
        /// Evaluates wether this <see cref="SpecificationReducerItem"/> is respected by a given <see cref="Reducer"/>.
        /// </summary>
        /// <param name="aReducer">The <see cref="Reducer"/> to test conformity with.</param>
        /// <param name="aModel">The <see cref="Model"/> to get the current unit.</param>
        /// <param name="aPipingLibraryModel">The <see cref="PipingLibraryModel"/> to compare with.</param>
        /// <param name="aMaterialLibraryModel">The <see cref="MaterialLibraryModel"/> to compare with.</param>
        /// <param name="aOptions">The <see cref="SpecOptions"/> to check. If <see langword="null"/>, the check behaves as if all options are activated.</param>
        /// <param name="aExtremity">The extremity to test. 0 to test both extremities, 1 for extremity 1, 2 for extremity 2.</param>
        /// <returns>
        /// <see langword="true"/> if this <see cref="SpecificationReducerItem"/> is respected by <paramref name="aReducer"/>, otherwise <see langword="false"/>.
        /// </returns>
        public bool IsRespectedBy(Reducer aReducer, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, SpecOptions aOptions, int aExtremity = 0)
        {
            // Stored values are taken to be in the piping library's unit system and are converted
            // to MKS. MinR1R2, MinL1L2, Angle and Mass are not used by the check, and aModel,
            // aMaterialLibraryModel and aOptions are ignored.
            Units u = new Units(aPipingLibraryModel.Units);
            double lenval = u.ConvertToMKS(UNIT.Length, Length);
            double d1val = u.ConvertToMKS(UNIT.Diameter, Diameter1);
            double d2val = u.ConvertToMKS(UNIT.Diameter, Diameter2);
            // The modelled length is computed from the reducer's geometry rather than read from a
            // field, and it is compared with the specified length in every branch.
            double reducerLength = ModelHelper.CalculateReducerLength(aReducer);

            // Zero checks the whole reducer, including the material. Any aExtremity value other
            // than 0, 1 or 2 never conforms.
            if (aExtremity == 0)
            {
                if (Compare.Equal(aReducer.Diameter, d1val) && Compare.Equal(aReducer.Section2.Diameter, d2val) && Compare.Equal(reducerLength, lenval) && this.Material == aReducer.Material.Description)
                {
                    return true;
                }
                else
                {
                    // A reducer placed the other way round still conforms. For example, a
                    // specification of 100 then 50 accepts a model of 50 then 100.
                    if (Compare.Equal(aReducer.Diameter, d2val) && Compare.Equal(aReducer.Section2.Diameter, d1val) && Compare.Equal(reducerLength, lenval) && this.Material == aReducer.Material.Description)
                    {
                        return true;
                    }
                }
            }
            else if (aExtremity == 1)
            {
                // A single-extremity check matches the first section against either specified
                // diameter and does not compare the material.
                if ((Compare.Equal(aReducer.Diameter, d1val) || Compare.Equal(aReducer.Diameter, d2val)) && Compare.Equal(reducerLength, lenval))
                {
                    return true;
                }
            }
            else if (aExtremity == 2)
            {
                // This works like extremity 1, but it tests the diameter of the second section
                // against either specified diameter.
                if ((Compare.Equal(aReducer.Section2.Diameter, d1val) || Compare.Equal(aReducer.Section2.Diameter, d2val)) && Compare.Equal(reducerLength, lenval))
                {
                    return true;
                }
            }

            return false;
        }

        internal static bool IncludeComparator()
        {
            return true;
        }

        internal static bool InitComparator()
        {
            return false;
        }
    }
}
