using System.Windows.Media.Media3D;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Adds a bellow under a system id and removes it from that same system on undo.
    /// </summary>
    public class AddBellowCommand : BaseCommand
    {
        /// <summary>
        /// The added bellow.
        /// </summary>
        Bellow m_Bellow;

        /// <summary>
        /// The system (action) id in which the bellow has been assigned.
        /// </summary>
        int m_SystemId;

        /// <summary>
        /// A bellow of the given type and stiffnesses from aNode1 to aNode2 (a new node when null).
        /// </summary>
        public AddBellowCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ,
                                BellowType aType, double aSA, double aSL, double aSB, double aST, double aA, CurrentPipingValues aCurrentPipingValues, int aSystemId = -1)
            : base(aConceptionModel)
        {
            m_Bellow = new Bellow();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, m_Bellow, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            m_Bellow.Type = aType;
            m_Bellow.SA = aSA;
            m_Bellow.SL = aSL;
            m_Bellow.SB = aSB;
            m_Bellow.ST = aST;
            m_Bellow.A = aA;
            m_SystemId = aSystemId;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // super.
            base.Redo();

            // add.
            ModelHelper.AddElementToModel(conceptionModel, this.m_Bellow, this.m_SystemId);
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // remove.
            ModelHelper.RemoveElementFromModel(conceptionModel, this.m_Bellow, this.m_SystemId);

            // super.
            base.Undo();
        }
    }
}
