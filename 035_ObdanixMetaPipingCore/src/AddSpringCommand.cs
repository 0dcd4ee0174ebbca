/*
 * Adds a Spring element with three translational (Kx, Ky, Kz) and three rotational (Krx, Kry, Krz)
 * stiffnesses as an undoable command. The spring is created once in the constructor and reused:
 * each Redo runs base Redo and then inserts it at m_Index, and each Undo removes it and then runs
 * base Undo.
 */
namespace Obdanix.MetaPiping.Core
{
    public class AddSpringCommand : BaseCommand
    {
        /// <summary>
        /// Public, so a caller can reach the created spring after constructing the command.
        /// </summary>
        public Spring spring;
        /// <summary>
        /// Insert and remove position, -1 by default.
        /// </summary>
        private int m_Index;

        public AddSpringCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                                double aKx, double aKy, double aKz, double aKrx, double aKry, double aKrz, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            spring = new Spring();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, spring, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            spring.Kx = aKx;
            spring.Ky = aKy;
            spring.Kz = aKz;
            spring.Krx = aKrx;
            spring.Kry = aKry;
            spring.Krz = aKrz;
            m_Index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, spring, m_Index);
        }

        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, spring, m_Index);
            base.Undo();
        }

        internal static bool CloneValue()
        {
            return true;
        }

        internal static bool PrintValue()
        {
            return false;
        }
    }
}
