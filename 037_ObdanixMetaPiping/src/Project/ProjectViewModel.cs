/*
 * Keeps one project model in memory and stores it as JSON in a project file. That file sits in the
 * project directory and is named after the directory's last segment plus the HiddenString(324)
 * extension. Study operations (add, rename, duplicate, delete, convert, edit) change study folders
 * on disk and the model together, then call AutoSave. Many of them also call CallProjectChanged,
 * which passes the model to observer plugins. Plugins are found by casting the host application to
 * IObdanixPluginRegistry. Most members use m_ProjectModel without a null check, so LoadFromFile,
 * OpenProject or CreateNewProject must run first.
 */
using Obdanix.MetaPiping.Project.Mappers;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// View model over a single ProjectModel. The model's CurrentStudy holds a study name, and
    /// almost every CurrentStudy accessor below works through m_ProjectModel.GetCurrentStudy().
    /// </summary>
    public class ProjectViewModel
    {
        /// <summary>A view model with no project open yet; the text editor setting is registered with the host.</summary>
        public ProjectViewModel(IObdanixApplication aApplication)
        {
            // The application must be stored before RegisterTextEditorSetting runs, because that
            // method returns early when m_Application is null.
            m_Application = aApplication;
            RegisterTextEditorSetting();
        }

        #region Project.cs Requested Method
        /// <summary>
        /// Returns true only when the file exists and deserializes without throwing. A missing file
        /// resets the model to null, and SaveToFile then writes a fresh empty ProjectModel to that
        /// path, so the call returns false but leaves an empty project loaded. An
        /// InvalidCastException rewrites the file from whatever model is held at that moment. Any
        /// other exception, including JSON parse errors, is not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                try
                {
                    string fileContent = File.ReadAllText(aFilename);
                    m_ProjectModel = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectModel>(fileContent);
                    // Runs after every successful load. Studies stored with Id 0 receive fresh
                    // ids, and the file may be saved again. That save goes through AutoSave, so
                    // the loaded ProjectDirectory must already be valid.
                    CheckStudiesId();
                    return true;
                }
                catch (InvalidCastException)
                {
                    SaveToFile(aFilename);
                    return false;
                }
            }
            else
            {
                m_ProjectModel = null;
                // SaveToFile creates the empty model itself when m_ProjectModel is null. Only
                // UnauthorizedAccessException is caught there, so a missing parent directory
                // surfaces as an exception to the caller.
                SaveToFile(aFilename);
            }
            return false;
        }
        /// <summary>
        /// The project file is named after the last segment of the project directory, with the
        /// HiddenString(324) extension.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveProject(ProjectModel aProjectModel)
        {
            // GetFileNameWithoutExtension on a directory path yields its last segment minus any
            // text after the final dot. "C:\Work\Alpha" gives "Alpha", and "C:\Work\Pump.v2" gives
            // "Pump". A path ending in a separator gives an empty name.
            string NameOfDirectory = Path.GetFileNameWithoutExtension(aProjectModel.ProjectDirectory);
            string filename = Path.Combine(aProjectModel.ProjectDirectory, NameOfDirectory + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(324));

            String fileContent = Newtonsoft.Json.JsonConvert.SerializeObject(aProjectModel);
            File.WriteAllText(filename, fileContent);
        }
        /// <summary>
        /// After this call m_ProjectModel is non-null whenever serialization was reached, because a
        /// missing model is replaced by a new empty one that stays held.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            try
            {
                string fileContent;

                if (m_ProjectModel != null)
                    fileContent = Newtonsoft.Json.JsonConvert.SerializeObject(m_ProjectModel);
                else
                {
                    m_ProjectModel = new ProjectModel();
                    fileContent = Newtonsoft.Json.JsonConvert.SerializeObject(m_ProjectModel);
                }

                File.WriteAllText(aFilename, fileContent);
            }
            catch (UnauthorizedAccessException exception)
            {
                // Access errors are reported to the user and not rethrown. The caller cannot tell
                // from the return that nothing was written.
                System.Windows.MessageBox.Show(exception.Message + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(892));
            }
        }
        /// <summary>
        /// Rebuilds the same project file path that OpenProject and SaveProject use, from the held
        /// ProjectDirectory. It requires a loaded model whose directory is set. Every mutating
        /// method below persists through this path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AutoSave()
        {
            string NameOfDirectory = Path.GetFileNameWithoutExtension(m_ProjectModel.ProjectDirectory);
            string filename = Path.Combine(m_ProjectModel.ProjectDirectory, NameOfDirectory + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(324));

            SaveToFile(filename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectModel GetProjectModel()
        {
            return m_ProjectModel;
        }
        /// <summary>
        /// The project file is looked up as directory + last segment + HiddenString(324).
        /// LoadFromFile's result is discarded, so a missing file silently becomes a new empty
        /// project.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OpenProject(string aProjectDirectory)
        {
            string NameOfDirectory = Path.GetFileNameWithoutExtension(aProjectDirectory);
            string filename = Path.Combine(aProjectDirectory, NameOfDirectory + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(324));
            LoadFromFile(filename);
        }
        /// <summary>
        /// With no project loaded this returns a new empty list, so the lookups and loops that call
        /// it simply find nothing instead of failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<StudyModel> GetStudies()
        {
            if (m_ProjectModel == null)
                return new List<StudyModel>();
            return m_ProjectModel.ProjectStudies;
        }
        /// <summary>
        /// Returns the first study whose name matches exactly. string == is an ordinal,
        /// case-sensitive comparison. Returns null when no study matches or no project is loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StudyModel GetStudy(string aStudyName)
        {
            foreach (StudyModel studyNode in GetStudies())
            {
                if (studyNode.StudyName == aStudyName)
                {
                    return studyNode;
                }
            }

            return null;
        }
        /// <summary>
        /// Linear search by Id, returning the first match or null. Ids come from GenerateStudyId,
        /// so each study normally has its own Id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StudyModel GetStudy(int aStudyId)
        {
            foreach (StudyModel studyNode in GetStudies())
            {
                if (studyNode.Id == aStudyId)
                {
                    return studyNode;
                }
            }

            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentProjectDirectory()
        {
            return m_ProjectModel.ProjectDirectory;
        }
        /// <summary>
        /// Changes only the model: the project directory and each study's directory through
        /// ReplaceStudyDirectory. Nothing is moved on disk or saved here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentProjectDirectory(String aNewProjectDirectory)
        {
            m_ProjectModel.ProjectDirectory = aNewProjectDirectory;
            foreach (StudyModel stNode in GetStudies())
            {
                stNode.ReplaceStudyDirectory(aNewProjectDirectory);
            }
        }
        /// <summary>
        /// Uses the same last-segment rule as the project file name, so a directory
        /// "D:\Projects\Line7" gives "Line7".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentProjectName()
        {
            String lNameOfDirectory = Path.GetFileNameWithoutExtension(GetCurrentProjectDirectory());
            return lNameOfDirectory;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentStudySolverName()
        {
            return m_ProjectModel.GetCurrentStudy().SolverName;
        }
        /// <summary>
        /// Returns an empty string instead of failing when no project is loaded. Callers that
        /// combine it with file names then get paths relative to the process working directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyDirectory()
        {
            if (m_ProjectModel != null)
            {
                return m_ProjectModel.GetCurrentStudyDirectory();
            }
            else
            {
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetStudyDirectory(StudyModel aStudy)
        {
            if (m_ProjectModel != null)
            {
                return m_ProjectModel.GetStudyDirectory(aStudy);
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Only names of existing studies are accepted; an unknown name is ignored without any
        /// message. The break ensures a single save and notification even if two studies share the
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudy(String value)
        {
            foreach (StudyModel lStudy in GetStudies())
            {
                if (lStudy.StudyName == value)
                {
                    m_ProjectModel.CurrentStudy = value;
                    AutoSave();
                    CallProjectChanged();
                    break;
                }
            }
        }
        /// <summary>
        /// Setters in this group first compare with the stored value, so setting an unchanged value
        /// causes no disk write. OriginalFre, Units, Plant and Engineer only save. OriginalThf,
        /// Gravity, Code, Edition, Specification and the solver name also notify observers through
        /// CallProjectChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyOriginalFre(String value)
        {
            if (m_ProjectModel.GetCurrentStudy().OriginalFre != value)
            {
                m_ProjectModel.GetCurrentStudy().OriginalFre = value;
                AutoSave();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyOriginalFre()
        {
            return m_ProjectModel.GetCurrentStudy().OriginalFre;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StudyModel GetCurrentStudy()
        {
            return m_ProjectModel.GetCurrentStudy();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyOriginalThf(String value)
        {
            if (m_ProjectModel.GetCurrentStudy().OriginalThf != value)
            {
                m_ProjectModel.GetCurrentStudy().OriginalThf = value;
                AutoSave();
                CallProjectChanged();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyOriginalThf()
        {
            return m_ProjectModel.GetCurrentStudy().OriginalThf;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyGravity(int value)
        {
            if (m_ProjectModel.GetCurrentStudy().Gravity != value)
            {
                m_ProjectModel.GetCurrentStudy().Gravity = value;
                AutoSave();
                CallProjectChanged();
            }
        }
        /// <summary>
        /// Reads the current study's Units field. This getter and SetCurrentStudyUnities are the
        /// only accessors for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCurrentStudyUnities()
        {
            return m_ProjectModel.GetCurrentStudy().Units;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyUnities(int value)
        {
            if (m_ProjectModel.GetCurrentStudy().Units != value)
            {
                m_ProjectModel.GetCurrentStudy().Units = value;
                AutoSave();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCurrentStudyGravity()
        {
            return m_ProjectModel.GetCurrentStudy().Gravity;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyPlant(String value)
        {
            if (m_ProjectModel.GetCurrentStudy().Plant != value)
            {
                m_ProjectModel.GetCurrentStudy().Plant = value;
                AutoSave();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyPlant()
        {
            return m_ProjectModel.GetCurrentStudy().Plant;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyEngineer(String value)
        {
            if (m_ProjectModel.GetCurrentStudy().Engineer != value)
            {
                m_ProjectModel.GetCurrentStudy().Engineer = value;
                AutoSave();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyEngineer()
        {
            return m_ProjectModel.GetCurrentStudy().Engineer;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyCode(char value)
        {
            if (m_ProjectModel.GetCurrentStudy().Code != value)
            {
                m_ProjectModel.GetCurrentStudy().Code = value;
                AutoSave();
                CallProjectChanged();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Char GetCurrentStudyCode()
        {
            return m_ProjectModel.GetCurrentStudy().Code;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyEdition(int value)
        {
            if (m_ProjectModel.GetCurrentStudy().Edition != value)
            {
                m_ProjectModel.GetCurrentStudy().Edition = value;
                AutoSave();
                CallProjectChanged();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCurrentStudyEdition()
        {
            return m_ProjectModel.GetCurrentStudy().Edition;
        }
        /// <summary>
        /// Returns the stored name, not a looked-up study, so it works even when no study of that
        /// name exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudyName()
        {
            return m_ProjectModel.CurrentStudy;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObdanixModule GetCurrentStudyType()
        {
            return m_ProjectModel.GetCurrentStudy().Type;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudySpecification(String value)
        {
            if (m_ProjectModel.GetCurrentStudy().Specification != value)
            {
                m_ProjectModel.GetCurrentStudy().Specification = value;
                AutoSave();
                CallProjectChanged();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetCurrentStudySpecification()
        {
            return m_ProjectModel.GetCurrentStudy().Specification;
        }
        /// <summary>
        /// Recursive: keeps wrapping the candidate in the format built from HiddenString(900)
        /// until no study holds that name or its HiddenString(896) form. When duplication is
        /// false and the candidate is an integer, it increments the number instead, for example "3"
        /// taken tries "4", then "5". Recursion ends only when an unused name is found, so depth
        /// grows with the number of clashes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetValidStudyName(string candidate, bool duplication)
        {
            bool bCandidateFound = false;

            // Requires a loaded project. Each check rescans every study, so total cost grows with
            // studies times clashes.
            foreach (StudyModel study in m_ProjectModel.ProjectStudies)
            {
                // A study whose name is the candidate inside the HiddenString(896) format
                // counts as a clash, because purely numeric candidates are stored in that form
                // (see the return further down).
                if (study.StudyName == String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(896), candidate))
                {
                    bCandidateFound = true;
                    break;
                }
                if (study.StudyName == candidate)
                {
                    bCandidateFound = true;
                    break;
                }
            }

            if (!bCandidateFound)
            {
                // A numeric name is never returned bare; it is always wrapped in the
                // HiddenString(896) format.
                if (Int32.TryParse(candidate, out _))
                {
                    return String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(896), candidate);
                }
                return candidate;
            }

            // With duplication true, every clash is resolved by wrapping in the HiddenString(900)
            // format, even for numeric candidates.
            if (duplication)
            {
                return GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(900), candidate), duplication);
            }

            if (Int32.TryParse(candidate, out int number))
            {
                return GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(532), number + 1), duplication);
            }

            // A non-numeric candidate without duplication is also resolved by wrapping, exactly
            // like the duplication branch.
            return GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(900), candidate), duplication);
        }
        /// <summary>
        /// Exact, case-sensitive match only. Unlike GetValidStudyName, it does not treat the
        /// HiddenString(896) wrapped form as taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StudyNameExists(string aStudyName)
        {
            foreach (StudyModel study in m_ProjectModel.ProjectStudies)
            {
                if (study.StudyName == aStudyName)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Renames the study's folder under the project directory, renames its key files, then
        /// updates the model and saves. A requested name equal to the current one is a no-op. The
        /// comparison uses the raw value before validation, so a request such as "7" may still end
        /// up stored in another form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RenameCurrentStudy(String value)
        {
            String oldName = GetCurrentStudyName();
            if (value == oldName)
            {
                return;
            }

            // The process working directory is moved to the temp folder first, so that it no
            // longer points inside the study folder that Directory.Move is about to relocate.
            Directory.SetCurrentDirectory(System.IO.Path.GetTempPath());
            // Read before the name changes, because the current study directory is derived from
            // the current study.
            String previousStudyDirectory = GetCurrentStudyDirectory();
            // The requested name passes through GetValidStudyName without duplication. A free
            // numeric name comes back in the HiddenString(896) format, and a taken one is
            // adjusted, so newName can differ from value.
            String newName = GetValidStudyName(value, false);
            // The destination is always under the project directory, even when the study's
            // StudyDirectory pointed elsewhere.
            String newStudyDirectory = Path.Combine(m_ProjectModel.ProjectDirectory, newName);

            try
            {
                Directory.Move(previousStudyDirectory, newStudyDirectory);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                // On a failed move the model and files keep the old name. Only the working
                // directory has changed, to the temp folder.
                return;
            }

            // Only the top-level short file names of the moved folder are scanned; subfolders are
            // not visited.
            Directory.SetCurrentDirectory(newStudyDirectory);

            String fileName;
            String fileExtension;

            // Files named after the old study, or named HiddenString(12), are renamed to the
            // new study name and keep their extension. The HiddenString(832) name and the
            // HiddenString(904) extension are left as they are.
            foreach (String file in Obdanix.Helper.FileUtils.GetShortFilenamesInDirectory(newStudyDirectory))
            {
                fileName = Path.GetFileNameWithoutExtension(file);
                fileExtension = Path.GetExtension(file);
                if ((fileName == Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(12) || fileName == oldName) && fileName != Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(832))
                {
                    if (fileExtension.ToUpper() != Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(904))
                    {
                        System.IO.File.Move(Path.Combine(newStudyDirectory, file), Path.Combine(newStudyDirectory, newName + fileExtension));
                    }
                }
            }

            // CurrentStudy stores the study's name (as SetCurrentStudy shows), so it is updated in
            // step with StudyName to keep pointing at the same study.
            m_ProjectModel.GetCurrentStudy().StudyName = newName;
            m_ProjectModel.CurrentStudy = newName;

            // StudyDirectory is rewritten only when the old directory is set, is not
            // HiddenString(20), and shares a parent with the new one. Otherwise the stored value
            // is left as it was.
            if (previousStudyDirectory != null && previousStudyDirectory != Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(20))
            {
                if (Path.GetDirectoryName(previousStudyDirectory) == Path.GetDirectoryName(newStudyDirectory))
                {
                    m_ProjectModel.GetCurrentStudy().StudyDirectory = newStudyDirectory;
                }
            }

            AutoSave();
            CallProjectChanged();
        }
        /// <summary>
        /// Reuses the held model if there is one, so MaxStudyId carries over and new ids keep
        /// counting up. The study list is emptied and the project file is written before any study
        /// is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateNewProject(String NewProjectDirectory, Point GraphCenter, String aDefaultStudyDirectory, String aDefaultStudyName, ObdanixModule aModule)
        {
            // Unlike the other path builders, this one uses GetFileName, which keeps text after a
            // dot. For "D:\P\Pump.v2" it writes "Pump.v2" + HiddenString(324), whereas OpenProject
            // and AutoSave would look for "Pump" + HiddenString(324).
            string projectName = Path.GetFileName(NewProjectDirectory);
            string projectFilename = Path.Combine(NewProjectDirectory, projectName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(324));

            if (m_ProjectModel == null)
            {
                m_ProjectModel = new ProjectModel();
            }

            m_ProjectModel.ProjectDirectory = NewProjectDirectory;

            if (!Directory.Exists(NewProjectDirectory))
            {
                Directory.CreateDirectory(NewProjectDirectory);
            }

            m_ProjectModel.ProjectStudies.Clear();

            SaveToFile(projectFilename);

            // The flag is true only when both coordinates are exactly 0. Any other centre, even a
            // tiny offset, counts as already placed.
            NeedToRelocateNewProject = GraphCenter.X == 0 && GraphCenter.Y == 0;

            // With no default study directory, only the Piping and Pipeline modules get a first
            // study. Any other module leaves the project with no studies. An empty
            // aDefaultStudyName makes AddEmptyStudy generate a name.
            if (aDefaultStudyDirectory == "")
            {
                if (aModule == ObdanixModule.Piping)
                {
                    AddEmptyStudy(GraphCenter, ObdanixModule.Piping, aDefaultStudyName);
                }
                else if (aModule == ObdanixModule.Pipeline)
                {
                    AddEmptyStudy(GraphCenter, ObdanixModule.Pipeline, aDefaultStudyName);
                }
                return;
            }

            // The parent folder name is the study name with HiddenString(908) on both sides. Any
            // existing folder of that name is deleted recursively with all its contents before
            // being recreated empty.
            String defaultStudyParentDirectory = Path.Combine(aDefaultStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(908) + aDefaultStudyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(908));
            if (Directory.Exists(defaultStudyParentDirectory))
            {
                Directory.Delete(defaultStudyParentDirectory, true);
            }
            Directory.CreateDirectory(defaultStudyParentDirectory);

            String defaultStudyDirectory = Path.Combine(defaultStudyParentDirectory, aDefaultStudyName);
            if (Directory.Exists(defaultStudyDirectory))
            {
                Directory.Delete(defaultStudyDirectory, true);
            }
            Directory.CreateDirectory(defaultStudyDirectory);

            // The distant study is always created as Piping, whatever aModule was passed.
            AddEmptyDistantStudy(GraphCenter, defaultStudyDirectory, aDefaultStudyName);
        }
        /// <summary>
        /// Points the model and every study at the new directory, then writes the project file
        /// there using the last-segment rule. Nothing is moved or copied, and the old project file
        /// is left in place. SaveToFile does not create the directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RenameProject(String NewProjectDirectory)
        {
            SetCurrentProjectDirectory(NewProjectDirectory);
            string projectDirectory = Path.GetFileNameWithoutExtension(NewProjectDirectory);
            String filename = Path.Combine(NewProjectDirectory, projectDirectory + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(324));
            SaveToFile(filename);
        }
        /// <summary>
        /// The name is validated before the study is added to the list, so it cannot clash with
        /// itself. An empty name is built from the HiddenString(532) format with count + 1: with 2
        /// studies it formats 3 and validates it without duplication. A given name is validated
        /// with duplication true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEmptyStudy(Point GraphCenter, ObdanixModule aType, string aStudyName = "")
        {
            StudyModel studyNode = new StudyModel(aType);

            studyNode.StudyName = aStudyName == "" ? this.GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(532), (m_ProjectModel.ProjectStudies.Count + 1)), false) : this.GetValidStudyName(aStudyName, true);
            studyNode.Id = GenerateStudyId();
            m_ProjectModel.ProjectStudies.Add(studyNode);
            m_ProjectModel.CurrentStudy = studyNode.StudyName;

            // The new study's folder is always under the project directory and named after the
            // final, validated study name.
            string studyDirectory = Path.Combine(m_ProjectModel.ProjectDirectory, m_ProjectModel.CurrentStudy);
            System.IO.Directory.CreateDirectory(studyDirectory);

            // Seeds a starter graph with two nodes, HiddenString(84) and HiddenString(88), both at
            // y = 100. With GraphCenter.X = 400 they sit at x = 250 and x = 750. The second node
            // gets HiddenString(912) as data, and the two are joined with the HiddenString(916)
            // and HiddenString(920) arguments.
            GraphViewModel sg = new GraphViewModel();
            sg.AddGraphNode(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), GraphCenter.X - 150, 100);
            GraphNodeModel n2 = sg.AddGraphNode(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), GraphCenter.X + 350, 100);
            n2.NodeDatas.Add(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(912));
            string filename = Path.Combine(studyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(80));
            sg.AddGraphConnection(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(916), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(920));

            sg.SaveToFile(filename);

            // Saved and announced only after the graph file is written, so observers see a study
            // whose folder and graph already exist.
            AutoSave();
            CallProjectChanged();
        }
        /// <summary>
        /// Differs from AddEmptyStudy in four ways. The type is always Piping, and a given name is
        /// used as is without validation. StudyDirectory is set to the supplied folder, and the
        /// graph file is written there. A folder named after the study is still created under the
        /// project directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEmptyDistantStudy(Point GraphCenter, string aStudyDirectory, string aStudyName = "")
        {
            StudyModel studyNode = new StudyModel(ObdanixModule.Piping);
            studyNode.StudyName = aStudyName == "" ? this.GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(532), (m_ProjectModel.ProjectStudies.Count + 1)), false) : aStudyName;
            studyNode.Id = GenerateStudyId();
            studyNode.StudyDirectory = aStudyDirectory;

            m_ProjectModel.ProjectStudies.Add(studyNode);

            string studyName = studyNode.StudyName;

            m_ProjectModel.CurrentStudy = studyName;

            string studyDirectory = Path.Combine(m_ProjectModel.ProjectDirectory, m_ProjectModel.CurrentStudy);
            System.IO.Directory.CreateDirectory(studyDirectory);

            GraphViewModel sg = new GraphViewModel();
            sg.AddGraphNode(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), GraphCenter.X - 150, 100);
            GraphNodeModel n2 = sg.AddGraphNode(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), GraphCenter.X + 350, 100);
            n2.NodeDatas.Add(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(912));
            string filename = Path.Combine(aStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(80));
            sg.AddGraphConnection(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(84), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(916), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(88), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(920));

            sg.SaveToFile(filename);

            AutoSave();
            CallProjectChanged();
        }
        /// <summary>
        /// Does nothing while the project has one study or none, so a project always keeps at least
        /// one. With studies [A, B, C], deleting A makes B current, and deleting C also makes B
        /// current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteCurrentStudy()
        {
            try
            {
                if (m_ProjectModel.ProjectStudies.Count > 1)
                {
                    StudyModel studyToRemove = m_ProjectModel.GetCurrentStudy();

                    int indexOfCurrentStudyModel = m_ProjectModel.IndexOfStudy(m_ProjectModel.CurrentStudy);
                    StudyModel newCurrentStudy;
                    if (indexOfCurrentStudyModel == 0)
                    {
                        newCurrentStudy = m_ProjectModel.ProjectStudies[1];
                    }
                    else
                    {
                        newCurrentStudy = m_ProjectModel.ProjectStudies[indexOfCurrentStudyModel - 1];
                    }

                    string studyDirectory1 = System.IO.Path.Combine(m_ProjectModel.ProjectDirectory, newCurrentStudy.StudyName);

                    if (System.IO.Directory.Exists(studyDirectory1))
                    {
                        // Moves the working directory into the surviving study's folder before the
                        // deleted study's folder is removed recursively.
                        System.IO.Directory.SetCurrentDirectory(studyDirectory1);
                    }

                    // Only the folder under the project directory named after the study is
                    // deleted; a separate StudyDirectory is not touched here.
                    string studyDirectory2 = System.IO.Path.Combine(m_ProjectModel.ProjectDirectory, m_ProjectModel.CurrentStudy);

                    if (System.IO.Directory.Exists(studyDirectory2))
                    {
                        System.IO.Directory.Delete(studyDirectory2, true);
                    }

                    m_ProjectModel.ProjectStudies.Remove(studyToRemove);

                    m_ProjectModel.CurrentStudy = newCurrentStudy.StudyName;

                    AutoSave();

                    CallProjectChanged();
                }
            }

            catch (Exception exception)
            {
                // Errors are shown to the user; whatever steps had run before the error stay
                // applied.
                System.Windows.MessageBox.Show(exception.Message);
            }
        }
        /// <summary>
        /// Creates a copy of the current study under a new name and folder inside the project
        /// directory, copies its files, renames the name-bound files, then makes the copy current.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DuplicateCurrentStudy()
        {
            try
            {
                StudyModel currentStudyNode = m_ProjectModel.GetCurrentStudy();
                String currentStudyDirectory = GetCurrentStudyDirectory();
                String currentName = m_ProjectModel.CurrentStudy;

                StudyModel studyNode = new StudyModel(currentStudyNode.Type);
                m_ProjectModel.ProjectStudies.Add(studyNode);
                studyNode.Clone(currentStudyNode);

                // The candidate is the current name in the HiddenString(900) format, validated
                // with duplication true, so each clash wraps it once more.
                studyNode.StudyName = GetValidStudyName(String.Format(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(900), m_ProjectModel.CurrentStudy), true);
                // Clearing StudyDirectory makes the copy a local study under the project
                // directory, even when the source was distant.
                studyNode.StudyDirectory = "";
                studyNode.Id = GenerateStudyId();

                m_ProjectModel.CurrentStudy = studyNode.StudyName;

                String newStudyDirectory = Path.Combine(m_ProjectModel.ProjectDirectory, m_ProjectModel.CurrentStudy);
                System.IO.Directory.CreateDirectory(newStudyDirectory);

                // Every subdirectory is recreated first, so the file copies below always have an
                // existing target folder. Copies overwrite files already in the new folder.
                foreach (string dirPath in Directory.GetDirectories(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(924), SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(dirPath.Replace(currentStudyDirectory, newStudyDirectory));
                }

                foreach (string newPath in Directory.GetFiles(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(252), SearchOption.AllDirectories))
                {
                    File.Copy(newPath, newPath.Replace(currentStudyDirectory, newStudyDirectory), true);
                }

                String fileName;
                String fileExtension;

                // Same name-bound rename as in RenameCurrentStudy, applied to the copied top-level
                // files. Here the HiddenString(904) extension is not exempt.
                foreach (String file in Obdanix.Helper.FileUtils.GetShortFilenamesInDirectory(newStudyDirectory))
                {
                    fileName = Path.GetFileNameWithoutExtension(file);
                    fileExtension = Path.GetExtension(file);

                    if ((fileName == Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(12) || fileName == currentName) && fileName != Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(832))
                    {
                        System.IO.File.Move(Path.Combine(newStudyDirectory, file), Path.Combine(newStudyDirectory, studyNode.StudyName + fileExtension));
                    }
                }

                AutoSave();
                CallProjectChanged();
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message);
                // DeleteCurrentStudy removes the study CurrentStudy names when the error arises,
                // which is the new copy once the switch above has run. It does nothing if only one
                // study remains.
                DeleteCurrentStudy();
            }
        }
        /// <summary>
        /// Clears the current study's derived files, then converts the given file into studyName +
        /// HiddenString(176) when that input exists. An empty or missing input still clears the
        /// files but converts nothing. Observers are notified in every case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFreToMetal(string FreFilename)
        {
            string currentStudyDirectory = GetCurrentStudyDirectory();
            string studyName = GetCurrentStudyName();

            String metalFilename = Path.Combine(currentStudyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(176));
            string fmeFilename = Path.Combine(currentStudyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(148));
            string fr0Filename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(928));
            string frxFilename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(696));
            string fthFilename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(932));
            string fitFilename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(936));
            string bitFilename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(940));

            // The HiddenString(148) file is removed only when an input file is actually given.
            if (FreFilename != "")
            {
                if (File.Exists(fmeFilename))
                {
                    File.Delete(fmeFilename);
                }
            }

            if (File.Exists(fr0Filename))
            {
                File.Delete(fr0Filename);
            }
            // The HiddenString(176) target is kept when it is itself the input, because deleting
            // it first would leave FreConverter nothing to read.
            if (File.Exists(metalFilename) && (metalFilename != FreFilename))
            {
                File.Delete(metalFilename);
            }
            if (File.Exists(frxFilename))
            {
                File.Delete(frxFilename);
            }
            if (File.Exists(fthFilename))
            {
                File.Delete(fthFilename);
            }
            if (File.Exists(fitFilename))
            {
                File.Delete(fitFilename);
            }
            if (File.Exists(bitFilename))
            {
                File.Delete(bitFilename);
            }

            if (File.Exists(FreFilename))
            {
                FreConverter.Convert(FreFilename, metalFilename);
            }

            CallProjectChanged();
        }
        /// <summary>
        /// Copies the file into the study under its own base name with the HiddenString(944)
        /// extension, replacing any earlier copy. Nothing happens if the source is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTHFFile(string ThfFilename)
        {
            String currentStudyDirectory = GetCurrentStudyDirectory();
            String fileName = Path.GetFileNameWithoutExtension(ThfFilename);

            String thfFilename = Path.Combine(currentStudyDirectory, fileName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(944));
            if (File.Exists(ThfFilename))
            {
                if (File.Exists(thfFilename))
                {
                    File.Delete(thfFilename);
                }
                File.Copy(ThfFilename, thfFilename);
            }
        }
        /// <summary>
        /// Called when the user wants to edit the metal of the current study
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EditMetal()
        {
            ObdanixModule type = GetCurrentStudyType();
            String solverName = GetCurrentStudySolverName();
            // The four primary names are fixed names in the study folder. If none of them exists,
            // all four switch to study-name-based names, for example lStudyName +
            // HiddenString(148).
            string lCurrentStudyDirectory = GetCurrentStudyDirectory();
            string lStudyName = GetCurrentStudyName();

            string editedMetalFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(948));
            string metalFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(152));
            string editedLoaderFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(952));
            string loaderFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(172));

            if (!File.Exists(editedMetalFilename) && !File.Exists(metalFilename) && !File.Exists(editedLoaderFilename) && !File.Exists(loaderFilename))
            {
                editedMetalFilename = System.IO.Path.Combine(lCurrentStudyDirectory, lStudyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(956));
                metalFilename = System.IO.Path.Combine(lCurrentStudyDirectory, lStudyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(148));
                editedLoaderFilename = System.IO.Path.Combine(lCurrentStudyDirectory, lStudyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(960));
                loaderFilename = System.IO.Path.Combine(lCurrentStudyDirectory, lStudyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(176));
            }

            string fitFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(940));
            string fthFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(932));
            string fgiFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(936));
            string pmfFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(964));
            string fitBackupFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(968));
            string fthBackupFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(972));
            string fgiBackupFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(976));
            string pmfBackupFilename = System.IO.Path.Combine(lCurrentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(980));

            // An edited file left by a previous edit triggers a Yes/No prompt. Any answer other
            // than Yes, including closing the box, discards the edited metal and loader and
            // restores the four files from their backups. Yes promotes the edited files over the
            // originals and drops the backups.
            if (File.Exists(editedMetalFilename))
            {
                if (MessageBox.Show(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(984),
                              Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(536),
                              MessageBoxButton.YesNo,
                              MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    File.Delete(editedMetalFilename);
                    File.Delete(editedLoaderFilename);

                    if (File.Exists(fitBackupFilename))
                    {
                        // File.Delete does not throw for a missing file, so restoring works even
                        // if the current file is absent. The Delete after Move is a no-op once the
                        // backup has been moved.
                        File.Delete(fitFilename);
                        File.Move(fitBackupFilename, fitFilename);
                        File.Delete(fitBackupFilename);
                    }
                    if (File.Exists(fthBackupFilename))
                    {
                        File.Delete(fthFilename);
                        File.Move(fthBackupFilename, fthFilename);
                        File.Delete(fthBackupFilename);
                    }
                    if (File.Exists(fgiBackupFilename))
                    {
                        File.Delete(fgiFilename);
                        File.Move(fgiBackupFilename, fgiFilename);
                        File.Delete(fgiBackupFilename);
                    }
                    if (File.Exists(pmfBackupFilename))
                    {
                        File.Delete(pmfFilename);
                        File.Move(pmfBackupFilename, pmfFilename);
                        File.Delete(pmfBackupFilename);
                    }
                }
                else
                {
                    if (File.Exists(metalFilename))
                    {
                        File.Delete(metalFilename);
                    }
                    File.Move(editedMetalFilename, metalFilename);
                    File.Delete(editedMetalFilename);

                    if (File.Exists(editedLoaderFilename))
                    {
                        if (File.Exists(loaderFilename))
                        {
                            File.Delete(loaderFilename);
                        }
                        File.Move(editedLoaderFilename, loaderFilename);
                        File.Delete(editedLoaderFilename);
                    }

                    if (File.Exists(fitBackupFilename))
                    {
                        File.Delete(fitBackupFilename);
                    }
                    if (File.Exists(fthBackupFilename))
                    {
                        File.Delete(fthBackupFilename);
                    }
                    if (File.Exists(fgiBackupFilename))
                    {
                        File.Delete(fgiBackupFilename);
                    }
                    if (File.Exists(pmfBackupFilename))
                    {
                        File.Delete(pmfBackupFilename);
                    }
                }
            }
            else
            {
                if (File.Exists(fitBackupFilename))
                {
                    File.Delete(fitBackupFilename);
                }
                if (File.Exists(fthBackupFilename))
                {
                    File.Delete(fthBackupFilename);
                }
                if (File.Exists(fgiBackupFilename))
                {
                    File.Delete(fgiBackupFilename);
                }
                if (File.Exists(pmfBackupFilename))
                {
                    File.Delete(pmfBackupFilename);
                }
            }

            // Every branch above leaves no backup file, so these copies without overwrite do not
            // collide. They snapshot the state a later EditMetal can roll back to.
            if (File.Exists(fitFilename))
            {
                File.Copy(fitFilename, fitBackupFilename);
            }
            if (File.Exists(fthFilename))
            {
                File.Copy(fthFilename, fthBackupFilename);
            }
            if (File.Exists(fgiFilename))
            {
                File.Copy(fgiFilename, fgiBackupFilename);
            }
            if (File.Exists(pmfFilename))
            {
                File.Copy(pmfFilename, pmfBackupFilename);
            }

            // Each registered metal loader receives the loader file name, not the metal file name,
            // along with the study type and solver. The application must also implement
            // IObdanixPluginRegistry, since the cast result is used directly.
            if (m_Application != null)
            {
                foreach (IObdanixMetalLoader loader in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixMetalLoader>())
                {
                    loader.LoadMetal(loaderFilename, type, solverName);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudyPipingSolver(String SolverName)
        {
            if (m_ProjectModel.GetCurrentStudy().SolverName != SolverName)
            {
                m_ProjectModel.GetCurrentStudy().SolverName = SolverName;
                AutoSave();
                CallProjectChanged();
            }
        }
        /// <summary>
        /// Lists the names of solver plugins whose IsCompatible accepts the current study's type,
        /// in plugin enumeration order. Without an application the list is empty. A loaded project
        /// with a current study is required.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<String> GetSolvers()
        {
            List<string> result = new List<string>();
            if (m_Application != null)
            {
                foreach (IObdanixSolver obj in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
                {
                    if (obj.IsCompatible(m_ProjectModel.GetCurrentStudy().Type))
                    {
                        result.Add(obj.GetSolverName());
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// True only for an exact, case-sensitive match against the solvers compatible with the
        /// current study. A solver that exists but is incompatible reports false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SolverExists(String aSolverName)
        {
            List<string> lList = this.GetSolvers();
            return !(lList.IndexOf(aSolverName) == -1);
        }
        /// <summary>
        /// Returns the result extensions of the first solver with that exact name, whatever its
        /// compatibility. Without an application or a match it returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<String> GetSolverResultFilters(String solverName)
        {
            if (m_Application != null)
            {
                foreach (IObdanixSolver obj in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
                {
                    if (obj.GetSolverName() == solverName)
                    {
                        return obj.GetResultFileExtensions();
                    }
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Falls back to the HiddenString(996) default when there is no application, no settings
        /// controller, or the configured path does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetTextEditorFilename()
        {
            if (m_Application == null)
            {
                return Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(996);
            }
            IObdanixSettingsController lController = m_Application.GetSettingsController();

            if (lController == null)
            {
                return Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(996);
            }

            // The value is read with the same two keys RegisterTextEditorSetting uses. A null or
            // empty setting makes File.Exists false, so the default is returned.
            String lSettingValue = (String)lController.GetSettingValue(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(988), Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(992));

            if (File.Exists(lSettingValue))
            {
                return lSettingValue;
            }
            else
            {
                return Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(996);
            }
        }
        /// <summary>
        /// Registers the setting read by GetTextEditorFilename. Keys HiddenString(988) and
        /// HiddenString(992) must stay identical in both methods. Without an application or
        /// settings controller nothing is registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterTextEditorSetting()
        {
            if (m_Application == null)
            {
                return;
            }
            IObdanixSettingsController lController = m_Application.GetSettingsController();

            if (lController == null)
            {
                return;
            }

            lController.AddSettingFilename(Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(988), 
                                           Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(1000), 
                                           Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(992), 
                                           Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(20));
        }
        /// <summary>
        /// Each observer plugin receives the held model, which may be null if no project is loaded.
        /// Without an application nothing is notified.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallProjectChanged()
        {
            if (m_Application == null)
            {
                return;
            }

            foreach (IObdanixProjectModelObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixProjectModelObserver>())
            {
                observer.ProjectChanged(m_ProjectModel);
            }
        }
        /// <summary>
        /// Signals a link change to every IObdanixStudyLinkChangedObserver plugin with no
        /// arguments; a null application skips it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallStudyLinkChanged()
        {
            if (m_Application == null)
            {
                return;
            }

            foreach (IObdanixStudyLinkChangedObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixStudyLinkChangedObserver>())
            {
                observer.StudyLinkChanged();
            }
        }
        /// <summary>
        /// Deletes the current study's derived files. This covers the primary and study-name-based
        /// metal and loader names and the files ConvertFreToMetal removes. It also covers the
        /// backup names EditMetal creates (HiddenString(968) to HiddenString(980)). The graph file
        /// and folder stay, and nothing is saved or announced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAllStudyFiles()
        {
            String currentStudyDirectory = GetCurrentStudyDirectory();
            String studyName = GetCurrentStudyName();
            string masUnsFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(172));
            string masGasFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(152));
            string fmeFilename = System.IO.Path.Combine(currentStudyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(176));
            string metFilename = System.IO.Path.Combine(currentStudyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(148));
            string rslFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(928));
            string stfFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(696));
            string fgiFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(936));
            string fitFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(940));
            string fthFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(932));
            string pmf2Filename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(972));
            string pmf1Filename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(964));
            string pmb2Filename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(968));
            string pmb1Filename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(976));
            string maxFilename = System.IO.Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(980));

            if (File.Exists(masUnsFilename))
            {
                File.Delete(masUnsFilename);
            }
            if (File.Exists(masGasFilename))
            {
                File.Delete(masGasFilename);
            }
            if (File.Exists(fmeFilename))
            {
                File.Delete(fmeFilename);
            }
            if (File.Exists(metFilename))
            {
                File.Delete(metFilename);
            }
            if (File.Exists(rslFilename))
            {
                File.Delete(rslFilename);
            }
            if (File.Exists(stfFilename))
            {
                File.Delete(stfFilename);
            }
            if (File.Exists(fthFilename))
            {
                File.Delete(fthFilename);
            }
            if (File.Exists(fgiFilename))
            {
                File.Delete(fgiFilename);
            }
            if (File.Exists(fitFilename))
            {
                File.Delete(fitFilename);
            }
            if (File.Exists(pmf1Filename))
            {
                File.Delete(pmf1Filename);
            }
            if (File.Exists(pmf2Filename))
            {
                File.Delete(pmf2Filename);
            }
            if (File.Exists(pmb1Filename))
            {
                File.Delete(pmb1Filename);
            }
            if (File.Exists(pmb2Filename))
            {
                File.Delete(pmb2Filename);
            }
            if (File.Exists(maxFilename))
            {
                File.Delete(maxFilename);
            }
        }
        /// <summary>
        /// The counter lives in the model, so it is saved with the project. Shown code only ever
        /// increases it, even across deletions and CreateNewProject, so ids are not reused. With
        /// MaxStudyId 0 the first id is 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GenerateStudyId()
        {
            m_ProjectModel.MaxStudyId++;
            return m_ProjectModel.MaxStudyId;
        }
        /// <summary>
        /// Id 0 means no id. With ids [0, 3, 0] and MaxStudyId 3, the two zeros become 4 and 5. The
        /// project is saved only when at least one id was assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckStudiesId()
        {
            bool idFixed = false;
            foreach (StudyModel studyNode in m_ProjectModel.ProjectStudies)
            {
                if (studyNode.Id == 0)
                {
                    idFixed = true;
                    studyNode.Id = GenerateStudyId();
                }
            }
            if (idFixed)
            {
                AutoSave();
            }
        }
        /// <summary>
        /// The folder comes from aStudy, but the file name is built from the current study's name.
        /// It falls back to HiddenString(152) and does nothing when neither file exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMetaLDateToNow(StudyModel aStudy)
        {
            String studyDirectory = GetStudyDirectory(aStudy);
            String studyName = GetCurrentStudyName();
            String lmetalFilename = Path.Combine(studyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(148));
            if (!System.IO.File.Exists(lmetalFilename)) 
            {
                lmetalFilename = Path.Combine(studyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(152));
            }
            if (System.IO.File.Exists(lmetalFilename))
            {
                // The write time is set one second past the current local time.
                DateTime dateTime = DateTime.Now.AddSeconds(1);

                System.IO.File.SetLastWriteTime(lmetalFilename, dateTime);
            }
        }
        /// <summary>
        /// Loads the metal of the current study and hands it to every registered metal exporter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportMetal(String aExportFilePath, List<String> aExportOptions)
        {
            string currentStudyDirectory = GetCurrentStudyDirectory();
            string studyName = GetCurrentStudyName();
            ObdanixModule type = GetCurrentStudyType();

            // The study-name-based HiddenString(148) file is preferred, with fallback to
            // HiddenString(152). With neither present, or no application, nothing is exported. The
            // model is loaded once and the same instance goes to every exporter.
            string metalFilename = System.IO.Path.Combine(currentStudyDirectory, studyName + Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(148));

            if (!File.Exists(metalFilename))
            {
                metalFilename = Path.Combine(currentStudyDirectory, Obdanix.MetaPiping.Project.Mappers.RepositoryInitializer.HiddenString(152));
            }
            if (File.Exists(metalFilename))
            {
                if (m_Application != null)
                {
                    Model model = new Model(type);
                    model.LoadFromFile(metalFilename);
                    foreach (IObdanixMetalExporter exporter in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixMetalExporter>())
                    {
                        exporter.ExportMetal(model, aExportFilePath, aExportOptions);
                    }
                }
            }
        }
        #endregion

        #region Requested Variables
        /// <summary>
        /// Set by CreateNewProject when the graph centre was exactly (0, 0); this class never reads
        /// it.
        /// </summary>
        public bool NeedToRelocateNewProject;
        /// <summary>
        /// Null until a project is loaded or created. Most members assume it is set.
        /// </summary>
        private ProjectModel m_ProjectModel = null;
        /// <summary>
        /// May be null. Plugin calls and setting registration check for it and then do nothing.
        /// </summary>
        private IObdanixApplication m_Application;
        #endregion
    }
}
