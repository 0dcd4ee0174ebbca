/*
 * Works with a single selected anchor plate for a shell analysis. IsValid stores that plate in
 * m_SchemaWrapper, and Initialize then builds the configuration list from it, so IsValid must run
 * before Initialize. LoadData and IsDataFileSimilar do not use the configuration list; each builds
 * a fresh FEAAnchorPlateConfiguration, loads it and reads its report values. Which hole-position
 * configurations are offered depends on the stored hole option and on the plate's Tolerance.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using devDept.Eyeshot;
using System;
using System.Collections.Generic;

namespace Obdanix.FEA
{
    public class FEAAnchorPlateTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEAAnchorPlateTemplate()
        {
            fileExtension = ".fap";
            description = "Anchor plate (shell)";
            configurations = new List<FEABaseConfiguration>();
        }

        /// <summary>
        /// Holds the anchor plate from the last IsValid call, or null if that call did not see one.
        /// Initialize does nothing beyond the base setup while this is null.
        /// </summary>
        private AnchorPlate m_SchemaWrapper;

        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the configurations list
            // and the captured plate with the original.
            return (FEAAnchorPlateTemplate)this.MemberwiseClone();
        }

        /// <summary>
        /// True only when the stored value under the pressure-stress key equals the selected
        /// plate's node name and the value under the allowable-stress key equals the given integer
        /// as text. For example, with node "N10" and value 3, the stored values must be "N10" and
        /// "3".
        /// </summary>
        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            // Stays empty unless exactly one anchor plate is selected, so the name check can then
            // match only an empty stored value.
            var tempLabel = "";
            if (aSelectionController.selectedList.Count == 1)
            {
                var tempSelectedItem = aSelectionController.selectedList[0];
                if (tempSelectedItem is Obdanix.MetaPiping.Core.AnchorPlate tempObject)
                {
                    tempLabel = tempObject.Node.Name;
                }
            }
            selectionController = aSelectionController;
            var sourceConfiguration = new FEAAnchorPlateConfiguration(this);
            sourceConfiguration.LoadData();
            var sourceProperties = sourceConfiguration.GetReportValues();
            // A missing key returns false instead of letting the dictionary indexer below throw.
            if (!sourceProperties.ContainsKey(FEABaseConfiguration.strPRESSURE_STRESS_INPUTKEY))
            {
                return false;
            }
            if (!sourceProperties.ContainsKey(FEABaseConfiguration.strALLOWABLE_STRESS_INPUTKEY))
            {
                return false;
            }
            var tempStringValue = sourceProperties[FEABaseConfiguration.strPRESSURE_STRESS_INPUTKEY];
            var tempString = sourceProperties[FEABaseConfiguration.strALLOWABLE_STRESS_INPUTKEY];
            if (tempLabel == tempStringValue)
                return aCurrentModeOrLoadCaseValue.ToString() == tempString;
            else
                return false;
        }

        /// <summary>
        /// Returns the report values of a newly loaded configuration; the configurations list is
        /// not changed.
        /// </summary>
        public override Dictionary<string, string> LoadData()
        {
            var feaPlateConfiguration = new FEAAnchorPlateConfiguration(this);
            feaPlateConfiguration.LoadData();
            return feaPlateConfiguration.GetReportValues();
        }

        /// <summary>
        /// Sets the plate on every call, so a plate captured by an earlier call does not survive a
        /// selection with zero, several or non-plate items.
        /// </summary>
        public override bool IsValid(SelectionController aSelectionController)
        {
            if(aSelectionController.selectedList.Count == 1)
            {
                {
                    var tempSelectedItem = aSelectionController.selectedList[0];
                    if(tempSelectedItem is Obdanix.MetaPiping.Core.AnchorPlate tempObject)
                    {
                        m_SchemaWrapper = tempObject;
                    }
                    else
                    {
                        m_SchemaWrapper = null;
                    }
                }
            }
            else
            {
                m_SchemaWrapper = null;
            }

            return m_SchemaWrapper != null;
        }

        /// <summary>
        /// Same rule as the selection overload, applied to one object: anything that is not an
        /// anchor plate clears the stored plate.
        /// </summary>
        public override bool IsValid (object aObject)
        {

            if(aObject is Obdanix.MetaPiping.Core.AnchorPlate tempObject)
            {
                m_SchemaWrapper = tempObject;
            }
            else
            {
                m_SchemaWrapper = null;
            }

            return m_SchemaWrapper != null;
        }

        public override void Initialize(IObdanixApplication aApplication, Design aDesign, string aWorkingDirectory, string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex, SelectionController aSelectionController, DrawController aDrawController, Action aOnPropertyChanged, Action aOnMeshingMethod, Action aOnAnalyzingMethod, Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod)
        {
            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName, aAnalyzeName, aCurrentModeOrLoadCaseIndex, aSelectionController, aDrawController, aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod, aOnResultChanged, aOnReportingMethod);

            // Without a captured plate the configurations list is neither cleared nor rebuilt.
            if (m_SchemaWrapper != null) {
                // For example, node "N10" with index 2 gives "Temp_N10_2".
                identification = string.Format("Temp_{0}_{1}", m_SchemaWrapper.Node.Name, currentModeOrLoadCaseIndex);
                configurations.Clear();
                // The stored option is compared with translated text, so a match depends on the
                // current translation of these keys.
                var tempDefaultOption = application.GetTranslated("FEA_AP_DEFAULT");
                var tempExternalOption = application.GetTranslated("FEA_AP_EXTERNAL");
                var tempInternalOption = application.GetTranslated("FEA_AP_INTERNAL");
                var sourceConfiguration = new FEAAnchorPlateConfiguration(this);
                sourceConfiguration.LoadData();
                var sourceProperties = sourceConfiguration.GetReportValues();
                // When a hole option is stored, exactly one configuration is built. External or
                // Internal is used only if the option text matches and Tolerance is above zero; in
                // every other case Centered is used. For example, a stored External option with
                // Tolerance 0 yields Centered.
                if(sourceProperties.ContainsKey(FEABaseConfiguration.strHOLE_OPTION_INPUTKEY))
                {
                    var tempOption = sourceProperties[FEABaseConfiguration.strHOLE_OPTION_INPUTKEY];
                    if(tempOption == tempExternalOption && m_SchemaWrapper.Tolerance > 0)
                    {
                        configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_EXTERNAL"), m_SchemaWrapper, HolePositionOffset.External));
                        return;
                    }
                    else if(tempOption == tempInternalOption && m_SchemaWrapper.Tolerance > 0)
                    {
                        configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_INTERNAL"), m_SchemaWrapper, HolePositionOffset.Internal));
                        return;
                    }

                    configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_DEFAULT"), m_SchemaWrapper, HolePositionOffset.Centered));
                    return;
                }
                else
                {
                    // With no stored option, Centered comes first, and External and Internal
                    // follow only when Tolerance is above zero. This gives either one or three
                    // configurations.
                    configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_DEFAULT"), m_SchemaWrapper, HolePositionOffset.Centered));
                }
                if(m_SchemaWrapper.Tolerance > 0)
                {
                    configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_EXTERNAL"), m_SchemaWrapper, HolePositionOffset.External));
                    configurations.Add(new FEAAnchorPlateConfiguration(this, application.GetTranslated("FEA_AP_INTERNAL"), m_SchemaWrapper, HolePositionOffset.Internal));
                }
            }
        }
    }
}
