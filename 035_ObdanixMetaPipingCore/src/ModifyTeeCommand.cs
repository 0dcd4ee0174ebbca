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

        public override void Redo()
        {
            // After the swap, m_Tee holds the new state and m_ModifiedTee holds the old one.
            ModelHelper.SwapContents(m_Tee, m_ModifiedTee);
            // Axes are recomputed only when a non-standard tee becomes standard.
            if (m_Tee.Type != TeeType.NonStandard && m_ModifiedTee.Type == TeeType.NonStandard)
                ModelHelper.SetTeeLocalAxes(m_Tee);
        }

        public override void Undo()
        {
            // After this swap m_Tee is back to the old state.
            ModelHelper.SwapContents(m_Tee, m_ModifiedTee);
            // Restores the saved axes only when reverting from standard back to non-standard, the
            // case where Redo recomputed them.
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
