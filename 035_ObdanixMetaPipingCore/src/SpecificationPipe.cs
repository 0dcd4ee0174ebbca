/*
 * Holds one pipe specification: section geometry, material, weld, coating, allowance and density
 * values, kept in a display unit system rather than MKS. A record is filled either by copying
 * another record or by reading a model piping's section and converting its MKS values into the
 * model's units. Equal and EqualProperties compare two records with exact equality. The
 * IsRespectedBy family works the other way: it converts the record's values to MKS using the
 * piping library's units and checks them against a section or node within a 1e-09 tolerance.
 * Convert rescales the length and mass values when the model's unit system differs from the one
 * the record was written in.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class SpecificationPipe
    {
        #region Properties
        /// <summary>
        /// Set to the section name when built from a piping.
        /// </summary>
        public string ID { get; set; }
        public string DN { get; set; }
        public string Description { get; set; }
        public string PN { get; set; }
        public string Material { get; set; }
        /// <summary>
        /// Not set by Clone(Model, Piping). It is compared only in Equal when checkConnection is
        /// true, and in IsEndConditionRespectedBy, where it also picks which node value Mismatch is
        /// checked against.
        /// </summary>
        public JointType Connection { get; set; }
        /// <summary>
        /// End-condition value, in the same length unit as Diameter. Clone(Model, Piping) leaves it
        /// unchanged, and Equal and EqualProperties never compare it.
        /// </summary>
        public double Mismatch { get; set; }
        public LongWeldType LongWeldType { get; set; }
        public double LongWeldMismatch { get; set; } 
        public double TotalMass { get; set; }
        public double InsulationThickness { get; set; }
        public double Corrosion { get; set; }
        public double Erosion { get; set; }
        public OvalizationOption OutOfRoundnessShape { get; set; }
        public double OutOfRoundnessRatio { get; set; }
        public double LinerThickness { get; set; }
        public double TopCoatThickness { get; set; }
        public double SpecialThickness { get; set; }
        public double BendThickness { get; set; }
        public double Diameter { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// A value of -1 means "use the model default"; EqualDensities resolves it. Both densities
        /// are stored without unit conversion.
        /// </summary>
        public double OperatingDensity { get; set; }
        public double TestDensity { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// Copy data from source to specified spec pipe
        /// </summary>
        /// <param name="source"></param>
        public void Clone(SpecificationPipe source)
        {
            // Plain field-by-field copy of every property, Connection and Mismatch included. A
            // null source throws at this first read.
            ID = source.ID;
            DN = source.DN;
            Description = source.Description;
            PN = source.PN;
            Material = source.Material;
            Connection = source.Connection;
            Mismatch = source.Mismatch;
            LongWeldType = source.LongWeldType;
            LongWeldMismatch = source.LongWeldMismatch;
            TotalMass = source.TotalMass;
            InsulationThickness = source.InsulationThickness;
            Corrosion = source.Corrosion;
            Erosion = source.Erosion;
            OutOfRoundnessShape = source.OutOfRoundnessShape;
            OutOfRoundnessRatio = source.OutOfRoundnessRatio;
            LinerThickness = source.LinerThickness;
            TopCoatThickness = source.TopCoatThickness;
            SpecialThickness = source.SpecialThickness;
            BendThickness = source.BendThickness;
            Diameter = source.Diameter;
            Thickness = source.Thickness;
            OperatingDensity = source.OperatingDensity;
            TestDensity = source.TestDensity;
        }

        /// <summary>
        /// Create spec pipe from a piping and its section
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aPiping"></param>
        public void Clone(Model aModel, Piping aPiping)
        {
            PipeSection aSection;
            Reducer aReducer;

            string tDN;
            string tPN;

            // Section part
            aReducer = aPiping as Reducer;
            // A reducer is described by its Section2, and any other piping by its Section.
            // IsRespectedBy makes the same choice, so a record built here is checked against the
            // section it came from.
            if (aReducer == null)
                aSection = aPiping.Section;
            else
                aSection = aReducer.Section2;

            ID = aSection.Name;

            // Section values are stored in MKS and converted into the model's current unit system.
            // Every length, thickness included, uses the Diameter unit kind.
            Diameter                = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.Diameter);
            Thickness               = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.Thickness);

            // DN is derived from the converted Diameter, not from the raw MKS value, so it follows
            // the model's unit system.
            tDN = PipeGroupModel.BuildDenomination(Diameter, 4);
            // string.Format puts the converted Thickness into a pattern built from the
            // interpreter's tokens and SpecPipeModelTokens.ScheduleSchema.
            tPN = string.Format(AnnotationInterpreter.Issue(Obdanix.MetaPiping.Core.MetaPiping.MetaPipingPrecompiledAliases.OpenParen) + SpecPipeModelTokens.ScheduleSchema + AnnotationInterpreter.Issue(Obdanix.MetaPiping.Core.MetaPiping.MetaPipingPrecompiledAliases.CloseParen), Thickness);          

            DN = tDN;
            Description             = aSection.Description;
            PN = tPN;

            // Material comes from the piping, not the section. IsRespectedBy compares against this
            // same source.
            Material = aPiping.Material.Description;

            LongWeldMismatch = aModel.Units.ConvertFromMKS(UNIT.Diameter, aPiping.LongWeldMismatch);
            LongWeldType = aPiping.LongWeldType;

            // Linear mass uses the LinearMass unit kind; every other converted value here uses
            // Diameter.
            TotalMass = aModel.Units.ConvertFromMKS(UNIT.LinearMass, aSection.LinearMass);
            InsulationThickness = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.InsulationThickness);
            Corrosion = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.Corrosion);
            Erosion = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.Erosion);
            LinerThickness = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.LinerThickness);
            TopCoatThickness = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.TopCoatThickness);

            SpecialThickness        = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.SpecialThickness);
            // The ovalization shape and ratio are copied without unit conversion.
            // IsSectionRespectedBy also compares the ratio unconverted.
            OutOfRoundnessShape     = aSection.OvalizationOption;
            OutOfRoundnessRatio     = aSection.OvalizationRatio;
            BendThickness           = aModel.Units.ConvertFromMKS(UNIT.Diameter, aSection.BendThickness);

            // Densities are copied raw, so a -1 "use default" marker is kept as -1.
            OperatingDensity = aSection.OperatingDensity;
            TestDensity = aSection.TestDensity;
        }

        /// <summary>
        /// Check if other has the same values as this spec pipe
        /// </summary>
        /// <param name="other"></param>
        /// <param name="checkConnection">Also compare the connection</param>
        /// <returns></returns>
        public bool Equal(SpecificationPipe other, bool checkConnection = false)
        {
            // Connection is checked only on request. ID, DN, PN and Mismatch are never compared,
            // so records that differ only in those count as equal. Doubles are compared exactly,
            // so values that differ only by rounding count as different.
            if (checkConnection && Connection != other.Connection)
                return false;
            if (Material != other.Material)
                return false;
            if (Description != other.Description)
                return false;
            if (LongWeldType != other.LongWeldType)
                return false;
            if (LongWeldMismatch != other.LongWeldMismatch)
                return false;
            if (TotalMass != other.TotalMass)
                return false;
            if (InsulationThickness != other.InsulationThickness)
                return false;
            if (Corrosion != other.Corrosion)
                return false;
            if (Erosion != other.Erosion)
                return false;
            if (OutOfRoundnessShape != other.OutOfRoundnessShape)
                return false;
            if (OutOfRoundnessRatio != other.OutOfRoundnessRatio)
                return false;
            if (LinerThickness != other.LinerThickness)
                return false;
            if (TopCoatThickness != other.TopCoatThickness)
                return false;
            if (SpecialThickness != other.SpecialThickness)
                return false;
            if (BendThickness != other.BendThickness)
                return false;
            if (OperatingDensity != other.OperatingDensity)
                return false;
            if (TestDensity != other.TestDensity)
                return false;
            if (Diameter != other.Diameter)
                return false;
            return Thickness == other.Thickness;
        }

        /// <summary>
        /// Runs the same numeric and enum checks as Equal, in a different order, but skips
        /// Material, Description and Connection. Comparison is exact, with no tolerance.
        /// </summary>
        public bool EqualProperties(SpecificationPipe other)
        {
            if (Diameter != other.Diameter)
                return false;
            if (Erosion != other.Erosion)
                return false;
            if (Corrosion != other.Corrosion)
                return false;
            if (LongWeldType != other.LongWeldType)
                return false;
            if (InsulationThickness != other.InsulationThickness)
                return false;
            if (TestDensity != other.TestDensity)
                return false;
            if (LongWeldMismatch != other.LongWeldMismatch)
                return false;
            if (Thickness != other.Thickness)
                return false;
            if (OutOfRoundnessShape != other.OutOfRoundnessShape)
                return false;
            if (OutOfRoundnessRatio != other.OutOfRoundnessRatio)
                return false;
            if (OperatingDensity != other.OperatingDensity)
                return false;
            if (LinerThickness != other.LinerThickness)
                return false;
            if (TotalMass != other.TotalMass)
                return false;
            if (SpecialThickness != other.SpecialThickness)
                return false;
            if (TopCoatThickness != other.TopCoatThickness)
                return false;
            if (BendThickness != other.BendThickness)
                return false;
            return true;
        }

        /// <summary>
        /// Convert all values to specified units
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="currentUnits"></param>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            Units oldUnits;
            // Does nothing when the model already uses currentUnits. Otherwise every length and
            // mass value is treated as written in currentUnits and converted into the model's
            // system.
            if (aModel.Units.UnitSystem != currentUnits)
            {
                // Describes the system the values are currently in, which is the source of each
                // ConvertFrom call.
                oldUnits = new Units(currentUnits);

                Diameter = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, Diameter);
                Thickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, Thickness);
                InsulationThickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, InsulationThickness);
                Corrosion = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, Corrosion);
                Erosion = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, Erosion);
                LinerThickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, LinerThickness);
                TopCoatThickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, TopCoatThickness);
                SpecialThickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, SpecialThickness);
                BendThickness = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, BendThickness);

                LongWeldMismatch = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, LongWeldMismatch);
                TotalMass = aModel.Units.ConvertFrom(oldUnits, UNIT.LinearMass, TotalMass);
                // The densities and OutOfRoundnessRatio are left as they are. Mismatch is
                // converted even though Clone(Model, Piping) does not set it.
                Mismatch = aModel.Units.ConvertFrom(oldUnits, UNIT.Diameter, Mismatch);
            }
        }

        /// <summary>
        /// On each side, -1 is replaced by the model default before comparing with a 1e-09
        /// tolerance. Example: section operating density -1, record 1000, model default 1000; both
        /// resolve to 1000, and the test densities are then checked the same way.
        /// </summary>
        public bool EqualDensities(PipeSection aSection, Model aModel)
        {
            double actualOperatingDensity;
            double actualTestDensity;
            double checkingOperatingDensity;
            double checkingTestDensity;

            actualOperatingDensity  = aSection.OperatingDensity == -1d ? aModel.DefaultOperatingDensity  : aSection.OperatingDensity;
            checkingOperatingDensity = OperatingDensity == -1d ? aModel.DefaultOperatingDensity : OperatingDensity;

            actualTestDensity = aSection.TestDensity == -1d ? aModel.DefaultTestDensity : aSection.TestDensity;
            checkingTestDensity = TestDensity == -1d ? aModel.DefaultTestDensity : TestDensity;

            return Compare.Equal(actualOperatingDensity, checkingOperatingDensity, 1e-09) && Compare.Equal(actualTestDensity, checkingTestDensity, 1e-09);
        }       

        /// <summary>
        /// Material descriptions must match exactly before any section value is checked. A reducer
        /// is checked against Section2, the same choice Clone(Model, Piping) makes.
        /// </summary>
        public bool IsRespectedBy(Piping aPiping, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel)
        {
            if (Material != aPiping.Material.Description)
                return false;
            Reducer aReducer = aPiping as Reducer;
            return IsSectionRespectedBy(aReducer == null ? aPiping.Section : aReducer.Section2, aModel, aPipingLibraryModel, aMaterialLibraryModel);
        }

        public bool IsSectionRespectedBy(PipeSection aSection, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel)
        {
            double checkingDiameter;
            double checkingThickness;
            double checkingLinearMass;
            double checkingInsulationThickness;
            double checkingCorrosion;
            double checkingErosion;
            double checkingLinerThickness;
            double checkingTopCoatThickness;
            double checkingSpecialThickness;
            double checkingBendThickness;

            // The record's values are taken to be in the piping library's unit system. They are
            // converted to MKS so they can be compared with the section's stored MKS values.
            Units aUnits = new Units(aPipingLibraryModel.Units);
            checkingDiameter = aUnits.ConvertToMKS(UNIT.Diameter, Diameter);
            checkingThickness = aUnits.ConvertToMKS(UNIT.Diameter, Thickness);

            aUnits.ConvertToMKS(UNIT.Diameter, LongWeldMismatch);

            checkingLinearMass = aUnits.ConvertToMKS(UNIT.LinearMass, TotalMass);
            checkingInsulationThickness = aUnits.ConvertToMKS(UNIT.Diameter, InsulationThickness);
            checkingCorrosion = aUnits.ConvertToMKS(UNIT.Diameter, Corrosion);
            checkingErosion = aUnits.ConvertToMKS(UNIT.Diameter, Erosion);
            checkingLinerThickness = aUnits.ConvertToMKS(UNIT.Diameter, LinerThickness);
            checkingTopCoatThickness = aUnits.ConvertToMKS(UNIT.Diameter, TopCoatThickness);
            checkingSpecialThickness = aUnits.ConvertToMKS(UNIT.Diameter, SpecialThickness);
            checkingBendThickness = aUnits.ConvertToMKS(UNIT.Diameter, BendThickness);

            // Each check uses a 1e-09 tolerance on MKS values. The first mismatch returns false,
            // so the order affects only how soon the method stops, not the result.
            if (!Compare.Equal(aSection.Diameter, checkingDiameter, 1e-09))
                return false;
            if (!Compare.Equal(aSection.Thickness, checkingThickness, 1e-09))
                return false;
            if (!Compare.Equal(aSection.LinearMass, checkingLinearMass, 1e-09))
                return false;
            if (!Compare.Equal(aSection.InsulationThickness, checkingInsulationThickness, 1e-09))
                return false;
            if (!Compare.Equal(aSection.Corrosion, checkingCorrosion, 1e-09))
                return false;
            if (!Compare.Equal(aSection.Erosion, checkingErosion, 1e-09))
                return false;
            // The shape must match exactly. The ratio is compared with tolerance and without
            // conversion, matching how Clone(Model, Piping) copied it.
            if (aSection.OvalizationOption != OutOfRoundnessShape)
                return false;
            if (Compare.Equal(aSection.OvalizationRatio, OutOfRoundnessRatio, 1e-09) == false)
                return false;
            // Densities go through EqualDensities, so a -1 on either side is resolved to the model
            // default first.
            if (EqualDensities(aSection, aModel) == false)
                return false;
            if (!Compare.Equal(aSection.LinerThickness, checkingLinerThickness, 1e-09))
                return false;
            if (!Compare.Equal(aSection.TopCoatThickness, checkingTopCoatThickness, 1e-09))
                return false;
            if (!Compare.Equal(aSection.SpecialThickness, checkingSpecialThickness, 1e-09))
                return false;
            if (!Compare.Equal(aSection.BendThickness, checkingBendThickness, 1e-09))
                return false;
            return true;
        }

        /// <summary>
        /// Checks a piping end against this record. Mismatch is compared with whichever node value
        /// applies to this Connection and the piping's material type, then the joint type is
        /// checked, and finally the material and section.
        /// </summary>
        public bool IsEndConditionRespectedBy(Piping aPiping, Node aNode, Model aModel, PipingLibraryModel aPipingLibraryModel)
        {
            double actualMismatch;

            // Mismatch-enabled connections use the node's Mismatch. Otherwise fillet-enabled
            // connections use FilletLength. Anything else compares against 0, so Mismatch must
            // then convert to within 1e-09 of zero.
            if (ConnectionHelper.IsMismatchEnabled(Connection, aPiping.Material.Type))
            {
                actualMismatch = aNode.Mismatch;
            }
            else if (ConnectionHelper.IsFilletEnabled(Connection, aPiping.Material.Type))
            {
                actualMismatch = aNode.FilletLength;
            }
            else
            {
                actualMismatch = 0;
            }

            Units aUnits = new Units(aPipingLibraryModel.Units);
            // Converted from library units to MKS, the unit the node values are compared in.
            double mismatch = aUnits.ConvertToMKS(UNIT.Diameter, Mismatch);

            if (Compare.Equal(actualMismatch, mismatch, 1e-09) == false)
                return false;
            // The joint type must match exactly, in addition to the mismatch value.
            if (Connection != aNode.JointType)
                return false;
            // A null material library is passed. IsSectionRespectedBy does not read that argument.
            if (!IsRespectedBy(aPiping, aModel, aPipingLibraryModel, null))
                return false;
            return true;
        }
        #endregion

    }
}
