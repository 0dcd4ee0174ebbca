/*
 * Defines the analysis template for a reducer shell, whose data files use the ".fmr" extension.
 * IsDataFileSimilar remembers a reducer when it is the only selected item. It then loads the saved
 * report values through a configuration with an empty element id and matches the stored element
 * name and case number. Initialize uses the remembered reducer to build the template's
 * identification and its single configuration. So, for a configuration to exist, IsDataFileSimilar
 * must run with one reducer selected before Initialize is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.Reporting;
using Obdanix.SDK;
using devDept.Eyeshot;
using devDept.Graphics;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;
namespace Obdanix.FEA
{
    public class FEAMeshReducerTemplate : FEABaseTemplate
    {
        /// <summary>
        /// This is assigned only in IsDataFileSimilar and read by Initialize; a later call without
        /// a single reducer selected leaves the earlier value in place.
        /// </summary>
        Reducer m_Reducer;

        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEAMeshReducerTemplate()
        {
            fileExtension = ".fmr";
            description = "Reducer (shell)";
            configurations = new List<FEABaseConfiguration>();
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the configurations list
            // and m_Reducer with this instance, and Initialize clearing the list on one affects
            // both.
            return (FEAMeshReducerTemplate)this.MemberwiseClone();
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            string lElementID = "";

            // Only a selection of exactly one Reducer sets the element id; any other selection
            // leaves lElementID empty.
            if (aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Reducer)
            {
                m_Reducer = (Reducer)aSelectionController.selectedList[0];
                lElementID = FEAHelper.GetElementName(m_Reducer);
            }

            this.selectionController = aSelectionController;

            // The configuration is built with an empty element id, and its LoadData and
            // GetReportValues supply the values stored in the data file.
            FEAMeshReducerConfiguration lConfigurationInfo = new FEAMeshReducerConfiguration(this, "");
            lConfigurationInfo.LoadData();
            Dictionary<string, string> lDataInfo = lConfigurationInfo.GetReportValues();

            // If either key is missing, the method returns false instead of letting the dictionary
            // lookup below throw.
            if (!lDataInfo.ContainsKey(StrategyVisitorWrapper.HiddenString(156)))
                return false;
            if (!lDataInfo.ContainsKey(StrategyVisitorWrapper.HiddenString(160)))
                return false;

            string lFileElementID = lDataInfo[StrategyVisitorWrapper.HiddenString(156)];
            string lFileCaseNumber = lDataInfo[StrategyVisitorWrapper.HiddenString(160)];

            if (lElementID != lFileElementID)
                return false;

            // The case is compared as text, so the value 2 matches a stored "2" but not "02".
            return aCurrentModeOrLoadCaseValue.ToString() == lFileCaseNumber;
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        public override Dictionary<string, string> LoadData()
        {
            // This takes the same loading path as IsDataFileSimilar but returns every stored
            // report value without checking it.
            FEAMeshReducerConfiguration lConfigurationInfo = new FEAMeshReducerConfiguration(this, "");
            lConfigurationInfo.LoadData();
            return lConfigurationInfo.GetReportValues();
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        public override bool IsValid(SelectionController aSelectionController)
        {
            return false;
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        public override void Initialize(IObdanixApplication aApplication,
                                     Design aDesign, string aWorkingDirectory, string aStudyName, string aAnalyzeName,
                                     int aCurrentModeOrLoadCaseIndex, SelectionController aSelectionController,
                                     DrawController aDrawController, Action aOnPropertyChanged, Action aOnMeshingMethod, Action aOnAnalyzingMethod,
                                     Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod)
        {
            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName, aAnalyzeName,
                           aCurrentModeOrLoadCaseIndex, aSelectionController, aDrawController, aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod, aOnResultChanged, aOnReportingMethod);

            // Without a remembered reducer the configurations are left as they are, which for a
            // new template is the empty list from the constructor.
            if (m_Reducer != null)
            {
                string lElementID = FEAHelper.GetElementName(m_Reducer);
                // The identification combines the reducer's element name with the mode or load
                // case index held by the base class after base.Initialize.
                identification = string.Format(StrategyVisitorWrapper.HiddenString(2796), lElementID, currentModeOrLoadCaseIndex);
                // Clearing before adding keeps exactly one configuration even when Initialize runs
                // more than once.
                configurations.Clear();
                configurations.Add(new FEAMeshReducerConfiguration(this, lElementID, m_Reducer));
            }
        }
    }
}
