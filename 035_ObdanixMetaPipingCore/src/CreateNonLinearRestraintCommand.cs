using System.Windows.Media.Media3D;
using System.Collections.Generic;


namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds its nonlinear restraints on Redo and removes the same instances on Undo.
    /// </summary>
    public class CreateNonLinearRestraintCommand : BaseCommand
    {
        private List<NonLinearRestraint> m_RestraintList;

        /// <summary>
        /// Non-linear restraints along (aDx, aDy, aDz) with gaps, stiffnesses, limits and friction on the minus (m) and plus (p) sides. One restraint per node; the attached element of node i is the i-th of the list.
        /// </summary>
        public CreateNonLinearRestraintCommand(Model aConceptionModel, List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            double aDx, double aDy, double aDz, double aStiffness, double aGapm, double aK1m, double aK2m, double aFLm, double aGapp, double aK1p, double aK2p, double aFLp, double aMu, Layer aLayer, string aLabel)
            : base(aConceptionModel)
        {
            m_RestraintList = new List<NonLinearRestraint>();
            for (int i = 0; i < aNodes.Count; i++)
            {
                var restraint = new NonLinearRestraint();
                restraint.Node = aNodes[i];
                restraint.LCS = aCoordinateSystem;
                restraint.Level = aLevel;
                restraint.AttachedElement = aAttachedElements != null && i < aAttachedElements.Count ? aAttachedElements[i] : null;
                restraint.Layer = aLayer;
                restraint.Label = aLabel;
                restraint.Direction = new Vector3D(aDx, aDy, aDz);
                restraint.Stiffness = aStiffness;
                restraint.Gapm = aGapm;
                restraint.K1m = aK1m;
                restraint.K2m = aK2m;
                restraint.FLm = aFLm;
                restraint.Gapp = aGapp;
                restraint.K1p = aK1p;
                restraint.K2p = aK2p;
                restraint.FLp = aFLp;
                restraint.Mu = aMu;
                m_RestraintList.Add(restraint);
            }
        }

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
