/*
 * Checks whether a model's materials, pipe sections and piping elements agree with the loaded
 * specifications, and copies the model's non-specification materials and sections into the
 * out-of-spec libraries. Names that pass IsSpecificationItemId are split into a slot index and an
 * item index into m_SpecificationLibrary. Other names are looked up directly in the out-of-spec
 * material library and specification. The out-of-spec check and the section import both give
 * empty-named pipe sections numeric names before the lookup, so they change the sections they
 * inspect. Each import method is gated by a MethodDispatcher.DeleteEvent call and ends by saving
 * the library it filled; the material import saves only when something changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;
using Obdanix.Lists;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        /// <summary>
        /// Returns false at the first material, section or piping element that fails and true
        /// otherwise; names that are not specification item ids are ignored throughout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSpecificationCompatible(Model aModel)
        {
            int lSpecificationIndex, lItemIndex;

            // With a single slot there are no spec slots to check against (the loops below reject
            // any index of Count - 1 or more), so every model passes.
            if (m_SpecificationLibrary.Count == 1) {
                return true;
            }

            // Each spec-named material is checked against the material at its item index in its
            // slot's material library. A slot index of Count - 1 or more fails; for example, 3
            // fails when Count is 4.
            foreach (Material lMaterial in aModel.Materials) {
                if (lMaterial == null) {
                    continue;
                }
                if (!IsSpecificationItemId(lMaterial.Name)) {
                    continue;
                }
                SplitSpecificationItemId(lMaterial.Name, out lSpecificationIndex, out lItemIndex);
                if (lSpecificationIndex >= m_SpecificationLibrary.Count - 1) {
                    return false;
                }
                // An item index past the end of the slot's material list fails here, before the
                // list is indexed.
                if (lItemIndex >= m_SpecificationLibrary[lSpecificationIndex].materialLibrary.Materials.Count) {
                    return false;
                }
                if (!m_SpecificationLibrary[lSpecificationIndex].materialLibrary.Materials[lItemIndex].IsMaterialRespectedBy(lMaterial, aModel)) {
                    return false;
                }
            }

            // Pipe sections are checked the same way, but against the slot's specification pipe
            // list, with the slot's piping and material libraries passed along.
            foreach (Section section in aModel.Sections) {
                PipeSection lPipeSection = section as PipeSection;
                if (lPipeSection == null) {
                    continue;
                }
                if (!IsSpecificationItemId(lPipeSection.Name)) {
                    continue;
                }
                SplitSpecificationItemId(lPipeSection.Name, out lSpecificationIndex, out lItemIndex);
                if (lSpecificationIndex >= m_SpecificationLibrary.Count - 1) {
                    return false;
                }
                if (lItemIndex >= m_SpecificationLibrary[lSpecificationIndex].specification.Pipes.Count) {
                    return false;
                }
                if (!m_SpecificationLibrary[lSpecificationIndex].specification.Pipes[lItemIndex].IsSectionRespectedBy(lPipeSection, aModel, m_SpecificationLibrary[lSpecificationIndex].pipingLibrary, m_SpecificationLibrary[lSpecificationIndex].materialLibrary)) {
                    return false;
                }
            }

            foreach (Element element in aModel.Elements) {
                Piping lPipingSpec = element as Piping;
                if (lPipingSpec == null) {
                    continue;
                }
                Reducer lReducer = lPipingSpec as Reducer;
                // For a reducer the section name comes from Section2, so that end of the reducer
                // decides the slot and pipe entry.
                PipeSection lOriginalSection = lReducer != null ? lReducer.Section2 : lPipingSpec.Section;
                bool lMaterialInSpec = IsSpecificationItemId(lPipingSpec.Material.Name);
                bool lSectionInSpec = IsSpecificationItemId(lOriginalSection.Name);
                if (!lMaterialInSpec && !lSectionInSpec) {
                    continue;
                }
                // A spec material paired with a non-spec section, or the reverse, fails at once.
                if (lMaterialInSpec != lSectionInSpec) {
                    return false;
                }
                int lMaterialSpecIndex, lMaterialItemIndex, lSectionSpecIndex, lSectionItemIndex;
                SplitSpecificationItemId(lPipingSpec.Material.Name, out lMaterialSpecIndex, out lMaterialItemIndex);
                SplitSpecificationItemId(lOriginalSection.Name, out lSectionSpecIndex, out lSectionItemIndex);
                // Both names must point at the same specification slot, and the pipe entry picked
                // by the section's second index must name this element's material. The material and
                // section loops above check their indices against m_SpecificationLibrary; this path does not.
                if ((lSectionSpecIndex != lMaterialSpecIndex) || (m_SpecificationLibrary[lMaterialSpecIndex].specification.Pipes[lSectionItemIndex].Material != lPipingSpec.Material.Description)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the model's non-specification materials and pipe sections against the out-of-spec
        /// material library and specification, returning false at the first miss or mismatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOutOfSpecificationCompatible(Model aModel)
        {
            int i;

            foreach (Material lMaterial in aModel.Materials) {
                if (IsSpecificationItemId(lMaterial.Name)) {
                    continue;
                }
                // The material's name is used as the denomination key; a name with no entry fails
                // the whole check.
                MaterialModel lOutofSpecMaterial = outofspecMaterialLibrary.GetMaterialByDenomination(lMaterial.Name);
                if (lOutofSpecMaterial == null) {
                    return false;
                }
                if (!lOutofSpecMaterial.IsMaterialRespectedBy(lMaterial, aModel)) {
                    return false;
                }
            }

            int lCandidateSectionId;
            // The first pass sets i to the largest numeric section name below m_SpecificationItemIdBase.
            // The second pass then names unnamed sections from i + 1 upward. Example: names "3",
            // "7" and "" with m_SpecificationItemIdBase at 10 give the unnamed section "8".
            i = 0;
            foreach (Section section in aModel.Sections) {
                PipeSection lPipeSection = section as PipeSection;
                if (lPipeSection == null) {
                    continue;
                }
                if (!int.TryParse(lPipeSection.Name, out lCandidateSectionId)) {
                    continue;
                }
                // Names at or above m_SpecificationItemIdBase are skipped, so they never move the
                // numbering base.
                if ((lCandidateSectionId >= m_SpecificationItemIdBase) || (lCandidateSectionId <= i)) {
                    continue;
                }
                i = lCandidateSectionId;
            }

            foreach (Section section in aModel.Sections) {
                PipeSection artificalSection = section as PipeSection;
                if (artificalSection == null) {
                    continue;
                }
                // Empty names are replaced on the model's own sections. Sections reached before a
                // false return keep their new numeric names after the call.
                if (artificalSection.Name == "") {
                    i++;
                    artificalSection.Name = i.ToString();
                }
                if (IsSpecificationItemId(artificalSection.Name)) {
                    continue;
                }
                // The name is used as the pipe ID in the out-of-spec specification; an unknown ID
                // fails.
                SpecificationPipe lSpecPipe = outofspecSpecification.GetPipeByID(artificalSection.Name);
                if (lSpecPipe == null) {
                    return false;
                }
                if (!lSpecPipe.IsSectionRespectedBy(artificalSection, aModel, outofspecPipingLibrary, outofspecMaterialLibrary)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds each non-specification material in aMaterialList to the out-of-spec material
        /// library when no entry has its name, then saves the library if anything was marked
        /// modified.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddModelMaterialsToMaterialLibrary (List<Material> aMaterialList, UNITSYSTEM aUnitSystem) {
            if (MethodDispatcher.DeleteEvent(272)) {
                bool lLibraryIsModified = false;

                // A different unit system is pushed to all four out-of-spec libraries and counts
                // as a change, so the save runs even when the list is empty.
                if (outofspecMaterialLibrary.Units != aUnitSystem) {
                    outofspecMaterialLibrary.Units = aUnitSystem;
                    outofspecPipingLibrary.Units = aUnitSystem;
                    outofspecSpecification.Units = aUnitSystem;
                    outofspecBeamSectionLibrary.userUnits = aUnitSystem;
                    lLibraryIsModified = true;
                }

                foreach (Material lMaterial in aMaterialList) {
                    if (IsSpecificationItemId(lMaterial.Name)) {
                        continue;
                    }
                    MaterialModel lMatModel = outofspecMaterialLibrary.GetMaterialByDenomination(lMaterial.Name);
                    if (lMatModel == null) {
                        // For PIPELINE and BUNDLE materials, an existing non-regular entry is
                        // enough. The material is then skipped without setting a description or
                        // marking the library modified.
                        if ((lMaterial.Type == MaterialType.PIPELINE)
                            || (lMaterial.Type == MaterialType.BUNDLE)) {
                            lMatModel = outofspecMaterialLibrary.GetNonRegularMaterial(lMaterial);
                            if (lMatModel != null) {
                                continue;
                            }
                        }
                        // Otherwise a new entry is appended and filled from model and the
                        // material.
                        lMatModel = outofspecMaterialLibrary.AddMaterial();
                        lMatModel.Clone(model, lMaterial);
                    }

                    if (String.IsNullOrEmpty(lMatModel.Description))
                        lMatModel.Description = lMatModel.Denomination;

                    // The flag is set for every material that reaches this point, including ones
                    // already in the library, so any such material triggers a save.
                    lLibraryIsModified = true;
                }
                if (lLibraryIsModified)
                    SaveOutOfSpecMaterialLibrary();
            }
        }

        /// <summary>
        /// Copies the non-specification pipe sections in the list into the out-of-spec piping
        /// library after naming the empty-named ones, and saves the library at the end of every run
        /// past the guard.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddModelSectionsToPipingLibrary (List<Section> sections)
        {
            if (MethodDispatcher.DeleteEvent(276)) {
                return;
            }
            // Same numbering as in IsOutOfSpecificationCompatible: empty names continue upward
            // from the largest numeric name below m_SpecificationItemIdBase.
            int newSpecificationSectionMax = 0;
            foreach (Section section in sections) {
                int lId;
                PipeSection lPipeSection = section as PipeSection;
                if (lPipeSection == null) {
                    continue;
                }
                bool lCanConvert = int.TryParse(lPipeSection.Name, out lId);
                if ((!lCanConvert) || (lId >= m_SpecificationItemIdBase) || lId <= newSpecificationSectionMax) {
                    continue;
                }
                newSpecificationSectionMax = lId;
            }

            foreach (Section section in sections) {
                PipeSection lPipeSection = section as PipeSection;
                if (lPipeSection == null) {
                    continue;
                }
                // As in IsOutOfSpecificationCompatible, the new name is written onto the caller's
                // section object.
                if (lPipeSection.Name == "") {
                    newSpecificationSectionMax++;
                    lPipeSection.Name = newSpecificationSectionMax.ToString();
                }

                if (IsSpecificationItemId(lPipeSection.Name)) {
                    continue;
                }
                // The group lookup receives the section's raw Diameter and Thickness together with
                // model, while the values further down are first converted with model.Units.
                PipeGroupModel lPipeGroup = outofspecPipingLibrary.GetPipeGroupByDimensions(lPipeSection.Diameter, lPipeSection.Thickness, model);
                if (lPipeGroup == null) {
                    // With no matching group, a group is fetched or created under a name built
                    // from the converted diameter and 4, then cloned from the section. No pipe
                    // entry is added on this path.
                    var lPipeGroupName = PipeGroupModel.BuildDenomination(model.Units.ConvertFromMKS(UNIT.Length, lPipeSection.Diameter), 4);
                    var lSpecPipeGroup = outofspecPipingLibrary.GetPipeGroupByName(lPipeGroupName);
                    if (lSpecPipeGroup == null) {
                        lSpecPipeGroup = outofspecPipingLibrary.AddPipeGroup(lPipeGroupName);
                    }
                    lSpecPipeGroup.Clone(model, lPipeSection);
                    continue;
                }

                double lDiamter = model.Units.ConvertFromMKS(UNIT.Length, lPipeSection.Diameter);
                double lThickness = model.Units.ConvertFromMKS(UNIT.Length, lPipeSection.Thickness);
                double lMass = model.Units.ConvertFromMKS(UNIT.LinearMass, lPipeSection.LinearMass);

                String lSectionGroupNameForOutofSpecification = PipeGroupModel.BuildDenomination(lDiamter, 4);
                // A converted thickness of 12.7 gives the denomination "Thickness 12.700".
                String lDenomination = String.Format("Thickness {0:0.000}", lThickness);

                // A pipe is added only when the group has none with the same converted diameter,
                // thickness and linear mass, so repeated imports of one section add it once.
                PipeModel lExistingPipeSection1 = lPipeGroup.GetPipeModelByDimensions(lDiamter, lThickness, lMass);
                if (lExistingPipeSection1 == null) {
                    lPipeGroup.AddPipe(lDenomination, lSectionGroupNameForOutofSpecification, lDiamter, lThickness, lMass);
                }
            }
            SaveOutOfSpecPipingLibrary();
        }
    }
}
