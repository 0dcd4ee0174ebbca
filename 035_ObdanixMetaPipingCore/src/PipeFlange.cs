/*
 * Holds a per-DN catalogue of flange entries. A PipeFlange owns a list of FlangePressionItem
 * entries keyed by a PN string, and each of those owns a list of FlangeTypeItem entries keyed by
 * FlangeType. The add methods append without checking for duplicates, so callers pair them with
 * the matching Exists method. Lookups are linear scans that return the first match. Static helpers
 * convert FlangeType values to and from fixed display texts, and the three copies of those texts
 * must stay identical for round trips to work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class for flange pression item.
    /// </summary>
    public class FlangePressionItem
    {
        /// <summary>
        /// Creates the Types list up front so the scan and add methods need no null check; PN stays
        /// null until it is set.
        /// </summary>
        public FlangePressionItem()
        {
            Types = new List<FlangeTypeItem>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Types exists before PN is assigned.
        /// </summary>
        public FlangePressionItem(string aPN)
            : this()
        {
            PN = aPN;
        }

        /// <summary>
        /// Scans Types in order and stops at the first item whose Type equals aType. An empty list
        /// gives false, and the result always equals GetItemByType(aType) != null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FlangeTypeExists(FlangeType aType)
        {
            bool returnValue = false;
            foreach (FlangeTypeItem item in Types)
            {
                if (item.Type != aType) continue;
                returnValue = true;
                break;
            }
            return returnValue;
        }

        /// <summary>
        /// Appends unconditionally, so a second item of the same type can be added, and
        /// GetItemByType would then only ever return the first one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFlangeType(FlangeType aType)
        {
            FlangeTypeItem item = new FlangeTypeItem(aType);
            Types.Add(item);
        }

        /// <summary>
        /// List.Remove drops only the first matching element and does nothing if aType is not in
        /// the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteFlangeType(FlangeTypeItem aType)
        {
            Types.Remove(aType);
        }

        /// <summary>
        /// Returns null when nothing matches, so callers must check before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlangeTypeItem GetItemByType(FlangeType aType)
        {
            foreach (FlangeTypeItem item in Types)
            {
                if (item.Type == aType)
                    return item;
            }
            return null;
        }

        #region props

        public string PN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_PN; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_PN = value; }
        }

        private string m_PN;//PN

        /// <summary>
        /// The setter replaces the whole list; setting null makes every scan and add method here
        /// throw.
        /// </summary>
        public List<FlangeTypeItem> Types // Weldingneck, Slipon, LapJoint, Threaded, SocketWelding, Blind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Types; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Types = value; }
        }

        private List<FlangeTypeItem> m_Types; // Weldingneck, Slipon, LapJoint, Threaded, SocketWelding, Blind

        #endregion
    }

    /// <summary>
    /// A pipe flange class.
    /// </summary>
    public class PipeFlange
    {
        /// <summary>
        /// Items starts empty, and aDN is stored as given without checks.
        /// </summary>
        public PipeFlange(string aDN)
        {
            DN = aDN;
            Items = new List<FlangePressionItem>();
        }

        /// <summary>
        /// Items is copied as a reference, so after this call both flanges hold the same list
        /// object, and an add or delete through either one shows in both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(PipeFlange aSource)
        {
            DN = aSource.DN;
            Items = aSource.Items;
        }

        /// <summary>
        /// String != compares by value and case, so "A1" and "a1" count as different PN values, and
        /// a null aPN matches an item whose PN is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FlangePressionExists(string aPN)
        {
            bool returnValue = false;
            foreach (FlangePressionItem item in Items)
            {
                if (item.PN != aPN) continue;
                returnValue = true;
                break;
            }
            return returnValue;
        }

        /// <summary>
        /// The object initializer runs the parameterless FlangePressionItem constructor, so the new
        /// entry gets its own empty Types list. No duplicate PN check is made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFlangePression(string aPN)
        {
            FlangePressionItem item = new FlangePressionItem { PN = aPN };
            Items.Add(item);
        }

        /// <summary>
        /// FlangePressionItem does not override Equals, so Remove matches by reference and removes
        /// only that exact object, not another entry with the same PN.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteFlangePression(FlangePressionItem aItem)
        {
            Items.Remove(aItem);
        }

        /// <summary>
        /// Builds a new list on each call, in the same order as the cases of GetFlangeTypeString,
        /// so callers may change it freely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetFlangeTypeTexts()
        {
            return new List<string>() { "Weldingneck, DIN2633", "Slipon, DIN2639", "Lap Joint, DIN2641", "Threaded, DIN2642", "Socket Welding, DIN2643", "Blind, DIN2644" };
        }

        /// <summary>
        /// A FlangeType value without a case here leaves returnValue unchanged at its initial
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFlangeTypeString(FlangeType aType)
        {
            string returnValue = "";
            switch (aType)
            {
                case FlangeType.WELDINGNECK:
                    returnValue = "Weldingneck, DIN2633";
                    break;
                case FlangeType.SLIPON:
                    returnValue = "Slipon, DIN2639";
                    break;
                case FlangeType.LAPJOINT:
                    returnValue = "Lap Joint, DIN2641";
                    break;
                case FlangeType.THREADED:
                    returnValue = "Threaded, DIN2642";
                    break;
                case FlangeType.SOCKETWELDING:
                    returnValue = "Socket Welding, DIN2643";
                    break;
                case FlangeType.BLIND:
                    returnValue = "Blind, DIN2644";
                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Exact, case-sensitive match against the same texts. For example, "Blind, DIN2644" gives
        /// BLIND, so BLIND survives a round trip through GetFlangeTypeString. Any other input,
        /// including null, returns WELDINGNECK, so an unmatched text can't be told apart from the
        /// real Weldingneck text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FlangeType GetFlangeTypeFromString(string aValue)
        {
            FlangeType returnValue = FlangeType.WELDINGNECK;
            if (aValue == "Weldingneck, DIN2633")
                returnValue = FlangeType.WELDINGNECK;
            else if (aValue == "Slipon, DIN2639")
                returnValue = FlangeType.SLIPON;
            else if (aValue == "Lap Joint, DIN2641")
                returnValue = FlangeType.LAPJOINT;
            else if (aValue == "Threaded, DIN2642")
                returnValue = FlangeType.THREADED;
            else if (aValue == "Socket Welding, DIN2643")
                returnValue = FlangeType.SOCKETWELDING;
            else if (aValue == "Blind, DIN2644")
                returnValue = FlangeType.BLIND;
            return returnValue;
        }

        #region properties

        public string DN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DN; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_DN = value; }
        }

        private string m_DN;//DN

        /// <summary>
        /// Assigning a list here shares it with the caller rather than copying it, in the same way
        /// Clone does.
        /// </summary>
        public List<FlangePressionItem> Items
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Items; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Items = value; }
        }

        private List<FlangePressionItem> m_Items;

        #endregion
    }
}
