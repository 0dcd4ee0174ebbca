/*
 * Offers a solid-bend analysis template that accepts only a single non-miter bend whose two nodes
 * are not generated and whose neighbour at each end is a pipe or nothing. IsValid stores the
 * accepted bend in _SelectedBend, and Initialize later builds the identification and the single
 * configuration from that stored bend, so a successful IsValid must come before Initialize.
 * LoadData and IsDataFileSimilar read stored results through a fresh configuration built with an
 * empty name and use its report values. IsDataFileSimilar also overwrites _SelectedBend and
 * selectionController from the selection it is given.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using Obdanix.Wrappers;
using devDept.Eyeshot;

namespace Obdanix.FEA
{
    public class FEABrickBendTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEABrickBendTemplate()
        {
            fileExtension = ".fbb";
            description = "Bend (solid)";
            configurations = new List<FEABaseConfiguration>();
        }

        #region Private Fields

        /// <summary>
        /// Set by IsValid and IsDataFileSimilar, read by Initialize; it stays null when the last
        /// check rejected the object.
        /// </summary>
        private Bend _SelectedBend;

        #endregion

        #region FEATemplate Functions

        /// <inheritdoc />
        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone is a shallow copy, so the clone and the original hold the same
            // configurations list and the same bend reference.
            return (FEABrickBendTemplate)MemberwiseClone();
        }

        /// <inheritdoc />
        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            string fGeometryName = string.Empty;
            Dictionary<string, string> fReportValues = null;
            string fCurrentModeOrLoadCaseValue = "", fCurrentSelectCurvedPipeName = "";

            // When the selection is not exactly one bend, fGeometryName stays empty and the name
            // comparison below runs against an empty name.
            if (aSelectionController.selectedList.Count == 1)
            {
                if (aSelectionController.selectedList[0] is Bend)
                {
                    _SelectedBend = (Bend)aSelectionController.selectedList[0];

                    fGeometryName = FEAHelper.GetElementName(_SelectedBend);
                }
            }

            selectionController = aSelectionController;

            FEABrickBendConfiguration configure = new FEABrickBendConfiguration(this, "");

            configure.LoadData();

            fReportValues = configure.GetReportValues();

            // The result is true only when both report keys exist, the stored name equals the
            // current bend name and the stored mode or load case text equals the argument as a
            // string; for example 3 matches "3" but not "03".
            if (fReportValues.ContainsKey(StrategyVisitorWrapper.HiddenString(156)) == true)
            {
                fCurrentSelectCurvedPipeName = fReportValues[StrategyVisitorWrapper.HiddenString(156)];

                if (fReportValues.ContainsKey(StrategyVisitorWrapper.HiddenString(160)) == true)
                {
                    fCurrentModeOrLoadCaseValue = fReportValues[StrategyVisitorWrapper.HiddenString(160)];

                    if (fGeometryName == fCurrentSelectCurvedPipeName)
                    {
                        return aCurrentModeOrLoadCaseValue.ToString() == fCurrentModeOrLoadCaseValue;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            return false;
        }

        /// <inheritdoc />
        public override Dictionary<string, string> LoadData()
        {
            // The configuration is built with an empty name and no bend, so the result does not
            // depend on _SelectedBend.
            FEABrickBendConfiguration configure = new FEABrickBendConfiguration(this, "");

            configure.LoadData();

            return configure.GetReportValues();
        }

        #endregion

        #region BaseFEATemplate Functions

        /// <inheritdoc />
        public override bool IsValid(SelectionController aSelectionController)
        {
            // Clearing first means a rejected selection leaves no earlier bend behind for
            // Initialize.
            _SelectedBend = null;

            if (aSelectionController.selectedList.Count == 1)
                if (aSelectionController.selectedList[0] is Bend)
                {
                    _SelectedBend = (Bend)aSelectionController.selectedList[0];

                    return IsSupportedBend(_SelectedBend);
                }

            return false;
        }

        /// <inheritdoc />
        public override bool IsValid(object aObject)
        {
            var fSelctedObject = aObject as Bend;

            if (fSelctedObject != null)
            {
                if (IsSupportedBend(fSelctedObject) == true)
                {
                    _SelectedBend = fSelctedObject;

                    return true;
                }
            }

            _SelectedBend = null;

            return false;
        }

        /// <summary>
        /// A miter bend fails at once; otherwise both nodes must be non-generated and the element
        /// opposite the bend at Node1, then at Node2, must be missing or a Pipe, so any other
        /// element type at either end rejects the bend.
        /// </summary>
        bool IsSupportedBend(Bend fSelectedObject)
        {
            Element element1;

            if (fSelectedObject.Miter == true)
                return false;

            if (!fSelectedObject.Node1.IsGenerated)
            {
                if (!fSelectedObject.Node2.IsGenerated)
                {
                    element1 = ModelHelper.FindOppositeElement(fSelectedObject.Node1, fSelectedObject);
                    if (element1 == null || element1 is Pipe)
                    {
                        element1 = ModelHelper.FindOppositeElement(fSelectedObject.Node2, fSelectedObject);
                        if (element1 == null || element1 is Pipe)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <inheritdoc />
        public override void Initialize(IObdanixApplication aApplication, Design aDesign, string aWorkingDirectory,
            string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex,
            SelectionController aSelectionController, DrawController aDrawController,
            Action aOnPropertyChanged, Action aOnMeshingMethod, Action aOnAnalyzingMethod,
            Action<PlotMode, double, bool> aOnResultChanged, Action<string, string> aOnReportingMethod)
        {
            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName,
                aAnalyzeName, aCurrentModeOrLoadCaseIndex, aSelectionController, aDrawController,
                aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod, aOnResultChanged, aOnReportingMethod);

            // With no accepted bend only the base setup runs, and configurations keeps its
            // previous contents, which is an empty list after construction.
            if (_SelectedBend != null)
            {
                string attribute = FEAHelper.GetElementName(_SelectedBend);

                // The identification is formatted from the bend name and the current mode or load
                // case index.
                this.identification = string.Format(StrategyVisitorWrapper.HiddenString(2796), attribute, this.currentModeOrLoadCaseIndex);
                // Clearing before adding keeps exactly one configuration, so repeated Initialize
                // calls do not pile up entries.
                this.configurations.Clear();
                this.configurations.Add(new FEABrickBendConfiguration(this, attribute, _SelectedBend));
            }
        }

        #endregion
    }
}
