using System.Collections.Generic;
using System.Linq;

using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Mirror of the add command: redo removes the section from the list and undo adds it back.
    /// </summary>
    public class RemoveBeamSectionCommand : BaseCommand
    {
        /// <summary>
        /// The removed section.
        /// </summary>
        BeamSection m_Section;

        /// <summary>
        /// When set, the section is not removed from the model's sections.
        /// </summary>
        bool m_IsAssignOnly = false;

        public RemoveBeamSectionCommand(Model aConceptionModel, BeamSection aSection, bool aIsAssignOnly = false)
            : base(aConceptionModel)
        {
            m_Section = aSection;
            m_IsAssignOnly = aIsAssignOnly;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if ( ! m_IsAssignOnly)
            {
                conceptionModel.Sections.Remove(m_Section);
            }
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if ( ! m_IsAssignOnly)
            {
                // The section is added back at the end of the list, not at its earlier position.
                conceptionModel.Sections.Add(m_Section);
            }
        }
    }
}
