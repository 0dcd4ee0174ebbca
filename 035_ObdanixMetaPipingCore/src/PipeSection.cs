using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Describes the characteristics of a pipe profile.
    /// A profile is defined by its outer diameter and wall thickness, together with its densities, allowances, coatings and ovalization.
    /// </summary>
    public class PipeSection : Section, ISerializable
    {
        //----------------------------- Standard members -----------------------------------------//

        /// <summary>
        /// Outer diameter of this section.
        /// </summary>
        public double Diameter { get; protected set; }
        /// <summary>
        /// Thickness of this section.
        /// </summary>
        public double Thickness { get; protected set; }
        /// <summary>
        /// Inside diameter of this section.
        /// </summary>
        public double InsideDiameter { get; protected set; }
        /// <summary>
        /// Operating density
        /// </summary>
        public double OperatingDensity { get; set; }
        /// <summary>
        /// Hydrostatic Test Density
        /// </summary>
        public double TestDensity { get; set; }
        /// <summary>
        /// Insulation thickness
        /// </summary>
        public double InsulationThickness { get; set; }
        /// <summary>
        /// Corrosion offset
        /// </summary>
        public double Corrosion { get; set; }
        /// <summary>
        /// Erosion offset
        /// </summary>
        public double Erosion { get; set; }
        /// <summary>
        /// Manufacturer tolerance
        /// </summary>
        public double MillTolerance { get; set; }
        /// <summary>
        /// Fabrication and inspection quality factor
        /// </summary>
        public double QualityFactor { get; set; }
        /// <summary>
        /// A defined ovalization option according to code for section property calculation. 
        /// </summary>
        public OvalizationOption OvalizationOption { get; set; }
        /// <summary>
        /// The ratio of minor diameter to major diameter for an oval cross-section.
        /// </summary>
        public double OvalizationRatio { get; set; }
        /// <summary>
        /// Liner thickness for internal linings/coatings.
        /// </summary>
        public double LinerThickness { get; set; }
        /// <summary>
        /// Top coat thickness for external coating.
        /// </summary>
        public double TopCoatThickness { get; set; }
        /// <summary>
        /// Used for generic design and fire proofing materials.
        /// </summary>
        public double SpecialThickness { get; set; }
        /// <summary>
        /// Used to capture variable wall thicknesses in a bend, if applicable for log results.
        /// </summary>
        public double BendThickness { get; set; }

        /// <summary>
        /// Used to set the the outer diameter and thickness of this section
        /// </summary>
        public void SetGeometry(double diameter, double thickness)
        {
            // Diameter and Thickness are set only through this method or on load, so
            // InsideDiameter, A, Ix, Iy and It always stay derived from them. Ax and Ay are not
            // touched.
            Diameter = diameter;
            Thickness = thickness;
            // With Diameter 100 and Thickness 5, InsideDiameter is 90.
            InsideDiameter = diameter - 2 * thickness;

            // This is the ring area π(D² − d²)/4 rewritten as π(D − t)t. With D 100 and t 5 it
            // gives π·95·5 ≈ 1492.3.
            A = Math.PI * (diameter - thickness) * thickness;
            // This is the hollow circle value π(D⁴ − d⁴)/64. With D 100 and t 5 it gives
            // π·(100,000,000 − 65,610,000)/64 ≈ 1,688,114.
            Ix = Math.PI * (Math.Pow(diameter, 4) - Math.Pow(diameter - 2 * thickness, 4)) / 64.0;
            // For a circular ring the polar moment equals Ix + Iy, which is twice Ix because the
            // ring is symmetric.
            It = 2 * Ix;
            Iy = Ix;
        }
        /// <summary>
        /// Section constructor
        /// </summary>
        public PipeSection()
        {

        }

        public PipeSection(int line, string name, double diameter, double thickness)
            : base(line, name)
        {
            SetGeometry(diameter, thickness);
        }
        /// <inheritdoc />
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var obj = base.GetProperties(aModel);
            obj.Add(EncyclopediaIndex.Diameter, Diameter);
            obj.Add(EncyclopediaIndex.Thickness, Thickness);
            // The densities use -1 to mean "not set", while the other optional values use 0 or
            // None. A default value is not written, and SetProperties supplies the same default
            // back, so these pairs must change together.
            if (OperatingDensity != -1)
                obj.Add(EncyclopediaIndex.OperatingDensity, OperatingDensity);
            if (TestDensity != -1)
                obj.Add(EncyclopediaIndex.TestDensity, TestDensity);
            if (InsulationThickness != 0)
                obj.Add(EncyclopediaIndex.InsulationThickness, InsulationThickness);
            if (Corrosion != 0)
                obj.Add(EncyclopediaIndex.Corrosion, Corrosion);
            if (Erosion != 0)
                obj.Add(EncyclopediaIndex.Erosion, Erosion);
            if (MillTolerance != 0)
                obj.Add(EncyclopediaIndex.MillTolerance, MillTolerance);
            if (QualityFactor != 0)
                obj.Add(EncyclopediaIndex.QualityFactor, QualityFactor);
            if (OvalizationOption != OvalizationOption.None)
                obj.Add(EncyclopediaIndex.OvalizationOption, OvalizationOption);
            if (OvalizationRatio != 0)
                obj.Add(EncyclopediaIndex.OvalizationRatio, OvalizationRatio);
            if (LinerThickness != 0)
                obj.Add(EncyclopediaIndex.LinerThickness, LinerThickness);
            if (TopCoatThickness != 0)
                obj.Add(EncyclopediaIndex.TopCoatThickness, TopCoatThickness);
            if (SpecialThickness != 0)
                obj.Add(EncyclopediaIndex.SpecialThickness, SpecialThickness);
            // BendThickness is left out when it is 0 or equal to Thickness. A missing key loads as
            // Thickness, so a stored 0 comes back as Thickness.
            if (BendThickness != 0 && BendThickness != Thickness)
                obj.Add(EncyclopediaIndex.BendThickness, BendThickness);
            return obj;
        }
        /// <inheritdoc />
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // These two keys are required. SetGeometry then rebuilds InsideDiameter and the area
            // and inertia values, which are never read from the dictionary.
            Diameter = (double)aProperties[EncyclopediaIndex.Diameter];
            Thickness = (double)aProperties[EncyclopediaIndex.Thickness];
            SetGeometry(Diameter, Thickness);

            // One out variable is reused for every lookup. Each default here must match the value
            // that GetProperties skips, so that a save and load gives back the same section.
            OperatingDensity = aProperties.TryGetValue(EncyclopediaIndex.OperatingDensity, out object value) ? (double)value : -1;
            TestDensity = aProperties.TryGetValue(EncyclopediaIndex.TestDensity, out value) ? (double)value : -1;
            InsulationThickness = aProperties.TryGetValue(EncyclopediaIndex.InsulationThickness, out value) ? (double)value : 0;
            Corrosion = aProperties.TryGetValue(EncyclopediaIndex.Corrosion, out value) ? (double)value : 0;
            Erosion = aProperties.TryGetValue(EncyclopediaIndex.Erosion, out value) ? (double)value : 0;
            MillTolerance = aProperties.TryGetValue(EncyclopediaIndex.MillTolerance, out value) ? (double)value : 0;
            QualityFactor = aProperties.TryGetValue(EncyclopediaIndex.QualityFactor, out value) ? (double)value : 0;
            // The stored value must be a boxed OvalizationOption for this unboxing cast to
            // succeed.
            OvalizationOption = aProperties.TryGetValue(EncyclopediaIndex.OvalizationOption, out value) ? (OvalizationOption)value : OvalizationOption.None;
            OvalizationRatio = aProperties.TryGetValue(EncyclopediaIndex.OvalizationRatio, out value) ? (double)value : 0;
            LinerThickness = aProperties.TryGetValue(EncyclopediaIndex.LinerThickness, out value) ? (double)value : 0;
            TopCoatThickness = aProperties.TryGetValue(EncyclopediaIndex.TopCoatThickness, out value) ? (double)value : 0;
            SpecialThickness = aProperties.TryGetValue(EncyclopediaIndex.SpecialThickness, out value) ? (double)value : 0;
            BendThickness = aProperties.TryGetValue(EncyclopediaIndex.BendThickness, out value) ? (double)value : Thickness;
        }
        /// <summary>
        /// Compares all values of this section with those of another pipe section.
        /// </summary>
        public bool Equal(PipeSection aOther)
        {
            // Every double is compared with a tolerance of 1e-9. A, Ix, Iy, It and InsideDiameter
            // are not compared, because they follow from Diameter and Thickness. Ax and Ay are not
            // compared either. A null aOther throws NullReferenceException on the first term.
            return
            Compare.Equal(Diameter, aOther.Diameter, 1e-9) &&
            Compare.Equal(Thickness, aOther.Thickness, 1e-9) &&
            Compare.Equal(OperatingDensity, aOther.OperatingDensity, 1e-9) &&
            Compare.Equal(TestDensity, aOther.TestDensity, 1e-9) &&
            Compare.Equal(InsulationThickness, aOther.InsulationThickness, 1e-9) &&
            Compare.Equal(Corrosion, aOther.Corrosion, 1e-9) &&
            Compare.Equal(Erosion, aOther.Erosion, 1e-9) &&
            Compare.Equal(MillTolerance, aOther.MillTolerance, 1e-9) &&
            Compare.Equal(QualityFactor, aOther.QualityFactor, 1e-9) &&
            this.OvalizationOption == aOther.OvalizationOption &&
            Compare.Equal(OvalizationRatio, aOther.OvalizationRatio, 1e-9) &&
            Compare.Equal(LinerThickness, aOther.LinerThickness, 1e-9) &&
            Compare.Equal(TopCoatThickness, aOther.TopCoatThickness, 1e-9) &&
            Compare.Equal(SpecialThickness, aOther.SpecialThickness, 1e-9) &&
            Compare.Equal(BendThickness, aOther.BendThickness, 1e-9) &&
            Name == aOther.Name &&
            Compare.Equal(LinearMass, aOther.LinearMass, 1e-9) &&
                 Description == aOther.Description;

        }
    }
}
