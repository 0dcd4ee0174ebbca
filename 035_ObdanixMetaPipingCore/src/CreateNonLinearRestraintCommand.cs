using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds its nonlinear restraints on Redo and removes the same instances on Undo.
    /// </summary>
    public class CreateNonLinearRestraintCommand : BaseCommand
    {
        private List<NonLinearRestraint> m_RestraintList;
        public override void Redo()
        {
            foreach (NonLinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
        }

        public override void Undo()
        {
            foreach (NonLinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }
    }
}
