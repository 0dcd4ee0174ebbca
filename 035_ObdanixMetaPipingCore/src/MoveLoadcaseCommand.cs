using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Command for moving the loadcase.
    /// </summary>
    public class MoveLoadcaseCommand<T> : BaseCommand where T : IDuplicatable
    {
        /// <summary>
        /// The load case.
        /// </summary>
        private T _LoadCase;

        /// <summary>
        /// The loadcase list.
        /// </summary>
        private List<T> _LoadcaseList;

        /// <summary>
        /// The old index.
        /// </summary>
        private int _OldIndex;

        /// <summary>
        /// The new index.
        /// </summary>
        private int _NewIndex;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aConceptionModel">The Conception model.</param>
        /// <param name="aLoadCase">The load case.</param>
        /// <param name="aLoadcaseList">The loadcase list.</param>
        /// <param name="aNewIndex">The new index.</param>
        public MoveLoadcaseCommand(Model aConceptionModel, T aLoadCase, List<T> aLoadcaseList, int aNewIndex)
            : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;

            _LoadcaseList = aLoadcaseList;

            if (aLoadCase != null)
            {
                _LoadCase = aLoadCase;
                // The position is read once at construction, so later list changes before redo are
                // not reflected.
                _OldIndex = _LoadcaseList.IndexOf(_LoadCase);
            }
            else
            {
                // Without a load case the last entry is moved, which needs a non-empty list.
                _OldIndex = _LoadcaseList.Count - 1;
                _LoadCase = _LoadcaseList[_OldIndex];
            }

            // The new index is given against the list before removal; when moving down it shifts
            // by one once the case is taken out. Example: moving index 1 to 4 in a list of five
            // inserts at 3 after removal.
            _NewIndex = aNewIndex > _OldIndex ? aNewIndex - 1 : aNewIndex;
        }

        /// <summary>
        /// Carry out the command.
        /// </summary>
        public override void Redo()
        {
            MoveLoadCase(_OldIndex,_NewIndex);
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public override void Undo()
        {
            // Removing at the new index and inserting at the old one reverses the move exactly.
            MoveLoadCase(_NewIndex,_OldIndex);
        }

        /// <summary>
        /// Moves the load case from one index to another.
        /// </summary>
        /// <param name="aFromIndex">Index to remove the load case from.</param>
        /// <param name="aToIndex">Index to insert the load case at.</param>
        private void MoveLoadCase(int aFromIndex, int aToIndex)
        {
            _LoadcaseList.RemoveAt(aFromIndex);
            _LoadcaseList.Insert(aToIndex, _LoadCase);
        }
    }
}
