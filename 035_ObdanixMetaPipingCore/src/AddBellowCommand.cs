using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Adds a bellow under a system id and removes it from that same system on undo.
    /// </summary>
    public class AddBellowCommand : BaseCommand
    {
        /// <summary>
        /// The added bellow.
        /// </summary>
        Bellow m_Bellow;

        /// <summary>
        /// The system (action) id in which the bellow has been assigned.
        /// </summary>
        int m_SystemId;

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // super.
            base.Redo();

            // add.
            ModelHelper.AddElementToModel(conceptionModel, this.m_Bellow, this.m_SystemId);
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // remove.
            ModelHelper.RemoveElementFromModel(conceptionModel, this.m_Bellow, this.m_SystemId);

            // super.
            base.Undo();
        }
    }
}
