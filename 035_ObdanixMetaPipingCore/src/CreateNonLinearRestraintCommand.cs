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
            m_RestraintList = CreateRestraints<NonLinearRestraint>(aNodes, aCoordinateSystem, aAttachedElements, aLevel, aLayer, aLabel, r =>
            {
                r.Direction = new Vector3D(aDx, aDy, aDz);
                r.Stiffness = aStiffness;
                r.Gapm = aGapm;
                r.K1m = aK1m;
                r.K2m = aK2m;
                r.FLm = aFLm;
                r.Gapp = aGapp;
                r.K1p = aK1p;
                r.K2p = aK2p;
                r.FLp = aFLp;
                r.Mu = aMu;
            });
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
