/*
 * Turns existing restraints into constant hangers as one compound command built from two child
 * commands. The constructor collects each restraint's node in list order. It then adds a removal
 * of the old restraints followed by the creation of spring hangers on those nodes. The hanger at
 * position i sits on the node of the i-th old restraint and takes the i-th attached element.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This command modifies restraints to constant hanger from given datas.
    /// </summary>
    public class ModifyRestraintsToConstantHangerCommand : BaseCommand
    {
        /// <inheritdoc/>
        public ModifyRestraintsToConstantHangerCommand(Model aConceptionModel,
                List<Restraint> aRestraintList,
                CoordinateSystem aCoordinateSystem, 
                List<Element> aAttachedElements,
                string aLevel,
                double aDx, 
                double aDy, 
                double aDz,
                double aStiffness,
                double aForce,
                PinnedCase aPinned,
                Layer aLayer,
                string aLabel) :
            base(aConceptionModel)
        {
            // The nodes are read before the restraints go to the removal command, so each new
            // hanger lands exactly where an old restraint was.
            List<Node> nodes = new List<Node>();
            foreach (Restraint restraint in aRestraintList) 
            {
                nodes.Add(restraint.Node);
            }

            AddChild(new RemoveRestraintCommand(
                aConceptionModel, 
                aRestraintList));

            // This child is added after the removal. The removal therefore comes first among the
            // children, and the creation second.
            AddChild(new CreateConstantHangerCommand(
                aConceptionModel,
                nodes,
                aCoordinateSystem,
                aAttachedElements,
                aLevel,
                aDx, 
                aDy, 
                aDz,
                aStiffness,
                aForce,
                aPinned,
                aLayer,
                aLabel));
        }
    }
}
