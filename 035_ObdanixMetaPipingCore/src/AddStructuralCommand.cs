/*
 * Adds a Structural element, with its mass and thickness factor, to the model as an undoable
 * command. The element is set up once in the constructor. Redo runs base Redo and then inserts it
 * at m_Index; Undo removes it at m_Index first and runs base Undo last, reversing the Redo order.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddStructuralCommand : BaseCommand
    {
        private Structural m_Structural;
        /// <summary>
        /// Position given to AddElementToModel and RemoveElementFromModel; the default is -1.
        /// </summary>
        private int m_Index;

        public AddStructuralCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                                    double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            m_Structural = new Structural();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, m_Structural, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            m_Structural.Mass = aMass;
            m_Structural.ThicknessFactor = aThicknessFactor;
            m_Index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, m_Structural, m_Index);
        }

        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Structural, m_Index);
            base.Undo();
        }

        internal static bool RateValue()
        {
            return true;
        }

        internal static bool InstantiateValue()
        {
            return false;
        }
    }
}
