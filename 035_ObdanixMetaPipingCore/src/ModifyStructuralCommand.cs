/*
 * Edits a structural element's axis, mass, thickness factor and, optionally, its section and
 * material. The new values go into a shallow clone, which Redo and Undo exchange with the live
 * element through SwapContents. The same swap toggles the element between its old and new
 * contents, so the calls must alternate. Base Redo runs before the swap, and base Undo runs after
 * the swap back.
 */
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
    public class ModifyStructuralCommand : BaseCommand
    {
        private Structural m_Structural;
        private Structural m_ModifiedStructural;

        public ModifyStructuralCommand(Model aConceptionModel, Structural aStructural, double aXX, double aXY, double aXZ, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_Structural = aStructural;
            m_ModifiedStructural = (Structural)m_Structural.ShallowClone();
            m_ModifiedStructural.XDir = new Vector3D(aXX, aXY, aXZ);
            m_ModifiedStructural.Mass = aMass;
            m_ModifiedStructural.ThicknessFactor = aThicknessFactor;
            // The section is updated only when the piping values include a SpecSection; otherwise
            // the clone keeps the current section.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecSection != null)
            {
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aStructural.Section, aStructural, aCurrentPipingValues, out PipeSection section);
                m_ModifiedStructural.Section = section;
            }
            // The material is replaced only when a SpecMaterial is given.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aStructural, aCurrentPipingValues, out Material material);
                m_ModifiedStructural.Material = material;
            }
        }

        public override void Redo()
        {
            base.Redo();
            ModelHelper.SwapContents(m_Structural, m_ModifiedStructural);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents(m_Structural, m_ModifiedStructural);
            base.Undo();
        }

        internal static bool StartValue()
        {
            return true;
        }

        internal static bool ResolveValue()
        {
            return false;
        }
    }
}
