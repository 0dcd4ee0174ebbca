using System.Collections.Generic;

using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Adds a section to the model's section list unless the command only assigns it.
    /// </summary>
    public class AddBeamSectionCommand : BaseCommand
    {
        public AddBeamSectionCommand(Model aConceptionModel, BeamSection aSection, bool aIsAssignOnly = false)
            : base(aConceptionModel)
        {
            Section = aSection;
            m_IsAssignOnly = aIsAssignOnly;
        }

        /// <summary>
        /// The added section.
        /// </summary>
        public BeamSection Section { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// When set, the section is not added to the model's sections.
        /// </summary>
        bool m_IsAssignOnly = false;

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // In assign-only mode both redo and undo leave the section list untouched.
            if ( ! m_IsAssignOnly)
            {
                conceptionModel.Sections.Add(this.Section);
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
                // Remove deletes only the first matching entry, so a section added twice needs two
                // undos.
                conceptionModel.Sections.Remove(this.Section);
            }
        }
    }
}
