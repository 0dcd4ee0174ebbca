/*
 * Edits a spring's axis, six stiffnesses and, optionally, its material. It fills a shallow clone
 * with the new values and swaps contents with the live spring. Because Redo and Undo perform the
 * same swap, each call flips the spring between the old and new states, and the calls must
 * alternate.
 */
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
    public class ModifySpringCommand : BaseCommand
    {
        private Spring m_Spring;
        private Spring m_ModifiedSpring;

        public ModifySpringCommand(Model aConceptionModel, Spring aSpring, double aXX, double aXY, double aXZ, double aKx, double aKy, double aKz, double aKrx, double aKry, double aKrz, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_Spring = aSpring;
            m_ModifiedSpring = (Spring)m_Spring.ShallowClone();
            m_ModifiedSpring.XDir = new Vector3D(aXX, aXY, aXZ);
            m_ModifiedSpring.Kx = aKx;
            m_ModifiedSpring.Ky = aKy;
            m_ModifiedSpring.Kz = aKz;
            m_ModifiedSpring.Krx = aKrx;
            m_ModifiedSpring.Kry = aKry;
            m_ModifiedSpring.Krz = aKrz;
            // Only the material follows the piping values here; the section stays as cloned.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aSpring, aCurrentPipingValues, out Material material);
                m_ModifiedSpring.Material = material;
            }
        }

        public override void Redo()
        {
            base.Redo();
            // Swapping after base Redo, and before base Undo in Undo, keeps the two methods as
            // mirror images.
            ModelHelper.SwapContents(m_Spring, m_ModifiedSpring);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents(m_Spring, m_ModifiedSpring);
            base.Undo();
        }

        internal static bool CheckValue()
        {
            return true;
        }

        internal static bool ReadValue()
        {
            return false;
        }
    }
}
