using System.Windows.Media.Media3D;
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

        /// <summary>
        /// Constant hangers (spring hangers of the given stiffness and load) along (aDx, aDy, aDz). One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateConstantHangerCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, double aForce, PinnedCase aPinned, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            m_Restraints = new List<Restraint>(CreateRestraints<SpringHanger>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Force = aForce;
                r.PinnedCase = aPinned;
            }));
        }

        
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
