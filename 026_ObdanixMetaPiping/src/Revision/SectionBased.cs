using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception;
namespace Obdanix.MetaPiping.Revision
{
    #region Class SectionBased

    /// <summary>
    /// Every value is a plain auto-property with no checks, so any number, including a negative
    /// one, is accepted. An unset number reads as zero. QualityFactor is therefore zero rather than
    /// one until it is assigned.
    /// </summary>
    public class SectionBased : BaseSectionBased
    {
        #region Properties
        /// <summary>
        /// Gets or sets the diameter of the element.
        /// </summary>
        public double Diameter { get; set; }

        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// Gets or sets the linear mass.
        /// </summary>
        public double LinearMass { get; set; }

        /// <summary>
        /// Gets or sets the inside diameter.
        /// </summary>
        public double InsideDiameter { get; set; }

        /// <summary>
        /// Gets or sets the operating density.
        /// </summary>
        public string OperatingDensity { get; set; }
        /// <summary>
        /// Gets or sets the test density.
        /// </summary>
        public string TestDensity { get; set; }

        /// <summary>
        /// Gets or sets the insulation thickness.
        /// </summary>
        public double InsulationThickness { get; set; }

        /// <summary>
        /// Gets or sets the corrosion rate.
        /// </summary>
        public double Corrosion { get; set; }

        /// <summary>
        /// Gets or sets the erosion.
        /// </summary>
        public double Erosion { get; set; }

        /// <summary>
        /// Gets or sets the mill tolerance.
        /// </summary>
        public double MillTolerance { get; set; }


        /// <summary>
        /// Gets or sets the quality factor.
        /// </summary>
        public double QualityFactor { get; set; }

        /// <summary>
        /// Gets or sets the ovalizationoption.
        /// </summary>
        public OvalizationOption OvalizationOption { get; set; }


        /// <summary>
        /// Gets or sets the ovalizationratio.
        /// </summary>
        public double OvalizationRatio { get; set; }

        /// <summary>
        /// Gets or sets the liner thickness.
        /// </summary>
        public double LinerThickness { get; set; }


        /// <summary>
        /// Gets or sets the top coat thickness.
        /// </summary>
        public double TopCoatThickness { get; set; }

        /// <summary>
        /// Gets or sets the special thickness.
        /// </summary>
        public double SpecialThickness { get; set; }

        /// <summary>
        /// Gets or sets the bend option thickness.
        /// </summary>
        public double BendThickness { get; set; }


        #endregion

    }

    #endregion
}
