/*
 * Creates and replaces variable spring hangers as undoable commands. CreateVariableHangerCommand
 * builds one SpringHanger per node in its constructor, and Redo and Undo add and remove those same
 * objects in the model's Restraints. ModifyRestraintsToVariableHangerCommand removes existing
 * restraints and creates hangers at their nodes, using two child commands.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    public class CreateVariableHangerCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;

        /// <summary>
        /// Variable spring hangers along (aDx, aDy, aDz). One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateVariableHangerCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, double aForce, PinnedCase aPinned, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            // Every hanger receives the same direction, stiffness, force and PinnedCase. The typed
            // list is copied into a List<Restraint> for Redo and Undo.
            m_RestraintList = new List<Restraint>(CreateRestraints<SpringHanger>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Force = aForce;
                r.PinnedCase = aPinned;
            }));
        }

        public override void Redo()
        {
            // Undo removes exactly these objects, so repeated undo and redo keep the same hanger
            // instances.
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

    public class ModifyRestraintsToVariableHangerCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToVariableHangerCommand(Model aConceptionModel, List<Restraint> aRestraintList,
            CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aDx, double aDy, double aDz,
            double aStiffness, double aForce, PinnedCase aPinned, Layer aLayer, string aLabel) : base(aConceptionModel)
        {
            // Node order follows aRestraintList, so the i-th attached element belongs to the node
            // of the i-th old restraint. Removal is registered before creation.
            List<Node> nodeList = new List<Node>();
            foreach (Restraint item in aRestraintList)
            {
                nodeList.Add(item.Node);
            }

            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            AddChild(new CreateVariableHangerCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aDx, aDy, aDz, aStiffness, aForce, aPinned, aLayer, aLabel));
        }
    }
}
