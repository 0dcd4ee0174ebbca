/*
 * Inserts a user SIF into the model's UserSIFs list on Redo and removes it on Undo, choosing the
 * position so that SIFs at the same node stay grouped. A non-body SIF with a NodeAt is placed next
 * to the SIFs at that node, found through the two predicates below. Any other SIF is appended at
 * the end.
 */
using System.Linq;
using System;

namespace Obdanix.MetaPiping.Core
{
    public class AddSifCommand : BaseCommand
    {
        private UserSIF m_UserSIF;

        public AddSifCommand(Model aConceptionModel, UserSIF aUserSIF)
            : base(aConceptionModel)
        {
            m_UserSIF = aUserSIF;
        }

        public override void Redo()
        {
            // Each Redo resets Line to -1 before inserting, including a Redo that follows an Undo.
            m_UserSIF.Line = -1;
            var position = conceptionModel.UserSIFs.Count;
            UserSIF node = null;

            if (!m_UserSIF.IsBodySIF && m_UserSIF.NodeAt != null)
            {
                // A node SIF (no NodeAf) goes before the first link SIF at the same node. For
                // example, with [A, B, C] where only B is a link SIF at that node, position is 1
                // and the new SIF lands ahead of B.
                if (m_UserSIF.NodeAf == null)
                {
                    node = conceptionModel.UserSIFs.FirstOrDefault(IsLinkSifAtSameNode);
                    if (node != null)
                        position = conceptionModel.UserSIFs.IndexOf(node);
                }
                else
                {
                    // A link SIF (NodeAf set) goes right after the last non-body SIF of either
                    // kind at the same NodeAt. If none exists, it stays at the end.
                    node = conceptionModel.UserSIFs.LastOrDefault(IsSifAtSameNode);
                    if (node != null)
                        position = conceptionModel.UserSIFs.IndexOf(node) + 1;
                }
            }

            conceptionModel.UserSIFs.Insert(position, m_UserSIF);
        }

        public override void Undo()
        {
            conceptionModel.UserSIFs.Remove(m_UserSIF);
        }

        private bool IsLinkSifAtSameNode(UserSIF a)
        {
            return !a.IsBodySIF && a.NodeAt == m_UserSIF.NodeAt && a.NodeAf != null;
        }

        private bool IsSifAtSameNode(UserSIF a)
        {
            return !a.IsBodySIF && a.NodeAt == m_UserSIF.NodeAt;
        }

        internal static bool DefineOrder()
        {
            return true;
        }

        internal static bool CreateOrder()
        {
            return false;
        }
    }
}
