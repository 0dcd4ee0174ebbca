/*
 * Replaces a bend's parameters with the current piping values as an undoable step. A shallow copy
 * of the bend gets the new values, and Redo and Undo both make the same SwapContents call on the
 * live bend and that copy. Section and material are updated only when the current values carry a
 * spec one, through ElementCommandHelper, which also receives this command. Redo runs the children
 * before the swap, and Undo swaps back before undoing them.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ModifyBendCommand : BaseCommand
    {
        private Bend bend;

        private Bend modifiedBend;

        /// <summary>
        /// Gives aBend the bend values, section and material of the current values.
        /// </summary>
        public ModifyBendCommand(Model aConceptionModel, Bend aBend, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            bend = aBend;
            // The shallow copy keeps every value not set below, including the section and material
            // when no spec is given.
            modifiedBend = (Bend)aBend.ShallowClone();
            modifiedBend.Miter = aCurrentPipingValues.MKS_BendMiter;
            modifiedBend.Radius = aCurrentPipingValues.MKS_BendRadius;
            modifiedBend.NbDivisions = aCurrentPipingValues.MKS_BendElements;
            modifiedBend.Spacing = aCurrentPipingValues.MKS_BendSpacing;
            modifiedBend.NbFlanges = aCurrentPipingValues.MKS_BendFlange;
            modifiedBend.UserFlex = aCurrentPipingValues.MKS_BendFlex;
            if (aCurrentPipingValues.SpecSection != null)
            {
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aBend.Section, aBend, aCurrentPipingValues, out PipeSection section);
                modifiedBend.Section = section;
            }
            if (aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aBend, aCurrentPipingValues, out Material material);
                modifiedBend.Material = material;
            }
            modifiedBend.LongWeldType = aCurrentPipingValues.LongWeldType;
            modifiedBend.LongWeldMismatch = aCurrentPipingValues.MKS_LongWeldMismatch;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            // After the first swap the copy holds the old values, so the next swap in Undo
            // restores them; Redo and Undo must alternate.
            if (modifiedBend != null)
                ModelHelper.SwapContents<Bend>(bend, modifiedBend);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (modifiedBend != null)
                ModelHelper.SwapContents<Bend>(bend, modifiedBend);
            base.Undo();
        }
    }
}
