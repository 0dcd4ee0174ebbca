using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds one pipe built once in the constructor; its material, spec, bore and cap types are
    /// copied from the current piping values at that moment.
    /// </summary>
    public class AddPipeCommand : BaseCommand
    {
        private Pipe m_Pipe;
        private int m_Position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddPipeCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aNXX, double aNXY, double aNXZ, CurrentPipingValues aCurrentPipingValues, int aPosition)
            : base(aConceptionModel)
        {
            this.Pipe = new Pipe(aConceptionModel, aNode1, aNode2, aDX, aDY, aDZ, aNXX, aNXY, aNXZ, aCurrentPipingValues.Material, aCurrentPipingValues.SpecPipe, aCurrentPipingValues.BoreType)
            {
                InletCapType = aCurrentPipingValues.InletCapType,
                OutletCapType = aCurrentPipingValues.OutletCapType
            };

            // A position of -1 is passed on to the model helper, which decides where the pipe
            // goes.
            m_Position = aPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // The base children run before the pipe is added; Undo removes the pipe first, the
            // reverse order.
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, this.Pipe, m_Position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, this.Pipe, m_Position);
            base.Undo();
        }

        public Pipe Pipe
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Pipe; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { m_Pipe = value; }
        }
    }
}
