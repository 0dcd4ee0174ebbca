
/*
 * Builds one flange element in the constructor, adds it to the model on Redo and takes it out
 * again on Undo. ElementCommandHelper.SetUpElement does the shared setup of nodes, direction and
 * piping values, and the constructor then sets the flange-only fields. Every Redo and Undo reuses
 * the same Flange instance.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddFlangeCommand : BaseCommand
    {
        private Flange flange;
        private int index;

        /// <summary>
        /// A flange from aNode1 to aNode2 (a new node when null); its mass sits at the end when
        /// aMassOnEnd, else along it.
        /// </summary>
        public AddFlangeCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                                bool aMassOnEnd, double aMass, double aThicknessFactor, double aFDiameter, double aFThickness, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            flange = new Flange();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, flange, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            flange.MassModel = aMassOnEnd ? MassModel.AtEnd : MassModel.Linear;
            flange.Mass = aMass;
            flange.ThicknessFactor = aThicknessFactor;
            flange.FDiameter = aFDiameter;
            flange.FThickness = aFThickness;
            // Stays -1 unless a caller passes a position, as InsertFlangeCommand does with the
            // index it gets from PrepareElementInsertion.
            index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, flange, index);
        }

        public override void Undo()
        {
            // Undo removes the element before base.Undo runs, the reverse of Redo's order.
            ModelHelper.RemoveElementFromModel(conceptionModel, flange, index);
            base.Undo();
        }
    }

}
