
/*
 * Builds a rigid element with its diameter and mass in the constructor, adds it to the model on
 * Redo and removes it on Undo. ElementCommandHelper.SetUpElement does the shared node and
 * direction setup.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddRigidCommand : BaseCommand
    {
        public Rigid rigid;
        private int index;

        public AddRigidCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                               double aDiameter, double aMass, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            rigid = new Rigid();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, rigid, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            rigid.Diameter = aDiameter;
            rigid.Mass = aMass;
            index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();

            ModelHelper.AddElementToModel(conceptionModel, rigid, index);
        }

        public override void Undo()
        {
            // Removal comes before base.Undo, the reverse of Redo, where base.Redo runs before the
            // add.
            ModelHelper.RemoveElementFromModel(conceptionModel, rigid, index);

            base.Undo();
        }
    }

}
