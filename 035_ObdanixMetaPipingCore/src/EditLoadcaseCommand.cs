using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// The edit load case command.
    /// </summary>
    public class EditLoadcaseCommand<T> : BaseCommand where T : IDuplicatable
    {
        /// <summary>
        /// Load case.
        /// </summary>
        private T _LoadCase;

        /// <summary>
        /// Load case at the previous state.
        /// </summary>
        private T _OldLoadCase;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aConceptionModel">The concept model.</param>
        /// <param name="aModifiedLoadCase">The modified load case.</param>
        /// <param name="aLoadCase">The loadcase to be modified.</param>
        /// <param name="aLoadcaseList">The loadcase list.</param>
        public EditLoadcaseCommand(Model aConceptionModel, T aLoadCase, T aModifiedLoadCase, List<T> aLoadcaseList) : base(aConceptionModel)
        {
            // The load case is edited in place, so no model reload is requested after the command.
            NeedToReloadModelAfterCommand = false;

            _LoadCase = aLoadCase;
            _OldLoadCase = aModifiedLoadCase;
        }

        /// <summary>
        /// Gets the edited loadcase.
        /// </summary>
        /// <returns>Loadcase.</returns>
        public T GetLoadCase()
        {
            return _LoadCase;
        }

        /// <summary>
        /// Redo.
        /// </summary>
        public override void Redo()
        {
            // A shallow clone holds the current state while the two objects exchange fields.
            T tmpLoadCase = (T)_LoadCase.ShallowClone();

            // After these copies the live load case holds the other state and the stored one holds
            // the previous live state.
            _LoadCase.ShallowCopy(_OldLoadCase);
            _OldLoadCase.ShallowCopy(tmpLoadCase);
        }

        /// <summary>
        /// Undo.
        /// </summary>
        public override void Undo()
        {
            // The exchange is its own inverse, so undo and redo both swap the two states.
            Redo();
        }
    }
}
