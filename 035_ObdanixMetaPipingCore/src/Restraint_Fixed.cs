/*
 * Commands that add, replace and remove restraints in the model's Restraints collection, or detach
 * restraints from their elements. Create commands build their objects once in the constructor, so
 * Redo and Undo add and remove the same instances. The Modify command chains a
 * RemoveRestraintCommand with a CreateRestraintCommand at the old nodes. RemoveRestraintCommand
 * pairs its own removal with a child command that handles the restraints' loads.
 */
using System.Windows.Media.Media3D;
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    public class CreateRestraintCommand : BaseCommand
    {
        private List<LinearRestraint> m_RestraintList;

        /// <summary>
        /// Translational restraints along (aDx, aDy, aDz). One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateRestraintCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            // Each object is a LinearRestraint marked Translational. Every node receives the same
            // direction vector, taken as given, and the same stiffness.
            m_RestraintList = CreateRestraints<LinearRestraint>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Type = LinearRestraintType.Translational;
            });
        }

        public override void Redo()
        {

            // Restraints are added in list order. Undo removes the same objects, so repeated undo
            // and redo never creates new restraints.
            foreach (LinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
        }

        public override void Undo()
        {
            foreach (LinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }
    }
    

    public class ModifyRestraintsToRestraintCommand : BaseCommand
    {
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyRestraintsToRestraintCommand(Model aConceptionModel, List<Restraint> aRestraintList, 
            CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel, double aDx, double aDy, double aDz ,double aStiffness, Layer aLayer, string aLabel) : base(aConceptionModel)
        {
            // Nodes are collected in the order of aRestraintList, so the i-th entry of
            // aAttachedElements goes with the node of the i-th old restraint. Two old restraints
            // on one node give two new restraints there.
            List<Node> nodeList = new List<Node>();
            foreach (Restraint item in aRestraintList)
            {
                nodeList.Add(item.Node);
            }

            // The removal child is added before the creation child.
            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));
            AddChild(new CreateRestraintCommand(aConceptionModel, nodeList, aCoordinateSystem, aAttachedElements, aLevel, aDx, aDy, aDz, aStiffness, aLayer, aLabel));
        }
    }

    public class RemoveRestraintCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RemoveRestraintCommand(Model aConceptionModel, List<Restraint> aRestraintList) : base(aConceptionModel)
        {
            // The list is copied, so later changes to the caller's list do not change what this
            // command removes or restores.
            m_RestraintList = new List<Restraint>(aRestraintList);

            AddChild(new RemoveRestraintLoadCommand(aConceptionModel, aRestraintList));
        }

        public override void Redo()
        {
            // On Redo the base step runs before the restraints leave Restraints. Undo puts them
            // back first and runs the base step last.
            base.Redo();
            foreach (Restraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }

        public override void Undo()
        {
            foreach (Restraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
            base.Undo();
        }
    }

    public class RemoveRestraintAttachedCommand : BaseCommand
    {
        private List<Restraint> m_RestraintList;
        private List<Element> m_AttachedElementList;

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RemoveRestraintAttachedCommand(Model aConceptionModel, List<Restraint> aRestraintList) : base(aConceptionModel)
        {
            // Only each restraint's attached element changes here; the restraints themselves stay
            // in the model.
            m_RestraintList = new List<Restraint>(aRestraintList);
            m_AttachedElementList = new List<Element>(); 
            foreach (Restraint item in m_RestraintList)
            {
                // The attached elements are recorded at construction, index-aligned with
                // m_RestraintList. Undo writes exactly these back, even if a restraint's element
                // changed between construction and Redo.
                m_AttachedElementList.Add(item.AttachedElement);
            }
        }
        public override void Redo()
        {
            foreach (Restraint item in m_RestraintList)
            {
                item.AttachedElement = null;
            }
        }
        public override void Undo()
        {
            for (int i = 0; i < m_RestraintList.Count; i++)
            {
                m_RestraintList[i].AttachedElement = m_AttachedElementList[i];
            }
        }
    }
}
