/*
 * Holds the settings of one study (its folder, script folder and solver name) and turns them into
 * a loaded Solution. getSolution first releases any solution it held before. It then reads the
 * study's model through getFirstModelInStudyDirectory and loads the solution with the solver name
 * and folder; any failure gives null. The controller keeps the loaded solution in a field and owns
 * it until the next getSolution or disposeSolution, which disposes it and removes the temporary
 * folder. SetApplication should be called before getSolution, since the application is handed to
 * each new Solution.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using System;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class StudyController
    {
        /// <summary>
        /// Passed to every Solution and VariableWindow built here; it stays null until
        /// SetApplication is called.
        /// </summary>
        protected IObdanixApplication Application;
        protected CommandController commandController;
        private string m_StudyDirectory;
        private string m_ScriptDirectory;
        private string m_SolverName;
        /// <summary>
        /// Folder that disposeSolution deletes, with all its contents, when it exists.
        /// </summary>
        protected string tempDirectory;
        /// <summary>
        /// The solution last loaded by getSolution, or null; this controller owns and disposes it.
        /// </summary>
        protected Solution solution;

        public string StudyDirectory
        {
            get
            {
                return m_StudyDirectory;
            }
            set
            {
                m_StudyDirectory = value;
            }
        }

        public string ScriptDirectory
        {
            get
            {
                return m_ScriptDirectory;
            }
            set
            {
                m_ScriptDirectory = value;
            }
        }

        public string SolverName
        {
            get
            {
                return m_SolverName;
            }
            set
            {
                m_SolverName = value;
            }
        }

        public StudyController()
        {
            // Runs at every construction, including the short-lived controllers that StudyData
            // makes only to read a model.
            Resolver.SingletonInterpreter.Initialize();
        }

        public void SetApplication(IObdanixApplication application)
        {
            Application = application;
        }
        
        public void SetCommandController(CommandController aCommandController)
        {
            commandController = aCommandController;
        }

        public string getScriptDirectory()
        {
            return ScriptDirectory;
        }

        public string getDirectory()
        {
            return StudyDirectory;
        }

        public Model getFirstModelInStudyDirectory()
        {
            string name;
            string filename;
            Model model;
            // Returns null when StudyDirectory is null or empty, when neither candidate file
            // exists, or when loading throws.
            if (!string.IsNullOrEmpty(StudyDirectory))
            {
                // The last segment of the folder path names the preferred file: for a folder
                // Studies/Pump, name is Pump. A path ending in a separator gives an empty name.
                name = System.IO.Path.GetFileName(StudyDirectory);
                filename = System.IO.Path.Combine(StudyDirectory, name + Wrappers.AnnotationInterpreter.HiddenString(108));
                if (!File.Exists(filename))
                {
                    // Falls back to a fixed file name when no file is named after the folder.
                    filename = System.IO.Path.Combine(StudyDirectory, Wrappers.AnnotationInterpreter.HiddenString(168));
                }
                if (File.Exists(filename))
                {
                    // The model is created as a Composite model before its contents are read from
                    // the file.
                    model = new Model(Obdanix.SDK.ObdanixModule.Composite);
                    try
                    {
                        model.LoadFromFile(filename);
                        return model;
                    }
                    catch (Exception exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public Solution getSolution()
        {
            // Releasing the previous solution first means at most one is held, and a solution
            // returned by an earlier call is disposed here.
            disposeSolution();
            // An empty solver name or study folder gives null without loading anything.
            if (SolverName != "")
            {
                if (StudyDirectory != "")
                {
                    this.solution = new Solution(Application, null);
                    try
                    {
                        Model firstModelInStudyDirectory = getFirstModelInStudyDirectory();
                        if (firstModelInStudyDirectory == null)
                        {
                            // Without a model the new solution is disposed again, so it does not
                            // stay in the field.
                            disposeSolution();
                            return null;
                        }
                        if (this.solution.Load(SolverName, StudyDirectory, firstModelInStudyDirectory))
                        {
                            // The returned solution stays in the field; the caller must not use it
                            // after the next getSolution or disposeSolution.
                            return this.solution;
                        }
                        disposeSolution();
                        return null;
                    }
                    catch (Exception exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public void disposeSolution()
        {
            if (solution != null)
            {
                solution.Dispose();
            }
            solution = null;
            // Directory.Exists is false for a null path, so nothing is deleted until tempDirectory
            // holds a folder.
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }
        }

        public VariableWindow createVariableWindow()
        {
            VariableWindow variableWindow = new VariableWindow(Application);
            // Texts are translated before the window is handed back.
            variableWindow.TranslateAll();
            return variableWindow;
        }
    }
}
