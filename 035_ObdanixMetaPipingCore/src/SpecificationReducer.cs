/*
 * Holds a reducer specification: a size string, a material description and a list of items, with
 * copying, order-independent comparison, lookup by item size, unit conversion and a check against
 * a model. A specification is filled either from another specification or from a pipe reducer,
 * where each reducer item is paired with the pipe at the same position in a list. No method here
 * creates the item list, so Items must be assigned before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class SpecificationReducer
    {
        // ********************************************
        // Implementation
        #region Properties

        public String DN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DN; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_DN = value; }
        }
        private String m_DN;

        public String Material
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Material; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Material = value; }
        }
        private String m_Material;

        public List<SpecificationReducerItem> Items
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_Items; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_Items = value; }
        }
        private List<SpecificationReducerItem> m_Items;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(SpecificationReducer source)
        {
            // Clearing first makes this a replacement rather than an append, so items from an
            // earlier fill do not survive.
            Items.Clear();
            DN = source.DN;
            this.Material = source.Material;
            foreach (SpecificationReducerItem lSource in source.Items)
            {
                // create a novel Item
                SpecificationReducerItem lCloned = new SpecificationReducerItem();
                // clone his element
                lCloned.Clone(lSource);
                // This list receives new item objects filled by the item's own Clone, not the
                // source's instances.
                Items.Add(lCloned);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(PipeReducer source, PipeModel pipesource, List<PipeModel> pipes, String aMaterialDescription)
        {
            // As in the other Clone, the list is replaced rather than appended to.
            Items.Clear();
            DN = source.DN;
            // The material comes from the argument, not from the reducer, and is passed on to
            // every item.
            Material = aMaterialDescription;
            // The counter pairs the n-th reducer item with pipes[n]. With three reducer items,
            // pipes[0], pipes[1] and pipes[2] are read, so pipes needs at least as many entries as
            // source.Items or the indexer throws.
            int i = 0;
            foreach (PipeReducerItem lSource in source.Items)
            {
                // create a novel Item
                SpecificationReducerItem lCloned = new SpecificationReducerItem();
                // clone his element
                lCloned.Clone(lSource, pipesource, pipes[i], aMaterialDescription);
                Items.Add(lCloned);
                i = i + 1;
            }
        }

        /// Equal method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(SpecificationReducer other)
        {
            if (DN != other.DN)
                return false;
            if (this.Material != other.Material)
                return false;
            // Containment is tested both ways. With this {A} and other {A, B}, this loop passes
            // but the next one fails on B. Order is ignored, and {A, A} equals {A} because
            // duplicates are not counted.
            foreach (SpecificationReducerItem lSource in Items)
            {
                //We have to check that our element is contained in the other spec
                if (!other.Contain(lSource))
                    return false;
            }
            foreach (SpecificationReducerItem lIterated in other.Items)
            {
                //We have to check that the other element is contained in our spec
                if (!Contain(lIterated))
                    return false;
            }
            return true;
        }
        /// Contain method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contain(SpecificationReducerItem aItem)
        {
            bool lResult = false;
            // Stops at the first item whose Equal accepts the argument. An empty list gives false.
            foreach (SpecificationReducerItem lItem in Items)
            {
                if (lItem.Equal(aItem))
                {
                    lResult = true;
                    break;
                }
            }
            return lResult;
        }
        /// ContainSize method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainSize(String aDN)
        {
            bool lResult = false;
            foreach (SpecificationReducerItem lItem in Items)
            {
                // String == compares ordinally and case-sensitively, so "50" and " 50" differ, and
                // a null size matches only a null DN.
                if (lItem.DN == aDN)
                {
                    lResult = true;
                    break;
                }
            }
            return lResult;
        }
        /// Convert method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Nothing is converted when the model's unit system already equals the requested one.
            // Otherwise each item converts itself.
            if (aModel.Units.UnitSystem == currentUnits)
                return;
            foreach (SpecificationReducerItem lItem in Items)
            {
                lItem.Convert(aModel, currentUnits);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationReducerItem GetItemByName(String aDN)
        {
            // Returns the first item with that size. Callers must handle null when no item
            // matches.
            foreach (SpecificationReducerItem lItem in Items)
            {
                if (lItem.DN == aDN)
                    return lItem;
            }
            return null;
        }
        /// Check if a specification is "applicable or valid" depending of a model i.e if at least one specification item is respected.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRespectedBy(Reducer aReducer, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, SpecOptions aOptions, int aExtremity)
        {
            // One item being respected is enough, so the loop stops there. A specification with no
            // items is never respected.
            bool lResult = false;
            foreach (SpecificationReducerItem lItem in Items)
            {
                if (lItem.IsRespectedBy(aReducer, aModel, aPipingLibraryModel, aMaterialLibraryModel, aOptions, aExtremity))
                {
                    lResult = true;
                    break;
                }
            }
            return lResult;
        }

        internal static bool DeleteComparator()
        {
            return true;
        }
        internal static bool SetComparator()
        {
            return false;
        }
        #endregion

    }

}
