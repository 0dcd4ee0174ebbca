using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Command for deleting a load case.
    /// </summary>
    public class DeleteLoadcaseCommand<T> : BaseCommand where T : IDuplicatable
    {
        /// <summary>
        /// The load case.
        /// </summary>
        private T _LoadCase;

        /// <summary>
        /// The load case list.
        /// </summary>
        private List<T> _LoadcaseList;

        /// <summary>
        /// The old index.
        /// </summary>
        private int _OldIndex;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aConceptionModel">The Conception model.</param>
        /// <param name="aLoadCase">The load case.</param>
        /// <param name="aLoadcaseList">The load case list.</param>
        public DeleteLoadcaseCommand(Model aConceptionModel, T aLoadCase, List<T> aLoadcaseList) : base(aConceptionModel)
        {
            // The list is edited in place, so no model reload is requested after the command.
            NeedToReloadModelAfterCommand = false;

            _LoadCase = aLoadCase;
            _LoadcaseList = aLoadcaseList;
        }

        /// <summary>
        /// Carries out the command.
        /// </summary>
        public override void Redo()
        {
            // The index is captured on every redo so that undo reinserts the load case at the
            // position it held just before removal.
            _OldIndex = _LoadcaseList.IndexOf(_LoadCase);
            _LoadcaseList.RemoveAt(_OldIndex);
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public override void Undo()
        {
            // Undo relies on the list being unchanged since redo, otherwise the case lands at a
            // stale position.
            _LoadcaseList.Insert(_OldIndex, _LoadCase);
        }
    }
}
