/*
 * Base type for FEA templates: it holds descriptive metadata, a list of named configurations, and
 * the application context and callbacks that Initialize stores. Its virtual members return false
 * or null here, so real validation, cloning, data comparison and loading come only from derived
 * templates. GetConfigurationNames and GetConfiguration both loop over configurations, so that
 * list must be assigned before either is called.
 */
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using devDept.Eyeshot;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
namespace Obdanix.FEA
{
    public class FEABaseTemplate
    {
        public string fileExtension;
        public ImageSource image;
        public string description;
        public string identification;
        public string studyName;
        public string analyseName;
        /// <summary>
        /// Nothing in this class assigns this list, so it stays null until a caller or subclass
        /// sets it, and the lookups below then throw NullReferenceException.
        /// </summary>
        public List<FEABaseConfiguration> configurations;
        public bool acceptCompression = false;
        public IObdanixApplication application;
        public string workingDirectory;
        /// <summary>
        /// Starts at 0 and is overwritten by the value passed to Initialize.
        /// </summary>
        public int currentModeOrLoadCaseIndex = 0;
        public SelectionController selectionController;
        public DrawController drawController;
        public Design design;
        /// <summary>
        /// These callbacks are only stored by Initialize and are never invoked in this class.
        /// </summary>
        public Action onPropertyChanged;
        public Action onMeshing;
        public Action onAnalyzing;
        public Action<PlotMode, double, bool> onResultChanged;
        public Action<string, string> OnReporting;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(SelectionController aSelectionController)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(object aObject)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Initialize(IObdanixApplication aApplication, Design aDesign, string aWorkingDirectory, string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex, SelectionController aSelectionController, DrawController aDrawController,
            Action aOnPropertyChanged, Action aOnMeshingMethod, Action aOnAnalyzingMethod, Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod)
        {
            application = aApplication;
            design = aDesign;
            workingDirectory = aWorkingDirectory;
            studyName = aStudyName;
            analyseName = aAnalyzeName;
            currentModeOrLoadCaseIndex = aCurrentModeOrLoadCaseIndex;
            selectionController = aSelectionController;
            drawController = aDrawController;
            onPropertyChanged = aOnPropertyChanged;
            onMeshing = aOnMeshingMethod;
            onAnalyzing = aOnAnalyzingMethod;
            onResultChanged = aOnResultChanged;
            OnReporting = aOnReportingMethod;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetConfigurationNames()
        {
            // Names come back in list order, and duplicate names are kept.
            List<string> configNames = new List<string>();
            foreach (FEABaseConfiguration configuration in configurations)
            {
                configNames.Add(configuration.name);
            }
            return configNames;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FEABaseConfiguration GetConfiguration(string aName)
        {
            foreach (FEABaseConfiguration configuration in configurations)
            {
                // String equality is ordinal and case-sensitive; the first match wins, so a later
                // configuration with the same name is never returned.
                if (configuration.name == aName)
                {
                    return configuration;
                }
            }
            // No match, including an empty list, gives null.
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual FEABaseTemplate Clone()
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Dictionary<string, string> LoadData()
        {
            return null;
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        internal static bool FindError()
        {
            return true;
        }
        /// <summary>
        /// Always returns false.
        /// </summary>
        internal static bool ForgotError()
        {
            return false;
        }
    }
}
