/*
 * Changes a tee's type and values by filling a shallow clone and swapping its contents with the
 * live tee. Each Redo and Undo performs that same swap. When the swap moves the tee between a
 * NonStandard type and a standard type, the branch and run axes are recomputed or restored from
 * the XDir values saved at construction.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyTeeCommand : BaseCommand
    {

        private Tee m_Tee;
        private Tee m_ModifiedTee;
        private Vector3D m_OldBranchXDir;
        private Vector3D m_OldRun1XDir;
        private Vector3D m_OldRun2XDir;

        public ModifyTeeCommand(Model aConceptionModel, Tee aTee, CurrentTeeValues aTeeValues)
            : base(aConceptionModel)
        {
            m_Tee = aTee;
            m_ModifiedTee = (Tee)aTee.ShallowClone();
            m_ModifiedTee.Type = aTeeValues.Type;
            m_ModifiedTee.TN = aTeeValues.TN;
            m_ModifiedTee.RP = aTeeValues.RP;
            m_ModifiedTee.PD = aTeeValues.PD;
            m_ModifiedTee.R2 = aTeeValues.R2;
            m_ModifiedTee.RX = aTeeValues.RX;
            m_ModifiedTee.RE = aTeeValues.RE;
            m_ModifiedTee.L1 = aTeeValues.L1;
            m_ModifiedTee.Taper = aTeeValues.VariableThickness;
            // Branch, Run1 and Run2 must all be set, since their axes are read here.
            m_OldBranchXDir = aTee.Branch.XDir;
            m_OldRun1XDir = aTee.Run1.XDir;
            m_OldRun2XDir = aTee.Run2.XDir;
        }

        public override void Redo()
        {
            ModelHelper.SwapContents(m_Tee, m_ModifiedTee);
            // After the swap, m_Tee holds the new values and the clone holds the old ones. Axes
            // are recomputed only for a move from NonStandard to a standard type; a change from
            // one standard type to another leaves them as they are.
            if (m_Tee.Type != TeeType.NonStandard && m_ModifiedTee.Type == TeeType.NonStandard)
                ModelHelper.SetTeeLocalAxes(m_Tee);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents(m_Tee, m_ModifiedTee);
            // After the swap back, m_Tee is NonStandard again and the clone holds the standard
            // type. The axes saved in the constructor are restored, reversing the Redo's
            // recomputation.
            if (m_Tee.Type == TeeType.NonStandard && m_ModifiedTee.Type != TeeType.NonStandard)
            {
                m_Tee.Branch.XDir = m_OldBranchXDir;
                m_Tee.Run1.XDir = m_OldRun1XDir;
                m_Tee.Run2.XDir = m_OldRun2XDir;
            }
        }

        internal static bool LogoutValue()
        {
            return true;
        }

        internal static bool ReflectValue()
        {
            return false;
        }
    }
}
