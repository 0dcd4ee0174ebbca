/*
 * Adds a named pipe material to the model as an undoable command, or reuses the model's existing
 * material of that name. Both constructors pass their values to Initialize. Initialize searches
 * the model by name and, only when nothing matches, builds a new material at once. Redo and Undo
 * then add or remove that same instance. They do nothing when the material was already in the
 * model.
 */
using System.Collections.Generic;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    ///   This command adds a material to model.
    /// </summary>
    public class AddMaterialCommand : BaseCommand
    {
        /// <summary>
        /// Holds either the model's existing material of the given name or one built in the
        /// constructor, and is the instance that Redo adds and Undo removes.
        /// </summary>
        private Material m_Material;
        /// <summary>
        /// True when Initialize found a material of that name in the model. Redo and Undo then
        /// leave the model's material list alone, so undoing never removes a material this command
        /// did not add.
        /// </summary>
        private bool m_AlreadyExists;

        /// <summary>
        /// Adds the material of the current values (SpecMaterial, in model units), or reuses the
        /// model's material of that name.
        /// </summary>
        public AddMaterialCommand(Model aConceptionModel, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            MaterialModel spec = aCurrentPipingValues.SpecMaterial;
            Units units = aConceptionModel.Units;
            // Temperatures, density and the thermal expansion coefficient are converted from model
            // units to MKS. The property table is fetched with the model units, and the number of
            // points passed is the count of the spec's properties.
            Initialize(spec.Denomination, spec.Description, spec.MaterialType,
                       units.ConvertTemperatureToMKS(spec.RefTemp), units.ConvertTemperatureToMKS(spec.MaxTemperature),
                       spec.Properties.Count, units.ConvertToMKS(UNIT.Density, spec.RO), spec.SG,
                       spec.GetProperties(units, true), units.ConvertToMKS(UNIT.ThermalExpansionCoefficient, spec.HDPE_EX),
                       spec.HDPE_Spec, spec.RCCMRx_Spec);
        }

        /// <inheritdoc />
        public Material Material
        {
            get { return m_Material; }
            private set { m_Material = value; }
        }

        private void Initialize(string aName, string aDescription, MaterialType aType,
                                      double aRefTemperature, double aLimitTemperature,
                                      int aNumberOfPoints, double aDensity, double aPoisson,
                                      SortedList<double, Dictionary<string, double>> aProperties,
                                      double aThermalExpansionCoef, HDPESpec aHDPESpec, string rccmrx)
        {
            // The lookup uses the name only. When a material of that name is found it is reused as
            // it stands, and every other argument is ignored.
            Material = ModelHelper.FindMaterial(conceptionModel, aName);

            if (Material == null)
            {
                m_AlreadyExists = false;
                Material = ModelHelper.CreatePipeMaterial(aName, aDescription,
                                                          aType, aRefTemperature, aLimitTemperature,
                                                          aNumberOfPoints, aDensity, aPoisson, aProperties,
                                                          aThermalExpansionCoef, aHDPESpec, rccmrx);
            }
            else
            {
                m_AlreadyExists = true;
            }
        }

        /// <inheritdoc />
        public AddMaterialCommand(Model aConceptionModel, string aName, string aDescription,
                                        SortedList<double, Dictionary<string, double>> aProperties, 
                                        double aRefTemperature = 21.111, 
                                        double aThermalExpansionCoef = 0, 
                                        HDPESpec aHDPESpec = HDPESpec.ISO, 
                                        string aRCCMRxSpec = "")
            : base(aConceptionModel)
        {
            // Materials built this way get MaterialType.Other, a limit temperature of 1000, two
            // points, zero density and a Poisson value of 0.3. Only the name, description,
            // properties and optional arguments come from the caller.
            Initialize(aName, aDescription, MaterialType.Other, aRefTemperature, 1000,
                              2, 0.0, 0.3, aProperties, aThermalExpansionCoef, aHDPESpec, aRCCMRxSpec);
        }

        /// <inheritdoc />
        public override void Redo()
        {
            // The material was created in the constructor, so Redo only inserts that same instance
            // into the model's list.
            if (!m_AlreadyExists)
                conceptionModel.Materials.Add(Material);
        }

        /// <inheritdoc />
        public override void Undo()
        {
            if (!m_AlreadyExists)
                conceptionModel.Materials.Remove(Material);
        }
    }
}
