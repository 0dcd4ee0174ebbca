/*
 * Opens a study by clearing the controller's per-study state and then loading, creating or merging
 * four study-local library files in the working directory: beam sections, specification, piping
 * and materials. Where the study names a specification, the global specification and the piping
 * and material libraries it references are merged into existing local files, or copied in when no
 * local file exists. Each local file is then saved again. CheckLocalSpecifications then records,
 * in the specification preferences, whether each other specification file found in the study is
 * used from the study or from the global library. The Save and Reload methods reuse the same fixed
 * file paths, so they rely on SetCurrentStudy having set currentWorkingDirectory and the
 * out-of-spec fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        /// <summary>
        /// Passing a null study model or a directory that does not exist closes the current study.
        /// A valid call leaves all four out-of-spec libraries non-null and each one written to its
        /// file in aWorkingDirectory.
        /// </summary>
        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            // The reset runs before validation, so an early return leaves an empty working
            // directory and null libraries. No state from a previously opened study survives.
            currentPipingValues = new CurrentPipingValues();
            currentWorkingDirectory = "";
            outofspecSpecification = null;
            outofspecPipingLibrary = null;
            outofspecMaterialLibrary = null;
            outofspecBeamSectionLibrary = null;
            m_FirstModelLoad = true;

            // passing null indicates the controller the current to close the current study
            if (aStudyModel == null || !Directory.Exists(aWorkingDirectory))
            {
                // Returning here also skips CheckLocalSpecifications, so the preferences are not
                // reloaded when a study is closed.
                return;
            }

            currentWorkingDirectory = aWorkingDirectory;

            // paths to files pertaining to the current study
            var specFilePath = System.IO.Path.Combine(aWorkingDirectory, Global.SpecificationFilename);
            var pipingLibraryFilePath = System.IO.Path.Combine(aWorkingDirectory, Global.PipingLibraryFilename);
            var materialLibraryFilePath = System.IO.Path.Combine(aWorkingDirectory, Global.MaterialLibraryFilename);
            var beamSectionLibraryFilePath = System.IO.Path.Combine(aWorkingDirectory, Global.BeamSectionLibraryFilename);

            // The beam section library is never merged with a global one. A missing file is
            // written as an empty library so that later Save and Reload calls find it.
            if (File.Exists(beamSectionLibraryFilePath))
            {
                outofspecBeamSectionLibrary = new BeamSectionLibraryModel();
                outofspecBeamSectionLibrary.LoadFromFile(beamSectionLibraryFilePath);
            }
            else
            {
                outofspecBeamSectionLibrary = new BeamSectionLibraryModel();
                outofspecBeamSectionLibrary.SaveToFile(beamSectionLibraryFilePath);
            }

            // An empty Specification string means the study names no global specification. In that
            // case existing local files are loaded as they are and not rewritten.
            if (File.Exists(specFilePath))
            {
                outofspecSpecification = new SpecificationLibraryModel();
                outofspecSpecification.LoadFromFile(specFilePath);
                if (aStudyModel.Specification != "")
                {
                    // The existing local specification is merged with the global one and written
                    // back. Each opening of the study therefore carries global changes into the
                    // study file.
                    SpecificationLibraryModel specLibrary1 = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                    outofspecSpecification.Merge(specLibrary1);
                    outofspecSpecification.SaveToFile(specFilePath);
                }
            }
            else
            {
                if (aStudyModel.Specification != "")
                    outofspecSpecification = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                else
                    outofspecSpecification = new SpecificationLibraryModel();
                // A newly created study specification is pointed at the study-local piping and
                // material filenames, replacing whatever library names the global specification
                // held.
                outofspecSpecification.MaterialLibrary = Global.MaterialLibraryFilename;
                outofspecSpecification.PipeLibrary = Global.PipingLibraryFilename;
                outofspecSpecification.SaveToFile(specFilePath);
            }

            // Piping follows the same pattern as the specification: merge into an existing local
            // file, or copy the global library when the file is new. Either way the result is
            // saved locally.
            if (File.Exists(pipingLibraryFilePath))
            {
                outofspecPipingLibrary = new PipingLibraryModel("");
                outofspecPipingLibrary.LoadFromFile(pipingLibraryFilePath);
                if (aStudyModel.Specification != "")
                {
                    // The global specification is loaded again here because the local one may now
                    // reference the study-local filename. Its PipeLibrary gives the name of the
                    // global piping library to merge.
                    SpecificationLibraryModel specLibrary1 = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                    PipingLibraryModel pipingLibrary1 = PipingLibraryViewModel.LoadLibrary(GetPipingLibrariesDirectory(), specLibrary1.PipeLibrary);
                    outofspecPipingLibrary.Merge(pipingLibrary1);
                    outofspecPipingLibrary.SaveToFile(pipingLibraryFilePath);
                }
            }
            else
            {
                if (aStudyModel.Specification != "")
                {
                    SpecificationLibraryModel specLibrary1 = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                    outofspecPipingLibrary = PipingLibraryViewModel.LoadLibrary(GetPipingLibrariesDirectory(), specLibrary1.PipeLibrary);
                }
                else
                {
                    outofspecPipingLibrary = new PipingLibraryModel("");
                }
                outofspecPipingLibrary.SaveToFile(pipingLibraryFilePath);
            }

            // Materials follow the same pattern, again taking the global library name from a fresh
            // load of the global specification.
            if (File.Exists(materialLibraryFilePath))
            {
                outofspecMaterialLibrary = new MaterialLibraryModel("");
                outofspecMaterialLibrary.LoadFromFile(materialLibraryFilePath);
                if (aStudyModel.Specification != "")
                {
                    SpecificationLibraryModel specLibrary1 = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                    var materialLibrary1 = MaterialLibraryViewModel.LoadLibrary(GetMaterialLibrariesDirectory(), specLibrary1.MaterialLibrary);
                    outofspecMaterialLibrary.Merge(materialLibrary1);
                    outofspecMaterialLibrary.SaveToFile(materialLibraryFilePath);
                }
            }
            else
            {
                if (aStudyModel.Specification != "")
                {
                    SpecificationLibraryModel specLibrary1 = SpecificationLibraryViewModel.LoadLibrary(GetSpecificationLibrariesDirectory(), aStudyModel.Specification);
                    outofspecMaterialLibrary = MaterialLibraryViewModel.LoadLibrary(GetMaterialLibrariesDirectory(), specLibrary1.MaterialLibrary);
                }
                else
                {
                    outofspecMaterialLibrary = new MaterialLibraryModel("");
                }
                outofspecMaterialLibrary.SaveToFile(materialLibraryFilePath);
            }

            // The study's library preferences (specPreferences.json) and its local specifications.
            CheckLocalSpecifications();
        }

        /// <summary>
        /// Compares every specification file found under the working directory with a global
        /// specification of the same name. For each local file that has no global counterpart or
        /// differs from it, the method records where that specification should be taken from. Each
        /// differing file that also has a global counterpart causes one Yes/No prompt.
        /// </summary>
        public void CheckLocalSpecifications()
        {
            // The preferences are loaded again on each call, so in-memory preference changes made
            // since the last save are replaced by the file's contents.
            m_Preferences = SpecificationPreferences.LoadFromFile(this);

            var specFilePath = System.IO.Path.Combine(this.currentWorkingDirectory, Global.SpecificationFilename);
            var specFiles = FileUtils.FindAllFilesWithExtensionInDirectory(this.currentWorkingDirectory, new List<string> { Global.SpecificationExtension }, true);

            foreach (var specFile in specFiles)
            {
                // The study's own specification file is handled by SetCurrentStudy and is skipped
                // here. The paths are compared as exact strings.
                if (specFile == specFilePath)
                    continue;

                SpecificationLibraryModel tempSpec = null;
                String specName = Path.GetFileNameWithoutExtension(specFile);

                // This is the global library location of a specification with the same file name.
                // tempSpec stays null when that file is absent.
                String existingSpec = System.IO.Path.Combine(this.GetSpecificationLibrariesDirectory(), (specName + Global.SpecificationExtension));

                if (File.Exists(existingSpec))
                {
                    tempSpec = new SpecificationLibraryModel();
                    tempSpec.LoadFromFile(existingSpec);
                }

                var localSpec = new SpecificationLibraryModel();
                localSpec.LoadFromFile(specFile);
                if (localSpec.Equal(tempSpec)) // nothing to do if it is the same as global
                    continue;

                if (tempSpec == null) // a global spec with this name does not exist
                {
                    m_Preferences.Add(specName, DatabaseType.Specification, this.currentWorkingDirectory);
                    continue;
                }

                // Replace is used when a preference entry already exists and Add when it does not.
                // Answering Yes copies the specification into the study and points the entry at
                // the global directory. Answering No points the entry at the working directory.
                if (m_Preferences.Exists(specName, DatabaseType.Specification))
                {
                    if (MessageBox.Show(string.Format(global::Obdanix.MetaPiping.Core.Resource.SpecDBDelete, specName), global::Obdanix.MetaPiping.Core.Resource.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        CopySpecificationToCurrentStudy(specName);
                        m_Preferences.Replace(specName, DatabaseType.Specification, this.GetSpecificationLibrariesDirectory());
                    }
                    else
                    {
                        m_Preferences.Replace(specName, DatabaseType.Specification, this.currentWorkingDirectory);
                    }
                }
                else
                {
                    if (MessageBox.Show(string.Format(global::Obdanix.MetaPiping.Core.Resource.SpecDBDelete, specName), global::Obdanix.MetaPiping.Core.Resource.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        CopySpecificationToCurrentStudy(specName);
                        m_Preferences.Add(specName, DatabaseType.Specification, this.GetSpecificationLibrariesDirectory());
                    }
                    else
                    {
                        m_Preferences.Add(specName, DatabaseType.Specification, this.currentWorkingDirectory);
                    }
                }
                // The preferences are saved once for each file that reached a prompt.
                m_Preferences.SaveToFile();
            }
        }

        /// <summary>
        /// Writes the in-memory material library back to the study file. The working directory and
        /// the field both come from SetCurrentStudy, so this must run after a study has been
        /// opened.
        /// </summary>
        public void SaveOutOfSpecMaterialLibrary()
        {
            string materialLibraryFilePath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.MaterialLibraryFilename);
            outofspecMaterialLibrary.SaveToFile(materialLibraryFilePath);
        }

        public void SaveOutOfSpecPipingLibrary()
        {
            string pipingLibraryFilePath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.PipingLibraryFilename);
            outofspecPipingLibrary.SaveToFile(pipingLibraryFilePath);
        }

        public void SaveOutOfSpecSpecification()
        {
            var specFilePath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.SpecificationFilename);
            outofspecSpecification.SaveToFile(specFilePath);
        }

        public void SaveOutOfSpecBeamSectionLibrary()
        {
            var beamSectionLibraryPath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.BeamSectionLibraryFilename);
            outofspecBeamSectionLibrary.SaveToFile(beamSectionLibraryPath);
        }

        /// <summary>
        /// Re-reads the study material library from disk and replaces unsaved in-memory edits. It
        /// does nothing when no study has been opened.
        /// </summary>
        public void ReloadOutOfSpecMaterialLibrary()
        {
            if (outofspecMaterialLibrary == null)
                return;

            string materialLibraryPath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.MaterialLibraryFilename);

            outofspecMaterialLibrary.LoadFromFile(materialLibraryPath);
        }

        public void ReloadOutOfSpecPipingLibrary()
        {
            if (outofspecPipingLibrary == null)
                return;

            string pipingLibraryPath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.PipingLibraryFilename);

            outofspecPipingLibrary.LoadFromFile(pipingLibraryPath);
        }

        public void ReloadOutOfSpecSpecification()
        {
            if (outofspecSpecification == null)
                return;

            var specPath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.SpecificationFilename);
            outofspecSpecification.LoadFromFile(specPath);
        }

        public void ReloadOutOfSpecBeamSectionLibrary()
        {
            if (outofspecBeamSectionLibrary == null)
                return;

            var beamSectionLibraryPath = System.IO.Path.Combine(this.currentWorkingDirectory,
                Global.BeamSectionLibraryFilename);
            outofspecBeamSectionLibrary.LoadFromFile(beamSectionLibraryPath);
        }

        public JointType GetJointTypeWithSpecPipe(SpecificationPipe aPipe)
        {
            return aPipe.Connection;
        }

        /// <summary>
        /// The material is looked up by description in currentMaterialLibrary, not in the
        /// out-of-spec library. An unknown material is treated as the Carbon family, and the result
        /// is 0.0 when the connection type and that family do not enable mismatch.
        /// </summary>
        public double GetNodeMismatchWithSpecPipe(SpecificationPipe aPipe)
        {
            var aMaterialModel = currentMaterialLibrary.GetMaterialByDescription(aPipe.Material);
            MaterialFamily family;
            if (aMaterialModel != null)
                family = aMaterialModel.GetFamily();
            else
                family = MaterialFamily.Carbon;
            if (!ConnectionHelper.IsMismatchEnabled(aPipe.Connection, family))
                return 0.0;
            return aPipe.Mismatch;
        }

        /// <summary>
        /// Uses the same material lookup and Carbon fallback as GetNodeMismatchWithSpecPipe. The
        /// result is 0.0 when fillets are not enabled for the pipe's connection and material
        /// family.
        /// </summary>
        public double GetNodeFilletLengthWithSpecPipe(SpecificationPipe aPipe)
        {
            var aMaterialModel = currentMaterialLibrary.GetMaterialByDescription(aPipe.Material);
            MaterialFamily family;
            if (aMaterialModel != null)
                family = aMaterialModel.GetFamily();
            else
                family = MaterialFamily.Carbon;
            if (!ConnectionHelper.IsFilletEnabled(aPipe.Connection, family))
                return 0.0;

            return aPipe.Mismatch;
        }


        // Whether a section or material name is a specification item id (above the id base, with
        // more than one specification library loaded)
        private bool IsSpecificationItemId(String aCode)
        {
            Int32 x;
            // These are the same three conditions under which SplitSpecificationItemId yields non-negative
            // results, so a true result here means SplitSpecificationItemId will not bail out early.
            return Int32.TryParse(aCode, out x) && x > m_SpecificationItemIdBase && m_SpecificationLibrary.Count > 1;
        }

        // Splits a specification item id into the specification index and the item index in it
        private void SplitSpecificationItemId(String aCode, out Int32 aSpecificationIndex, out Int32 aItemIndex)
        {
            // Both outputs are set first so that every early return leaves them at -1.
            aSpecificationIndex = -1;
            aItemIndex = -1;
            Int32 x;
            if (!Int32.TryParse(aCode, out x))
                return;
            // A code equal to the base is not treated as an item id; only values strictly above
            // m_SpecificationItemIdBase qualify.
            if (x <= m_SpecificationItemIdBase)
                return;
            if (m_SpecificationLibrary.Count < 2)
                return;
            // Both outputs stay -1 unless the code parses, exceeds m_SpecificationItemIdBase and
            // m_SpecificationLibrary has at least two entries. For example, with m_SpecificationItemIdBase 10,
            // m_SpecificationItemIdsPerSpecification 4 and code 19: aSpecificationIndex = (19 - 10) / 4 = 2 by integer division, and
            // aItemIndex = 19 % (10 + 2 * 4) - 1 = 19 % 18 - 1 = 0.
            aSpecificationIndex = (x - m_SpecificationItemIdBase) / m_SpecificationItemIdsPerSpecification;
            aItemIndex = x % (m_SpecificationItemIdBase + aSpecificationIndex * m_SpecificationItemIdsPerSpecification) - 1;
        }
    }
}
