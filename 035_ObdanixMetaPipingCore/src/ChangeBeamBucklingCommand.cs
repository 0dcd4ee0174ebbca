using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Replaces the three buckling values and the lateral torsional buckling model as one unit, so
    /// undo never restores only part of them.
    /// </summary>
    public class ChangeBeamBucklingCommand : BaseCommand
    {
        /// <summary>
        ///  Affected beam. 
        /// </summary>
        private Beam m_Beam;



        /// <summary>
        /// The old buckling in the X direction.
        /// </summary>
        double m_OldBucklingX;

        /// <summary>
        /// The new buckling in the X direction.
        /// </summary>
        double m_NewBucklingX;

        /// <summary>
        /// The old buckling in the Y direction.
        /// </summary>
        double m_OldBucklingY;

        /// <summary>
        /// The new buckling in the Y direction.
        /// </summary>
        double m_NewBucklingY;

        /// <summary>
        /// The old buckling in the Z direction.
        /// </summary>
        double m_OldBucklingZ;

        /// <summary>
        /// The new buckling in the Z direction.
        /// </summary>
        double m_NewBucklingZ;

        /// <summary>
        /// The old buckling type.
        /// </summary>
        LTBModel m_OldLTBModel;

        /// <summary>
        /// The new buckling type.
        /// </summary>
        LTBModel m_NewLTBModel;

        public ChangeBeamBucklingCommand(Model aConceptionModel, Beam aBeam, double aBucklingX, double aBucklingY, double aBucklingZ, LTBModel aLTBModel)
            : base(aConceptionModel)
        {
            m_Beam = aBeam;
            m_OldBucklingX = aBeam.BucklingX;
            m_OldBucklingY = aBeam.BucklingY;
            m_OldBucklingZ = aBeam.BucklingZ;
            m_OldLTBModel = aBeam.LTBmodel;
            m_NewBucklingX = aBucklingX;
            m_NewBucklingY = aBucklingY;
            m_NewBucklingZ = aBucklingZ;
            m_NewLTBModel = aLTBModel;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Plain assignments: applying the command twice leaves the same state as applying it
            // once.
            m_Beam.BucklingX     = m_NewBucklingX;
            m_Beam.BucklingY     = m_NewBucklingY;
            m_Beam.BucklingZ     = m_NewBucklingZ;

            m_Beam.LTBmodel      = m_NewLTBModel;
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // Restores exactly the values captured as old, whatever the beam held just before
            // undo.
            m_Beam.BucklingX     = m_OldBucklingX;
            m_Beam.BucklingY     = m_OldBucklingY;
            m_Beam.BucklingZ     = m_OldBucklingZ;

            m_Beam.LTBmodel      = m_OldLTBModel;
        }
    }
}
