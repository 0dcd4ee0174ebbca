/*
 * Page that shows a study's properties, its preview image and a list of key/value metal data.
 * ShowStudyInformations stores the study and resolves its directory into fields that the script
 * button handler and ExecuteMetalDataScript reuse, so it must run before a click does anything.
 * Cached metal data is loaded from a JSON file only when that file is newer than the study file.
 * Clicking the script button runs the configured Python script through the controller found by
 * InitializePython, writes the result to the same JSON cache and rebuilds the list.
 */
using Obdanix.SDK;
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Shapes;
using Shell = Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using System.IO;
using Path = System.IO.Path;
using Newtonsoft.Json;
using Obdanix.Script;
using Obdanix.Python;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Home.Explorer
{
    /// <summary>
    /// Logique d'interaction pour StudyInfoPage.xaml
    /// </summary>
    public partial class StudyInfoPage : Page
    {
        /// <summary>
        /// Cast to IObdanixPluginRegistry to find Python plugins, and queried for settings and the
        /// data directory.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Stays null when no plugin offers a PythonController, and ExecuteMetalDataScript then
        /// skips running the script.
        /// </summary>
        private PythonController m_Python37Controller;
        /// <summary>
        /// Set by ShowStudyInformations and used for the preview, the metal data cache and the
        /// script model paths.
        /// </summary>
        private string m_StudyDirectory;

        /// <summary>
        /// A null study makes the script button handler return at once; the code lookup predicates
        /// also read it.
        /// </summary>
        private StudyModel m_Study;

        public StudyInfoPage(IObdanixApplication aApplication)
        {
            InitializeComponent();
            m_Application = aApplication;
        }

        /// <summary>
        /// Keeps the first plugin whose current controller is a PythonController and ignores the
        /// rest; a message box reports when none matches.
        /// </summary>
        public void InitializePython()
        {
            foreach (IObdanixPythonObservable l_PythonObservable in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixPythonObservable>())
            {
                var l_Python37Controller = l_PythonObservable.GetCurrentPythonController();

                if (l_Python37Controller is PythonController)
                {
                    m_Python37Controller = (PythonController)l_Python37Controller;
                    break;
                }
            }

            if (m_Python37Controller is null)
            {
                MessageBox.Show(StringDefinitions.STR02177_003);
            }
        }

        async public void ShowStudyInformations(string aProjectDirectory, StudyModel aStudy)
        {
            m_Study = aStudy;
            // A null study or a missing directory returns after this clear, so the text fields
            // keep the previous study's values.
            MetalDatas.Children.Clear();

            if (m_Study is null)
            {
                return;
            }

            // An empty StudyDirectory means a folder named after the study under the project
            // directory, e.g. project "Proj" and study "S" gives "Proj\S".
            m_StudyDirectory = m_Study.StudyDirectory == "" ? Path.Combine(aProjectDirectory, m_Study.StudyName) : m_Study.StudyDirectory;

            if (!Directory.Exists(m_StudyDirectory))
            {
                ScriptButton.Visibility = Visibility.Hidden;
                return;
            }

            Name.Text = m_Study.StudyName;
            Solver.Text = m_Study.SolverName;
            // A Gravity value of 0 picks STR02104, and any other value picks STR02105.
            Gravity.Text = m_Study.Gravity == 0 ? StringDefinitions.STR02104 : StringDefinitions.STR02105;
            Units.Text = m_Study.Units == (int)UNITSYSTEM.USA ? StringDefinitions.STR02108 : StringDefinitions.STR02109;
            Plant.Text = m_Study.Plant;
            Engineer.Text = m_Study.Engineer;
            Code.Text = "";
            Edition.Text = "";

            // A space code means no code, so Code and Edition stay empty.
            if (m_Study.Code != ' ')
            {
                CodeEditionsDef l_Def;

                // Piping studies search the piping definitions and every other type the structure
                // ones; Find returns the first definition whose Code matches, or null.
                if (m_Study.Type == ObdanixModule.PIPING)
                {
                    l_Def = PipingCode.Defs.Find(IsStudyPipingCode);
                }
                else
                {
                    l_Def = StructureCode.Defs.Find(IsStudyStructureCode);
                }

                if (l_Def is not null)
                {
                    Code.Text = l_Def.Name;

                    // Edition stays empty when the study's edition is not a key of this
                    // definition.
                    if (l_Def.Editions.TryGetValue(m_Study.Edition, out string l_Edition))
                    {
                        Edition.Text = l_Edition;
                    }
                }
            }

            string l_PreviewPath = Path.Combine(m_StudyDirectory, "preview.png");
            if (File.Exists(l_PreviewPath))
            {
                // The whole file is read into memory, so the bitmap keeps no handle on
                // preview.png.
                MemoryStream l_PreviewImageStream = new MemoryStream();
                BitmapImage l_PreviewImage = new BitmapImage();
                byte[] l_PreviewImageBytes = File.ReadAllBytes(l_PreviewPath);
                l_PreviewImageStream.Write(l_PreviewImageBytes, 0, l_PreviewImageBytes.Length);
                // Write leaves the position at the end, so the stream must be rewound or the
                // decoder would find no data.
                l_PreviewImageStream.Position = 0;
                l_PreviewImage.BeginInit();
                l_PreviewImage.StreamSource = l_PreviewImageStream;
                l_PreviewImage.EndInit();
                Preview.Source = l_PreviewImage;
            }
            else
            {
                Preview.Source = null;
            }

            // Shown only when a settings controller exists and the configured script name differs
            // from STR02187, which is the same test ExecuteMetalDataScript uses before running a
            // script.
            ScriptButton.Visibility = Visibility.Hidden;
            IObdanixSettingsController l_SettingsController = m_Application.GetSettingsController();
            if ((l_SettingsController is not null) && ((string)l_SettingsController.GetSettingValue(SettingDefinitions.STR02186_001, SettingDefinitions.STR02186_002) != StringDefinitions.STR02187))   
            {
                ScriptButton.Visibility = Visibility.Visible;
            }

            // Study file is <StudyName>+STR02188, falling back to STR02189; ExecuteMetalDataScript
            // picks MetalFilename the same way.
            string l_FilePath = Path.Combine(m_StudyDirectory, m_Study.StudyName + StringDefinitions.STR02188);
            if (!File.Exists(l_FilePath))
            {
                l_FilePath = Path.Combine(m_StudyDirectory, StringDefinitions.STR02189);
            }

            string l_MetalDataPath = Path.Combine(m_StudyDirectory, StringDefinitions.STR02190);

            List<KeyValuePair<string, string>> l_MetalDatas;
            // The cache is used only if it was written after the study file, so editing the study
            // discards old results. For a missing file GetLastWriteTime returns a fixed earliest
            // date, so an existing cache then counts as newer.
            if (File.Exists(l_MetalDataPath) && File.GetLastWriteTime(l_MetalDataPath) > File.GetLastWriteTime(l_FilePath))
            {
                l_MetalDatas = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(File.ReadAllText(l_MetalDataPath));
            }
            else
            {
                l_MetalDatas = new List<KeyValuePair<string, string>>();
            }

            MetalDatas.Children.Clear();
            foreach (KeyValuePair<string, string> l_MetalData in l_MetalDatas)
            {
                MetalDatas.Children.Add(new MetalData(l_MetalData.Key, l_MetalData.Value));
            }
        }

        /// <summary>
        /// Builds a solver ScriptModel for the study and runs the script named in settings, loaded
        /// from data directory / STR02191 / script name / STR02192. It returns whatever the script
        /// stored in the model, or an empty list when there is no settings controller or the name
        /// equals STR02187.
        /// </summary>
        private List<KeyValuePair<string, string>> ExecuteMetalDataScript(StudyModel aStudy)
        {
            ScriptModel l_Script = new ScriptModel(ScriptType.SOLVER, ObdanixModule.PIPING);
            l_Script.StudyDirectory = m_StudyDirectory;
            l_Script.SetApplication(m_Application);
            l_Script.MetalFilename = Path.Combine(m_StudyDirectory, aStudy.StudyName + StringDefinitions.STR02188);

            if (!File.Exists(l_Script.MetalFilename))
            {
                l_Script.MetalFilename = Path.Combine(m_StudyDirectory, StringDefinitions.STR02189);
            }

            l_Script.SolverName = aStudy.SolverName;
            IObdanixSettingsController l_SettingsController = m_Application.GetSettingsController();

            if (l_SettingsController is not null)
            {
                string l_ScriptName = (string)l_SettingsController.GetSettingValue(SettingDefinitions.STR02186_001,SettingDefinitions.STR02186_002);
                if (l_ScriptName != StringDefinitions.STR02187)
                {
                    string l_ScriptContent = File.ReadAllText(Path.Combine(Path.Combine(Path.Combine(m_Application.GetDatasDirectory(), StringDefinitions.STR02191), l_ScriptName), StringDefinitions.STR02192));

                    if (m_Python37Controller is not null)
                    {
                        // Without a Python controller the script does not run, but getData is
                        // still returned.
                        m_Python37Controller.ExecuteScript(l_ScriptContent, l_Script, l_Script.getScriptDirectory(), StringDefinitions.STR02177_096, false);
                    }
                    return l_Script.getData();
                }
                return new List<KeyValuePair<string, string>>();
            }
            return new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Clears and hides the list and runs the script on the UI thread. It then saves the result
        /// as the JSON cache and refills the list.
        /// </summary>
        private void ScriptButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_Study is null)
            {
                return;
            }

            MetalDatas.Children.Clear();
            MetalDatas.Visibility = Visibility.Hidden;

            RefreshControlVisual(MetalDatas);
            RefreshControlVisual(MetalDatas);
            RefreshControlVisual(MetalDatas);
            RefreshControlVisual(MetalDatasScrollViewer);
            RefreshControlVisual(MetalDatasScrollViewer);
            RefreshControlVisual(MetalDatasScrollViewer);

            UIServices.SetBusyState();

            string l_MetalDataPath = Path.Combine(m_StudyDirectory, StringDefinitions.STR02190);

            List<KeyValuePair<string, string>> l_MetalDatas = this.ExecuteMetalDataScript(m_Study);

            string l_SerializedResult = JsonConvert.SerializeObject(l_MetalDatas);
            // The newer timestamp makes ShowStudyInformations load this cache until the study file
            // changes again. An empty result is written too.
            File.WriteAllText(l_MetalDataPath, l_SerializedResult);

            foreach (KeyValuePair<string, string> l_MetalData in l_MetalDatas)
            {
                MetalDatas.Children.Add(new MetalData(l_MetalData.Key, l_MetalData.Value));
            }

            MetalDatas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Focuses the element, then synchronously invalidates and re-lays it out through the
        /// dispatcher at Render priority; Invoke returns only after the delegate has run.
        /// </summary>
        public void RefreshControlVisual(UIElement aControl)
        {
            aControl.Focus();
            Application.Current.Dispatcher.Invoke(delegate { aControl.InvalidateVisual(); aControl.UpdateLayout(); }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Both predicates compare a definition's Code with the current study's code, so m_Study
        /// must be set when Find calls them.
        /// </summary>
        private bool IsStudyPipingCode(CodeEditionsDef codeEditions) => codeEditions.Code == m_Study.Code;

        private bool IsStudyStructureCode(CodeEditionsDef codeEditions) => codeEditions.Code == m_Study.Code;
    }
}
