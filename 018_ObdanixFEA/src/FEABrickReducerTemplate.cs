/*
 * Fits a solid reducer analysis to a selection of exactly one Reducer. IsValid and
 * IsDataFileSimilar store that reducer in mReducer, and Initialize later builds the identification
 * and a single configuration from it, so a selection check has to run before Initialize.
 * IsDataFileSimilar compares the element name and mode or load case saved in the data file with
 * the current ones. Clone is shallow, so a copy shares its configurations list and reducer with
 * the template it came from.
 */
using System;
using System.Collections.Generic;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.Wrappers;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System.ComponentModel.Design;

namespace Obdanix.FEA
{
    public class FEABrickReducerTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEABrickReducerTemplate()
        {
            fileExtension = ".fbr";
            description = "Reducer (solid)";
            configurations = new List<FEABaseConfiguration>();
        }

        /// <summary>
        /// The reducer captured by the last selection check; null when that check did not find a
        /// Reducer.
        /// </summary>
        private Reducer? mReducer;

        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone copies references, so the Clear and Add in Initialize on either copy
            // change the same configurations list.
            return (FEABrickReducerTemplate)this.MemberwiseClone();
        }

        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            // Stays empty unless exactly one Reducer is selected; in that case mReducer also keeps
            // its earlier value.
            string elementName = string.Empty;
            string linkedElementName;
            string linkedCurrentMode;
            if (aSelectionController.selectedList.Count == 1
                && aSelectionController.selectedList[0] is Reducer)
            {
                mReducer = (Reducer)aSelectionController.selectedList[0];
                elementName = FEAHelper.GetElementName(mReducer);
            }

            selectionController = aSelectionController;

            // Built with an empty name and no reducer, only to read the saved data back as report
            // values.
            FEABrickReducerConfiguration configuration = new FEABrickReducerConfiguration(this, "");
            configuration.LoadData();
            Dictionary<string, string> properties = configuration.GetReportValues();

            // Both saved entries must be present; if either is missing, the result is false.
            if (properties.ContainsKey(StrategyVisitorWrapper.HiddenString(156)))
            {
                if (properties.ContainsKey(StrategyVisitorWrapper.HiddenString(160)))
                {
                    linkedElementName = properties[StrategyVisitorWrapper.HiddenString(156)];
                    linkedCurrentMode = properties[StrategyVisitorWrapper.HiddenString(160)];
                    if (elementName == linkedElementName)
                    {
                        // The mode or load case is compared as text: a value of 3 matches only a
                        // stored "3".
                        return aCurrentModeOrLoadCaseValue.ToString() == linkedCurrentMode;
                    }
                }
            }

            return false;
        }

        public override Dictionary<string, string> LoadData()
        {
            FEABrickReducerConfiguration configuration = new FEABrickReducerConfiguration(this, "");
            configuration.LoadData();
            return configuration.GetReportValues();
        }

        public override bool IsValid(SelectionController aSelectionController)
        {
            // Any selection other than a single Reducer clears mReducer, so Initialize then skips
            // building a configuration.
            if (aSelectionController.selectedList.Count == 1)
            {
                if (aSelectionController.selectedList[0] is Reducer)
                {
                    mReducer = (Reducer)aSelectionController.selectedList[0];
                }
                else
                {
                    mReducer = null;
                }
            }
            else
            {
                mReducer = null;
            }

            // Only this overload also requires the reducer to be concentric.
            return mReducer != null && FEAHelper.IsConcentric(mReducer);
        }

        public override bool IsValid(object aObject)
        {
            // Cleared first, so a non-Reducer object drops the earlier capture; no concentric
            // check happens here.
            mReducer = null;

            if (aObject is Reducer)
            {
                mReducer = (Reducer)aObject;
            }

            if (mReducer != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Initialize(IObdanixApplication aApplication, Design aDesign, string aWorkingDirectory, string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex, SelectionController aSelectionController, DrawController aDrawController, Action aOnPropertyChanged, Action aOnMeshingMethod, Action aOnAnalyzingMethod, Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod)
        {
            // The base setup runs first; the identification below reads currentModeOrLoadCaseIndex
            // after it.
            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName, aAnalyzeName, aCurrentModeOrLoadCaseIndex, aSelectionController, aDrawController,
                aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod, aOnResultChanged, aOnReportingMethod
                );

            // Without a captured reducer, the identification and configurations keep their earlier
            // contents.
            if (mReducer != null)
            {
                string elementName = FEAHelper.GetElementName(mReducer);

                // The format text comes from a HiddenString lookup and is filled with the element
                // name and the mode or load case index.
                this.identification = string.Format(StrategyVisitorWrapper.HiddenString(2796), elementName, currentModeOrLoadCaseIndex);

                // Clearing before adding leaves exactly one configuration, tied to the captured
                // reducer.
                this.configurations.Clear();
                this.configurations.Add(new FEABrickReducerConfiguration(this, elementName, mReducer));

            }
        }
    }
}
