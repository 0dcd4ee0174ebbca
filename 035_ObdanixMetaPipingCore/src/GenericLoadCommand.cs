/*
 * Sets or clears one load for each component in a list, in a shared dictionary keyed by component.
 * Redo records each component's existing entry before overwriting it. Undo writes those recorded
 * entries back in the same order and then discards them. A null load means removal instead of
 * assignment.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class GenericLoadCommand<T, U> : BaseCommand where T : PSObject where U : PSObject
    {
        private List<T> m_Components;

        private Dictionary<T, U> m_LoadDict;

        private List<U> m_OldLoads;

        private U m_Load;

        public GenericLoadCommand(Model aConceptionModel, List<T> aComponents, Dictionary<T, U> aDict, U aLoad)
            : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            m_Components = aComponents;
            m_LoadDict = aDict;
            m_Load = aLoad;
        }

        public override void Redo()
        {
            // Old values are captured when Redo runs, not at construction, so a Redo after an Undo
            // reads the dictionary as it stands then.
            m_OldLoads = new List<U>();
            foreach (T component in m_Components)
            {
                U oldLoad;
                if (m_LoadDict.TryGetValue(component, out oldLoad))
                {
                    m_OldLoads.Add(oldLoad);
                }
                else
                {
                    // A missing key is stored as default(U), which is null because U derives from
                    // a class. Undo therefore removes the key instead of inserting null.
                    m_OldLoads.Add(default(U));
                }
                if (m_Load == null)
                {
                    m_LoadDict.Remove(component);
                }
                else
                {
                    m_LoadDict[component] = m_Load;
                }
            }
        }

        public override void Undo()
        {
            // The index starts at -1 and is incremented first, so it runs 0, 1, 2 in step with
            // m_Components, the same order in which Redo filled m_OldLoads.
            int index = -1;
            foreach (T component in m_Components)
            {
                index++;
                if (m_OldLoads[index] == null)
                {
                    m_LoadDict.Remove(component);
                }
                else
                {
                    m_LoadDict[component] = m_OldLoads[index];
                }
            }
            m_OldLoads = null;
        }

        internal static bool InterruptValue()
        {
            return true;
        }

        internal static bool MapValue()
        {
            return false;
        }
    }
}
