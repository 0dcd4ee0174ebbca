
namespace Obdanix.MetaPiping.Core
{
    public class ModifyFlangeCommand : BaseCommand
    {
        private Flange flange;
        private Flange modifiedFlange;

        public override void Redo()
        {
            base.Redo();
            // Swapping contents works both ways, so the same call serves Redo and Undo; each call
            // toggles the state.
            ModelHelper.SwapContents<Flange>(flange, modifiedFlange);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents<Flange>(flange, modifiedFlange);
            base.Undo();
        }
    }

}
