/*
 * Loads a piping model for a study from a card file and a companion file whose name is derived
 * from it, and asks for a calculation code to start a new model when neither file exists.
 * SetApplication stores the host and loads a native library from the extensions directory.
 * ApplicationStarted registers two integer settings and builds the shared command history.
 * LoadMetal reads those settings, indexes the model's nodes, points the command history at the new
 * model and notifies every model observer. Every method here uses m_Application, so SetApplication
 * must run first.
 */
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public class ModelController : IObdanixPlugin
        , IObdanixMetalLoader
        , IObdanixStartApplicationObserver
    {
        /// <summary>
        /// Set only by SetApplication; the other methods cast it to IObdanixPluginRegistry without
        /// a null check.
        /// </summary>
        private IObdanixApplication m_Application;

        public string Title
        {
            get { return AnnotationInterpreter.HiddenString(6744); }
        }

        public string Description
        {
            get { return AnnotationInterpreter.HiddenString(6748); }
        }
        /// <summary>
        /// Replaced on each LoadMetal call that gets past the PrepareIssuer check; observers and
        /// the command history receive this reference.
        /// </summary>
        private Model m_Model;

        /// <summary>
        /// The program's one undo/redo history, created at start and handed to every command
        /// observer plug-in; it follows the model that LoadMetal loads.
        /// </summary>
        private CommandController m_CommandController;

        /// <summary>
        /// Sends the current model to each model observer as a Design model, with the flag passed
        /// through; LoadMetal passes true.
        /// </summary>
        private void SelectParameter(bool a)
        {
            var plugins = (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>();
            foreach (var plugin in plugins)
            {
                ((IObdanixModelObserver)plugin).ModelChanged(m_Model, ModelType.Design, a);
            }
        }
      

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;

            String dllPath = Path.Combine(m_Application.GetExtensionsDirectory(), AnnotationInterpreter.HiddenString(6752));

            // When the library file is missing, a message is shown and PSLibrary stays
            // uninitialized, but the host reference is already stored.
            if (!File.Exists(dllPath))
            {
                MessageBox.Show(AnnotationInterpreter.HiddenString(6756) + dllPath);
                return;
            }

            PSLibrary.Initialize(dllPath);
        }

        public void LoadMetal(string Filename, ObdanixModule aStudyType, string aSolverName)
        {
            // On a false result nothing changes: the previous model stays and no observer is
            // notified.
            if (!AnnotationInterpreter.PrepareIssuer(1708))
                return;

            // The fresh model is kept when no file can be read, so the steps below always have a
            // model to fill or index.
            m_Model = new Model(aStudyType);

            // If Filename does not contain the replaced substring, corFilename equals Filename and
            // both branches below work on the same file.
            string corFilename = Filename.Replace(AnnotationInterpreter.HiddenString(112), AnnotationInterpreter.HiddenString(108));

            bool intsys = false;
            if (File.Exists(corFilename))
            {
                try
                {
                    // A model already held by ModelHelper is used instead of reading the companion
                    // file.
                    if (ModelHelper.currentModel != null)
                    {
                        m_Model = ModelHelper.currentModel;
                    }
                    else
                    {
                        m_Model.LoadFromFile(corFilename);
                    }
                    
                    intsys = true;
                }
                catch
                {
                    // After a failed load intsys stays false, so the card file is parsed in full
                    // below and the companion file is rewritten.
                    MessageBox.Show(AnnotationInterpreter.HiddenString(6760));
                }
            }
            
            if (File.Exists(Filename))
            {
                IList<string> cardLines = File.ReadAllLines(Filename, Encoding.GetEncoding(AnnotationInterpreter.HiddenString(3416)));

                if (intsys)
                {
                    int fl;
                    char fh;
                    bool idis;
                    // With the companion model loaded, the cards are read into its card and error
                    // lists; the three out values are not used afterwards.
                    FreReader.ReadCards(Filename, cardLines, m_Model.Cards, m_Model.Errors, out fl, out fh, out idis, 0, -1);
                    if (m_Model.Cards.Count > 0)
                    {
                        m_Model.CheckPIPESTRESSCompatibility();
                    }
                }
                else
                {
                    m_Model.ReadFreFile(Filename, cardLines, double.NaN, double.NaN, double.NaN);
                    // Saving the companion file here means the next load of this file takes the
                    // intsys path.
                    m_Model.SaveToFile(corFilename);
                }
            }

            if (!File.Exists(corFilename) && !File.Exists(Filename))
            {
                // Picks the first solver whose name matches; if none matches or the dialog returns
                // null, the model stays empty and nothing is saved.
                var solvers = (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>();
                IObdanixSolver selectedSolver = null;
                foreach (var item in solvers)
                {
                    if (((IObdanixSolver)item).GetSolverName() == aSolverName)
                    {
                        selectedSolver = (IObdanixSolver)item;
                        break;
                    }
                }

                if (selectedSolver != null)
                {
                    CalculationCodeWindow calculationCodeWindow = new CalculationCodeWindow(m_Application, aStudyType, selectedSolver);
                    CalculationCode calculationCode = calculationCodeWindow.ShowModal();

                    if (calculationCode != null)
                    {
                        m_Model.CalculationCode = calculationCode;

                        if (ModelHelper.linkedModels.Count() > 0)
                        {
                            // Only the first linked study's vertical axis is copied into the new
                            // model.
                            StudyData lastModel = ModelHelper.linkedModels.datas[0];
                            m_Model.ZVertical = lastModel.model.ZVertical;
                        }

                        m_Model.SaveToFile(corFilename);
                    }
                }
            }

            // Both values default to 1 when the host has no settings controller; otherwise they
            // come from the two settings that ApplicationStarted registers.
            int FLo = 1;
            int FHi = 1;
            var cws = m_Application.GetSettingsController();
            if (cws != null)
            {
                FLo = Convert.ToInt32(cws.GetSettingValue(AnnotationInterpreter.HiddenString(6764), AnnotationInterpreter.HiddenString(6768)));
                FHi = Convert.ToInt32(cws.GetSettingValue(AnnotationInterpreter.HiddenString(6764), AnnotationInterpreter.HiddenString(6772)));
            }

            ModelHelper.InitializeNodeIndex(m_Model, FLo, FHi);
            // Before ApplicationStarted has run this field is null, and the command history is not
            // re-pointed.
            if (m_CommandController != null)
            {
                m_CommandController.model = m_Model;
            }
            SelectParameter(true);
        }

        public void ApplicationStarted()
        {
            IObdanixSettingsController cws = m_Application.GetSettingsController();
            if (cws != null)
            {
                // Registers both settings with a default of 1 under the same section and keys that
                // LoadMetal reads.
                cws.AddSettingIntValue(AnnotationInterpreter.HiddenString(6764), AnnotationInterpreter.HiddenString(6776), AnnotationInterpreter.HiddenString(6768), 1);
                cws.AddSettingIntValue(AnnotationInterpreter.HiddenString(6764), AnnotationInterpreter.HiddenString(6776), AnnotationInterpreter.HiddenString(6772), 1);
            }

            // Every plug-in is registered by now: the command history is created once and handed
            // to each command observer.
            m_CommandController = new CommandController();
            m_CommandController.SetApplication(m_Application);
            foreach (var plugin in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixCommandObserver>())
            {
                ((IObdanixCommandObserver)plugin).SetCommandController(m_CommandController);
            }
        }
    }
}
