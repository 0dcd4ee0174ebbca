using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Replaces restraints by non-linear restraints on the same nodes, as the other
    /// ModifyRestraintsTo... commands do: the old ones are removed, then the new ones created.
    /// </summary>
    public class ModifyRestraintToNonLinearRestraintCommand : BaseCommand
    {
        public ModifyRestraintToNonLinearRestraintCommand(Model aConceptionModel,
                List<Restraint> aRestraintList,
                CoordinateSystem aCoordinateSystem,
                List<Element> aAttachedElements,
                string aLevel,
                double aDx, double aDy, double aDz, double aStiffness,
                double aGapm, double aK1m, double aK2m, double aFLm,
                double aGapp, double aK1p, double aK2p, double aFLp, double aMu,
                Layer aLayer,
                string aLabel) :
            base(aConceptionModel)
        {
            List<Node> nodes = new List<Node>();
            foreach (Restraint restraint in aRestraintList)
            {
                nodes.Add(restraint.Node);
            }

            AddChild(new RemoveRestraintCommand(aConceptionModel, aRestraintList));

            AddChild(new CreateNonLinearRestraintCommand(aConceptionModel, nodes, aCoordinateSystem, aAttachedElements, aLevel,
                aDx, aDy, aDz, aStiffness, aGapm, aK1m, aK2m, aFLm, aGapp, aK1p, aK2p, aFLp, aMu, aLayer, aLabel));
        }
    }
}
