/*
 * Edits a socket's axis, mass, thickness factor and, optionally, its section and material. It
 * builds a shallow clone holding the new values, then swaps contents between the clone and the
 * live socket. Redo and Undo both perform the same swap, which toggles between the two states, so
 * the calls must alternate.
 */
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
    public class ModifySocketCommand : BaseCommand
    {
        private Socket m_Socket;
        private Socket m_ModifiedSocket;

        public ModifySocketCommand(Model aConceptionModel, Socket aSocket, double aXX, double aXY, double aXZ, double aMass, double aThicknessFactor, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            m_Socket = aSocket;
            m_ModifiedSocket = (Socket)m_Socket.ShallowClone();
            m_ModifiedSocket.XDir = new Vector3D(aXX, aXY, aXZ);
            m_ModifiedSocket.Mass = aMass;
            m_ModifiedSocket.ThicknessFactor = aThicknessFactor;
            // The section changes only when the piping values carry a SpecSection; otherwise the
            // clone keeps the socket's current section.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecSection != null)
            {
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, aSocket.Section, aSocket, aCurrentPipingValues, out PipeSection section);
                m_ModifiedSocket.Section = section;
            }
            // Likewise, the material is replaced only when a SpecMaterial is given.
            if (aCurrentPipingValues != null && aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aSocket, aCurrentPipingValues, out Material material);
                m_ModifiedSocket.Material = material;
            }
        }

        public override void Redo()
        {
            base.Redo();
            // The swap comes after base Redo. Undo swaps back before base Undo, reversing this
            // order.
            ModelHelper.SwapContents(m_Socket, m_ModifiedSocket);
        }

        public override void Undo()
        {
            ModelHelper.SwapContents(m_Socket, m_ModifiedSocket);
            base.Undo();
        }

        internal static bool SetValue()
        {
            return true;
        }

        internal static bool ExcludeValue()
        {
            return false;
        }
    }
}
