using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This command creates a constant hanger from given datas.
    /// </summary>
    public class CreateConstantHangerCommand : BaseCommand
    {
        /// <summary>
        /// The same restraint instances are added on Redo and removed on Undo, so repeated cycles
        /// do not create duplicates.
        /// </summary>
        List<Restraint> m_Restraints;
        
        /// <inheritdoc />
        public override void Redo()
        {
            foreach (Restraint restraint in m_Restraints)
            {
                conceptionModel.Restraints.Add(restraint);
            }
        }

        /// <inheritdoc />
        public override void Undo()
        {
            foreach (Restraint restraint in m_Restraints)
            {
                conceptionModel.Restraints.Remove(restraint);
            }
        }
    }
}
