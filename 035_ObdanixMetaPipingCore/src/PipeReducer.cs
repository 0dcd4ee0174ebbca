/*
 * Keeps a list of reducer items for one DN value and offers copying, unit conversion, adding,
 * removing and lookup by DN. Clone and Convert change the items in the current list in place
 * rather than returning new objects. AddItem does not check for an existing DN, so two items can
 * share one; both lookups scan in list order and act on the first match.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class PipeReducer
    {
        public PipeReducer(string aDN)
        {
            DN = aDN;
        }

        private string m_DN;

        private List<PipeReducerItem> m_items = new List<PipeReducerItem>();
        public string DN { get => m_DN; set => m_DN = value; }
        public List<PipeReducerItem> Items { get => m_items; set => m_items = value; }

        /// <summary>
        /// Clears this list, then builds one new item per source item, each created with an empty
        /// DN and then filled by its own Clone.
        /// </summary>
        public void Clone(PipeReducer source)
        {
            DN = source.DN;
            Items.Clear();
            foreach (PipeReducerItem item in source.Items)
            {
                PipeReducerItem pri = new PipeReducerItem("");
                pri.Clone(item);
                Items.Add(pri);
            }
        }

        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // When the model already uses the requested unit system, nothing is converted.
            if (aModel.Units.UnitSystem == currentUnits)
                return;
            Units to = new Units(currentUnits);
            // Each item's Length and Mass are passed through the model's ConvertFrom together with
            // a Units built for currentUnits.
            foreach (PipeReducerItem ri in Items)
            {
                ri.Length = aModel.Units.ConvertFrom(to, UNIT.Length, ri.Length);
                ri.Mass = aModel.Units.ConvertFrom(to, UNIT.Mass, ri.Mass);
            }
        }

        public void AddItem(string aDN)
        {
            PipeReducerItem pri = new PipeReducerItem(aDN);
            Items.Add(pri);
        }

        public void DeleteItem(PipeReducerItem aItem)
        {
            Items.Remove(aItem);
        }
        /// <summary>
        /// The compare uses string ==, which is ordinal and case-sensitive.
        /// </summary>
        public bool PipeSizeExists(string aDN)
        {
            bool result = false;
            foreach (PipeReducerItem item in Items)
            {
                if (item.DN == aDN)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Returns null when no item has the given DN.
        /// </summary>
        public PipeReducerItem GetItemByName(string aDN)
        {
            PipeReducerItem result = null;
            foreach (PipeReducerItem item in Items)
            {
                if (item.DN == aDN)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Always returns true and does no other work.
        /// </summary>
        internal static bool UpdateResolver()
        {
            return true;
        }

        internal static bool GetResolver()
        {
            return false;
        }
    }
}
