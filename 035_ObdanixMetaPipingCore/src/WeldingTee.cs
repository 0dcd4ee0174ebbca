/*
 * Models a welding tee as a run size DN and length plus a list of PipeBranchItem entries, each
 * with its own DN, length and mass. Clone copies another tee by building fresh branch items, so
 * the two tees never share PipeBranchItem objects. AddItem, DeleteItem and PipeSizeExists manage
 * and search that list by DN. Convert rescales the run length and each branch's length and mass
 * when the model's unit system differs from the requested one.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class PipeBranchItem
	{
        private string m_DN = "";
        private double m_Length = 0.0;	 
        private double m_Mass = 0.0;
        
		public PipeBranchItem(string aDN)
		{
			DN = aDN;
		}

        public string DN 
		{
			get{ return m_DN;}

			set{ m_DN = value;}
		}
        
		public double Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
		
		public double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(PipeBranchItem source)
        {
            DN = source.DN;
            Length = source.Length;
            Mass = source.Mass;
        }
		
	}

    public class WeldingTee
    {		
        public WeldingTee(string aDN)
        {
            DN = aDN;
        }

		private string m_DN = "";
        private double m_Length = 0.0;	 
        private List <PipeBranchItem> m_Branches = new List <PipeBranchItem>();

        public string DN 
		{
			get{ return m_DN;}

			set{ m_DN = value;}
		}
        
		public double Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        public List <PipeBranchItem> Branches 
        {
            get { return m_Branches;  }
            set { m_Branches = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(WeldingTee source)
        {
            DN = source.DN;
            Length = source.Length;

            // Clearing first makes Clone a replacement, not a merge; the list object itself is
            // kept, so any holder of the Branches reference sees the new contents.
            Branches.Clear();

            foreach (PipeBranchItem lItem in source.Branches )
            {
                // The empty DN is overwritten at once by Clone, and a new item per entry keeps
                // later edits on one tee from changing the other.
                PipeBranchItem newItem = new PipeBranchItem ("");
                newItem.Clone(lItem);
                Branches.Add( newItem );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddItem( string aDN)
        {
            // There is no duplicate check, so adding a DN that is already present creates a second
            // entry; PipeSizeExists can be called first to avoid that.
            PipeBranchItem newItem = new PipeBranchItem ( aDN );
            Branches.Add(newItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteItem(PipeBranchItem aItem)
        {
            // PipeBranchItem does not override Equals, so Remove matches by reference: only that
            // exact object goes, and an object not in the list is ignored.
            Branches.Remove(aItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeSizeExists(string aDN)
        {
            // Scans the whole list even after a match, using exact case-sensitive string equality,
            // so "DN50" does not match "dn50"; an empty list returns false.
            bool result = false;
            foreach (PipeBranchItem lPip in Branches)
            {
                if (lPip.DN == aDN) 
                {
                    result = true;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Nothing changes when the model already uses currentUnits. Otherwise the tee's length
            // and every branch's length and mass pass through the model's Units.ConvertFrom with a
            // Units built for currentUnits, while DN strings stay as they are.
            if (aModel.Units.UnitSystem != currentUnits) 
            {
                Units lNewUnits = new Units(currentUnits);

                Length = aModel.Units.ConvertFrom ( lNewUnits , UNIT.Length, Length);	

                foreach (PipeBranchItem lItem in Branches )
                {
                    lItem.Length = aModel.Units.ConvertFrom ( lNewUnits , UNIT.Length, lItem.Length );
                    lItem.Mass = aModel.Units.ConvertFrom ( lNewUnits , UNIT.Mass, lItem.Mass );
                }
            }
        }
    }
}
