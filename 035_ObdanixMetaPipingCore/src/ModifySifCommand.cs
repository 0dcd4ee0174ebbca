/*
 * Replaces a user SIF's value dictionary as an undoable command. The old values are copied at
 * construction. Each Redo or Undo assigns a fresh copy of the new or the old values, so later
 * edits to the SIF's dictionary never alter either stored snapshot.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModifySifCommand : BaseCommand
    {
        private UserSIF m_UserSIF;
        private Dictionary<string, double> m_OldValues;
        private Dictionary<string, double> m_NewValues;

        public ModifySifCommand(Model aConceptionModel, UserSIF aUserSIF,
        Dictionary<string, double> aValues) : base(aConceptionModel)
        {
            m_UserSIF = aUserSIF;
            m_OldValues = new Dictionary<string, double>(m_UserSIF.SIFs);
            // Kept by reference, so changes the caller makes to aValues before Redo are picked up.
            m_NewValues = aValues;
        }

        public override void Redo()
        {
            m_UserSIF.SIFs = new Dictionary<string, double>(m_NewValues);
        }

        public override void Undo()
        {
            m_UserSIF.SIFs = new Dictionary<string, double>(m_OldValues);
        }

        internal static bool ViewOrder()
        {
            return true;
        }

        internal static bool SearchOrder()
        {
            return false;
        }
    }
}
