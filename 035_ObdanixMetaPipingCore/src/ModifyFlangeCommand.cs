/*
 * Edits an existing flange without replacing the object. The constructor fills a ShallowClone with
 * the new values. Redo and Undo make the identical SwapContents call on the live flange and that
 * clone, so Undo depends on a second swap reversing the first.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyFlangeCommand : BaseCommand
    {
        private Flange flange;
        private Flange modifiedFlange;

        public ModifyFlangeCommand(Model aConceptionModel, Flange aFlange, double aXX, double aXY, double aXZ, bool aMassOnEnd, double aMass, double aThicknessFactor, double aFDiameter, double aFThickness, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            flange = aFlange;
            modifiedFlange = (Flange)flange.ShallowClone();
            modifiedFlange.XDir = new Vector3D(aXX, aXY, aXZ);
            modifiedFlange.MassModel = aMassOnEnd ? MassModel.AtEnd : MassModel.Linear;
            modifiedFlange.Mass = aMass;
            modifiedFlange.ThicknessFactor = aThicknessFactor;
            modifiedFlange.FDiameter = aFDiameter;
            modifiedFlange.FThickness = aFThickness;
            // The section and the material change only when the piping values carry a spec for
            // them; otherwise the clone keeps what ShallowClone gave it. Both lookups read from
            // the original flange, aFlange.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecSection != null)
            {
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aFlange.Section, aFlange, aCurrentPipingValues, out PipeSection section);
                modifiedFlange.Section = section;
            }
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aFlange, aCurrentPipingValues, out Material material);
                modifiedFlange.Material = material;
            }
        }

        public override void Redo()
        {
            base.Redo();
            // base.Redo runs first here and base.Undo runs last in Undo, so the two steps run in
            // mirror order.
            ModelHelper.SwapContents<Flange>(flange, modifiedFlange);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Flange>(flange, modifiedFlange);
            base.Undo();
        }
    }

}
