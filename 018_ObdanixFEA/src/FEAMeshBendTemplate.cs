/*
 * Checks whether the current selection is a single bend that can be meshed as a shell, and builds
 * one bend configuration for it. Both IsValid overloads store the accepted bend in mBend, and
 * Initialize later reads that field to build the identification text and the configuration, so
 * validation has to run before Initialize. IsDataFileSimilar and LoadData each create a fresh
 * configuration with an empty name and read its report values. IsDataFileSimilar then compares two
 * of those values with the selected bend's name and the given mode or load-case value.
 */
namespace Obdanix.FEA
{
    using System.Collections.Generic;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Draw;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.SDK;
    using Obdanix.Wrappers;
    using devDept.Eyeshot;

    /// <summary>
    /// FEA Mesh Bend Template Container
    /// </summary>
    public class FEAMeshBendTemplate : FEABaseTemplate
    {
        /// <summary>The template's data-file extension, its title, and no configuration yet.</summary>
        public FEAMeshBendTemplate()
        {
            fileExtension = ".fmb";
            description = "Bend (shell)";
            configurations = new List<FEABaseConfiguration>();
        }

        /// <summary>
        /// Bend shared between the validators, IsDataFileSimilar and Initialize. Initialize adds a
        /// configuration only while this is non-null.
        /// </summary>
        private Bend mBend;

        /// <summary>
        /// Clone
        /// </summary>
        public override FEABaseTemplate Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same configurations list and
            // bend object as this instance.
            return (FEAMeshBendTemplate)this.MemberwiseClone();
        }

        /// <summary>
        /// mesh reusability checker for current Viz
        /// </summary>
        public override bool IsDataFileSimilar(int aCurrentModeOrLoadCaseValue, SelectionController aSelectionController)
        {
            string aID = string.Empty;

            // If the selection is not exactly one bend, mBend keeps its earlier value here, unlike
            // IsValid, which clears it first.
            if (aSelectionController.selectedList.Count == 1 && aSelectionController.selectedList[0] is Bend)
            {
                mBend = (Bend)aSelectionController.selectedList[0];
                aID = FEAHelper.GetElementName(mBend);
            }
            else
            {
                aID = string.Empty;
            }

            selectionController = aSelectionController;

            FEAMeshBendConfiguration aConfiguration = new FEAMeshBendConfiguration(this, "");
            aConfiguration.LoadData();
            Dictionary<string, string> aData = aConfiguration.GetReportValues();

            // Both saved keys must be present. A data file missing either one is never reused.
            if (aData.ContainsKey(StrategyVisitorWrapper.HiddenString(156))
                && aData.ContainsKey(StrategyVisitorWrapper.HiddenString(160)))
            {
                string skeyValue = aData[StrategyVisitorWrapper.HiddenString(156)];
                string aLoadCase = aData[StrategyVisitorWrapper.HiddenString(160)];

                if (aID == skeyValue)
                {
                    // The index is compared as text. For example, 3 matches a stored "3" but not
                    // "03" or "3.0".
                    return aCurrentModeOrLoadCaseValue.ToString() == aLoadCase;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads analysis data
        /// </summary>
        public override Dictionary<string, string> LoadData()
        {
            FEAMeshBendConfiguration aConfiguration = new FEAMeshBendConfiguration(this, "");
            aConfiguration.LoadData();

            return aConfiguration.GetReportValues();
        }

        /// <summary>
        /// Validator for selected object
        /// </summary>
        public override bool IsValid(SelectionController aSelectionController)
        {
            // Cleared first, so a selection of the wrong count or type leaves no earlier bend
            // behind for Initialize.
            mBend = null;
                        
            if (aSelectionController.selectedList.Count == 1)
            {
                if (aSelectionController.selectedList[0] is Bend)
                {
                    mBend = (Bend)aSelectionController.selectedList[0];

                    return PostVisitor(mBend);
                }
            }

            return false;
        }

        /// <summary>
        /// Validator for selected object
        /// </summary>
        public override bool IsValid(object aObject)
        {
            mBend = null;

            Bend aBend = aObject as Bend;

            if (aBend == null) { return false; }

            if (!PostVisitor(aBend)) { return false; }

            // In this overload the bend is kept only after PostVisitor accepts it. A rejected
            // object leaves mBend null.
            mBend = aBend;

            return true;
        }

        /// <summary>
        /// Checks that the bend is not mitered, that neither node is generated
        /// and that any element connected at either end is a pipe.
        /// </summary>
        private bool PostVisitor(Bend aBend)
        {
            Element aOppositeElementNode1 = null;
            Element aOppositeElementNode2 = null;

            // The checks run in order and stop at the first failure: mitered bend, generated end
            // nodes, then the element beyond each end.
            if (aBend.Miter)
            {
                return false;
            }

            if (aBend.Node1.IsGenerated
                || aBend.Node2.IsGenerated)
            {
                return false;
            }

            aOppositeElementNode1 = ModelHelper.FindOppositeElement(aBend.Node1, aBend);

            // A null result, meaning nothing else is attached at that node, is accepted. For
            // example, a pipe at Node1 and nothing at Node2 passes, but a second bend at Node2
            // fails.
            if (aOppositeElementNode1 != null
                && !(aOppositeElementNode1 is Pipe))
            {
                return false;
            }

            aOppositeElementNode2 = ModelHelper.FindOppositeElement(aBend.Node2, aBend);

            if (aOppositeElementNode2 != null
                && !(aOppositeElementNode2 is Pipe))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overide method for Initialize
        /// </summary>
        public override void Initialize(IObdanixApplication aApplication, Design aDesign, string aWorkingDirectory, string aStudyName, string aAnalyzeName, int aCurrentModeOrLoadCaseIndex, 
                                        SelectionController aSelectionController, DrawController aDrawController, System.Action aOnPropertyChanged, System.Action aOnMeshingMethod, 
                                        System.Action aOnAnalyzingMethod, System.Action<PlotMode, double, bool> aOnResultChanged, System.Action<string, string> aOnReportingMethod)
        {
            base.Initialize(aApplication, aDesign, aWorkingDirectory, aStudyName, aAnalyzeName, aCurrentModeOrLoadCaseIndex, aSelectionController, aDrawController, 
                             aOnPropertyChanged, aOnMeshingMethod, aOnAnalyzingMethod, aOnResultChanged, aOnReportingMethod);

            // Without a validated bend, the configurations list is left as it was, which after
            // construction is empty.
            if (mBend != null)
            {
                string aElementName = FEAHelper.GetElementName(mBend);
                // The index comes from the field that base.Initialize has just filled, so this
                // line must stay after the base call.
                identification = string.Format(StrategyVisitorWrapper.HiddenString(2796), aElementName, currentModeOrLoadCaseIndex);

                // Clearing before adding keeps exactly one configuration even when Initialize runs
                // more than once.
                configurations.Clear();
                configurations.Add(new FEAMeshBendConfiguration(this, aElementName, mBend));
            }
        }
    }
}
