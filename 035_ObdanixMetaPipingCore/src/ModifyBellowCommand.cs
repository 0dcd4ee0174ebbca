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
