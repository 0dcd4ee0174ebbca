/*
 * Removes the restraint movements tied to a set of restraints from every static case and restores
 * them on undo. For each restraint in order, Redo records a dictionary of the static cases it was
 * removed from and the movement it had in each. Undo writes those movements back, matching
 * restraints to dictionaries by index.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Undoable command to remove restraint loads
    /// </summary>
    public class RemoveRestraintLoadCommand : BaseCommand
    {
        private List<Restraint> _restraints;
        private List<Dictionary<StaticCase, RestraintMovement>> _restraintMovements;

        ///<inheritdoc/>
        public RemoveRestraintLoadCommand(Model aConceptionModel, List<Restraint> aRestraints) :
            base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            _restraints = new(aRestraints);
        }

        ///<inheritdoc/>
        public override void Redo()
        {
            // Rebuilt on each Redo. A case with no RestraintMovements dictionary, or with no entry
            // for the restraint, adds nothing.
            _restraintMovements = new();
            foreach (Restraint restraint in _restraints)
            {
                Dictionary<StaticCase, RestraintMovement> movements = new();
                _restraintMovements.Add(movements);
                foreach (StaticCase staticCase in conceptionModel.StaticCases)
                {
                    if (staticCase.RestraintMovements == null) { continue; }
                    if (!staticCase.RestraintMovements.TryGetValue(restraint, out RestraintMovement movement)) { continue; }
                    movements[staticCase] = movement;
                    staticCase.RestraintMovements.Remove(restraint);
                }
            }
        }

        ///<inheritdoc/>
        public override void Undo()
        {
            for (int index = 0; index < _restraints.Count; index++)
            {
                Restraint restraint = _restraints[index];
                foreach (KeyValuePair<StaticCase, RestraintMovement> pair in _restraintMovements[index])
                {
                    pair.Key.RestraintMovements[restraint] = pair.Value;
                }
            }
            // Dropped after restoring, since Undo needs a Redo before it and that Redo rebuilds
            // this list.
            _restraintMovements = null;
        }
    }
}
