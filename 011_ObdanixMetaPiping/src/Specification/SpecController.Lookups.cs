using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        /// <summary> 
        /// Get a specification bend from the specification 
        /// </summary> 
        /// <param name="aPipeBendName">Name of the specification pipe as string</param> 
        /// <param name="aPipeSchedule">Schedule of the specification pipe as string</param> 
        /// <param name="aMaterialDescription">Material description of the specification pipe as string</param> 
        /// <param name="selection">Use the selection specification</param> 
        /// <returns>SpecificationBend</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationBend GetPipeBendByName(string aPipeBendName, string aPipeSchedule, string aMaterialDescription, bool selection)
        {
            PipeBend lBend = null;
            PipeModel lModel = null;

            // Selection
            if (selection)
            {
                // When the selection is a real specification, the bend comes from the
                // specification itself; only the m_DefaultSpecificationName case builds one from the piping
                // library.
                if (selectionSpecificationName != m_DefaultSpecificationName)
                {
                    return selectionSpecification.GetBendByName(aPipeBendName);
                }

                lBend = selectionPipingLibrary.GetPipeBendByName(aPipeBendName);
                lModel = selectionPipingLibrary.GetPipeModelByNameAndSchedule(aPipeBendName, aPipeSchedule);
                // Both the bend and a pipe of the given name and schedule must exist; if either is
                // missing the result is null rather than a partial bend.
                if (lBend != null && lModel != null)
                {
                    SpecificationBend lSpecBend = new SpecificationBend();
                    // Clone combines bend geometry with the pipe model and material description
                    // into a new object, so the library entries are not handed out for editing.
                    lSpecBend.Clone(lBend, lModel, aMaterialDescription);
                    return (lSpecBend);
                }
                return null;
            }

            // Use Pipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                PipeBend lCurrentBend = currentPipingLibrary.GetPipeBendByName(aPipeBendName);
                PipeModel lCurrentModel = currentPipingLibrary.GetPipeModelByNameAndSchedule(aPipeBendName, aPipeSchedule);
                // Same rule as for the selection branch: both lookups must succeed or null is
                // returned.
                if (lCurrentBend != null && lCurrentModel != null)
                {
                    SpecificationBend lSpecBend = new SpecificationBend();
                    lSpecBend.Clone(lCurrentBend, lCurrentModel, aMaterialDescription);
                    return (lSpecBend);
                }
                return null;
            }

            // Use Specification Units
            return currentSpecification.GetBendByName(aPipeBendName);
        }

        /// <summary> 
        /// Get a material from the selection specification object 
        /// </summary> 
        /// <param name="aPipe">SpecificationPipe</param> 
        /// <param name="selection">use current or selection</param>
        /// <returns>MaterialModel</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MaterialModel GetMaterialWithSpecPipe(SpecificationPipe aPipe, bool selection)
        {
            if (selection)
            {
                // The material is looked up by the pipe's Material description, so renaming a
                // material without updating pipes breaks this lookup.
                return selectionMaterialLibrary.GetMaterialByDescription(aPipe.Material);
            }
            return currentMaterialLibrary.GetMaterialByDescription(aPipe.Material);
        }

        /// <summary> 
        /// Get a material from the out-of-spec beam specification object 
        /// </summary> 
        /// <param name="aBeam">SpecificationBeam</param> 
        /// <returns>MaterialModel</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MaterialModel GetMaterialWithSpecBeam(BeamSpecificationModel aBeam)
        {
            // Beam materials always come from the out-of-spec material library, whatever
            // specification is current or selected.
            return outofspecMaterialLibrary.GetMaterialByDescription(aBeam.MaterialName);
        }

        /// <summary> 
        /// Get a beam section from the out-of-spec beam specification object 
        /// </summary> 
        /// <param name="aBeam">SpecificationBeam</param> 
        /// <returns>BeamSection in MKS</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BeamSection GetMKSSectionWithSpecBeam(BeamSpecificationModel aBeam)
        {
            BeamSection lNativeSection = outofspecBeamSectionLibrary.GetSectionByDescription(aBeam.SectionName);
            if (lNativeSection != null)
            {
                // The library section is deep-cloned before conversion so that converting to MKS
                // does not change the stored section, which stays in userUnits.
                BeamSection lSection = lNativeSection.DeepClone();
                lSection.ConvertToMKS(outofspecBeamSectionLibrary.userUnits);
                return lSection;
            }
            // Reached only when no section matches, so this returns null.
            return lNativeSection;
        }

        /// <summary> 
        /// Get a PipeGroupModel by name 
        /// </summary> 
        /// <param name="aGroupName">The group name to find</param>
        /// <param name="selection">use current or selection</param> 
        /// <returns> PipeGroupModel</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeGroupModel GetPipeGroupByName(string aGroupName, bool selection)
        {
            if (selection)
            {
                return selectionPipingLibrary.GetPipeGroupByName(aGroupName);
            }

            return currentPipingLibrary.GetPipeGroupByName(aGroupName);
        }

        /// <summary> 
        /// Get a PipeGroupModel by dimensions 
        /// </summary> 
        /// <param name="aDiameter">The pipe diameter</param> 
        /// <param name="aThickness">The pipe wall thickness</param> 
        /// <returns> PipeGroupModel</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeGroupModel GetPipeGroupByDimensions(double aDiameter, double aThickness, bool selection)
        {
            if (selection)
            {
                // The model is passed along so the library can match dimensions in the model's
                // context; the selection flag only chooses which piping library is searched.
                return selectionPipingLibrary.GetPipeGroupByDimensions(aDiameter, aThickness, model);
            }

            return currentPipingLibrary.GetPipeGroupByDimensions(aDiameter, aThickness, model);
        }

        /// <summary> 
        /// Get a PipeModel by dimensions 
        /// </summary> 
        /// <param name="aDiameter">The pipe diameter</param> 
        /// <param name="aThickness">The pipe wall thickness</param> 
        /// <returns> PipeModel</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeModel GetPipeModelByDimensions(double aDiameter, double aThickness, double aLinearMass, bool selection)
        {
            if (selection)
            {
                return selectionPipingLibrary.GetPipeModelByDimensions(aDiameter, aThickness, aLinearMass, model);
            }

            return currentPipingLibrary.GetPipeModelByDimensions(aDiameter, aThickness, aLinearMass, model);
        }

        /// <summary> 
        /// Get a specification reducer from the specification 
        /// </summary> 
        /// <param name="aPipeName">Name of the specification pipe as string</param> 
        /// <param name="aPipeSchedule">Schedule of the specification pipe as string</param> 
        /// <param name="aMaterialDescription">Material description of the specification pipe as string</param> 
        /// <returns>SpecificationReducer</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationReducer GetReducerByName(string aPipeName, string aPipeSchedule, string aMaterialDescription, bool selection)
        {
            PipeReducer lPipeReducer = null;
            PipeModel lSourceModel = null;
            List<PipeModel> lSourceModels = null;

            // Selection
            if (selection)
            {
                // The condition is the reverse of the one in GetPipeBendByName but the split is
                // the same: m_DefaultSpecificationName builds from the piping library, anything else asks the
                // specification.
                if (selectionSpecificationName == m_DefaultSpecificationName)
                {
                    lPipeReducer = selectionPipingLibrary.GetReducerByName(aPipeName);
                    lSourceModel = selectionPipingLibrary.GetPipeModelByNameAndSchedule(aPipeName, aPipeSchedule);
                    if (lPipeReducer != null && lSourceModel != null)
                    {
                        lSourceModels = new List<PipeModel>();
                        // One pipe model is looked up per reducer item by its DN;
                        // GetFirstPipeModelByName may yield null, and such nulls are added to the
                        // list as they are.
                        foreach (var newItem in lPipeReducer.Items)
                        {
                            lSourceModels.Add(selectionPipingLibrary.GetFirstPipeModelByName(newItem.DN));
                        }
                        SpecificationReducer lSpecReducer = new SpecificationReducer();
                        lSpecReducer.Clone(lPipeReducer, lSourceModel, lSourceModels, aMaterialDescription);
                        return (lSpecReducer);
                    }
                    return null;
                }
                return selectionSpecification.GetReducerByName(aPipeName);
            }

            // Use currenthPipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                lPipeReducer = currentPipingLibrary.GetReducerByName(aPipeName);
                lSourceModel = currentPipingLibrary.GetPipeModelByNameAndSchedule(aPipeName, aPipeSchedule);
                if (lPipeReducer != null && lSourceModel != null)
                {
                    lSourceModels = new List<PipeModel>();
                    foreach (var newItem in lPipeReducer.Items)
                    {
                        lSourceModels.Add(currentPipingLibrary.GetFirstPipeModelByName(newItem.DN));
                    }
                    SpecificationReducer lSpecReducer = new SpecificationReducer();
                    lSpecReducer.Clone(lPipeReducer, lSourceModel, lSourceModels, aMaterialDescription);
                    return (lSpecReducer);
                }
                return null;
            }

            // Use Specification Units
            return currentSpecification.GetReducerByName(aPipeName);
        }

        /// <summary> 
        /// Get a specification ReducerLength from the current specification 
        /// </summary> 
        /// <param name="aSourcePipeName">Name of the source pipe as string</param> 
        /// <param name="aTargetPipeName">Name of the targetpipe as string</param> 
        /// <returns>double</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerLength(string aSourcePipeName, string aTargetPipeName)
        {
            // Use currentPipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                // Unlike angle and minimums, length is still available from the piping library
                // under m_DefaultSpecificationName.
                return currentPipingLibrary.GetReducerLength(aSourcePipeName, aTargetPipeName);
            }

            // Use Specification Units
            return currentSpecification.GetReducerLength(aSourcePipeName, aTargetPipeName);
        }

        /// <summary> 
        /// Get a specification ReducerAngle from the current specification 
        /// </summary> 
        /// <param name="aSourcePipeName">Name of the source pipe as string</param> 
        /// <param name="aTargetPipeName">Name of the target pipe as string</param> 
        /// <returns>double</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerAngle(string aSourcePipeName, string aTargetPipeName)
        {
            // Use currentPipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                // Outside a real specification reducers carry no angle, so 0 is returned instead
                // of asking currentPipingLibrary.
                return 0f;
            }


            // Use Specification Units
            return currentSpecification.GetReducerAngle(aSourcePipeName, aTargetPipeName);
        }

        /// <summary> 
        /// Get a specification ReducerMinR1R2 from the current specification 
        /// </summary> 
        /// <param name="aSourcePipeName">Name of the source pipe as string</param> 
        /// <param name="aTargetPipeName">Name of the target pipe as string</param> 
        /// <returns>double</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerMinR1R2(string aSourcePipeName, string aTargetPipeName)
        {
            // Use currentPipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                // No R1/R2 minimum exists without a real specification; 0 stands for no constraint
                // here.
                return 0;
            }


            // Use Specification Units
            return currentSpecification.GetReducerMinR1R2(aSourcePipeName, aTargetPipeName);
        }

        /// <summary> 
        /// Get a specification ReducerMinL1L2 from the current specification 
        /// </summary> 
        /// <param name="aSourcePipeName">Name of the source pipe as string</param> 
        /// <param name="aTargetPipeName">Name of the target pipe as string</param> 
        /// <returns>double</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerMinL1L2(string aSourcePipeName, string aTargetPipeName)
        {
            // Use currentPipe units
            if (currentSpecificationName == m_DefaultSpecificationName)
            {
                // No L1/L2 minimum exists without a real specification; 0 stands for no constraint
                // here.
                return 0;
            }


            // Use Specification Units
            return currentSpecification.GetReducerMinL1L2(aSourcePipeName, aTargetPipeName);
        }

        /// <summary> 
        /// Replaces material description in all Pipe Specifications 
        /// </summary> 
        /// <param name="aOldDescription">The old description</param> 
        /// <param name="aNewDescription">The new description</param> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceMaterialDescriptionInAllPipeSpecifications(string aOldDescription, string aNewDescription)
        {
            // Only the out-of-spec specification's pipes are renamed, despite the method name; the
            // comparison is exact and case-sensitive.
            foreach (SpecificationPipe item in this.outofspecSpecification.Pipes)
            {
                if (item.Material == aOldDescription)
                {
                    item.Material = aNewDescription;
                }
            }
        }

        /// <summary> 
        /// Get a GetTeeByPipeNames from the current specification 
        /// </summary> 
        /// <param name="aRunPipeName">Name of the run pipe as string</param> 
        /// <param name="aBranchPipeName">Name of the branch pipe as string</param> 
        /// <returns>SpecificationTeeItem</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationTeeItem GetTeeByPipeNames(string aRunPipeName, string aBranchPipeName)
        {
            // Use Specification Units
            if (currentSpecificationName != m_DefaultSpecificationName)
            {
                return currentSpecification.GetTeeByPipeNames(aRunPipeName, aBranchPipeName);
            }

            // Tees by pipe names exist only in a real specification; under m_DefaultSpecificationName callers get
            // null and can use WeldingTeeExists instead.
            return null;
        }

        /// <summary> 
        /// Get a WeldingTeeExists from the current specification 
        /// </summary> 
        /// <param name="aCollectorName">Name of the collector as string</param> 
        /// <param name="aBranchName">Name of the branch as string</param> 
        /// <returns>bool</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WeldingTeeExists(string aCollectorName, string aBranchName, out double aCollectorLength, out double aBranchLength, out double aMass)
        {
            // Use currentPipe units
            return currentPipingLibrary.WeldingTeeExists(aCollectorName, aBranchName, out aCollectorLength, out aBranchLength, out aMass);
        }

        /// <summary> 
        /// Get a GetPipeFlangeByName from the current specification 
        /// </summary> 
        /// <param name="aPipeName">Name of the pipe as string</param> 
        /// <param name="selection">use the selection specification</param> 
        /// <returns>SpecificationFlange</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationFlange GetFlangeByPipeName(string aPipeName, bool selection)
        {
            // Use selectionPipe units
            if (selection)
            {
                // With selection set the flange is taken from selectionSpecification without
                // checking selectionSpecificationName, unlike the bend and reducer lookups.
                return selectionSpecification.GetFlangeByName(aPipeName);
            }

            // Use Specification Units
            if (currentSpecificationName != m_DefaultSpecificationName)
            {
                return currentSpecification.GetFlangeByName(aPipeName);
            }

            // Flanges exist only in a real specification, so null is returned under m_DefaultSpecificationName.
            return null;
        }

        /// <summary> 
        /// Checks if a SpecificationPipe is used by the current model 
        /// </summary> 
        /// <param name="aSpecificationPipe">The specification pipe to check</param> 
        /// <returns>is the SpecificationPipe used</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSpecificationPipeUsed(SpecificationPipe aSpecificationPipe)
        {
            foreach (Element item in model.Elements)
            {
                if (item is Piping)
                {
                    Piping lPiping = (Piping)item;
                    // Matching is by reference: the pipe resolved for each piping must be the same
                    // object as aSpecificationPipe, not just an equal one.
                    if (outofspecSpecification.GetPipeByPiping(model, lPiping) == aSpecificationPipe)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> 
        /// Checks if a BeamSpecificationModel is used by the current model 
        /// </summary> 
        /// <param name="aSpecificationBeam">The specification beam to check</param> 
        /// <returns>is the BeamSpecificationModel used</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSpecificationBeamSectionUsed(BeamSpecificationModel aSpecificationBeam)
        {
            foreach (Element item in model.Elements)
            {
                if (item is Beam)
                {
                    Beam lBeam = (Beam)item;
                    // A beam counts as using the entry only when both section and material
                    // descriptions match, compared case-sensitively.
                    if ((lBeam.Section.Description == aSpecificationBeam.SectionName) && (lBeam.Material.Description == aSpecificationBeam.MaterialName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> 
        /// Checks if a Soil  is used by the current model 
        /// </summary> 
        /// <param name="aSoil">The soil  to check</param> 
        /// <returns>is the Soil used</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSoilUsed(Soil aSoil)
        {
            foreach (Element item in model.Elements)
            {
                if (item is Piping)
                {
                    Piping lPiping = (Piping)item;
                    // Soils are compared by reference; an equal but separate Soil object is not
                    // counted as used.
                    if (lPiping.Soil == aSoil)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> 
        /// Initilize the specification library state 
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeSpecificationLibraries()
        {
            // Clearing first makes this safe to call again when the model's specification list
            // changes; entries are rebuilt in the order of model.Specifications.
            m_SpecificationLibrary.Clear();
            foreach (string lLibraryName in model.Specifications)
            {
                SpecificationLibraryModel lSpecification = LoadSpecificationLibraryByName(lLibraryName);
                if (lSpecification != null)
                {
                    MaterialLibraryModel lMaterialLibrary = LoadMaterialLibraryByName(lSpecification.MaterialLibrary);
                    PipingLibraryModel lPipingLibrary = LoadPipingLibrary(lSpecification.PipeLibrary);
                    // A specification whose material or piping library fails to load is skipped
                    // entirely, so model.Specifications and m_SpecificationLibrary need not line up index
                    // for index.
                    if (lMaterialLibrary != null && lPipingLibrary != null)
                    {
                        SpecificationLibraries lSpecificationLibraries = new SpecificationLibraries(lLibraryName, lSpecification, lPipingLibrary, lMaterialLibrary);
                        this.m_SpecificationLibrary.Add(lSpecificationLibraries);
                    }
                }
            }
            // The m_DefaultSpecificationName entry is added after the loop so it is always last;
            // GetSpecificationOfElement and GetSpecificationOfSection rely on that position.
            SpecificationLibraries lOutOfSpecLibraries = new SpecificationLibraries(m_DefaultSpecificationName, outofspecSpecification, outofspecPipingLibrary, outofspecMaterialLibrary);
            m_SpecificationLibrary.Add(lOutOfSpecLibraries);
        }

        /// <summary> 
        /// Get the name of the specification as a string from the input beamlike or piping  
        /// </summary> 
        /// <param name="aElement">The element </param> 
        /// <param name="aOptions">The spec options</param>
        /// <param name="aExtremity">The extremity is 0 or 1</param>
        /// <returns>string</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSpecificationOfElement(Element aElement, SpecOptions aOptions = null, int aExtremity = 0)
        { 
            // m_SpecificationLibrary always ends with the entry named m_DefaultSpecificationName, added last by
            // InitializeSpecificationLibraries, so a count of one means no model specification
            // loaded and only that entry can match.
            if (m_SpecificationLibrary.Count == 1)
            {
                return m_DefaultSpecificationName;
            }

            SplitSpecificationItemId(aElement.Material.Name, out int lSpecificationIndex, out int lItemIndex);
            // The last index is the m_DefaultSpecificationName entry, so an index at or past Count - 1 is treated
            // the same as not found (-1) and falls back to m_DefaultSpecificationName.
            if (lSpecificationIndex == -1 || lSpecificationIndex >= m_SpecificationLibrary.Count - 1)
            {
                return m_DefaultSpecificationName;
            }

            SpecificationLibraries lSpecificationLibraries = m_SpecificationLibrary[lSpecificationIndex];
            // Finding a library by material name is not enough: the element must also satisfy the
            // specification's rules, checked against that entry's own piping and material
            // libraries, or the result falls back to m_DefaultSpecificationName.
            if (lSpecificationLibraries.specification.IsRespectedBy(aElement, model, lSpecificationLibraries.pipingLibrary, lSpecificationLibraries.materialLibrary, aOptions, aExtremity))
            {
                return lSpecificationLibraries.specificationName;
            }
            return m_DefaultSpecificationName;
        }

        /// <summary> 
        /// Get the name of the specification as a string from the input beamlike or piping  
        /// </summary> 
        /// <param name="aElement">The beam like or piping</param> 
        /// <param name="aExtremity">0 beginning of the beam/end of the pipe. 1 end of the beam/beginning of the pipe</param>
        /// <returns>string</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSpecificationOfSection(Element aElement, int aExtremity = 0)
        {
            Reducer lReducer = aElement as Reducer;

            PipeSection lPipeSection;
            // Only a Reducer has a second section; for any other element the extremity is ignored
            // and the single section is used.
            if (aExtremity != 0 && lReducer != null)
            {
                lPipeSection = lReducer.Section2;
            }
            else
            {
                // The cast throws for any element that is neither a Reducer at a nonzero extremity
                // nor a Piping, so callers must pass piping elements only.
                lPipeSection = ((Piping)aElement).Section;
            }
            SplitSpecificationItemId(((Section)lPipeSection).Name, out int lSpecificationIndex, out int lItemIndex);

            // Same bounds rule as GetSpecificationOfElement: -1 or the trailing m_DefaultSpecificationName entry
            // both yield m_DefaultSpecificationName, but here no IsRespectedBy check follows, so a matching
            // section name alone decides the specification.
            if (lSpecificationIndex == -1 || lSpecificationIndex >= m_SpecificationLibrary.Count - 1)
            {
                return m_DefaultSpecificationName;
            }
            return m_SpecificationLibrary[lSpecificationIndex].specificationName;
        }

    }
}
