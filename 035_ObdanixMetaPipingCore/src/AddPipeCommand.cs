using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds one pipe built once in the constructor; its material and section are those of the
    /// current piping values at that moment, or the given ones.
    /// </summary>
    public class AddPipeCommand : BaseCommand
    {
        private Pipe m_Pipe;
        private int m_Position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddPipeCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aNXX, double aNXY, double aNXZ, CurrentPipingValues aCurrentPipingValues, int aPosition)
            : base(aConceptionModel)
        {
            this.Pipe = new Pipe();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, this.Pipe, aNode1, aNode2, aDX, aDY, aDZ, aNXX, aNXY, aNXZ, aCurrentPipingValues);

            // A position of -1 is passed on to the model helper, which decides where the pipe
            // goes.
            m_Position = aPosition;
        }

        /// <summary>
        /// A pipe of the given material and section, which are already in the model.
        /// </summary>
        public AddPipeCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aNXX, double aNXY, double aNXZ, Material aMaterial, PipeSection aSection, CurrentPipingValues aCurrentPipingValues, int aPosition)
            : base(aConceptionModel)
        {
            this.Pipe = new Pipe();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, this.Pipe, aNode1, aNode2, aDX, aDY, aDZ, aNXX, aNXY, aNXZ, aCurrentPipingValues, aMaterial, aSection);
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
