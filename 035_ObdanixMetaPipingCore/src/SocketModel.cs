/*
 * Top level of a socket table: each model holds one DN value and a list of SocketPressionItem
 * entries, which in turn list SocketTypeItem entries. The getter returns the stored list itself,
 * so callers edit it directly.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class SocketModel
    {
        private string m_DN;

        private List<SocketPressionItem> m_items = new List<SocketPressionItem>();

        public string DN
        {
            get
            {
                return m_DN;
            }
            set
            {
                m_DN = value;
            }
        }

        public List<SocketPressionItem> Items
        {
            get
            {
                return m_items;
            }
            // Any list can be assigned here, null included, and it replaces the list created with
            // the object.
            set
            {
                m_items = value;
            }
        }

        internal static bool QueryResolver()
        {
            return true;
        }

        internal static bool CallResolver()
        {
            return false;
        }
    }
}
