/*
 * Edits an existing rigid element by filling a ShallowClone with the new direction, diameter, mass
 * and, when one is specified, material. Redo swaps contents with the live rigid, and Undo swaps
 * them back.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyRigidCommand : BaseCommand
    {
        private Rigid rigid;
        private Rigid modifiedRigid;

        public ModifyRigidCommand(Model aConceptionModel, Rigid aRigid, double aXX, double aXY, double aXZ, double aDiameter, double aMass, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            rigid = aRigid;
            modifiedRigid = (Rigid)rigid.ShallowClone();
            modifiedRigid.XDir = new Vector3D(aXX, aXY, aXZ);
            modifiedRigid.Diameter = aDiameter;
            modifiedRigid.Mass = aMass;
            // Only the material follows the piping values here; with no SpecMaterial, the clone
            // keeps the material ShallowClone gave it.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aRigid, aCurrentPipingValues, out Material material);
                modifiedRigid.Material = material;
            }
        }

        public override void Redo()
        {
            base.Redo();

            ModelHelper.SwapContents<Rigid>(rigid, modifiedRigid);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Rigid>(rigid, modifiedRigid);

            base.Undo();
        }
    }

}
