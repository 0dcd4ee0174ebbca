/*
 * Adds a Socket element to the model as an undoable command. The socket is built and set up once
 * in the constructor, Redo inserts that same instance at m_Index, and Undo takes it out again.
 * Base Redo runs before the insertion and base Undo after the removal, so the two methods mirror
 * each other.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddSocketCommand : BaseCommand
    {
        private Socket m_Socket;
        /// <summary>
        /// Position handed to both AddElementToModel and RemoveElementFromModel; it is -1 when the
        /// caller gives none.
        /// </summary>
        private int m_Index;

        public AddSocketCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                                double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            m_Socket = new Socket();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, m_Socket, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            m_Socket.Mass = aMass;
            m_Socket.ThicknessFactor = aThicknessFactor;
            m_Index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, m_Socket, m_Index);
        }

        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Socket, m_Index);
            base.Undo();
        }

        internal static bool ValidateValue()
        {
            return true;
        }

        internal static bool IncludeValue()
        {
            return false;
        }
    }
}
