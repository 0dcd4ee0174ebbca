/*
 * Holds an editable copy of a piping material's properties, expressed in the units of a chosen
 * unit system, with one row of values per temperature plus scalar data and an optional fatigue
 * curve. A model is filled either from another MaterialModel or from a Material whose values
 * arrive in MKS and are converted into a Model's units. Convert later rewrites every stored value
 * in place when the unit system changes. Equal compares two models strictly or loosely, and
 * GetProperties exports the rows as temperature-sorted dictionaries. ModelHelper then turns the
 * model back into a Material. Every method relies on the Properties list existing, which the
 * constructor guarantees.
 */
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Class storing the properties material as used by the dialogs displaying material properties.
    /// </summary>
    public partial class MaterialModel
    {
        /// <summary>
        /// Both lists start empty, so Clone, Convert and AddProperties can call Clear, Add or
        /// foreach at once; the numeric values start at zero and the strings at null.
        /// </summary>
        public MaterialModel(string aDenomination)
        {
            Denomination = aDenomination;
            Properties = new List<MaterialProperties>();
            FatigueCurve = new List<KeyValuePair<double, double>>();
        }

        public string Denomination { get; set; }  
        /// <summary>
        /// One MaterialProperties row per temperature; every conversion treats TE with the
        /// temperature conversion and each other field with its own unit kind.
        /// </summary>
        public List<MaterialProperties> Properties { get; set; }
        public double MaxTemperature { get; set; } 
        public double RefTemp { get; set; }
        public double SulfurPercent { get; set; }
        /// <summary>
        /// Converted with UNIT.Density by the MKS Clone and by Convert.
        /// </summary>
        public double RO { get; set; } 
        /// <summary>
        /// Filled from the source's Poisson value and never passed through a unit conversion.
        /// </summary>
        public double SG { get; set; }
        /// <summary>
        /// A value of 0 makes EX use UNIT.LinearThermalExpansion in Clone, Convert and
        /// GetProperties; any other value uses UNIT.ThermalExpansionCoefficient.
        /// </summary>
        public int ThermalExpansionOption { get; set; }
        public string Description { get; set; }
        public double HDPE_EX { get; set; }
        public HDPESpec HDPE_Spec { get; set; }
        public string RCCMRx_Spec { get; set; }
        public MaterialType MaterialType { get; set; }
        /// <summary>
        /// Each Key is converted as a stress, while each Value is carried through every conversion
        /// unchanged; the list may be null after either Clone.
        /// </summary>
        public List<KeyValuePair<double, double>> FatigueCurve { get; set; }

        /// <summary>
        /// Copy the source into this object
        /// </summary>
        /// <param name="source"></param>
        public void Clone(MaterialModel source)
        {
            Denomination = source.Denomination;
            Description = source.Description;
            MaterialType = source.MaterialType;

            // Rows from earlier content would otherwise remain ahead of the copied ones.
            Properties.Clear();

            HDPE_EX = source.HDPE_EX;
            HDPE_Spec = source.HDPE_Spec;
            RCCMRx_Spec = source.RCCMRx_Spec;

            RefTemp = source.RefTemp;
            SulfurPercent = source.SulfurPercent;

            // Each source row gets a new MaterialProperties object filled by its own Clone, so the
            // two models never hold the same row instances.
            foreach (var p in source.Properties)
            {
                var currentProperties3 = new MaterialProperties();
                Properties.Add(currentProperties3);
                currentProperties3.Clone(p);
            }

            MaxTemperature = source.MaxTemperature;
            ThermalExpansionOption = source.ThermalExpansionOption;

            RO = source.RO;
            SG = source.SG;
            // The new list copies the pairs, which are value types, so adding to or removing from
            // one curve leaves the other alone; a null source curve stays null.
            if (source.FatigueCurve != null)
                FatigueCurve = new List<KeyValuePair<double, double>>(source.FatigueCurve);
            else
                FatigueCurve = null;
        }

        /// <summary>
        /// Copy an engineering material description in MetaPiping
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="source"></param>
        public void Clone(Model aModel,Material source)
        {
            Denomination = source.Name;
            Description = source.Description;
            MaterialType = source.Type;

            // Source values are in MKS; temperatures need their own conversion call, while the
            // other quantities go through ConvertFromMKS with a unit kind.
            MaxTemperature = aModel.Units.ConvertTemperatureFromMKS(source.MaxTemperature);
            RefTemp = aModel.Units.ConvertTemperatureFromMKS(source.RefTemperature);
            RO = aModel.Units.ConvertFromMKS(UNIT.Density, source.Density);
            SG = source.Poisson;
            ThermalExpansionOption = source.ThermalExpansionOption;
            // Rows are rebuilt only for regular materials, so HDPE and RCCMRx models end up with
            // no rows.
            Properties.Clear();

            // These two types copy only their spec, plus the expansion value for HDPE;
            // FatigueCurve is not touched on this path.
            if (MaterialType == MaterialType.HDPE || MaterialType == MaterialType.RCCMRx)
            {
                if (source is HDPEMaterial)
                {
                    var material = (HDPEMaterial) source;
                    HDPE_EX = aModel.Units.ConvertFromMKS(UNIT.ThermalExpansionCoefficient, material.EX);
                    HDPE_Spec = material.Spec;
                }
                else if (source is RCCMRxMaterial)
                {
                    var material = (RCCMRxMaterial)source;
                    RCCMRx_Spec = material.Spec;
                }
            }
            else
            {
                // Any type other than HDPE or RCCMRx is cast to RegularMaterial and yields one row
                // per temperature index, from 0 to NbTemperatures - 1.
                var material = (RegularMaterial) source;
                for (int i = 0; i < material.NbTemperatures; ++i)
                {
                    var currentProperties = new MaterialProperties();
                    Properties.Add(currentProperties);

                    currentProperties.TE = aModel.Units.ConvertTemperatureFromMKS(material.GetPropertyTemperature(i));
                    Dictionary<string, double> aPropList = material.GetPropertyDictionary(i);
                    double aPropValue;
                    // When a key is missing, TryGetValue sets aPropValue to 0, so the field gets
                    // the converted zero rather than the previous property's value.
                    aPropList.TryGetValue("YOUNG MODULUS", out aPropValue);
                    currentProperties.EH = aModel.Units.ConvertFromMKS(UNIT.YoungModulus, aPropValue);
                    aPropList.TryGetValue("THERMAL EXPANSION COEFFICIENT", out aPropValue);
                    if ( material.ThermalExpansionOption == 0)
                        currentProperties.EX = aModel.Units.ConvertFromMKS(UNIT.LinearThermalExpansion, aPropValue);
                    else
                        currentProperties.EX = aModel.Units.ConvertFromMKS(UNIT.ThermalExpansionCoefficient, aPropValue);

                    aPropList.TryGetValue("HOOP STRESS", out aPropValue);
                    currentProperties.SH = aModel.Units.ConvertFromMKS(UNIT.Stress, aPropValue);
                    aPropList.TryGetValue("YIELD STRESS", out aPropValue);
                    currentProperties.SY = aModel.Units.ConvertFromMKS(UNIT.Stress, aPropValue);
                    aPropList.TryGetValue("ULTIMATE STRESS", out aPropValue);
                    currentProperties.SU = aModel.Units.ConvertFromMKS(UNIT.Stress, aPropValue);
                    aPropList.TryGetValue("ALLOWABLE STRESS", out aPropValue);
                    currentProperties.SM = aModel.Units.ConvertFromMKS(UNIT.Stress, aPropValue);
                    aPropList.TryGetValue("CREEP STRESS", out aPropValue);
                    currentProperties.CR = aModel.Units.ConvertFromMKS(UNIT.Stress, aPropValue);
                    aPropList.TryGetValue("SHEAR YOUNG MODULUS", out aPropValue);
                    currentProperties.GH = aModel.Units.ConvertFromMKS(UNIT.YoungModulus, aPropValue);
                    aPropList.TryGetValue("SHEAR DECAY MODULUS", out aPropValue);
                    currentProperties.E2 = aModel.Units.ConvertFromMKS(UNIT.YoungModulus, aPropValue);
                    aPropList.TryGetValue("THERMAL CONDUCTIVITY", out aPropValue);
                    currentProperties.CO = aModel.Units.ConvertFromMKS(UNIT.ThermalConductivity, aPropValue);
                    aPropList.TryGetValue("THERMAL DIFFUSIVITY", out aPropValue);
                    currentProperties.DI = aModel.Units.ConvertFromMKS(UNIT.ThermalDiffusivity, aPropValue);
                }

                // The curve is rebuilt with stress-converted keys; for example a key of 2e8 in MKS
                // becomes whatever ConvertFromMKS gives for that stress in aModel's units, and the
                // value is kept as is.
                if (material.FatigueCurve != null)
                {
                    FatigueCurve = new List<KeyValuePair<double, double>>();
                    foreach (var p in material.FatigueCurve)
                    {
                        var value = aModel.Units.ConvertFromMKS(UNIT.Stress, p.Key);
                        FatigueCurve.Add(new KeyValuePair<double, double>(value,p.Value));
                    }
                }
                else
                    FatigueCurve = null;
            }
        }

        /// <summary>
        /// Convert current values from currentUnits into the units of aModel
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="currentUnits"></param>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
           
            // When the model already uses currentUnits, every conversion would return its input,
            // so the method ends here.
            if (aModel.Units.UnitSystem == currentUnits)
                return;
            
            // This Units object describes the system the values are stored in now; ConvertFrom
            // maps from it into aModel's system.
            var currentUnit = new Units(currentUnits);

            foreach (var p in Properties)
            {
                p.TE = aModel.Units.ConvertTemperatureFrom(currentUnit, p.TE);
                p.EH = aModel.Units.ConvertFrom(currentUnit, UNIT.YoungModulus, p.EH);
                // The option decides which unit kind EX was stored in, so the same rule as in
                // Clone must hold here or EX is scaled wrongly.
                if (ThermalExpansionOption == 0)
                {
                    p.EX = aModel.Units.ConvertFrom(currentUnit, UNIT.LinearThermalExpansion, p.EX);
                }
                else
                {
                    p.EX = aModel.Units.ConvertFrom(currentUnit, UNIT.ThermalExpansionCoefficient, p.EX);
                }
                p.SH = aModel.Units.ConvertFrom(currentUnit, UNIT.Stress, p.SH);
                p.SY = aModel.Units.ConvertFrom(currentUnit, UNIT.Stress, p.SY);
                p.SU = aModel.Units.ConvertFrom(currentUnit, UNIT.Stress, p.SU);
                p.SM = aModel.Units.ConvertFrom(currentUnit, UNIT.Stress, p.SM);
                p.CR = aModel.Units.ConvertFrom(currentUnit, UNIT.Stress, p.CR);
                p.GH = aModel.Units.ConvertFrom(currentUnit, UNIT.YoungModulus, p.GH);
                p.E2 = aModel.Units.ConvertFrom(currentUnit, UNIT.YoungModulus, p.E2);
                p.CO = aModel.Units.ConvertFrom(currentUnit, UNIT.ThermalConductivity, p.CO);
                p.DI = aModel.Units.ConvertFrom(currentUnit, UNIT.ThermalDiffusivity, p.DI);
            }

            if (FatigueCurve != null)
            {
                // A KeyValuePair cannot be changed, and the list cannot be changed while it is
                // being enumerated, so converted pairs are gathered first and then written back
                // into the same list instance.
                var newFatigueCurve = new List<KeyValuePair<double, double>>();
                foreach (var p in FatigueCurve)
                {
                    var value = aModel.Units.ConvertFrom(currentUnit,UNIT.Stress, p.Key);
                    newFatigueCurve.Add(new KeyValuePair<double, double>(value,p.Value));
                }
                FatigueCurve.Clear();
                foreach (var p in newFatigueCurve)
                {
                    FatigueCurve.Add(new KeyValuePair<double, double>(p.Key, p.Value));
                }
            }
            // The scalar fields are converted after the rows; SG is left as is, and HDPE_EX is
            // converted whatever the material type.
            MaxTemperature = aModel.Units.ConvertTemperatureFrom(currentUnit, MaxTemperature);
            RefTemp = aModel.Units.ConvertTemperatureFrom(currentUnit, RefTemp);
            RO = aModel.Units.ConvertFrom(currentUnit, UNIT.Density, RO);
            HDPE_EX = aModel.Units.ConvertFrom(currentUnit, UNIT.ThermalExpansionCoefficient, HDPE_EX);
        }
        /// <summary>
        /// Return true if this material model equal the other.
        /// The comparison could be loose for editing purposes, else it will be strict. 
        /// </summary>
        /// <param name="other"></param>
        /// <param name="checkAll"></param>
        /// <returns></returns>
        public bool Equal(MaterialModel other, bool checkAll = true)
        {
            // Checks stop at the first difference; Denomination is never compared.
            if (Description != other.Description)
                return false;

            if (MaterialType != other.MaterialType)
                return false;
            
            if (Properties.Count != other.Properties.Count)
                return false;

            // Rows are matched by position, so the same rows stored in a different order count as
            // different.
            for (var i = 0; i < Properties.Count; ++i)
            {
                var p1 = Properties[i];
                var p2 = other.Properties[i];
                if (!p1.Equal(p2))
                    return false;
            }

            if (ThermalExpansionOption != other.ThermalExpansionOption)
                return false;
            // A loose comparison (checkAll false) skips RO, RefTemp and, for HDPE only,
            // MaxTemperature.
            if( checkAll )
            {
                if (!Compare.Equal(RO, other.RO))
                    return false;
            }
            if (!Compare.Equal(SG, other.SG))
                return false;
            // The spec fields are compared only for the type that uses them.
            if( MaterialType == MaterialType.HDPE)
            {
                if (HDPE_Spec != other.HDPE_Spec)
                    return false;
                if (!Compare.Equal(HDPE_EX, other.HDPE_EX))
                    return false;
            }
            if (MaterialType == MaterialType.RCCMRx)
            {
                if (RCCMRx_Spec != other.RCCMRx_Spec)
                    return false;
            }
            if (checkAll)
            {
                if( ! Compare.Equal(RefTemp,other.RefTemp) )
                    return false;
            }
            // For example, two HDPE models with MaxTemperature 60 and 80 are equal when loose but
            // not when strict; for a regular material they differ either way.
            if (checkAll || MaterialType != MaterialType.HDPE)
            {
                if( ! Compare.Equal(MaxTemperature,other.MaxTemperature) )
                    return false;
            }
            // A null curve matches only a null curve; otherwise the pairs must agree by position
            // on both key and value.
            if (FatigueCurve != null)
            {
                if (other.FatigueCurve == null)
                    return false;
                if (FatigueCurve.Count != other.FatigueCurve.Count)
                    return false;
                for (var i = 0; i < FatigueCurve.Count; ++i)
                {
                    var kvp1 = FatigueCurve[i];
                    var kvp2 = other.FatigueCurve[i];
                    if (!Compare.Equal(kvp1.Key, kvp2.Key))
                        return false;
                    if (!Compare.Equal(kvp1.Value, kvp2.Value))
                        return false;
                }

            }
            else if (other.FatigueCurve != null)
                return false;
            return true;
        }

        /// <summary>
        /// Appends an empty row and returns it so the caller can fill its fields.
        /// </summary>
        public MaterialProperties AddProperties()
        {
            var props = new MaterialProperties();
            Properties.Add(props);
            return props;
        }

        /// <summary>
        /// List.Remove drops the first entry equal to aProperties and does nothing when there is
        /// none.
        /// </summary>
        public void Deleteproperties(MaterialProperties aProperties)
        {
            Properties.Remove(aProperties);
        }

        /// <summary>
        /// Rows are keyed by TE in a SortedList, so rows stored at 100 then 20 come out in the
        /// order 20, 100; keys are the stored TE values.
        /// </summary>
        public SortedList<double, Dictionary<string, double>> GetProperties(Units aUnits, bool aTransformToMKS)
        {
            var result = new SortedList<double, Dictionary<string, double>>();
            foreach (var p in Properties)
            {
                var dict = new Dictionary<string, double>();
                // The indexer replaces an existing key, so a later row with the same TE overwrites
                // the earlier row's dictionary.
                result[p.TE] = dict;
                // With aTransformToMKS, values are treated as being in aUnits and converted to
                // MKS, with EX converted according to ThermalExpansionOption.
                if (aTransformToMKS)
                {
                    dict["YOUNG MODULUS"] = aUnits.ConvertToMKS(UNIT.YoungModulus, p.EH);
                    if (ThermalExpansionOption == 0)
                    {
                        dict["THERMAL EXPANSION COEFFICIENT"] = aUnits.ConvertToMKS(UNIT.LinearThermalExpansion, p.EX);
                    }
                    else
                    {
                        dict["THERMAL EXPANSION COEFFICIENT"] = aUnits.ConvertToMKS(UNIT.ThermalExpansionCoefficient, p.EX);
                    }
                    dict["HOOP STRESS"] = aUnits.ConvertToMKS(UNIT.Stress, p.SH);
                    dict["YIELD STRESS"] = aUnits.ConvertToMKS(UNIT.Stress, p.SY);
                    dict["ULTIMATE STRESS"] = aUnits.ConvertToMKS(UNIT.Stress, p.SU);
                    dict["ALLOWABLE STRESS"] = aUnits.ConvertToMKS(UNIT.Stress, p.SM);
                    dict["CREEP STRESS"] = aUnits.ConvertToMKS(UNIT.Stress, p.CR);
                    dict["SHEAR YOUNG MODULUS"] = aUnits.ConvertToMKS(UNIT.YoungModulus, p.GH);
                    dict["SHEAR DECAY MODULUS"] = aUnits.ConvertToMKS(UNIT.YoungModulus, p.E2);
                    dict["THERMAL CONDUCTIVITY"] = aUnits.ConvertToMKS(UNIT.ThermalConductivity, p.CO);
                    dict["THERMAL DIFFUSIVITY"] = aUnits.ConvertToMKS(UNIT.ThermalDiffusivity, p.DI);
                }
                else
                {
                    // Without transformation, values are copied as stored, and EX goes under the
                    // same key whatever the option.
                    dict["YOUNG MODULUS"] = p.EH;
                    dict["THERMAL EXPANSION COEFFICIENT"] = p.EX;
                    dict["HOOP STRESS"] = p.SH;
                    dict["YIELD STRESS"] = p.SY;
                    dict["ULTIMATE STRESS"] = p.SU;
                    dict["ALLOWABLE STRESS"] = p.SM;
                    dict["CREEP STRESS"] = p.CR;
                    dict["SHEAR YOUNG MODULUS"] = p.GH;
                    dict["SHEAR DECAY MODULUS"] = p.E2;
                    dict["THERMAL CONDUCTIVITY"] = p.CO;
                    dict["THERMAL DIFFUSIVITY"] = p.DI;
                }
            }
            return result;
        }

        public void SetProperties(SortedList<double, Dictionary<string, double>> aMaterialsProperties)
        {
        }

        /// <summary>
        /// Composite, HDPE and RCCMRx map to the family of the same name; every other type, regular
        /// materials included, maps to Steel.
        /// </summary>
        public MaterialFamily GetFamily()
        {
            MaterialFamily retVal;

            switch (MaterialType)
            {
                case MaterialType.Composite:
                    retVal = MaterialFamily.Composite;
                    break;
                case MaterialType.HDPE:
                    retVal = MaterialFamily.HDPE;
                    break;
                case MaterialType.RCCMRx:
                    retVal = MaterialFamily.RCCMRx;
                    break;
                default:
                    retVal = MaterialFamily.Steel;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Check if material in the model is equal to one of the defined types.
        /// </summary>
        /// <param name="aMaterial">Material to check</param>
        /// <param name="aModel">Model that aMaterial was defined in.</param>
        /// <returns>True if there is an exact match.</returns>
        public bool IsMaterialRespectedBy(Material aMaterial, Model aModel)
        {
            // A temporary model is filled from aMaterial in aModel's units, so both sides are
            // compared in the same unit system.
            var lMaterial = new MaterialModel(aMaterial.Name);

            lMaterial.Clone(aModel, aMaterial);

            // An empty description is replaced by the material's name before the comparison.
            if (string.IsNullOrEmpty(aMaterial.Description))
            {
                lMaterial.Description = lMaterial.Denomination;
            }

            // The comparison is loose and this model is the left side, so RO, RefTemp and, for
            // HDPE, MaxTemperature are ignored.
            return Equal(lMaterial, false);
        }

        /// <summary>
        /// Create the id of this material.
        /// </summary>
        /// <param name="aModel">Model that this material will be created in.</param>
        /// <returns>The ID that will be used in the model.</returns>
        public string GetMaterialID(Model aModel)
        {
            // A new pipe material is created from this model on each call, only to read its ID.
            return ModelHelper.GetMaterialID(ModelHelper.CreatePipeMaterial(aModel,this));
        }

        public Material GetMaterial(Model aModel)
        {
            return ModelHelper.CreatePipeMaterial(aModel, this);
        }

        /// <summary>
        /// Obtain a material from this model, assuming it is in aUnitSystem units.
        /// </summary>
        /// <param name="aUnitSystem"></param>
        /// <returns></returns>
        public Material GetMaterial(UNITSYSTEM aUnitSystem)
        {
            // The stored values are read as being in aUnitSystem rather than in a model's current
            // units.
            return ModelHelper.CreatePipeMaterial(new Obdanix.MetaPiping.Core.Units(aUnitSystem), this);
        }
    }
}
