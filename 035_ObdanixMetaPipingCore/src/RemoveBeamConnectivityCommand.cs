using System.Collections.Generic;
using System.Linq;

using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Detaches beams from the beam they were linked to at one end, keeping enough to relink them
    /// on undo.
    /// </summary>
    public class RemoveBeamConnectivityCommand : BaseCommand
    {
        /// <summary>
        /// For each beam, we remove the beam it was conneted to.
        /// We should keep all its removed connectivity to restore them later.
        /// </summary>
        List<Beam> m_ParentBeams;

        /// <summary>
        /// For each beam, another list that stores end number so that we know
        /// the beam was removed from the Extremity1 or Extremity2.
        /// </summary>
        List<Dictionary<Beam, int>> m_DetachedEnds;

        /// <summary>
        /// Detaches every beam end of the model that refers to one of the given beams.
        /// </summary>
        public RemoveBeamConnectivityCommand(Model aConceptionModel, List<Element> aElements)
            : base(aConceptionModel)
        {
            m_ParentBeams = new List<Beam>();
            m_DetachedEnds = new List<Dictionary<Beam, int>>();
            foreach (var parentBeam in aElements.OfType<Beam>())
            {
                var ends = new Dictionary<Beam, int>();
                foreach (var oneBeam in aConceptionModel.Elements.OfType<Beam>())
                {
                    if (oneBeam.Extremity1Beam == parentBeam)
                        ends[oneBeam] = 1;
                    else if (oneBeam.Extremity2Beam == parentBeam)
                        ends[oneBeam] = 2;
                }
                m_ParentBeams.Add(parentBeam);
                m_DetachedEnds.Add(ends);
            }
        }


        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Redo only clears links; the parent list is read only on undo.
            foreach (var beamDict in m_DetachedEnds)
            {
                foreach (var beamEnd in beamDict)
                {
                    var oneBeam = beamEnd.Key;
                    // End 1 clears the first extremity link; any other value clears the second.
                    if (beamEnd.Value == 1)
                    {
                        oneBeam.Extremity1Beam = null;
                    }
                    else
                    {
                        oneBeam.Extremity2Beam = null;
                    }
                }
            }
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // The dictionary list and the parent list are matched by index, so both must have the
            // same length and order: the dictionary at index i holds the beams detached from the
            // parent at index i.
            for (int beamIndex = 0; beamIndex < m_DetachedEnds.Count; ++ beamIndex)
            {
                var beamDict = m_DetachedEnds[beamIndex];

                var parentBeam = m_ParentBeams[beamIndex];
                foreach (var beamEnd in beamDict)
                {
                    var oneBeam = beamEnd.Key;
                    // Same end rule as redo: 1 restores the first link, any other value the
                    // second.
                    if (beamEnd.Value == 1)
                    {
                        oneBeam.Extremity1Beam = parentBeam;
                    }
                    else
                    {
                        oneBeam.Extremity2Beam = parentBeam;
                    }
                }
            }
        }
    }
}
