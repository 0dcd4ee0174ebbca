/*
 * Takes a user SIF out of UserSIFs on Redo and puts it back on Undo. Undo recomputes the position
 * rather than remembering the old index, and resets Line to -1 first.
 */
using System.Linq;
using System;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveSifCommand : BaseCommand
    {
        private UserSIF m_UserSIF;

        public RemoveSifCommand(Model aConceptionModel, UserSIF aUserSIF)
            : base(aConceptionModel)
        {
            m_UserSIF = aUserSIF;
        }

        public override void Redo()
        {
            conceptionModel.UserSIFs.Remove(m_UserSIF);
        }

        public override void Undo()
        {
            m_UserSIF.Line = -1;
            var position = conceptionModel.UserSIFs.Count;
            UserSIF node = null;

            // A node SIF (no NodeAf) returns ahead of the first link SIF at the same node. Every
            // other SIF, link SIFs included, is appended at the end.
            if (!m_UserSIF.IsBodySIF && m_UserSIF.NodeAt != null && m_UserSIF.NodeAf == null)
            {
                node = conceptionModel.UserSIFs.FirstOrDefault(IsLinkSifAtSameNode);
                if (node != null)
                    position = conceptionModel.UserSIFs.IndexOf(node);
            }

            conceptionModel.UserSIFs.Insert(position, m_UserSIF);
        }

        private bool IsLinkSifAtSameNode(UserSIF a)
        {
            return !a.IsBodySIF && a.NodeAt == m_UserSIF.NodeAt && a.NodeAf != null;
        }

        internal static bool FindOrder()
        {
            return true;
        }

        internal static bool NewOrder()
        {
            return false;
        }

    }
}
