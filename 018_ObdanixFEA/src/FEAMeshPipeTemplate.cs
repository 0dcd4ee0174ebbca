/*
 * Ties finite-element configuration data to a single pipe taken from the selection. The validity
 * and similarity checks store the chosen pipe in m_Pipe, and Initialize later reads that field to
 * build its configuration, so one of those checks must run before Initialize. Saved data is read
 * through a fresh configuration created with an empty identification, whose report values are
 * returned or compared with the current pipe and mode or load case.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.SDK;
using Obdanix.Wrappers;
using devDept.Eyeshot;
using System.Runtime.CompilerServices;


namespace Obdanix.FEA
{
    public class FEAMeshPipeTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEAMeshPipeTemplate()
        {
            fileExtension = ".fmp";
            description = "Pipe (shell)";
            configurations = new List<FEABaseConfiguration>();
        }

        /// <summary>
        /// Pipe recorded by the last selection check; it stays null until a single Pipe is found.
        /// </summary>
        Pipe m_Pipe = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the configurations list and m_Pipe
            // reference with this template.
            return (FEAMeshPipeTemplate)MemberwiseClone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            string lIdentification = "";
            // With anything other than exactly one selected Pipe, lIdentification stays empty and
            // m_Pipe keeps whatever value it had before.
            if (aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Pipe)
            {
                m_Pipe = (Pipe)aSelectionController.selectedList[0];
                lIdentification = FEAHelper.GetElementName(m_Pipe);
            }
            selectionController = aSelectionController;

            FEAMeshPipeConfiguration config = new FEAMeshPipeConfiguration(this, "");
            config.LoadData();
            Dictionary<string, string> dictionary = config.GetReportValues();

            // Saved data lacking either report key cannot be matched, so it is treated as not
            // similar.
            if (!dictionary.ContainsKey(StrategyVisitorWrapper.HiddenString(156)) ||
                !dictionary.ContainsKey(StrategyVisitorWrapper.HiddenString(160)))
            {
                return false;
            }

            string lIdentification2 = dictionary[StrategyVisitorWrapper.HiddenString(156)];
            string lCurrentModeOrLoadCaseValue = dictionary[StrategyVisitorWrapper.HiddenString(160)];

            if (lIdentification != lIdentification2)
            {
                return false;
            }
            // The mode or load case is compared as text: index 3 matches only a stored value of
            // exactly "3".
            return aCurrentModeOrLoadCaseValue.ToString() == lCurrentModeOrLoadCaseValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> LoadData()
        {
            // Same read as in IsDataFileSimilar, but returns the report values without comparing
            // them.
            FEAMeshPipeConfiguration config = new FEAMeshPipeConfiguration(this, "");
            config.LoadData();
            return config.GetReportValues();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(SelectionController aSelectionController)
        {
            // Clears m_Pipe unless exactly one Pipe is selected, so a stale pipe does not carry
            // over to Initialize.
            if (aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Pipe)
            {
                m_Pipe = (Pipe)aSelectionController.selectedList[0];
            }
            else
            {
                m_Pipe = null;
            }
            return m_Pipe != null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(object aObject)
        {
            // Resetting first means any non-Pipe object, including null, leaves m_Pipe null.
            m_Pipe = null;
            if (aObject is Pipe)
            {
                m_Pipe = (Pipe)aObject;
            }
            return m_Pipe != null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(IObdanixApplication aApplication, Design aDesign, 
            string aWorkingDirectory, string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex,
            SelectionController aSelectionController, DrawController aDrawController, Action aOnPropertyChanged, Action aOnMeshingMethod, 
            Action aOnAnalyzingMethod, Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod )
        {

            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName, aAnalyzeName, aCurrentModeOrLoadCaseIndex,
            aSelectionController, aDrawController, aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod,
            aOnResultChanged, aOnReportingMethod);

            // Without a pipe from a prior check, the configurations list is left as it was.
            if (m_Pipe!=null)
            {
                string lIdentification = FEAHelper.GetElementName( m_Pipe);
                // For example, pipe name "P1" with index 2 gives "P1: 2".
                identification = string.Format("{0}: {1}", lIdentification, currentModeOrLoadCaseIndex);
                // Clearing first keeps exactly one configuration even when Initialize is called
                // repeatedly.
                configurations.Clear();
                configurations.Add(new FEAMeshPipeConfiguration(this, lIdentification, m_Pipe));

            }
        }
        internal static bool ComputeError()
        {
            // Always returns true.
            return true;
        }
        internal static bool ListError()
        {
            // Always returns false.
            return false;
        }
    }
}
