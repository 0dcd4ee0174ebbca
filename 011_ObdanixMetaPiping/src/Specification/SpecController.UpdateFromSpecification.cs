/*
 * Brings the model's materials, pipe sections and piping elements into line with the out-of-spec
 * specification and its material and piping libraries. A single method runs its passes in a fixed
 * order: rename materials by description, replace materials whose type class changed, copy library
 * properties, copy section geometry, reassign piping materials and repair joint types, relink the
 * other elements, drop unused materials, then notify command observers. Each pass reads what
 * earlier passes wrote. Property copying looks materials up by the Name that the rename pass set.
 * The relinking of non-piping elements reads the replacedMaterials map, which is filled while
 * piping materials are reassigned.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        public void UpdateSectionsAndMaterialsFromSpecification()
        {
            // Maps an old material description to the description that replaced it on a piping
            // element. Only the first replacement seen for each old description is kept.
            Dictionary<string, string> replacedMaterials;

            InitializeSpecificationCombobox();

            // First pass: for each model material whose description is found in the library, the
            // Name is set to the library denomination. FirstOrDefault takes the first material
            // with that description, so with duplicate descriptions only that one is renamed.
            foreach (string item in model.Materials.Select(m => m.Description).ToList())
            {
                MaterialModel mat = outofspecMaterialLibrary.GetMaterialByDescription(item);
                Material material = model.Materials.FirstOrDefault(m => m.Description == item);

                if (mat == null)
                {
                    continue;
                }

                if (material == null)
                {
                    continue;
                }

                if (mat.Denomination != material.Name)
                {
                    material.Name = mat.Denomination;
                }
            }

            // Second pass works on a snapshot of names, because the body inserts into and removes
            // from model.Materials while it runs.
            foreach (string item in model.Materials.Select(m => m.Name).ToList())
            {
                MaterialModel material = outofspecMaterialLibrary.GetMaterialByDenomination(item);

                Material materialModel = model.Materials.FirstOrDefault(m => m.Name == item);

                if (material == null)
                {
                    continue;
                }

                if (materialModel == null)
                {
                    continue;
                }

                // A new object is only needed when the library type falls in a different class
                // type than the model material's; otherwise the existing object is kept and
                // updated in the next pass.
                if (ModelHelper.AreMaterialTypesFromSameClassType(materialModel.Type, material.MaterialType))
                {
                    continue;
                }

                Material pipeMaterial = ModelHelper.CreatePipeMaterial(model, material);

                //Find where it has to be inserted
                int index = model.Materials.IndexOf(materialModel);
                // Inserting before removing keeps the replacement in the old slot. With the old
                // material at index 2, the insert pushes it to 3, Remove deletes it, and the new
                // material sits at 2. Elements still holding the removed object are only relinked
                // by the later element passes.
                model.Materials.Insert(index, pipeMaterial);
                model.Materials.Remove(materialModel);
            }

            // Third pass overwrites each material whose Name matches a library denomination.
            // Temperatures and density are converted to MKS through model.Units; materials with no
            // match keep their values.
            foreach (Material material in model.Materials)
            {
                MaterialModel modelMaterial = outofspecMaterialLibrary.GetMaterialByDenomination(material.Name);

                if (modelMaterial == null)
                {
                    continue;
                }

                material.Description = modelMaterial.Description;
                material.Type = modelMaterial.MaterialType;
                material.RefTemperature = model.Units.ConvertTemperatureToMKS(modelMaterial.RefTemp);
                material.MaxTemperature = model.Units.ConvertTemperatureToMKS(modelMaterial.MaxTemperature);
                material.ThermalExpansionOption = modelMaterial.ThermalExpansionOption;
                material.Density = model.Units.ConvertToMKS(UNIT.Density, modelMaterial.RO);
                // For regular materials this Poisson value can be replaced again from the property
                // table below.
                material.Poisson = modelMaterial.SG;

                //Regular material contains the most part of the material properties
                if (material is RegularMaterial regularMaterial)
                {
                    // Clearing first ensures that reference temperatures absent from the library
                    // do not survive from the old table.
                    regularMaterial.ClearProperties();
                    SortedList<double, Dictionary<string, double>> properties = modelMaterial.GetProperties(model.Units, true);

                    for (int i = 0; i < properties.Count; i++)
                    {
                        double refTemp = properties.Keys[i];
                        if (properties.TryGetValue(refTemp, out Dictionary<string, double> columnProperties))
                        {
                            foreach (KeyValuePair<string, double> item in columnProperties)
                            {
                                regularMaterial.SetProperty(item.Key, item.Value, refTemp, 0);

                                // Each matching entry overwrites Poisson, and keys are visited in
                                // ascending order, so the highest temperature wins. With 0.30 at
                                // 20 and 0.29 at 100, Poisson ends as 0.29.
                                if (item.Key == Material.POISSON)
                                {
                                    regularMaterial.Poisson = item.Value;
                                }
                            }
                        }
                    }

                    // Reset to null so that a library material without a curve also clears any
                    // curve left from before. Keys are converted as stresses; values are copied as
                    // they are.
                    regularMaterial.FatigueCurve = null;
                    if (modelMaterial.FatigueCurve != null)
                    {
                        regularMaterial.FatigueCurve = new SortedList<double, double>();
                        foreach (KeyValuePair<double, double> item in modelMaterial.FatigueCurve)
                        {
                            regularMaterial.FatigueCurve.Add(model.Units.ConvertToMKS(UNIT.Stress, item.Key), item.Value);
                        }
                    }
                }
                else
                {
                    //Hdpe Material
                    if (material is HDPEMaterial hdpeMaterial)
                    {
                        // Only EX needs unit conversion (as a Young modulus); Spec is copied
                        // directly.
                        hdpeMaterial.EX = model.Units.ConvertToMKS(UNIT.YoungModulus, modelMaterial.HDPE_EX);
                        hdpeMaterial.Spec = modelMaterial.HDPE_Spec;
                    }
                    else //RCCMR Material
                    {
                        if (material is RCCMRxMaterial rccmRxMaterial)
                        {
                            rccmRxMaterial.Spec = modelMaterial.RCCMRx_Spec;
                        }
                    }
                }
            }

            // Fourth pass: a piping section's Name is used as the spec pipe ID. The chain runs
            // pipe, then pipe group by DN, then pipe model by PN, and any missing link leaves the
            // section unchanged.
            foreach (PipeSection section in model.Sections.Where(r => r.IsPipingSection()))
            {
                SpecificationPipe pipe = outofspecSpecification.GetPipeByID(section.Name);
                if (pipe == null)
                {
                    continue;
                }

                PipeGroupModel pipeGroup = outofspecPipingLibrary.GetPipeGroupByName(pipe.DN);
                if (pipeGroup == null)
                {
                    continue;
                }

                PipeModel pipeModel = pipeGroup.GetPipeModelByName(pipe.PN);
                if (pipeModel == null)
                {
                    continue;
                }

                // Outside diameter and every thickness-like value are converted as lengths with
                // UNIT.Diameter.
                double od = model.Units.ConvertToMKS(UNIT.Diameter, pipeModel.OutsideDiameter);
                var thickness = model.Units.ConvertToMKS(UNIT.Diameter, pipeModel.Thickness);
                section.SetGeometry(od, thickness);

                section.LinearMass = model.Units.ConvertToMKS(UNIT.LinearMass, pipe.TotalMass);
                section.InsulationThickness = model.Units.ConvertToMKS(UNIT.Diameter, pipe.InsulationThickness);
                section.Corrosion = model.Units.ConvertToMKS(UNIT.Diameter, pipe.Corrosion);
                section.Erosion = model.Units.ConvertToMKS(UNIT.Diameter, pipe.Erosion);
                section.OvalizationOption = pipe.OutOfRoundnessShape;
                section.OvalizationRatio = pipe.OutOfRoundnessRatio;
                section.BendThickness = model.Units.ConvertToMKS(UNIT.Diameter, pipe.BendThickness);
                section.LinerThickness = model.Units.ConvertToMKS(UNIT.Diameter, pipe.LinerThickness);
                section.TopCoatThickness = model.Units.ConvertToMKS(UNIT.Diameter, pipe.TopCoatThickness);
                section.SpecialThickness = model.Units.ConvertToMKS(UNIT.Diameter, pipe.SpecialThickness);
                section.Description = pipe.Description;
                // The densities and the ovalization values just above are copied without unit
                // conversion.
                section.OperatingDensity = pipe.OperatingDensity;
                section.TestDensity = pipe.TestDensity;
            }

            replacedMaterials = new Dictionary<string, string>();

            // Fifth pass reassigns each piping element's material from its spec pipe and records
            // the descriptions it replaced.
            foreach (Element element in model.Elements)
            {
                Piping piping = element as Piping;
                if (piping == null)
                {
                    continue;
                }

                SpecificationPipe pipe = outofspecSpecification.GetPipeByPiping(model, piping);
                if (pipe == null)
                {
                    // The fallback search uses Section2 for a reducer and Section for any other
                    // piping.
                    Section section = piping is Reducer red ? red.Section2 : piping.Section;

                    pipe = outofspecSpecification.GetFirstPipeBySectionAndMaterialType(section as PipeSection, piping.Material.Type, outofspecMaterialLibrary);
                }

                if (pipe == null)
                {
                    continue;
                }

                // Case where the spec material already exists in the model by description; it is
                // linked directly, without a library lookup.
                Material material = ModelHelper.FindMaterialByDescription(model, pipe.Material);
                if (material != null)
                {
                    if (material == piping.Material)
                    {
                        continue;
                    }

                    // A mapping is recorded only when the descriptions differ and the old
                    // description has not been mapped yet.
                    if (piping.Material.Description != material.Description && replacedMaterials.ContainsKey(piping.Material.Description) == false)
                    {
                        replacedMaterials.Add(piping.Material.Description, material.Description);
                    }

                    piping.Material = material;

                    // Each node's joint type is checked against the family of the new material. If
                    // it is incompatible, the spec pipe's connection is used and TMax is reset to
                    // 0. Node1 and Node2 are handled on their own.
                    if (ConnectionHelper.IsConnectionTypeCompatible(m_Application,
                            piping.Node1.JointType, GetMaterialFamily(piping.Material)) == false)
                    {
                        piping.Node1.JointType = pipe.Connection;
                        piping.Node1.TMax = 0;
                    }

                    if (ConnectionHelper.IsConnectionTypeCompatible(m_Application,
                            piping.Node2.JointType, GetMaterialFamily(piping.Material)) == false)
                    {
                        piping.Node2.JointType = pipe.Connection;
                        piping.Node2.TMax = 0;
                    }

                    continue;
                }

                // Case where the spec material is not in the model. A library material, a DN group
                // and a PN model are all required; if any is missing, the element is skipped.
                MaterialModel materialModel = outofspecMaterialLibrary.GetMaterialByDescription(pipe.Material);
                PipeGroupModel pipeGroup = outofspecPipingLibrary.GetPipeGroupByName(pipe.DN);
                if (pipeGroup == null)
                {
                    continue;
                }

                if (materialModel == null)
                {
                    continue;
                }

                PipeModel pipeModel = pipeGroup.GetPipeModelByName(pipe.PN);
                if (pipeModel == null)
                {
                    continue;
                }

                // Built from the spec data; only NodeJointType is read from it below.
                CurrentPipingValues curVals = CurrentPipingValues.CreateCurrentPipingValuesFromSpec(model, pipe.Material, materialModel, piping.Section.Name, pipeModel, pipe, piping.Layer);

                // A material is created and appended only if no model material has this
                // denomination, so later pipings with the same spec material reuse it.
                Material materialNew = ModelHelper.FindMaterial(model, materialModel.Denomination);
                if (materialNew == null)
                {
                    materialNew = ModelHelper.CreatePipeMaterial(model, materialModel);
                    model.Materials.Add(materialNew);
                }

                if (materialNew == piping.Material)
                {
                    continue;
                }

                if (piping.Material.Description != materialNew.Description && replacedMaterials.ContainsKey(piping.Material.Description) == false)
                {
                    replacedMaterials.Add(piping.Material.Description, materialNew.Description);
                }

                piping.Material = materialNew;

                if (ConnectionHelper.IsConnectionTypeCompatible(m_Application,
                        piping.Node1.JointType, GetMaterialFamily(piping.Material)) == false)
                {
                    piping.Node1.JointType = curVals.NodeJointType;
                    piping.Node1.TMax = 0;
                }

                if (ConnectionHelper.IsConnectionTypeCompatible(m_Application,
                        piping.Node2.JointType, GetMaterialFamily(piping.Material)) == false)
                {
                    piping.Node2.JointType = curVals.NodeJointType;
                    piping.Node2.TMax = 0;
                }
            }

            // Sixth pass relinks every non-piping element to the model material with its
            // description.
            foreach (var element in model.Elements)
            {
                if (element is Piping)
                {
                    continue;
                }

                Material material = ModelHelper.FindMaterialByDescription(model, element.Material.Description);

                // Fallback for elements whose material description is gone from the model. With
                // replacedMaterials holding A→B, an element with description A is linked to the
                // material described as B.
                if (material == null && replacedMaterials.ContainsKey(element.Material.Description))
                {
                    material = ModelHelper.FindMaterialByDescription(model, replacedMaterials[element.Material.Description]);
                }

                if (material == null)
                {
                    continue;
                }

                if (material == element.Material)
                {
                    continue;
                }

                //Link Material contained int the model to the element
                element.Material = material;
            }

            // Walking backward means that removing the material at an index does not shift the
            // ones still to be visited.
            int materialCount = model.Materials.Count - 1;
            while (materialCount >= 0)
            {
                Material material = model.Materials[materialCount];
                if (ModelHelper.IsMaterialUsed(model, material.Name, true) == false)
                {
                    model.Materials.Remove(material);
                }
                materialCount--;
            }

            // Every observer registered with the application is told that the model changed, with
            // null as the second argument.
            foreach (IObdanixCommandObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixCommandObserver>())
            {
                observer.ModelChangedByCommand(model, null);
            }
        }
    }
}
