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
        /// aExtremityIndex is 1 or 2; aAdjacentBeamIndex picks the beam at that end as
        /// Beam.GetAdjacentBeamByIndex does (0 for none), and aOffset is the new offset.
        /// </summary>
        public ChangeBeamExtremityCommand(Model aConceptionModel, Beam aBeam, int aExtremityIndex, BeamExtremity aExtremity, int aAdjacentBeamIndex, double aOffset)
            : base(aConceptionModel)
        {
            m_Beam = aBeam;
            m_ExtremityIndex = aExtremityIndex;
            m_NewExtremity = aExtremity;
            m_NewOffset = aOffset;
            if (aExtremityIndex == 1)
            {
                m_OldExtremity = aBeam.Extremity1;
                m_OldExtremityBeam = aBeam.Extremity1Beam;
                m_OldOffset = aBeam.Offset1;
                m_NewExtremityBeam = aBeam.GetAdjacentBeamByIndex(aBeam.Node1, aAdjacentBeamIndex);
            }
            else
            {
                m_OldExtremity = aBeam.Extremity2;
                m_OldExtremityBeam = aBeam.Extremity2Beam;
                m_OldOffset = aBeam.Offset2;
                m_NewExtremityBeam = aBeam.GetAdjacentBeamByIndex(aBeam.Node2, aAdjacentBeamIndex);
            }
        }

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
