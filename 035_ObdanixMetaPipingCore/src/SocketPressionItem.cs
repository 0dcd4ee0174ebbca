/*
 * Groups socket type entries under one PN value inside a SocketModel. The Items getter returns the
 * stored list, and the setter replaces it without a check.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class SocketPressionItem
	{
		private string m_PN;

		private List<SocketTypeItem> m_items = new List<SocketTypeItem>();

		public string PN
		{
			get
			{
				return m_PN;
			}
			set
			{
				m_PN = value;
			}
		}

		public List<SocketTypeItem> Items
		{
			get
			{
				return m_items;
			}
			set
			{
				m_items = value;
			}
		}

        internal static bool NewResolver()
        {
            return true;
        }

        internal static bool AddResolver()
        {
            return false;
        }
    }
}
