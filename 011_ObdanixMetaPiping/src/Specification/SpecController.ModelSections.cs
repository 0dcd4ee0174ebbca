/*
 * Copies the pipe and beam sections that the model's elements use into the out-of-specification
 * specification and libraries. It also answers small lookups of section properties, material
 * descriptions and material families. The adding methods read the model's elements and sections
 * and build a new entry only where a lookup on the out-of-spec specification or library finds
 * none. All three adding methods end by saving the store they changed. PrepareState is the shared
 * step that converts a model pipe section from MKS into the model's user units before a
 * specification pipe is stored. The lookup helpers read currentMaterialLibrary and
 * currentPipingValues rather than the out-of-spec stores.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static Obdanix.Lists.MethodDispatcher;
namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        /// <summary>
        /// Add to the out-of-specification a pipe for every piping element of the model whose section and material are not yet in it.
        /// Pipe sections of the model that no piping element uses are added to the out-of-specification and removed from the model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddModelSectionsToCurrentSpecification()
        {
            // The first pass handles piping elements. For a reducer both of its sections are
            // considered, Section2 here and Section further down, so each end can yield its own
            // specification pipe.
            foreach (Element anElement in model.Elements)
            {
                Piping pipingElement = anElement as Piping;

                if (pipingElement == null)
                    continue;

                Material material = pipingElement.Material;

                // Elements whose material name is recognised as a specification item id are
                // skipped entirely, including both sections of a reducer.
                if (IsSpecificationItemId(material.Name))
                    continue;

                Reducer reducer = pipingElement as Reducer;

                PipeSection pipesection = (reducer != null) ? reducer.Section2 : pipingElement.Section;

                // A null section ends processing of this element, so a reducer without Section2
                // has neither of its sections added.
                if (pipesection == null)
                    continue;

                // An entry is built only when no specification pipe with this section and material
                // is found, so a section and material pair already in the specification is not
                // added again.
                if (outofspecSpecification.GetPipeBySectionAndMaterial(pipesection, material) == null)
                {
                    // The material is matched by denomination in the out-of-spec material library.
                    // The pipe group is matched by diameter and thickness, and the pipe model by
                    // those plus linear mass, all taken from the section's MKS values.
                    MaterialModel materialMKS = outofspecMaterialLibrary.GetMaterialByDenomination(pipingElement.Material.Name);
                    PipeGroupModel pipeGroup = outofspecPipingLibrary.GetPipeGroupByDimensions(pipesection.Diameter, pipesection.Thickness, model);
                    PipeModel pipeModel = outofspecPipingLibrary.GetPipeModelByDimensions(pipesection.Diameter, pipesection.Thickness, pipesection.LinearMass, model);

                    // If any of the three library lookups fails, this section is left out without
                    // notice; unlike the unreferenced-section pass below, there is no fallback
                    // material or derived DN.
                    if (materialMKS != null && pipeGroup != null && pipeModel != null)
                    {
                        SpecificationPipe aSpecificationElement = new SpecificationPipe();

                        aSpecificationElement.ID
                                  = outofspecSpecification.GetUnicID(pipesection.Name);
                        aSpecificationElement.Description
                                  = pipesection.Description;
                        aSpecificationElement.Material
                                  = materialMKS.Description;
                        aSpecificationElement.DN
                                  = pipeGroup.DN;
                        aSpecificationElement.PN
                                  = pipeModel.PN;
                        // Connection comes from the joint type of the element's second node. Long
                        // weld mismatch is a length, so it is converted from MKS with the Diameter
                        // unit like the thicknesses.
                        aSpecificationElement.Connection
                                  = pipingElement.Node2.JointType;
                        aSpecificationElement.LongWeldType = pipingElement.LongWeldType;
                        aSpecificationElement.LongWeldMismatch
                                  = model.Units.ConvertFromMKS(UNIT.Diameter, pipingElement.LongWeldMismatch);

                        // PrepareState fills the converted geometry, allowances, coatings, mass
                        // and densities after the identity fields are set.
                        PrepareState(aSpecificationElement, pipesection);
                        outofspecSpecification.Pipes.Add(aSpecificationElement);
                    }
                }

                // For a reducer, the same check and build is repeated for its first Section with
                // the same material, so a reducer between two sizes can add two specification
                // pipes.
                if (pipingElement is Reducer)
                {
                    pipesection = pipingElement.Section;

                    if (outofspecSpecification.GetPipeBySectionAndMaterial(pipesection, material) == null)
                    {
                        MaterialModel materialMKS = outofspecMaterialLibrary.GetMaterialByDenomination(pipingElement.Material.Name);
                        PipeGroupModel pipeGroup = outofspecPipingLibrary.GetPipeGroupByDimensions(pipesection.Diameter, pipesection.Thickness, model);
                        PipeModel pipeModel = outofspecPipingLibrary.GetPipeModelByDimensions(pipesection.Diameter, pipesection.Thickness, pipesection.LinearMass, model);

                        if (materialMKS != null && pipeGroup != null && pipeModel != null)
                        {
                            SpecificationPipe aSpecificationElement = new SpecificationPipe();

                            aSpecificationElement.ID = outofspecSpecification.GetUnicID(pipesection.Name);
                            aSpecificationElement.Description = pipesection.Description;
                            aSpecificationElement.Material = materialMKS.Description;
                            aSpecificationElement.DN = pipeGroup.DN;
                            aSpecificationElement.PN = pipeModel.PN;
                            aSpecificationElement.Connection = pipingElement.Node2.JointType;
                            aSpecificationElement.LongWeldType = pipingElement.LongWeldType;
                            aSpecificationElement.LongWeldMismatch = model.Units.ConvertFromMKS(UNIT.Diameter, pipingElement.LongWeldMismatch);

                            PrepareState(aSpecificationElement, pipesection);
                            outofspecSpecification.Pipes.Add(aSpecificationElement);
                        }
                    }
                }
            }

            // Collects pipe sections that no piping element references, either as Section or, for
            // a reducer, as Section2; these are the sections removed from the model at the end.
            List<PipeSection> usedsections = new List<PipeSection>();

            foreach (Section section in model.Sections)
            {
                PipeSection pipesection = section as PipeSection;

                if (pipesection != null)
                {
                    bool found = false;

                    // Every section scans all elements, so cost grows with sections times
                    // elements; the scan stops at the first reference found.
                    foreach (Element anElement in model.Elements)
                    {
                        Piping piping = anElement as Piping;

                        if (piping == null)
                            continue;

                        if (piping.Section == pipesection)
                        {
                            found = true;
                            break;
                        }

                        Reducer reducer = piping as Reducer;

                        if (reducer != null && reducer.Section2 == pipesection)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                        usedsections.Add(pipesection);
                }
            }

            // Unreferenced sections get a specification pipe only when the out-of-spec material
            // library holds at least one material, and its first entry supplies the material
            // description. Joint type and long weld fields are set to none and zero.
            if (outofspecMaterialLibrary.Materials.Count > 0)
            {
                foreach (PipeSection pipesection in usedsections)
                {
                    SpecificationPipe aSpecificationElement = new SpecificationPipe();

                    aSpecificationElement.ID = outofspecSpecification.GetUnicID(pipesection.Name);
                    aSpecificationElement.Description = pipesection.Description;
                    aSpecificationElement.Material = outofspecMaterialLibrary.Materials[0].Description;
                    aSpecificationElement.Connection = JointType.NONE;
                    aSpecificationElement.LongWeldType = LongWeldType.NONE;
                    aSpecificationElement.LongWeldMismatch = 0.0;

                    // PrepareState must run before DN and PN are set, since both are derived from
                    // the converted Diameter and Thickness it writes into the pipe.
                    PrepareState(aSpecificationElement, pipesection);

                    // DN is built from the converted diameter with the argument 4, and PN formats
                    // the converted thickness with the format string returned by
                    // HiddenString(1716).
                    aSpecificationElement.DN
                              = PipeGroupModel.BuildDenomination(aSpecificationElement.Diameter, 4);
                    aSpecificationElement.PN
                              = string.Format(HiddenString(1716), aSpecificationElement.Thickness);

                    // The pipe is added only when PipeExists returns an empty string for it.
                    if (outofspecSpecification.PipeExists(aSpecificationElement, false) == "")
                        outofspecSpecification.Pipes.Add(aSpecificationElement);
                }
            }

            // Removal runs after the enumeration of model.Sections has finished, because removing
            // inside that loop would modify the collection being enumerated. It removes every
            // collected section, whether or not a pipe was added for it above.
            foreach (PipeSection pipesection in usedsections)
                model.Sections.Remove(pipesection);

            // One save at the end persists the pipes added in both passes.
            SaveOutOfSpecSpecification();
        }

        /// <summary>
        /// Every length-like value is converted from MKS with the Diameter unit and the mass per
        /// length with the LinearMass unit. Ovalization option and ratio and both densities are
        /// copied without conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Dump the properties of a given pipe section into a specification pipe.
        /// </summary>
        void PrepareState(SpecificationPipe pipe, PipeSection section)
        {
            pipe.Corrosion = model.Units.ConvertFromMKS(UNIT.Diameter, section.Corrosion);
            pipe.Erosion = model.Units.ConvertFromMKS(UNIT.Diameter, section.Erosion);
            pipe.LinerThickness  = model.Units.ConvertFromMKS(UNIT.Diameter, section.LinerThickness);
            pipe.InsulationThickness = model.Units.ConvertFromMKS(UNIT.Diameter, section.InsulationThickness);
            pipe.TopCoatThickness = model.Units.ConvertFromMKS(UNIT.Diameter, section.TopCoatThickness);
            pipe.SpecialThickness = model.Units.ConvertFromMKS(UNIT.Diameter, section.SpecialThickness);
            pipe.OutOfRoundnessShape = section.OvalizationOption;
            pipe.OutOfRoundnessRatio = section.OvalizationRatio;
            pipe.TotalMass = model.Units.ConvertFromMKS(UNIT.LinearMass, section.LinearMass);
            pipe.BendThickness = model.Units.ConvertFromMKS(UNIT.Diameter, section.BendThickness);
            pipe.Diameter = model.Units.ConvertFromMKS(UNIT.Diameter, section.Diameter);
            pipe.Thickness = model.Units.ConvertFromMKS(UNIT.Diameter, section.Thickness);
            pipe.OperatingDensity = section.OperatingDensity;
            pipe.TestDensity = section.TestDensity;
        }

        /// <summary>
        /// Each beam section is deep cloned before ConvertFromMKS, so the conversion to the
        /// library's user units changes the copy and not the section passed in. The existence test
        /// then compares in the library's units. Non-beam sections are ignored, and the library is
        /// saved even when nothing was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Add the beam sections of the model that are missing in the beam library
        /// </summary>
        public void AddModelSectionsToBeamSectionLibrary(List<Section> sections)
        {
            foreach (Section section in sections)
            {
                if (section is BeamSection)
                {
                    BeamSection s = ((BeamSection)section).DeepClone();

                    s.ConvertFromMKS(outofspecBeamSectionLibrary.userUnits);

                    if (!outofspecBeamSectionLibrary.SectionExists(s))
                        outofspecBeamSectionLibrary.Sections.Add(s);
                }
            }

            SaveOutOfSpecBeamSectionLibrary();
        }

        /// <summary>
        /// A beam specification entry is keyed by the beam's section and material. A new one stores
        /// their descriptions as names and goes through AddBeam rather than a direct list insert.
        /// The specification is saved even when no beam was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Add the beams of the model that are missing in the beam specification.
        /// </summary>
        public void AddModelBeamSectionsToCurrentSpecification()
        {
            foreach (Element anElement in this.model.Elements)
            {
                if (anElement is Beam)
                {
                    Beam b = (Beam)anElement;

                    BeamSpecificationModel specBeam = outofspecSpecification.GetBeamBySectionAndMaterial(b.Section, b.Material);

                    if (specBeam == null)
                    {
                        specBeam = new BeamSpecificationModel();
                        specBeam.SectionName = b.Section.Description;
                        specBeam.MaterialName = b.Material.Description;
                        outofspecSpecification.AddBeam(specBeam);
                    }
                }
            }

            SaveOutOfSpecSpecification();
        }

        /// <summary>
        /// Maps the material's type onto a family: PLASTIC gives PLASTIQUE, LAMINAR gives LAMINE,
        /// SPECIAL gives SPECIALE, and any other type falls through to NONSPECIFIE. aMaterial must
        /// not be null, since its Type is read directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Requests the modeler to provide a material family from an material.
        /// </summary>
        /// <param name="aMaterial">
        /// A material from which the material family needs to be obtained.
        /// </param>
        /// <returns></returns>
        public MaterialFamily GetMaterialFamily(Material aMaterial)
        {
            MaterialFamily family;

            MaterialType type = aMaterial.Type;

            if (type == MaterialType.PLASTIC)
                family = MaterialFamily.PLASTIQUE;
            else if (type == MaterialType.LAMINAR)
                family = MaterialFamily.LAMINE;
            else if (type == MaterialType.SPECIAL)
                family = MaterialFamily.SPECIALE;
            else
                family = MaterialFamily.NONSPECIFIE;

            return family;
        }

        /// <summary>
        /// Both branches yield MKS values. With a null section, a new name is created from the
        /// model, and the current specification pipe's outside diameter, thickness and linear mass
        /// are converted to MKS from the model's units. A given section's values are returned
        /// unchanged, as PrepareState also treats section values as MKS.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Retreive the pipe section name, diameter, thickness and linear mass from a given pipe section.
        /// If not given, name the section with a new section name and take the other values from the current specification pipe.
        /// </summary>
        /// <param name="aSection">
        /// A pipe section.
        /// </param>
        /// <param name="aSectionName">
        /// A pipe section name.
        /// </param>
        /// <param name="aSectionDiameter">
        /// A pipe section diameter.
        /// </param>
        /// <param name="aSectionThickness">
        /// A pipe section thickness.
        /// </param>
        /// <param name="aSectionMass">
        /// A pipe section linear mass.
        /// </param>
        public void GetSectionProperties(PipeSection aSection, out string aSectionName, 
                                                                out double aSectionDiameter, 
                                                                  out double aSectionThickness,
                                                                      out double aSectionMass)
        {
            if (aSection == null)
            {
                aSectionName = ModelHelper.CreateNewSectionName(model);
                aSectionDiameter = model.Units.ConvertToMKS(UNIT.Diameter, this.currentPipingValues.SpecPipe.OutsideDiameter);
                aSectionThickness = model.Units.ConvertToMKS(UNIT.Diameter, this.currentPipingValues.SpecPipe.Thickness);
                aSectionMass = model.Units.ConvertToMKS(UNIT.LinearMass, currentPipingValues.SpecPipe.LinearMass);
            }
            else
            {
                aSectionName = aSection.Name;
                aSectionDiameter = aSection.Diameter;
                aSectionThickness = aSection.Thickness;
                aSectionMass = aSection.LinearMass;
            }
        }

        /// <summary>
        /// The argument is looked up as a denomination in the current material library, not the
        /// out-of-spec one. When no material matches, an empty string is returned instead of null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Return a material description, given an receveid material name.
        /// </summary>
        /// <param name="aMaterialDescription">
        /// A material description.
        /// </param>
        /// <returns></returns>
        public string GetMaterialDescription(string aMaterialDescription)
        {
            MaterialModel Material = this.currentMaterialLibrary.GetMaterialByDenomination(aMaterialDescription);

            if (Material != null)
                return Material.Description;
            else
                return "";
        }

        /// <summary>
        /// This overload looks up by description in the current material library and leaves the
        /// family to the material's own GetFamily. An unknown description yields NONSPECIFIE, the
        /// same default as the Material overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Request the modeler to provide the material family from a material description.
        /// </summary>
        /// <param name="aMaterialDescription">
        /// A material description.
        /// </param>
        /// <returns>
        /// The corresponding material family.
        /// </returns>
        public MaterialFamily GetMaterialFamily(string aMaterialDescription)
        {
            MaterialModel material = this.currentMaterialLibrary.GetMaterialByDescription(aMaterialDescription);

            if (material != null)
                return material.GetFamily();
            else
                return MaterialFamily.NONSPECIFIE;
        }
    }
}
