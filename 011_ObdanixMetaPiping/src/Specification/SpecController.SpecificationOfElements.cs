/*
 * Resolves which specification a tee or an end-condition piping follows, finds the libraries
 * stored for a specification name, fills the shared selection fields, manages the specification
 * file in the current working directory and opens selection dialogs for components, supports and
 * spectra. Resolution starts from the name GetSpecificationOfElement returns, then checks it
 * against the specification and piping libraries found under that name in m_SpecificationLibrary.
 * Any failed check gives m_DefaultSpecificationName. The name lookups scan m_SpecificationLibrary
 * in order and return the first entry whose name matches, or null when none does.
 */
using Obdanix;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Newtonsoft.Json;
using System;
using System.IO;


namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// This class is used to controll the accessing of the specification libraries for a singleton instance of meta-piping
    /// </summary>
    public partial class SpecController
    {
        /// <summary>
        /// This function can be used to return the specification of a tee
        /// </summary>
        /// <param name="aTee"></param>
        /// <returns></returns>
        public string GetSpecificationOfTee(Obdanix.MetaPiping.Core.Tee aTee)
        {
            // The result stays m_DefaultSpecificationName unless every check below passes; each early return falls
            // back to it rather than to a partial match.
            string teeSpecification = m_DefaultSpecificationName;

            // With only one entry in m_SpecificationLibrary no specification is resolved, so every tee
            // reports m_DefaultSpecificationName.
            if (m_SpecificationLibrary.Count == 1)
                return teeSpecification;

            // Run1 gives the candidate name; if Run1 itself resolves to the default, Run2 and
            // Branch are never checked.
            string prefSpec = GetSpecificationOfElement(aTee.Run1, null);
            if (prefSpec == m_DefaultSpecificationName)
                return teeSpecification;

            // Run2 and Branch must resolve to exactly the same name as Run1, so a tee joining two
            // specifications, for example Run1 in one and Branch in another, falls back to the
            // default.
            if (prefSpec != GetSpecificationOfElement(aTee.Run2, null))
                return teeSpecification;

            if (prefSpec != GetSpecificationOfElement(aTee.Branch, null))
                return teeSpecification;

            // Both libraries are looked up under the same name and both are required: the pipe
            // groups come from the piping library and the tee item from the specification.
            SpecificationLibraryModel specification = GetSpecificationLibraryOfSpec(prefSpec);
            PipingLibraryModel pipingLibrary = GetPipingLibraryOfSpec(prefSpec);
            if (specification == null || pipingLibrary == null)
                return teeSpecification;

            // Pipe groups are matched on each section's diameter and thickness using the model
            // field; only Run1 and Branch sections are looked up, Run2's section is not.
            PipeGroupModel run1PipeGroup = pipingLibrary.GetPipeGroupByDimensions(aTee.Run1.Section.Diameter, aTee.Run1.Section.Thickness, model);
            PipeGroupModel brPipeGroup = pipingLibrary.GetPipeGroupByDimensions(aTee.Branch.Section.Diameter, aTee.Branch.Section.Thickness, model);
            if (run1PipeGroup == null || brPipeGroup == null)
                return teeSpecification;

            // The tee is looked up by run and branch DN, so a DN pair absent from the
            // specification leaves the result at m_DefaultSpecificationName.
            SpecificationTeeItem teeResult = specification.GetTeeByPipeNames(run1PipeGroup.DN, brPipeGroup.DN);
            // A matching DN pair is not enough; the found tee item must also be respected by this
            // tee, checked against the model field and the same piping library.
            if (teeResult != null && teeResult.IsRespectedBy(aTee, model, pipingLibrary, null))
                teeSpecification = prefSpec;

            return teeSpecification;
        }

		/// <summary>
		/// This function can be used to return the specification of an end condition piping object
		/// </summary>
		/// <param name="aPiping"></param>
		/// <param name="aNode"></param>
		/// <param name="aModel"></param>
		/// <returns></returns>
		public string GetSpecificationOfEndCondition(Obdanix.MetaPiping.Core.Piping aPiping, Obdanix.MetaPiping.Core.Node aNode, Obdanix.MetaPiping.Core.Model aModel)
        {
			// Uses the same fallback rule as GetSpecificationOfTee, but for a single piping
			// element.
			string endConditionSpecification = m_DefaultSpecificationName;

			// A single entry in m_SpecificationLibrary means no specification is resolved here either.
			if (m_SpecificationLibrary.Count == 1)
				return endConditionSpecification;

			// The piping's own specification is the only candidate; unlike the tee case there is
			// nothing to compare it with.
			string prefSpec = GetSpecificationOfElement(aPiping, null);
			if (prefSpec == m_DefaultSpecificationName)
				return endConditionSpecification;

			SpecificationLibraryModel specification = GetSpecificationLibraryOfSpec(prefSpec);
			PipingLibraryModel pipingLibrary = GetPipingLibraryOfSpec(prefSpec);
			if (specification == null || pipingLibrary == null)
				return endConditionSpecification;

			// The caller's node and model are handed to the specification, whereas the tee check
			// uses the model field.
			bool isRespected = specification.IsEndConditionRespectedBy(aPiping, aNode, aModel, pipingLibrary);
			if (isRespected)
				endConditionSpecification = prefSpec;

			return endConditionSpecification;
		}

		/// <summary>
		/// This function can be used to return the specification libraries of the given specification
		/// </summary>
		/// <param name="aSpecificationName"></param>
		/// <returns></returns>
		public SpecificationLibraries GetSpecificationLibraries(string aSpecificationName)
        {
            // Matching uses string ==, which is ordinal and case-sensitive; with duplicate names
            // the first entry wins.
            foreach (SpecificationLibraries specLibraries in m_SpecificationLibrary)
            {
	            if ((aSpecificationName == specLibraries.specificationName))
                {
					return specLibraries;
                }
			}
			return null;
        }

        /// <summary>
        /// This function can be used to return the specification library of a material library
        /// </summary>
        /// <param name="aSpecificationName"></param>
        /// <returns></returns>
        public SpecificationLibraryModel GetSpecificationLibraryOfSpec(string aSpecificationName)
        {
            // Same matching rule as GetSpecificationLibraries, returning only the specification
            // part of the matched entry.
            foreach (SpecificationLibraries specLibraries in m_SpecificationLibrary)
            {
	            if ((aSpecificationName == specLibraries.specificationName))
                {
                    return specLibraries.specification;
                }
			}
			return null;
        }

        /// <summary>
        /// This function can be used to return the material library of a noe material library
        /// </summary>
        /// <param name="aSpecificationName"></param>
        /// <returns></returns>
        public Obdanix.MetaPiping.Core.MaterialLibraryModel GetMaterialLibraryOfSpec(string aSpecificationName)
        {
            // Same matching rule, returning the material library of the matched entry.
            foreach (SpecificationLibraries specLibraries in m_SpecificationLibrary)
            {
	            if ((aSpecificationName == specLibraries.specificationName))
                {
                    return specLibraries.materialLibrary;
                }
			}
			return null;
        }

        /// <summary>
        /// This function can be used to return the prefered piping library of the sepcification
        /// </summary>
        /// <param name="aSpecificationName"></param>
        /// <returns></returns>
        public Obdanix.MetaPiping.Core.PipingLibraryModel GetPipingLibraryOfSpec(string aSpecificationName)
        {
            // Same matching rule, returning the piping library of the matched entry.
            foreach (SpecificationLibraries specLibraries in m_SpecificationLibrary)
            {
	            if ((aSpecificationName == specLibraries.specificationName))
                {
                    return specLibraries.pipingLibrary;
                }
			}
			return null;
        }

        /// <summary>
        /// The name is resolved once and all four selection fields are set from it. If no entry
        /// carries that name, the three library fields become null while the name is still stored.
        /// </summary>
        public string InitializeSelectionSpecificationOfElement(Obdanix.MetaPiping.Core.Element aElement, Obdanix.MetaPiping.Core.SpecOptions aOptions = null, int aExtremity = 0)
        {
            selectionSpecificationName = GetSpecificationOfElement(aElement, aOptions, aExtremity);
            selectionSpecification = GetSpecificationLibraryOfSpec(selectionSpecificationName);
            selectionPipingLibrary = GetPipingLibraryOfSpec(selectionSpecificationName);
            selectionMaterialLibrary = GetMaterialLibraryOfSpec(selectionSpecificationName);

            return selectionSpecificationName;
        }

        /// <summary>
        /// Same as InitializeSelectionSpecificationOfElement, except that the name comes from
        /// GetSpecificationOfSection.
        /// </summary>
        public string InitializeSelectionSpecificationOfSection(Obdanix.MetaPiping.Core.Element aElement, int aExtremity = 0)
        {
            selectionSpecificationName = GetSpecificationOfSection(aElement, aExtremity);
            selectionSpecification = GetSpecificationLibraryOfSpec(selectionSpecificationName);
            selectionPipingLibrary = GetPipingLibraryOfSpec(selectionSpecificationName);
            selectionMaterialLibrary = GetMaterialLibraryOfSpec(selectionSpecificationName);

            return selectionSpecificationName;
        }

        /// <summary>
        /// Every element is resolved again through GetSpecificationOfElement until one matches, so
        /// the cost grows with the element count. A model with no elements gives false.
        /// </summary>
        public bool IsSpecificationNameUsed(string aSpecificationName)
        {
            foreach (Obdanix.MetaPiping.Core.Element element in model.Elements)
            {
	            if (aSpecificationName == GetSpecificationOfElement(element, null))
                    return true;
			}
			return false;
        }
  
        public void CopySpecificationToCurrentStudy(string aSpecificationName)
        {
            string source,
                   destination;

            // Both paths use the specification name plus the same resource suffix: the source sits
            // in the libraries directory and the destination in the current working directory.
            source = Path.Combine(GetSpecificationLibrariesDirectory(), aSpecificationName + Properties.Resources.FileJustAppendixSpecification);
            destination = Path.Combine(currentWorkingDirectory, aSpecificationName + Properties.Resources.FileJustAppendixSpecification);

            // The old copy is deleted first because File.Copy without the overwrite flag throws
            // when the destination exists. If the source is missing, the study is left with no
            // copy at all.
            if (File.Exists(destination))
                File.Delete(destination);

            if (File.Exists(source))
                File.Copy(source, destination);
        }

        /// <summary>
        /// Only the copy in the working directory is touched; the file in the libraries directory
        /// stays.
        /// </summary>
        public void RemoveSpecificationFromCurrentStudy(string aSpecificationName)
        {
            string  destination = Path.Combine(currentWorkingDirectory, aSpecificationName + Properties.Resources.FileJustAppendixSpecification);
            if (File.Exists(destination))
                File.Delete(destination);
        }
        
        public void ReloadSpecificationFromSettings(string aSpecificationName)
        {
            // The file is copied into the study first, then the preference entry is replaced and
            // written to disk, so the saved preferences point at the libraries directory.
            CopySpecificationToCurrentStudy(aSpecificationName);
            m_Preferences.Replace(aSpecificationName, DatabaseType.Specification, GetSpecificationLibrariesDirectory());
            m_Preferences.SaveToFile();
		}

		/// <summary>
		/// The dialog result is cast directly: a null result passes through, while an object of
		/// another type would throw InvalidCastException. The unit system is read from the dialog
		/// after it closes, whatever was chosen.
		/// </summary>
		public Obdanix.MetaPiping.Core.ValveTypeItem SelectComponentValve(string aPipingLibrary, string aPipeDN, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            SelectDatabaseWindow dlg = new SelectDatabaseWindow(m_Application, Obdanix.MetaPiping.Core.ComponentType.Valve, aPipingLibrary, aPipeDN);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleValveSelection);
            var valveToSelect = (Obdanix.MetaPiping.Core.ValveTypeItem) dlg.ShowModal();
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return valveToSelect;
        }

        /// <summary>
        /// Same dialog pattern as SelectComponentValve, with the flange component type and title.
        /// </summary>
        public Obdanix.MetaPiping.Core.FlangeTypeItem SelectComponentFlange(string aPipingLibrary, string aPipeDN, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            SelectDatabaseWindow dlg = new SelectDatabaseWindow(m_Application, Obdanix.MetaPiping.Core.ComponentType.Flange, aPipingLibrary, aPipeDN);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleFlangeSelection);
            var flangeToSelect = (Obdanix.MetaPiping.Core.FlangeTypeItem) dlg.ShowModal();
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return flangeToSelect;
        }

        /// <summary>
        /// Same dialog pattern, with the bellow component type and title.
        /// </summary>
        public Obdanix.MetaPiping.Core.BellowTypeItem SelectComponentBellow(string aPipingLibrary, string aPipeDN, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            SelectDatabaseWindow dlg = new SelectDatabaseWindow(m_Application, Obdanix.MetaPiping.Core.ComponentType.Bellow, aPipingLibrary, aPipeDN);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleBellowSelection);
            var bellowToSelect = (Obdanix.MetaPiping.Core.BellowTypeItem) dlg.ShowModal();
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return bellowToSelect;
        }

        /// <summary>
        /// Same dialog pattern, with the socket component type and title.
        /// </summary>
        public Obdanix.MetaPiping.Core.SocketTypeItem SelectComponentSocket(string aPipingLibrary, string aPipeDN, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            SelectDatabaseWindow dlg = new SelectDatabaseWindow(m_Application, Obdanix.MetaPiping.Core.ComponentType.Socket, aPipingLibrary, aPipeDN);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleSocketSelection);
            var socketToSelect = (Obdanix.MetaPiping.Core.SocketTypeItem) dlg.ShowModal();
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return socketToSelect;
        }

        public Obdanix.MetaPiping.Core.SupportBaseModel SelectDatabaseSupport(Obdanix.MetaPiping.Core.SupportType aSupportType, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            // The support dialog is filtered by support type rather than by piping library and DN.
            SelectSupportWindow dlg = new SelectSupportWindow(m_Application, aSupportType);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleSupportSelection);
            var supportToSelect = (Obdanix.MetaPiping.Core.SupportBaseModel) dlg.ShowModal();
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return supportToSelect;
        }

        public Obdanix.MetaPiping.Core.SpectrumDamping SelectDatabaseSpectrum(out double aDx, out double aDy, out double aDz, out Obdanix.MetaPiping.Core.UNITSYSTEM aLibraryUnits)
        {
            SelectSpectraWindow dlg = new SelectSpectraWindow(m_Application);
            dlg.Title = m_Application.GetTranslated(Properties.Resources.TitleSpectrumSelection);
            // This dialog returns the damping directly and fills the three direction values
            // through out parameters, so no cast is needed.
            var spectrumToSelect = dlg.ShowModal(out aDx,out aDy,out aDz);
            aLibraryUnits = dlg.GetLibraryUnitSystem();
            return spectrumToSelect;
        }

        public void SetCommandController(CommandController aCommandController)
        {
            // A null controller is accepted, and SpecificationChanged then does nothing.
            commandController = aCommandController;
        }

        public void SpecificationChanged()
        {
            // Without a controller a change is not signalled anywhere, so SetCommandController
            // must run first for the save button to appear.
            if(commandController != null)
            {
                commandController.ShowNeedToSaveButton();

            }
        }
    }
}
