using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Provides methods to handle a bend in a <see cref="Specification"/>.
    /// </summary>
    public class SpecificationBend
    {
        /// <summary>
        /// Gets or sets the <see cref="PipeModel"/> diameter key.
        /// </summary>
        public string DN { get; set; }

        /// <summary>
        /// Gets or sets the long radius. The value is depending on the unit system.
        /// </summary>
        public double LR { get; set; }

        /// <summary>
        /// Gets or sets the short radius. The value is depending on the unit system.
        /// </summary>
        public double SR { get; set; }

        /// <summary>
        /// Gets or sets the bend mass. The value is depending on the unit system.
        /// </summary>
        public double Mass { get; set; }

        /// <summary>
        /// Gets or sets the bend diameter. The value is depending on the unit system.
        /// </summary>
        public double Diameter { get; set; }

        /// <summary>
        /// Gets or sets the bend wall thickness. The value is depending on the unit system.
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// Gets or sets the material description of the bend.
        /// </summary>
        /// <seealso cref="Material"/>
        public string Material { get; set; }

        /// <summary>
        /// Fills the spec bend with the values of another <see cref="SpecificationBend"/>.
        /// </summary>
        /// <param name="source">The source <see cref="SpecificationBend"/> to copy the values from.</param>
        public void Clone(SpecificationBend source)
        {
            // Copies every stored value as it stands, with no unit conversion; the caller must
            // make sure both entries use the same unit system.
            DN = source.DN;
            LR = source.LR;
            SR = source.SR;
            Mass = source.Mass;
            Diameter = source.Diameter;
            Thickness = source.Thickness;
            Material = source.Material;
        }

        /// <summary>
        /// Fills the spec bend with the values of another <see cref="PipeBend"/>.
        /// </summary>
        /// <param name="source">The source <see cref="PipeBend"/> to copy the values from.</param>
        /// <param name="pipesource">The <see cref="PipeModel"/> that corresponds to <paramref name="source"/> diameter.</param>
        /// <param name="aMaterialDescription">The <see cref="Material.Description"/> of the bend.</param>
        public void Clone(PipeBend source, PipeModel pipesource, string aMaterialDescription)
        {
            // The radii and the mass come from the bend, but the diameter and the wall thickness
            // come from the pipe of the same diameter key. Passing a null pipe throws before the
            // material is set, leaving this entry partly filled.
            DN = source.DN;
            LR = source.LR;
            SR = source.SR;
            Mass = source.Mass;
            Diameter = pipesource.OutsideDiameter;
            Thickness = pipesource.Thickness;
            Material = aMaterialDescription;
        }

        /// <summary>
        /// Tests equality between this <see cref="SpecificationBend"/> and another.
        /// </summary>
        /// <param name="other">The other <see cref="SpecificationBend"/>.</param>
        /// <returns><see langword="true"/> if both are equals, otherwise <see langword="false"/>.</returns>
        public bool Equal(SpecificationBend other)
        {
            // Floating-point values are compared exactly here, with no tolerance, so a value that
            // went through a unit conversion and back may no longer compare equal. The conformity
            // check uses Compare.Equal instead.
            return DN == other.DN && LR == other.LR && SR == other.SR && Mass == other.Mass && Diameter == other.Diameter && Thickness == other.Thickness && Material == other.Material;
        }

        /// <summary>
        /// Converts this <see cref="SpecificationBend"/> value of <paramref name="currentUnits"/> unit system into the unit system of <paramref name="aModel"/>.
        /// </summary>
        /// <param name="aModel">The <see cref="Model"/> to get the current unit system from.</param>
        /// <param name="currentUnits">The current unit system of this <see cref="SpecificationBend"/></param>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Nothing is done when the units already match, so calling this twice with the same
            // current units does not convert twice.
            if (aModel.Units.UnitSystem != currentUnits)
            {
                Units u = new Units(currentUnits);
                LR = aModel.Units.ConvertFrom(u, UNIT.Length, LR);
                SR = aModel.Units.ConvertFrom(u, UNIT.Length, SR);
                Mass = aModel.Units.ConvertFrom(u, UNIT.Mass, Mass);
                Diameter = aModel.Units.ConvertFrom(u, UNIT.Diameter, Diameter);
                // The wall thickness is converted as a diameter rather than as a length, which
                // keeps it in the same unit as Diameter.
                Thickness = aModel.Units.ConvertFrom(u, UNIT.Diameter, Thickness);
            }
        }

        /// <summary>
        /// Evaluates wether this <see cref="SpecificationBend"/> is respected by a given <see cref="Bend"/>.
        /// </summary>
        /// <param name="aBend">The <see cref="Bend"/> to test conformity with.</param>
        /// <param name="aModel">The <see cref="Model"/> to get the current unit.</param>
        /// <param name="aPipingLibraryModel">The <see cref="PipingLibraryModel"/> to compare with.</param>
        /// <param name="aMaterialLibraryModel">The <see cref="MaterialLibraryModel"/> to compare with.</param>
        /// <param name="aOptions">The <see cref="SpecOptions"/> to check. If <see langword="null"/>, the check behaves as if all options are activated.</param>
        /// <returns>
        /// <see langword="true"/> if this <see cref="SpecificationBend"/> is respected by <paramref name="aBend"/>, otherwise <see langword="false"/>.
        /// </returns>
        public bool IsRespectedBy(Bend aBend, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, SpecOptions aOptions)
        {
            // The stored values are read in the piping library's unit system, not in the model's,
            // and brought to MKS so they can be compared with the modelled bend. The aModel and
            // aMaterialLibraryModel parameters are not used here.
            Units u = new Units(aPipingLibraryModel.Units);
            double lrval = u.ConvertToMKS(UNIT.Length, LR);
            double srval = u.ConvertToMKS(UNIT.Length, SR);
            double diam = u.ConvertToMKS(UNIT.Diameter, Diameter);
            double thk = u.ConvertToMKS(UNIT.Diameter, Thickness);

            if (aOptions == null || aOptions.CheckRadius)
            {
                // A bend conforms when its radius matches either the long or the short radius;
                // diameter, thickness and material must all match as well.
                if (Compare.Equal(aBend.Diameter, diam) && Compare.Equal(aBend.Thickness, thk) && (Compare.Equal(aBend.Radius, lrval) || Compare.Equal(aBend.Radius, srval)) && this.Material == aBend.Material.Description)
                {
                    return true;
                }
            }
            else
            {
                // With the radius check turned off, only the diameter, the thickness and the
                // material description decide conformity.
                if (Compare.Equal(aBend.Diameter, diam) && Compare.Equal(aBend.Thickness, thk) && this.Material == aBend.Material.Description)
                {
                    return true;
                }
            }

            return false;
        }

        internal static bool FillComparator()
        {
            return true;
        }

        internal static bool ValidateComparator()
        {
            return false;
        }
    }
}
