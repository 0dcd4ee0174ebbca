using System.Collections.Generic;

using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Groups one beam modification per beam, so undo and redo treat the whole list as a single
    /// step.
    /// </summary>
    public class ModifyBeamSectionCommand : BaseCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="aConceptionModel">the associated model.</param>
        /// <param name="aBeamList">the affected beams.</param>
        /// <param name="aCurrentPipingValues">the new pipe.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModifyBeamSectionCommand(Model aConceptionModel, List<Beam> aBeamList, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            // An empty list gives a command with no children, which changes nothing.
            foreach (var aBeam in aBeamList)
            {
                // create a command
                var aCommand = new ModifyBeamCommand(aConceptionModel, aBeam, aCurrentPipingValues);

                // add
                this.AddChild(aCommand);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Only passes through to the base command, which is expected to run the children.
            base.Redo();
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            base.Undo();
        }
    }
}
