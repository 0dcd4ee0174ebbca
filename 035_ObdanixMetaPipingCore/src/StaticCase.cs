/*
 * Holds one static load case: its option flags, a default loading for each of four loading kinds,
 * and dictionaries of loadings keyed by element, node or restraint. The Get methods resolve the
 * loading for an element by looking in its dictionary first and falling back to the matching
 * default. GetProperties flattens the case into a name-to-value dictionary after the base class
 * has added its own entries, and SetProperties reads that form back. Flags are saved only when
 * true and restored by key presence, so the two methods must stay symmetric. ShallowCopy shares
 * every dictionary and loading object by reference with the source case.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A load case whose loadings may differ per element, node or restraint. A null dictionary
    /// means no overrides of that kind.
    /// </summary>
    public class StaticCase : LoadCase, IDuplicatable
    {
        // The per-element and per-node collections start null: the getters then use the defaults.
        public StaticCase()
        {
        }

        /// <summary>
        /// Passes every argument to the base load case; all members declared here keep their type
        /// defaults.
        /// </summary>
        public StaticCase(int aLineNumber, int aCaseNumber, string aTitle, char aEquation)
            : base(aLineNumber, aCaseNumber, aTitle, aEquation)
        {
        }

        #region general

        /// <summary>
        /// Always written by GetProperties and read with the indexer in SetProperties, so saved
        /// data without a "Category" entry makes loading throw KeyNotFoundException.
        /// </summary>
        public LoadCategory Category { get; set; }

        public bool ColdModulus { get; set; }

        /// <summary>
        /// The zero value counts as the default: it is not saved, and a missing "Weight" entry
        /// loads back as 0.
        /// </summary>
        public WeightOption Weight { get; set; }

        public bool ThermalExpansion { get; set; }

        public bool PressureElongation { get; set; }

        public bool IsSecondary { get; set; }

        public bool IsNonLinear { get; set; }

        public bool DisableHangers { get; set; }

        /// <summary>
        /// As with Weight, the zero value is neither saved nor needed on load.
        /// </summary>
        public DistributedLoadType DistributedLoadType { get; set; }

        public OperatingCondition DefaultOperatingCondition { get; set; }

        public ContentDensity DefaultContentDensity { get; set; }

        public StaticAcceleration DefaultStaticAcceleration { get; set; }

        public DistributedLoad DefaultDistributedLoad { get; set; }

        /// <summary>
        /// Per-element overrides of DefaultOperatingCondition; elements missing from the dictionary
        /// use the default.
        /// </summary>
        public Dictionary<Element, OperatingCondition> OperatingConditions { get; set; }

        public Dictionary<Element, ContentDensity> ContentDensities { get; set; }

        public Dictionary<Element, StaticAcceleration> StaticAccelerations { get; set; }

        public Dictionary<Element, DistributedLoad> DistributedLoads { get; set; }

        /// <summary>
        /// Unlike the four loadings above, cold springs, stratifications, node loads and restraint
        /// movements have no default to fall back on.
        /// </summary>
        public Dictionary<Element, ColdSpring> ColdSprings { get; set; }

        public Dictionary<Element, Stratification> Stratifications { get; set; }

        public Dictionary<Node, NodeLoad> NodeLoads { get; set; }

        public Dictionary<Restraint, RestraintMovement> RestraintMovements { get; set; }

        /// <summary>
        /// 1e-05 is treated as the default: that exact value is not saved and is restored when
        /// absent. A case built by either constructor starts at 0, so it is saved unless set.
        /// </summary>
        public double RelPrecision { get; set; }

        /// <summary>
        /// 10 is the default here, handled the same way as RelPrecision.
        /// </summary>
        public double AbsPrecision { get; set; }

        #endregion
        #region calc

        /// <summary>
        /// Constant true for every static case, whatever its settings.
        /// </summary>
        public override bool IsSigned
        {
            get
            {
                return true;
            }
        }

        public override bool IsAlgebraic
        {
            get
            {
                return true;
            }
        }

        #endregion
        #region methods

        /// <summary>
        /// Returns the element's own entry when the dictionary exists and holds it, otherwise the
        /// default, which may itself be null. With a null dictionary even a null element returns
        /// the default; with a dictionary present, a null element makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public OperatingCondition GetOperatingCondition(Element elem)
        {
            if (this.OperatingConditions != null && this.OperatingConditions.TryGetValue(elem, out OperatingCondition operating))
            {
                return operating;
            }
            return this.DefaultOperatingCondition;
        }

        /// <summary>
        /// Same lookup-then-default rule as GetOperatingCondition, over ContentDensities.
        /// </summary>
        public ContentDensity GetContentDensity(Element elem)
        {
            if (this.ContentDensities != null && this.ContentDensities.TryGetValue(elem, out ContentDensity content))
            {
                return content;
            }
            return this.DefaultContentDensity;
        }

        /// <summary>
        /// Same lookup-then-default rule, over StaticAccelerations.
        /// </summary>
        public StaticAcceleration GetStaticAcceleration(Element elem)
        {
            if (this.StaticAccelerations != null && this.StaticAccelerations.TryGetValue(elem, out StaticAcceleration load))
            {
                return load;
            }
            return this.DefaultStaticAcceleration;
        }

        /// <summary>
        /// Same lookup-then-default rule, over DistributedLoads.
        /// </summary>
        public DistributedLoad GetDistributedLoad(Element elem)
        {
            if (this.DistributedLoads != null && this.DistributedLoads.TryGetValue(elem, out DistributedLoad load))
            {
                return load;
            }
            return this.DefaultDistributedLoad;
        }

        #endregion
        #region copy

        /// <summary>
        /// MemberwiseClone copies field values only, so the clone shares every dictionary and
        /// loading object with this case.
        /// </summary>
        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Copies the base members first, then this class's members. A source that is not a
        /// StaticCase makes the cast throw InvalidCastException.
        /// </summary>
        public void ShallowCopy(object other)
        {
            base.ShallowCopy(other);
            StaticCase obj = (StaticCase) other;
            this.Category = obj.Category;
            this.ColdModulus = obj.ColdModulus;
            this.Weight = obj.Weight;
            this.ThermalExpansion = obj.ThermalExpansion;
            this.PressureElongation = obj.PressureElongation;
            this.IsSecondary = obj.IsSecondary;
            // IsDynamic is declared on the base load case but is copied here as well.
            this.IsDynamic = obj.IsDynamic;
            this.IsNonLinear = obj.IsNonLinear;
            this.DisableHangers = obj.DisableHangers;
            this.DistributedLoadType = obj.DistributedLoadType;
            this.DefaultOperatingCondition = obj.DefaultOperatingCondition;
            // The dictionary reference is assigned, not duplicated. Adding or removing an override
            // through either case is seen by both.
            this.OperatingConditions = obj.OperatingConditions;
            this.DefaultContentDensity = obj.DefaultContentDensity;
            this.ContentDensities = obj.ContentDensities;
            this.DefaultStaticAcceleration = obj.DefaultStaticAcceleration;
            this.StaticAccelerations = obj.StaticAccelerations;
            this.DefaultDistributedLoad = obj.DefaultDistributedLoad;
            this.DistributedLoads = obj.DistributedLoads;
            this.ColdSprings = obj.ColdSprings;
            this.Stratifications = obj.Stratifications;
            this.NodeLoads = obj.NodeLoads;
            this.RestraintMovements = obj.RestraintMovements;
            this.RelPrecision = obj.RelPrecision;
            this.AbsPrecision = obj.AbsPrecision;
        }

        #endregion
        #region save

        /// <summary>
        /// Starts from the base class's entries. Dictionary.Add throws on a duplicate key, so none
        /// of the names added here may also be used by the base class.
        /// </summary>
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> properties = base.GetProperties(aModel);
            properties.Add("Category", this.Category);
            // Flags are written only when true, because SetProperties treats the mere presence of
            // a key as true.
            if (this.ColdModulus)
            {
                properties.Add("ColdModulus", this.ColdModulus);
            }

            if (this.Weight != 0)
            {
                properties.Add("Weight", this.Weight);
            }

            if (this.ThermalExpansion)
            {
                properties.Add("ThermalExpansion", this.ThermalExpansion);
            }

            if (this.PressureElongation)
            {
                properties.Add("PressureElongation", this.PressureElongation);
            }

            if (this.IsSecondary)
            {
                properties.Add("Secondary", this.IsSecondary);
            }

            if (this.IsDynamic)
            {
                properties.Add("Dynamic", this.IsDynamic);
            }

            if (this.IsNonLinear)
            {
                properties.Add("NonLinear", this.IsNonLinear);
            }

            if (this.DisableHangers)
            {
                properties.Add("DisableHangers", this.DisableHangers);
            }

            if (this.DistributedLoadType != 0)
            {
                properties.Add("DistributedLoadType", this.DistributedLoadType);
            }

            // Each default is written only inside its dictionary's branch, matching SetProperties,
            // which reads a default only when the list is present. A default set while its
            // dictionary is null is therefore not saved.
            List<object> lOperatingCondition = null;
            if (this.OperatingConditions != null)
            {
                if (this.DefaultOperatingCondition != null)
                {
                    properties.Add("DefaultOperatingCondition", this.DefaultOperatingCondition.GetProperties(aModel));
                }

                // The dictionary is turned into a list through ModelHelper using aModel, and the
                // list is stored under the plural name.
                lOperatingCondition = ModelHelper.GetLoadingProperties(this.OperatingConditions, aModel);
                properties.Add("OperatingConditions", lOperatingCondition);
            }

            List<object> lContentDensity = null;
            if (this.ContentDensities != null)
            {
                if (this.DefaultContentDensity != null)
                {
                    properties.Add("DefaultContentDensity", this.DefaultContentDensity.GetProperties(aModel));
                }

                lContentDensity = ModelHelper.GetLoadingProperties(this.ContentDensities, aModel);
                properties.Add("ContentDensities", lContentDensity);
            }

            List<object> lStaticAcceleration = null;
            if (this.StaticAccelerations != null)
            {
                if (this.DefaultStaticAcceleration != null)
                {
                    properties.Add("DefaultStaticAcceleration", this.DefaultStaticAcceleration.GetProperties(aModel));
                }

                lStaticAcceleration = ModelHelper.GetLoadingProperties(this.StaticAccelerations, aModel);
                properties.Add("StaticAccelerations", lStaticAcceleration);
            }

            List<object> lDistributedLoad = null;
            if (this.DistributedLoads != null)
            {
                if (this.DefaultDistributedLoad != null)
                {
                    properties.Add("DefaultDistributedLoad", this.DefaultDistributedLoad.GetProperties(aModel));
                }

                lDistributedLoad = ModelHelper.GetLoadingProperties(this.DistributedLoads, aModel);
                properties.Add("DistributedLoads", lDistributedLoad);
            }

            // These four kinds have no default entry, so only the list is written.
            List<object> lColdSpring = null;
            if (this.ColdSprings != null)
            {
                lColdSpring = ModelHelper.GetLoadingProperties(this.ColdSprings, aModel);
                properties.Add("ColdSprings", lColdSpring);
            }

            List<object> lStratification = null;
            if (this.Stratifications != null)
            {
                lStratification = ModelHelper.GetLoadingProperties(this.Stratifications, aModel);
                properties.Add("Stratifications", lStratification);
            }

            List<object> lNodeLoad = null;
            if (this.NodeLoads != null)
            {
                lNodeLoad = ModelHelper.GetLoadingProperties(this.NodeLoads, aModel);
                properties.Add("NodeLoads", lNodeLoad);
            }

            List<object> lRestraintMovement = null;
            if (this.RestraintMovements != null)
            {
                lRestraintMovement = ModelHelper.GetLoadingProperties(this.RestraintMovements, aModel);
                properties.Add("RestraintMovements", lRestraintMovement);
            }

            // Exact comparison with the default literal: only a value other than exactly 1e-05 is
            // written, and SetProperties supplies 1e-05 when the entry is missing.
            if (this.RelPrecision != 1e-05)
            {
                properties.Add("RelPrecision", this.RelPrecision);
            }

            if (this.AbsPrecision != 10d)
            {
                properties.Add("AbsPrecision", this.AbsPrecision);
            }

            return properties;
        }

        #endregion
        #region load

        /// <summary>
        /// Base properties are read first, then this class's. Model must already hold the elements,
        /// nodes and restraints that the saved lists refer to, because entries are resolved against
        /// those collections.
        /// </summary>
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            this.Category = (LoadCategory)aProperties["Category"];
            // Presence alone sets the flag and the stored value is ignored, so an entry saved as
            // false would still load as true.
            this.ColdModulus = aProperties.ContainsKey("ColdModulus");
            object obj;
            // A missing entry gives 0, the value that GetProperties omits.
            this.Weight = aProperties.TryGetValue("Weight", out obj) ? (WeightOption)obj : 0;
            this.ThermalExpansion = aProperties.ContainsKey("ThermalExpansion");
            this.PressureElongation = aProperties.ContainsKey("PressureElongation");
            this.IsSecondary = aProperties.ContainsKey("Secondary");
            this.IsDynamic = aProperties.ContainsKey("Dynamic");
            this.IsNonLinear = aProperties.ContainsKey("NonLinear");
            this.DisableHangers = aProperties.ContainsKey("DisableHangers");
            // The stored object is unboxed as DistributedLoadType, converted to int and cast back;
            // the result equals the stored value, or 0 when the entry is missing.
            this.DistributedLoadType = (DistributedLoadType)(aProperties.TryGetValue("DistributedLoadType", out obj) ? (int)(DistributedLoadType)obj : 0);

            // Reset before reading so a dictionary from earlier state does not survive when the
            // saved data has no list of this kind.
            this.OperatingConditions = null;
            if (aProperties.TryGetValue("OperatingConditions", out obj))
            {
                // The default is read only when the list exists, mirroring GetProperties.
                this.DefaultOperatingCondition = ModelHelper.SetDefaultLoadingProperties<OperatingCondition>(aProperties, "DefaultOperatingCondition", aModel, aVersion);
                // Entries are resolved against aModel.Elements to rebuild the element-keyed
                // dictionary.
                this.OperatingConditions = ModelHelper.SetLoadingProperties<Element, OperatingCondition>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.ContentDensities = null;
            if (aProperties.TryGetValue("ContentDensities", out obj))
            {
                this.DefaultContentDensity = ModelHelper.SetDefaultLoadingProperties<ContentDensity>(aProperties, "DefaultContentDensity", aModel, aVersion);
                this.ContentDensities = ModelHelper.SetLoadingProperties<Element, ContentDensity>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.StaticAccelerations = null;
            if (aProperties.TryGetValue("StaticAccelerations", out obj))
            {
                this.DefaultStaticAcceleration = ModelHelper.SetDefaultLoadingProperties<StaticAcceleration>(aProperties, "DefaultStaticAcceleration", aModel, aVersion);
                this.StaticAccelerations = ModelHelper.SetLoadingProperties<Element, StaticAcceleration>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.DistributedLoads = null;
            if (aProperties.TryGetValue("DistributedLoads", out obj))
            {
                this.DefaultDistributedLoad = ModelHelper.SetDefaultLoadingProperties<DistributedLoad>(aProperties, "DefaultDistributedLoad", aModel, aVersion);
                this.DistributedLoads = ModelHelper.SetLoadingProperties<Element, DistributedLoad>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.ColdSprings = null;
            if (aProperties.TryGetValue("ColdSprings", out obj))
            {
                // Cold springs and stratifications have no default to restore, so only the list is
                // read.
                this.ColdSprings = ModelHelper.SetLoadingProperties<Element, ColdSpring>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.Stratifications = null;
            if (aProperties.TryGetValue("Stratifications", out obj))
            {
                this.Stratifications = ModelHelper.SetLoadingProperties<Element, Stratification>((List<object>)obj, aModel.Elements, aModel, aVersion);
            }

            this.NodeLoads = null;
            if (aProperties.TryGetValue("NodeLoads", out obj))
            {
                // Node loads are keyed by node, so entries are resolved against aModel.Nodes
                // instead of elements.
                this.NodeLoads = ModelHelper.SetLoadingProperties<Node, NodeLoad>((List<object>)obj, aModel.Nodes, aModel, aVersion);
            }

            this.RestraintMovements = null;
            if (aProperties.TryGetValue("RestraintMovements", out obj))
            {
                // Restraint movements are resolved against aModel.Restraints.
                this.RestraintMovements = ModelHelper.SetLoadingProperties<Restraint, RestraintMovement>((List<object>)obj, aModel.Restraints, aModel, aVersion);
            }

            // Missing entries restore the defaults that GetProperties omitted: a case saved with
            // RelPrecision 1e-05 and AbsPrecision 10 has neither entry and loads back with exactly
            // those values.
            this.RelPrecision = aProperties.TryGetValue("RelPrecision", out obj) ? (double)obj : 1e-05;
            this.AbsPrecision = aProperties.TryGetValue("AbsPrecision", out obj) ? (double)obj : 10d;
        }

        #endregion
    }
}
