/*
 * Two undoable commands on reducers. ModifyReducerCommand prepares, at construction, a shallow
 * copy of the reducer holding the new angle, flexibility factor, R12 and L12, and, when the
 * current values carry them, a new second section and material obtained through
 * ElementCommandHelper. Redo and Undo then exchange the contents of the live reducer and that
 * copy. InsertReducerCommand asks ElementCommandHelper to make room at a node and, only if that
 * succeeds, queues an AddReducerCommand as its child.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ModifyReducerCommand : BaseCommand
    {
        private Reducer m_Reducer;
        private Reducer m_ModifiedReducer;

        /// <summary>
        /// Gives aReducer the angle, flexibility factor, R12 and L12, and the section and material of
        /// the current values (the diameters and thickness are those of that section).
        /// </summary>
        public ModifyReducerCommand(Model aConceptionModel, Reducer aReducer, double aDiameter1, double aThickness, double aDiameter2, double aAngle, double aFlexibilityFactor,
                                    double aR12, double aL12, CurrentPipingValues aCurrentPipingValues, CurrentPipingValues aOldCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_Reducer = aReducer;
            // All changes are made on this copy, so the live reducer stays untouched until Redo
            // swaps the two.
            m_ModifiedReducer = (Reducer)aReducer.ShallowClone();
            m_ModifiedReducer.Angle = aAngle;
            m_ModifiedReducer.FF = aFlexibilityFactor;
            m_ModifiedReducer.R12 = aR12;
            m_ModifiedReducer.L12 = aL12;
            if (aCurrentPipingValues.SpecSection != null)
            {
                // Only Section2 is replaced; Section (the first end) keeps its current value, and
                // the helper is handed the reducer's existing Section2 together with this command.
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aReducer.Section2, aReducer, aCurrentPipingValues, out PipeSection section);
                m_ModifiedReducer.Section2 = section;
            }
            if (aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aReducer, aCurrentPipingValues, out Material material);
                m_ModifiedReducer.Material = material;
            }
        }

        /// <summary>
        /// Redo and Undo call the same swap on the same pair, so the swap must be its own inverse
        /// for Undo to restore the reducer; Undo also runs in mirror order, its own swap first and
        /// then base.Undo.
        /// </summary>
        public override void Redo()
        {
            base.Redo();
            ModelHelper.SwapContents(m_Reducer, m_ModifiedReducer);
        }


        public override void Undo()
        {
            ModelHelper.SwapContents(m_Reducer, m_ModifiedReducer);
            base.Undo();
        }
    }

    public class InsertReducerCommand : BaseCommand
    {
        /// <summary>
        /// Makes room at aNode as aInsertMode says and adds a reducer there from aSection to the
        /// section of the current values.
        /// </summary>
        public InsertReducerCommand(Model aConceptionModel, Node aNode, double aLength, InsertMode aInsertMode, double aDiameter1, double aThickness, double aDiameter2,
                                    PipeSection aSection, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            // When PrepareElementInsertion returns false no child is added, and this command then
            // does nothing of its own on Redo or Undo.
            if (ElementCommandHelper.PrepareElementInsertion(this, aConceptionModel, aNode, aLength, aInsertMode, aCurrentPipingValues,
                                                             out Node startNode, out Node endNode, out double dx, out double dy, out double dz, out int index))
            {
                AddChild(new AddReducerCommand(aConceptionModel, startNode, endNode, dx, dy, dz, 0, 0, 0, aSection, aCurrentPipingValues, index));
            }
        }

    }
}
