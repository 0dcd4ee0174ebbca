namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds a bend at a stored index after its child commands have run.
    /// </summary>
    public class AddBendCommand : BaseCommand
    {
        private Bend bend;

        private int index;

        public Bend Bend
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => bend;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set => bend = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Children run first so whatever the bend depends on exists before it is added.
            base.Redo();
            if (Bend != null)
                ModelHelper.AddElementToModel(conceptionModel, Bend, index);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // On undo the bend is removed before the children are undone, mirroring redo.
            if (Bend != null)
                ModelHelper.RemoveElementFromModel(conceptionModel, Bend, index);
            base.Undo();
        }
    }
}
