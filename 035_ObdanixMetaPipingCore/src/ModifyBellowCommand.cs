using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Same swap scheme as the beam modification: one content swap applies the edit and the same
    /// swap reverts it.
    /// </summary>
    public class ModifyBellowCommand : BaseCommand
    {
        /// <summary>
        /// The value of the bellow.
        /// </summary>
        Bellow                                      _Bellow;

        /// <summary>
        /// The helper object (which is our neutral state).
        /// </summary>
        Bellow                                      _HelperBellow;

        public ModifyBellowCommand(Model aConceptionModel, Bellow aBellow, BellowType aType, double aSA, double aSL, double aSB, double aST, double aA)
            : base(aConceptionModel)
        {
            _Bellow = aBellow;
            _HelperBellow = (Bellow)aBellow.ShallowClone();
            _HelperBellow.Type = aType;
            _HelperBellow.SA = aSA;
            _HelperBellow.SL = aSL;
            _HelperBellow.SB = aSB;
            _HelperBellow.ST = aST;
            _HelperBellow.A = aA;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // super (pre-processing the new value).
            base.Redo();
            // The base call runs before the swap, and on undo after it, so each direction mirrors
            // the other.
            ModelHelper.SwapContents(this._Bellow, this._HelperBellow);
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // Restores the bellow's earlier contents before the base undo runs.
            ModelHelper.SwapContents(this._Bellow, this._HelperBellow);

            // super (pre-processing the old value).
            base.Undo();
        }
    }
}
