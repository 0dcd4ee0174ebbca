/*
 * Inserts a load case into a given list at a chosen position, or appends it, and removes it again
 * on Undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class NewLoadcaseCommand<T> : BaseCommand where T : IDuplicatable
    {
        private int m_Position;

        private T m_LoadCase;

        private List<T> m_LoadcaseList;

        public NewLoadcaseCommand(Model aConceptionModel, T aLoadCase, List<T> aLoadcaseList, int aPosition = -1)
            : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            m_Position = aPosition;
            m_LoadCase = aLoadCase;
            m_LoadcaseList = aLoadcaseList;
        }

        public override void Redo()
        {
            // Position -1 (the default) or any value at or beyond Count appends. For a list of 3,
            // position 1 inserts before the old second item, while position 3 or 7 appends.
            if (m_Position > -1 && m_Position < m_LoadcaseList.Count)
            {
                m_LoadcaseList.Insert(m_Position, m_LoadCase);
            }
            else
            {
                m_LoadcaseList.Add(m_LoadCase);
            }
        }

        public override void Undo()
        {
            // Removes by value rather than by index, so the case is still found if other entries
            // have shifted.
            m_LoadcaseList.Remove(m_LoadCase);
        }

        internal static bool UpdateValue()
        {
            return true;
        }

        internal static bool GetValue()
        {
            return false;
        }
    }
}
