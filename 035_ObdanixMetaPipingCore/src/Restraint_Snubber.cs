/*
 * Creates and replaces snubbers as undoable commands. A snubber is a LinearRestraint marked
 * Snubber, built once per node in the constructor. Redo and Undo add and remove those same objects
 * in the model's Restraints. The Modify command chains a removal of existing restraints with a
 * creation at their nodes.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    public class CreateSnubberCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;

        /// <summary>
        /// Snubbers along (aDx, aDy, aDz). One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateSnubberCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            // Type Snubber is what distinguishes these from the other LinearRestraint objects.
            // Every node shares the same direction and stiffness.
            m_RestraintList = new List<Restraint>(CreateRestraints<LinearRestraint>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Type = LinearRestraintType.Snubber;
            }));
        }

        public override void Redo()
        {
            // Undo removes exactly the objects this adds, so redo after undo reinserts the same
            // snubbers rather than new ones.
            foreach (Restraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
        }

        public override void Undo()
        {
            foreach (Restraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }
    }

    public class ModifyRestraintsToSnubberCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToSnubberCommand(Model aConceptionModel, List<Restraint> aRestraintList,
            CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aDx, double aDy, double aDz,
            double aStiffness, Layer aLayer, string aLabel) : base(aConceptionModel)
        {
            // Nodes follow the order of aRestraintList, so attached element i pairs with the node
            // of old restraint i. The removal child is added before the creation child.
            List<Node> nodeList = new List<Node>();
            foreach (Restraint item in aRestraintList)
            {
                nodeList.Add(item.Node);
            }

            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            AddChild(new CreateSnubberCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aDx, aDy, aDz, aStiffness, aLayer, aLabel));
        }
    }
}
