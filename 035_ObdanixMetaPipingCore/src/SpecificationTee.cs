/*
 * Groups tee size items under one run size and supports deep copying, order-independent
 * comparison, lookup by size and unit conversion of every item. Each operation reads Items
 * directly, and no code here creates the list, so Items must be assigned before any call. Lookups
 * scan the list in order and stop at the first match.
 */
namespace Obdanix.MetaPiping.Core
{
   public  class SpecificationTee
    {
        private string m_DN;
        public string DN
        {
            get { return m_DN; }
            set { m_DN = value; }
        }

        private System.Collections.Generic.List<SpecificationTeeItem> m_Items;
        public System.Collections.Generic.List<SpecificationTeeItem> Items
        {
            get
            {
                return m_Items;
            }
            set { m_Items = value; }
        }

        public void Clone(SpecificationTee source)
        {
            DN = source.DN;

            // The existing list is cleared and refilled rather than replaced, so anything else
            // holding this list sees the new items. Each source item is copied into a new object,
            // so the two tees share no items.
            Items.Clear();
            foreach (SpecificationTeeItem aSource in source.Items)
            {
                SpecificationTeeItem aItem = new SpecificationTeeItem();
                aItem.Clone(aSource);
                Items.Add(aItem);
            }
        }

        /// <summary>
        /// Compares the two tees as sets of items: each item on either side must be matched by some
        /// item on the other side. Order and duplicates are ignored, so items [A, A, B] equal items
        /// [B, A].
        /// </summary>
        public bool Equal(SpecificationTee other)
        {
            if (DN == other.DN)
            {
                foreach (SpecificationTeeItem aItem in Items)
                {
                    if (!other.Contain(aItem))
                    {
                        return false;
                    }
                }
                foreach (SpecificationTeeItem aItem in other.Items)
                {
                    if (!Contain(aItem))
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Matches with the item's own Equal rather than by reference, so a separate copy with the
        /// same values counts as contained.
        /// </summary>
        public bool Contain(SpecificationTeeItem aItem)
        {
            bool returnType = false;

            foreach (SpecificationTeeItem aSize in Items)
            {
                if (aSize.Equal(aItem))
                {
                    returnType = true;
                    break;
                }
            }
            return returnType;
        }
        public bool ContainSize(string aDN)
        {
            bool returnType = false;

            foreach (SpecificationTeeItem aSize in Items)
            {
                if (aSize.DN == aDN)
                {
                    returnType = true;
                    break;
                }
            }
            return returnType;
        }
        /// <summary>
        /// Returns the first item whose DN matches, or null when no item does; later items with the
        /// same DN are never returned.
        /// </summary>
        public SpecificationTeeItem FindSize(string aDN)
        {
            SpecificationTeeItem returnType = null;

            foreach (SpecificationTeeItem aSize in Items)
            {
                if (aSize.DN == aDN)
                {
                    returnType = aSize;
                    break;
                }
            }
            return returnType;
        }

        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Returns early when the model already uses this unit system; otherwise every item
            // converts itself.
            if (aModel.Units.UnitSystem == currentUnits)
                return;

            foreach (SpecificationTeeItem aTeeItem in Items)
            {
                aTeeItem.Convert(aModel, currentUnits);
            }
        }
    }
}
