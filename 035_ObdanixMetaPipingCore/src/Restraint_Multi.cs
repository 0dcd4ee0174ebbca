/*
 * Creates and replaces six-stiffness restraints as undoable commands. CreateMultiRestraintCommand
 * builds one MultiRestraint per node in its constructor, and Redo and Undo add and remove those
 * same objects in Restraints. ModifyRestraintsToMultiRestraintCommand removes existing restraints
 * and creates new ones at their nodes, using two child commands.
 */
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    public class CreateMultiRestraintCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;

        /// <summary>
        /// Multi restraints with the given stiffnesses. One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateMultiRestraintCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aRx, double aRy, double aRz, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            // The typed list is copied into a List<Restraint> so that Redo and Undo work on the
            // base type. aDx..aDz become the translational stiffnesses Kx..Kz, and aRx..aRz become
            // the rotational stiffnesses Krx..Krz.
            m_RestraintList = new List<Restraint>(CreateRestraints<MultiRestraint>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Kx = aDx;
                r.Ky = aDy;
                r.Kz = aDz;
                r.Krx = aRx;
                r.Kry = aRy;
                r.Krz = aRz;
            }));
        }

        public override void Redo()
        {
            // Undo removes exactly these objects, so redo after undo reinserts the same restraints
            // rather than new ones.
            foreach (Restraint item in m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
        }

        public override void Undo()
        {
            foreach (Restraint item in m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }
    }

    public class ModifyRestraintsToMultiRestraintCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToMultiRestraintCommand(Model aConceptionModel, List<Restraint> aRestraintList,
            CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aDx, double aDy, double aDz,
            double aRx, double aRy, double aRz, Layer aLayer, string aLabel) : base(aConceptionModel)
        {
            // Node order follows aRestraintList, so the i-th attached element belongs to the node
            // of the i-th old restraint. Removal is registered before creation.
            List<Node> nodeList = new List<Node>();
            foreach (Restraint item in aRestraintList)
            {
                nodeList.Add(item.Node);
            }

            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            AddChild(new CreateMultiRestraintCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aDx, aDy, aDz, aRx, aRy, aRz, aLayer, aLabel));
        }
    }
}
