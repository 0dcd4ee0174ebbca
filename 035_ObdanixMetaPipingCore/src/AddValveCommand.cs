/*
 * Adds a Valve element as an undoable command. The valve carries a type, a stem vector BL, whether
 * the stem holds fluid, a mass and a thickness factor. It is created once; Redo runs base Redo and
 * then inserts it at m_Index, and Undo removes it and then runs base Undo.
 */
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
    public class AddValveCommand : BaseCommand
    {
        private Valve m_Valve;
        private int m_Index;

        /// <summary>
        /// A valve of the given type; (aBX, aBY, aBZ) is its stem (BL) and aFluid tells that the stem
        /// holds fluid.
        /// </summary>
        public AddValveCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                               int aType, double aBX, double aBY, double aBZ, bool aFluid, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues, int aIndex = -1)
            : base(aConceptionModel)
        {
            m_Valve = new Valve();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, m_Valve, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            // The integer is cast directly to ValveType with no range check here.
            m_Valve.Type = (ValveType)aType;
            m_Valve.BL = new Vector3D(aBX, aBY, aBZ);
            // The flag is stored inverted: aFluid true gives IsStemEmpty false.
            m_Valve.IsStemEmpty = !aFluid;
            m_Valve.Mass = aMass;
            m_Valve.ThicknessFactor = aThicknessFactor;
            m_Index = aIndex;
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, m_Valve, m_Index);
        }

        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, m_Valve, m_Index);
            base.Undo();
        }

        internal static bool SetupValue()
        {
            return true;
        }

        internal static bool InsertValue()
        {
            return false;
        }
    }
}
