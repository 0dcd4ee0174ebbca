/*
 * Runs the piping solver over studies the user picks from the current project. ShowSupervisor
 * needs SetApplication first. It then shows a study picker and a solver picker in turn, and stops
 * quietly if there is no project directory, if either dialog is cancelled or if no study is
 * selected. For each chosen study it opens the parent project and finds the study by its folder
 * name. It then builds a script that solves the study's metal file with either the chosen solver
 * or the study's last solver.
 */
using Obdanix.SDK;
using Obdanix.Script;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Core;
using Obdanix.Supervisor.Properties;
using System.IO;
using System.Windows;

namespace Obdanix.Supervisor
{
    public class SupervisorViewModel
    {
        private IObdanixApplication _Application;

        public SupervisorViewModel()
        {
        }
        public void SetApplication(IObdanixApplication aApplication)
        {
            _Application = aApplication;
        }

        public void ShowSupervisor()
        {
            var studyDirectory = _Application.GetCurrentProjectDirectory();
            // An empty string means no project is open, so no dialog is shown.
            if (studyDirectory != "")
            {
                SelectStudiesWindow ss_Dialog = new SelectStudiesWindow(
                    _Application, ObdanixModuleFilter.MetaPiping, 
                    ProjectSelectionType.AllStudies, studyDirectory, null, null);
                var result = ss_Dialog.ShowDialog();

                if (result.Value)
                {
                    var studyDirectories = ss_Dialog.GetSelectedStudyDirectories();

                    if (studyDirectories.Count > 0)
                    {
                        SelectSolverWindow ps_Dialog = new SelectSolverWindow(_Application, ObdanixModuleFilter.MetaPiping);
                        result = ps_Dialog.ShowDialog();

                        if (result.Value)
                        {
                            foreach (var studyDirectory2 in studyDirectories)
                            {
                                // Each selection is a study folder inside a project folder, so the
                                // parent is opened as the project and the last path segment names
                                // the study; for Proj/S1 the project is Proj and the study is S1.
                                DirectoryInfo parentDirectory = Directory.GetParent(studyDirectory2);
                                string directoryPath = (parentDirectory != null) ? parentDirectory.FullName : null;

                                ProjectViewModel projectViewModel = new ProjectViewModel(_Application);
                                projectViewModel.OpenProject(directoryPath);
                                StudyModel selectedStudy = projectViewModel.GetStudy(Path.GetFileName(studyDirectory2));

                                // A study the opened project does not return is skipped without a
                                // message.
                                if (selectedStudy != null)
                                {
                                    ScriptModel m_script = new ScriptModel(ScriptType.PIPING, ObdanixModule.MetaPiping);
                                    m_script.StudyDirectory = studyDirectory2;
                                    m_script.SetApplication(_Application);
                                    if (ps_Dialog.GetSolverName() == Resources.DEFAULT) // default launch last solver
                                    {
                                        m_script.SolverName = selectedStudy.SolverName;                                    
                                    }
                                    else
                                    {
                                        m_script.SolverName = ps_Dialog.GetSolverName();                                    
                                    }
                                    // The model is first looked for in a subfolder named after the
                                    // study, for example Proj/S1/S1/PipingModel.metal, and
                                    // otherwise in the study's PipingResult folder.
                                    m_script.MetalFilename = Path.Combine(studyDirectory2, Path.GetFileName(studyDirectory2) + @"/PipingModel.metal");

                                    if (!File.Exists(m_script.MetalFilename))
                                    {
                                        m_script.MetalFilename = Path.Combine(studyDirectory2, @"PipingResult/PipingResult.metal");
                                    }

                                    // If neither file exists, the message names the folder of the
                                    // second candidate, which is the study's PipingResult folder.
                                    if (File.Exists(m_script.MetalFilename))
                                    {
                                        m_script.solvePipingModel(m_script.SolverName, false);
                                    }
                                    else
                                    {
                                        MessageBox.Show(string.Format(Resources.SUPERVISOR_MESSAGE_NOMETAL, Path.GetDirectoryName(m_script.MetalFilename)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
