/*
 * Builds one reducer in the constructor from the common element set-up, adds it to the model at
 * the given position on Redo and removes it on Undo. Base Redo runs before the add and base Undo
 * after the removal, so the steps unwind in reverse.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class AddReducerCommand : BaseCommand
    {
        private Reducer m_Reducer;
        private int m_Position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddReducerCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aNXX, double aNXY, double aNXZ, PipeSection aCylindricalSection, CurrentPipingValues aCurrentPipingValues, int aPosition)
            : base(aConceptionModel)
        {
            this.Reducer = new Reducer();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, this.Reducer, aNode1, aNode2, aDX, aDY, aDZ, aNXX, aNXY, aNXZ, aCurrentPipingValues);
            // Set-up gave the reducer the current section; that section moves to Section2, used at
            // the Node2 end, while Section takes the given cylindrical one, which DrawPiping
            // passes as the existing pipe's section.
            this.Reducer.Section2 = this.Reducer.Section;
            this.Reducer.Section = aCylindricalSection;

            m_Position = aPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            ModelHelper.AddElementToModel(conceptionModel, this.Reducer, m_Position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            ModelHelper.RemoveElementFromModel(conceptionModel, this.Reducer, m_Position);
            base.Undo();
        }

        public Reducer Reducer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Reducer; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { m_Reducer = value; }
        }
    }
}
