/*
 * Models a weldolet as a header size DN with a list of WeldoletItem entries, each keyed by a PN
 * string and carrying a length, an Rp value and a mass. Weldolet.Clone rebuilds the item list from
 * new WeldoletItem copies, while AddItem, DeleteItem and PipeSizeExists add, remove and look up
 * entries by that PN string. Unlike the welding tee, nothing here converts units.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using Obdanix.Wrappers;
 
namespace Obdanix.MetaPiping.Core
{
    public class WeldoletItem
	{
        private string m_PN = "";
        private double m_Length = 0.0;
        private double m_Rp = 0.0;	 
        private double m_Mass = 0.0;
        
		public WeldoletItem(string aPN)
		{
			PN = aPN;
		}

        public string PN 
		{
			get{ return m_PN;}

			set{ m_PN = value;}
		}
        
		public double Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

		public double Rp
        {
            get { return m_Rp; }
            set { m_Rp = value; }
        }

		public double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }	

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(WeldoletItem source)
        {
            PN = source.PN;
            Length = source.Length;
            Rp = source.Rp;	
            Mass = source.Mass;	
        }
	}
 
    public class Weldolet 
    {		
		private string m_DN = "";
        private List <WeldoletItem> m_Items = new List <WeldoletItem>();

        public string DN 
		{
			get{ return m_DN;}

			set{ m_DN = value;}
		}        
 
        public List <WeldoletItem> Items 
        {
            get { return m_Items;  }
            set { m_Items = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(Weldolet source)
        {
            DN = source.DN;
            // Clearing keeps the same list object but drops the old items, so afterwards it holds
            // exactly the source's items, each copied field by field into a new WeldoletItem.
            Items.Clear();

            foreach (WeldoletItem lItem in source.Items )
            {
                WeldoletItem newItem = new WeldoletItem ("");
                newItem.Clone(lItem);
                Items.Add( newItem );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddItem( string aDN)
        {
            // The argument becomes the new item's PN despite its name, and duplicate PN values are
            // not rejected.
            WeldoletItem newItem = new WeldoletItem ( aDN );
            Items.Add(newItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteItem(WeldoletItem aItem)
        {
            // Removal is by object reference, so a different item carrying the same PN stays in
            // the list.
            Items.Remove(aItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeSizeExists(string aPN)
        {
            // Checks every item's PN with exact string equality and returns true if at least one
            // matches; an empty list gives false.
            bool result = false;
            foreach (WeldoletItem lPip in Items)
            {
                if (lPip.PN == aPN) 
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
