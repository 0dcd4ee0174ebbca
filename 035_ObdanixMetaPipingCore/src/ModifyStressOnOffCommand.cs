using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ModifyStressOnOffCommand : BaseCommand
    {
        private List<Piping> m_PipingList;
        private List<bool> m_OldValues;
        private List<bool> m_NewValues;


        public ModifyStressOnOffCommand(Model aConceptionModel, List<object> aSelectedList, bool aValue) : base(aConceptionModel)
        {
            // Turned off for this command; it changes nothing but StressOff flags.
            NeedToReloadModelAfterCommand = false;

            m_PipingList = new List<Piping>();
            m_OldValues = new List<bool>();
            m_NewValues = new List<bool>();
            foreach (var aPiping in aSelectedList)
            {
                var lPiping = aPiping as Piping;
                // A selection of [pipe, node, pipe] gives two entries, one per pipe.
                if (lPiping != null)
                {
                    m_PipingList.Add(lPiping);
                    m_OldValues.Add(lPiping.StressOff);
                    // Every entry holds the same aValue, kept as a list so its indices line up
                    // with m_PipingList.
                    m_NewValues.Add(aValue);
                }
            }
        }

        public override void Redo()
        {
            for (int I = 0; I < m_PipingList.Count; I++)
                m_PipingList[I].StressOff = m_NewValues[I];
        }

        public override void Undo()
        {
            for (int I = 0; I < m_PipingList.Count; I++)
                m_PipingList[I].StressOff = m_OldValues[I];
        }

        internal static bool MoveValue()
        {
            return true;
        }

        internal static bool RegisterValue()
        {
            return false;
        }
    }
}
