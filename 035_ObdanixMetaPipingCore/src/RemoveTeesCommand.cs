/*
 * Removes a group of tees from the model's Tees collection on Redo and adds each one back under
 * its node on Undo.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveTeesCommand : BaseCommand
    {
        private List<Tee> m_TeeList;

        public RemoveTeesCommand(Model aConceptionModel, List<Tee> aTeeList) : base(aConceptionModel)
        {
            // Copied, so later changes to the caller's list do not change what is removed or
            // restored.
            m_TeeList = new List<Tee>(aTeeList);
        }

        public override void Redo()
        {
            foreach (var element in m_TeeList)
            {
                conceptionModel.Tees.Remove(element.Node);
            }
        }

        public override void Undo()
        {
            foreach (var aTee in m_TeeList)
            {
                conceptionModel.Tees.Add(aTee.Node, aTee);
            }
        }

        internal static bool VisitValue()
        {
            return true;
        }

        internal static bool PrepareValue()
        {
            return false;
        }
    }
}
