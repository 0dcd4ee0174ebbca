/*
 * Stands for a load case that lives in another linked model, found by a study ID and a case ID.
 * Its dynamic and signed flags are not stored here: each read looks up the linked model and that
 * case, and gives false when either cannot be found. The two IDs are saved to and restored from
 * the shared property dictionary after the base load-case properties, and restore as 0 when their
 * keys are absent.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ExternalCase : LoadCase, IDuplicatable
    {
        public int StudyID;
        public int CaseID;
        /// <summary>
        /// The lookup runs again on every read, so the result follows the linked case as it
        /// changes, and nothing is cached.
        /// </summary>
        public override bool IsDynamic
        {
            get
            {
                Model lModel = ModelHelper.getLinkedModelByStudyID(StudyID);
                if (lModel != null)
                {
                    LoadCase lLC = lModel.FindLoadCase(CaseID);
                    if (lLC != null) return lLC.IsDynamic;
                }
                return false;
            }
        }

        public override bool IsSigned
        {
            get
            {
                Model lModel = ModelHelper.getLinkedModelByStudyID(StudyID);
                if (lModel != null)
                {
                    LoadCase lLC = lModel.FindLoadCase(CaseID);
                    if (lLC != null) return lLC.IsSigned;
                }
                return false;
            }
        }

        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        public object DeepClone()
        {
            // MemberwiseClone already copies both int IDs. Any reference fields inherited from the
            // base stay shared with the original.
            ExternalCase lExternalCase = (ExternalCase)this.MemberwiseClone();
            lExternalCase.StudyID = this.StudyID;
            lExternalCase.CaseID = this.CaseID;
            return lExternalCase;
        }

        public void ShallowCopy(object other)
        {
            // The base fields are copied first. The cast that follows throws InvalidCastException
            // when other is not an ExternalCase.
            base.ShallowCopy(other);
            ExternalCase lEC = (ExternalCase)other;
            this.StudyID = lEC.StudyID;
            this.CaseID = lEC.CaseID;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> lProperties = base.GetProperties(aModel);
            // SetProperties reads these same two keys back.
            lProperties.Add("STUDY_ID", StudyID);
            lProperties.Add("CASE_ID", CaseID);
            return lProperties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            object lValue;
            // A missing key gives 0. A present value that is not a boxed int makes the cast throw.
            StudyID = aProperties.TryGetValue("STUDY_ID", out lValue) ? (int)lValue : 0;
            CaseID = aProperties.TryGetValue("CASE_ID", out lValue) ? (int)lValue : 0;
        }
    }
}
