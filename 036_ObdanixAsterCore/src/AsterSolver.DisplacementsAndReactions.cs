/*
 * Pulls per-step result values from the solver handle and lays them out as six values per node.
 * Both methods first call VerifyToken to learn the point and component counts, size a buffer from
 * them, then have WriteToken fill it. Displacements are copied point by point. Reactions are
 * summed per restraint group into node slots found through RNodes. For static cases, spring hanger
 * preload forces are then added on top.
 */
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;
using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Media3D;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region Aster
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAsterDisplacements(IntPtr handleAs, string fieldStr,
            LoadCase lc, int step, ref double dt, ref double[] displacements)
        {
            int num_cmp_max = 0, num_pt = 0, num_cmp = 0, type = 0;
            // Receives the text VerifyToken writes, which is passed on to WriteToken as a string.
            var build = new StringBuilder(65);// The stringbuilder.

            VerifyToken(handleAs, fieldStr, num_cmp_max,
                ref num_pt, ref num_cmp, ref type, build);
            // The buffer holds num_cmp values per point, so it is only valid after VerifyToken has
            // set both counts.
            double[] values = new double[num_cmp * num_pt];

            WriteToken(handleAs, fieldStr, num_cmp_max, build.ToString(), step, ref dt, values);

            for (int i = 0; i < num_pt; ++i)
            {
                // Keeps the first six components of each point, so num_cmp must be at least 6 and
                // displacements must hold num_pt * 6 values.
                Array.Copy(values, i * num_cmp, displacements, i * 6, 6);
            }
        }
        #endregion
        #region Reaction Force
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAsterReactions(IntPtr handleAs, string fieldStr, int[] RNodes, LoadCase lc,
            int step, ref double dt, ref double[] reactions)
        {
            if (!AccountCandidateMessage.WritePrototype(88))
            {
                // Returning here leaves the caller's reactions array unchanged, not zeroed.
                return;
            }

            int num_cmp_max = 0, num_pt = 0, num_cmp = 0, type = 0, index;
            var build = new StringBuilder(65);// The stringbuilder.

            VerifyToken(handleAs, fieldStr, num_cmp_max,
                ref num_pt, ref num_cmp, ref type, build);
            double[] values = new double[num_cmp * num_pt];

            WriteToken(handleAs, fieldStr, num_cmp_max, build.ToString(), step, ref dt, values);

            for (int r = 0; r < reactions.Length; ++r)
            {
                // The array is cleared because several groups and hangers add into the same node
                // slot with +=.
                reactions[r] = 0;
            }

            string pointName;
            int pos, nodeIndex, rIndex;
            for (int i = 0; i < num_pt; ++i)
            {
                // The restraint index is the group name without its first character, cut at the
                // first underscore after position 0. For example "R12_3" becomes "12".
                pointName = _reactionGroupNames[i].Substring(1);
                pos = pointName.IndexOf('_');
                if (pos > 0)
                {
                    pointName = pointName.Substring(0, pos);
                }

                index = System.Convert.ToInt32(pointName);
                nodeIndex = _solvedModel.Restraints[index].Node.Index;
                // RNodes holds one-based node numbers, hence the +1 on the zero-based node index.
                rIndex = Array.IndexOf(RNodes, nodeIndex + 1);

                for (int m = 0; m < 6; ++m)
                {
                    reactions[rIndex * 6 + m] += values[i * num_cmp + m];
                }
            }

            var analysis = lc as StaticCase;
            if (analysis == null)
            {
                return;
            }

            // Non-static cases and these two weight options get only the summed group reactions.
            if (analysis.Weight == WeightOption.Test || analysis.Weight == WeightOption.Unknowns)
            {
                return;
            }

            int pTopNode;
            double length;
            Vector3D direction;
            foreach (SpringHanger springhanger in _solvedModel.Restraints.Where(k =>
                k is SpringHanger))
            {
                // A hanger is skipped when its pinned case matches the analysed weight option.
                if (springhanger.PinnedCase == PinnedCase.Empty && analysis.Weight == WeightOption.Empty)
                {
                    continue;
                }

                if (springhanger.PinnedCase == PinnedCase.Filled && analysis.Weight == WeightOption.Filled)
                {
                    continue;
                }

                pTopNode = springhanger.Node.Index;
                rIndex = Array.IndexOf(RNodes, pTopNode + 1);
                direction = springhanger.Direction;
                length = direction.Length;

                // Force is spread along the unit direction. For example, direction (0,0,2) with
                // force 100 adds 0, 0 and 100 to the translational slots.
                reactions[rIndex * 6] += direction.X * springhanger.Force / length;
                reactions[rIndex * 6 + 1] += direction.Y * springhanger.Force / length;
                reactions[rIndex * 6 + 2] += direction.Z * springhanger.Force / length;
            }
        }
        #endregion
    }
}
