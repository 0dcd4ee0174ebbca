/*
 * Creates and replaces rotational restraints as undoable commands. They are LinearRestraint
 * objects marked Rotational, built once per node in the constructor. Redo and Undo add and remove
 * those same objects in the model's Restraints. The Modify command chains a removal of existing
 * restraints with a creation at their nodes.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    public class CreateRotationalRestraintCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;

        /// <summary>
        /// Rotational restraints about (aDx, aDy, aDz). One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateRotationalRestraintCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            // This is the same build as the translational create command with Type set to
            // Rotational. (aDx, aDy, aDz) therefore serve as the rotation axis, with one stiffness
            // for every node.
            m_RestraintList = new List<Restraint>(CreateRestraints<LinearRestraint>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Type = LinearRestraintType.Rotational;
            }));
        }

        public override void Redo()
        {
            // The restraints are added in list order and removed again by Undo, so no new objects
            // appear on repeated redo.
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

    public class ModifyRestraintsToRotationalRestraintCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToRotationalRestraintCommand(Model aConceptionModel, List<Restraint> aRestraintList,
            CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aDx, double aDy, double aDz,
            double aStiffness, Layer aLayer, string aLabel) : base(aConceptionModel)
        {
            // Nodes are taken in the order of aRestraintList, so attached element i pairs with the
            // node of old restraint i. The removal child is added before the creation child.
            List<Node> nodeList = new List<Node>();
            foreach (Restraint item in aRestraintList)
            {
                nodeList.Add(item.Node);
            }

            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            AddChild(new CreateRotationalRestraintCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aDx, aDy, aDz, aStiffness, aLayer, aLabel));
        }
    }
}
