using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Toggles the beam's cable flag between two stored values; redo and undo just assign, so
    /// repeating either gives the same result.
    /// </summary>
    public class ChangeBeamCableCommand : BaseCommand
    {
        /// <summary>
        ///  Affected beam. 
        /// </summary>
        private Beam m_Beam;

        /// <summary>
        /// The old flag.
        /// </summary>
        bool m_OldIsCable;

        /// <summary>
        /// The new flag.
        /// </summary>
        bool m_NewIsCable;

        public ChangeBeamCableCommand(Model aConceptionModel, Beam aBeam, bool aIsCable)
            : base(aConceptionModel)
        {
            m_Beam = aBeam;
            m_OldIsCable = aBeam.IsCable;
            m_NewIsCable = aIsCable;
        }


        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            m_Beam.IsCable = m_NewIsCable;
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            m_Beam.IsCable = m_OldIsCable;
        }
    }
}
