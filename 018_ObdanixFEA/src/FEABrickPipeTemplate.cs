/*
 * Sets up a finite-element study template for one solid pipe chosen in the model. Both IsValid
 * overloads cache the checked pipe in _Pipe, and Initialize later reads that field to set the
 * identification and build the single configuration, so a successful IsValid call must come before
 * Initialize. IsDataFileSimilar and LoadData each build a temporary configuration only to read its
 * saved report values. IsDataFileSimilar then checks those values against the current pipe name
 * and mode or load case.
 */
using System;
using System.Collections.Generic;
using Obdanix.SDK;
using devDept.Eyeshot;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.FEA
{
    public class FEABrickPipeTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEABrickPipeTemplate()
        {
            fileExtension = ".fbp";
            description = "Pipe (solid)";
            configurations = new List<FEABaseConfiguration>();
        }

        private Pipe _Pipe;

        /// <summary>
        /// MemberwiseClone is a shallow copy, so the clone and the original share the same
        /// configurations list and the same cached pipe.
        /// </summary>
        public override FEABaseTemplate Clone()
        {
            return (FEABrickPipeTemplate)this.MemberwiseClone();
        }

        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            var filename = "";
            // When the selection is not exactly one pipe, filename stays empty and can only match
            // a saved name that is also empty.
            if (aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Pipe)
            {
                _Pipe = (Pipe)aSelectionController.selectedList[0];
                filename = FEAHelper.GetElementName(_Pipe);
            }
            selectionController = aSelectionController;
            // This configuration has an empty name and is never added to configurations; it exists
            // only to read back saved report values.
            var config = new FEABrickPipeConfiguration(this, "");
            config.LoadData();
            var lReportValue = config.GetReportValues();            
            var lStudyFilename = "";
            var lStudyModeValue = "";
            // If the saved report lacks either entry, there is no saved study to compare against,
            // so the data file is treated as not similar.
            if (lReportValue.ContainsKey(StrategyVisitorWrapper.HiddenString(156)))
            {
                lStudyFilename = lReportValue[StrategyVisitorWrapper.HiddenString(156)];
            }
            else
            {
                return false;
            }
            if (lReportValue.ContainsKey(StrategyVisitorWrapper.HiddenString(160)))
            {
                lStudyModeValue = lReportValue[StrategyVisitorWrapper.HiddenString(160)];
            }
            else
            {
                return false;
            }
            if (filename != lStudyFilename)
            {
                return false;
            }
            // The mode is compared as text, so an index of 3 matches a saved "3" but not "03" or
            // "3.0".
            return aCurrentModeOrLoadCaseValue.ToString() == lStudyModeValue;
        }

        public override Dictionary<string, string> LoadData()
        {
            var config = new FEABrickPipeConfiguration(this, "");
            config.LoadData();
            return config.GetReportValues();
        }

        /// <summary>
        /// Besides answering, this replaces the cached pipe, so a failed check leaves Initialize
        /// with no pipe to configure.
        /// </summary>
        public override bool IsValid(SelectionController aSelectionController)
        {
            if ( aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Pipe )
            {
                _Pipe = (Pipe)aSelectionController.selectedList[0];
            }
            else
            {
                _Pipe = null;
            }
            return _Pipe != null;
        }

        public override bool IsValid(object aObject)
        {
            // The cache is cleared first, so a non-pipe argument also discards any pipe from an
            // earlier check.
            _Pipe = null;
            if ( aObject is Pipe )
            {
                _Pipe = (Pipe)aObject;
            }
            return _Pipe != null;
        }

        public override void Initialize(IObdanixApplication aApplication,
                                        Design aDesign,
                                        string aWorkingDirectory,
                                        string aStudyName,
                                        string aAnalyzeName,
                                        int aCurrentModeOrLoadCaseIndex,
                                        SelectionController aSelectionController,
                                        DrawController aDrawController,
                                        Action aOnPropertyChanged,
                                        Action aOnMeshingMethod,
                                        Action aOnAnalyzingMethod,
                                        Action<PlotMode, double, bool> aOnResultChanged,
                                        Action<string, string> aOnReportingMethod)
        {

            base.Initialize(aApplication,
                    aDesign,
                    aWorkingDirectory,
                    aStudyName,
                    aAnalyzeName,
                    aCurrentModeOrLoadCaseIndex,
                    aSelectionController,
                    aDrawController,
                    aOnPropertyChanged,
                    aOnMeshingMethod,
                    aOnAnalyzingMethod,
                    aOnResultChanged,
                    aOnReportingMethod);
            // Without a cached pipe, identification is not set here and configurations is left as
            // it was.
            if ( _Pipe != null )
            {
                var filename = FEAHelper.GetElementName(_Pipe);
                // Formatted from the pipe's element name and the mode or load case index as held
                // after the base call.
                identification = string.Format(StrategyVisitorWrapper.HiddenString(2796), filename, currentModeOrLoadCaseIndex);
                // Clearing before adding keeps exactly one configuration, even when Initialize
                // runs more than once.
                configurations.Clear();
                configurations.Add(new FEABrickPipeConfiguration(this, filename, _Pipe));
            }
        }
    }
}
