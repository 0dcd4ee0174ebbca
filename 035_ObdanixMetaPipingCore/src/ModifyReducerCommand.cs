namespace Obdanix.MetaPiping.Core
{
    public class ModifyReducerCommand : BaseCommand
    {
        private Reducer m_Reducer;
        private Reducer m_ModifiedReducer;

        /// <summary>
        /// Redo calls the base first and Undo calls it last, so the content swap always sits inside
        /// the base bookkeeping and the two run as mirror images.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            ModelHelper.SwapContents(m_Reducer, m_ModifiedReducer);
        }


        /// <summary>
        /// Swapping contents is its own inverse, so Undo repeats the Redo swap and then calls the
        /// base last, in the reverse order of Redo.
        /// </summary>
        public override void Undo()
        {
            ModelHelper.SwapContents(m_Reducer, m_ModifiedReducer);
            base.Undo();
        }
    }

    public class InsertReducerCommand : BaseCommand
    {

    }
}
