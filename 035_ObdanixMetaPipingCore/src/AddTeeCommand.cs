/*
 * Registers a tee in the model's Tees collection under its node and, for standard tees, recomputes
 * the local axes of its pipes. The constructor copies the tee values onto the tee and records the
 * current XDir of the branch and both runs. Undo then takes the tee out and puts those axes back.
 * The same tee object is used across every Redo and Undo.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class AddTeeCommand : BaseCommand
    {
        private Tee m_Tee;
        private Vector3D m_OldBranchXDir;
        /// <summary>
        /// Like the other two saved axes, this is captured only when the pipe exists; otherwise it
        /// keeps the default zero vector.
        /// </summary>
        private Vector3D m_OldRun1XDir;
        private Vector3D m_OldRun2XDir;

        /// <summary>
        /// Adds aTee at its node with the given values (MKS); the local axes of its pipes are kept for
        /// Undo.
        /// </summary>
        public AddTeeCommand(Model aConceptionModel, Tee aTee, CurrentTeeValues aTeeValues)
            : base(aConceptionModel)
        {
            m_Tee = aTee;
            m_Tee.Type = aTeeValues.Type;
            m_Tee.TN = aTeeValues.TN;
            m_Tee.RP = aTeeValues.RP;
            m_Tee.PD = aTeeValues.PD;
            m_Tee.R2 = aTeeValues.R2;
            m_Tee.RX = aTeeValues.RX;
            m_Tee.RE = aTeeValues.RE;
            m_Tee.L1 = aTeeValues.L1;
            m_Tee.Taper = aTeeValues.VariableThickness;
            if (aTee.Branch != null)
                m_OldBranchXDir = aTee.Branch.XDir;
            if (aTee.Run1 != null)
                m_OldRun1XDir = aTee.Run1.XDir;
            if (aTee.Run2 != null)
                m_OldRun2XDir = aTee.Run2.XDir;
        }

        public override void Redo()
        {
            // The key is the tee's node, so a node holds at most one tee here.
            conceptionModel.Tees.Add(m_Tee.Node, m_Tee);
            if (m_Tee.Type != TeeType.NonStandard)
                ModelHelper.SetTeeLocalAxes(m_Tee);
        }

        public override void Undo()
        {
            conceptionModel.Tees.Remove(m_Tee.Node);
            // Axes are restored only for standard tees, the only case in which Redo changed them.
            // Branch, Run1 and Run2 must all be non-null at this point.
            if (m_Tee.Type != TeeType.NonStandard)
            {
                m_Tee.Branch.XDir = m_OldBranchXDir;
                m_Tee.Run1.XDir = m_OldRun1XDir;
                m_Tee.Run2.XDir = m_OldRun2XDir;
            }
        }

        internal static bool CalcValue()
        {
            return true;
        }

        internal static bool PatchValue()
        {
            return false;
        }
    }
}
