using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Sets one end of a beam, its boundary condition, linked beam and offset together, so all
    /// three stay consistent for that end.
    /// </summary>
    public class ChangeBeamExtremityCommand : BaseCommand
    {
        /// <summary>   
        /// Affected beam. 
        /// </summary>
        private Beam m_Beam;

        /// <summary>
        /// 1: first extremity; 2: second extremity.
        /// </summary>
        int m_ExtremityIndex;

        /// <summary>
        /// The old extremity's boundary condition.
        /// </summary>
        BeamExtremity m_OldExtremity;

        /// <summary>
        /// The new extremity's boundary condition.
        /// </summary>
        BeamExtremity m_NewExtremity;

        /// <summary>
        /// The old extremity's affected beam.
        /// </summary>
        Beam m_OldExtremityBeam;

        /// <summary>
        /// The new extremity's affected beam.
        /// </summary>
        Beam m_NewExtremityBeam;

        /// <summary>
        /// The old beam offset.
        /// </summary>
        double m_OldOffset;

        /// <summary>
        /// The new beam offset.
        /// </summary>
        double m_NewOffset;

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Only indices 1 and 2 take effect; any other index leaves the beam unchanged in both
            // redo and undo.
            if (m_ExtremityIndex == 1)
            {
                m_Beam.Extremity1 = m_NewExtremity;
                m_Beam.Extremity1Beam = m_NewExtremityBeam;
                m_Beam.Offset1 = m_NewOffset;
            }
            else if (m_ExtremityIndex == 2)
            {
                m_Beam.Extremity2 = m_NewExtremity;
                m_Beam.Extremity2Beam = m_NewExtremityBeam;
                m_Beam.Offset2 = m_NewOffset;
            }
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (m_ExtremityIndex == 1)
            {
                // Undo restores all three stored old values, so each old value must describe the
                // same end as the new ones.
                m_Beam.Extremity1 = m_OldExtremity;
                m_Beam.Extremity1Beam = m_OldExtremityBeam;
                m_Beam.Offset1 = m_OldOffset;
            }
            else if (m_ExtremityIndex == 2)
            {
                m_Beam.Extremity2 = m_OldExtremity;
                m_Beam.Extremity2Beam = m_OldExtremityBeam;
                m_Beam.Offset2 = m_OldOffset;
            }
        }
    }
}
