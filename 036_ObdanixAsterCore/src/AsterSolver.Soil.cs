// ****************************************************************************
// *                                                                          *
// *                         Function Inclusion Section                       *
// *                                                                          *
// ****************************************************************************


using System;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;

using Obdanix.Aster.Core.Messages;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {

        /// <summary>
        /// Builds one row per model element with four columns: the Lk zone length measured from the
        /// run's start and from its end (columns 0 and 1), then the same pair for Lf (columns 2 and
        /// 3); rows of elements outside any soil run stay zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double[,] GetSoilLengths(Model model)
        {
            int max;
            double[,] lengths;
            int start; int end;
            Pipe pipe1; Pipe pipe2; double length1; double length2; double total;
            Node node;
            Vector3D DL2;
            

            max = model.Elements.Count;
            lengths = new double[max, 4];

            start = 0;
            while (start < max)
            {
                pipe1 = model.Elements[start] as Pipe;
                // Non-pipes, pipes without soil, and soil whose two lengths are both zero start no
                // run and are skipped singly.
                if (pipe1 == null || pipe1.Soil == null || (pipe1.Soil.Lk == 0.0 && pipe1.Soil.Lf == 0.0))
                {
                    start++;
                    continue;
                }

                length1 = pipe1.DL.Length;
                total = length1;
                node = pipe1.Node2;

                // The run grows while the next element is a pipe with the same Soil instance,
                // begins at the previous pipe's Node2, and that node joins at most two elements;
                // the loop exits with end one past the last member.
                for (end = start + 1; end < max; end++)
                {
                    pipe2 = model.Elements[end] as Pipe;

                    if (pipe2 == null || pipe2.Soil != pipe1.Soil)
                        break;
                    if (pipe2.Node1 != node || pipe2.Node1.Elements.Count > 2)
                        break;

                    DL2 = pipe2.DL;
                    length2 = DL2.Length;

                    // Each pipe is compared with the one just before it, not with the run's first
                    // pipe, so small direction changes that stay under the cosine limit can add up
                    // along a long run.
                    if (Math.Abs(Vector3D.DotProduct(pipe1.DL, pipe2.DL)) / length1 / length2 < 0.999847695156391)
                        break;

                    pipe1 = pipe2;
                    length1 = length2;
                    total += length1;
                    node = pipe1.Node2;
                }

                SetSoilLengths(model, lengths, start, end, 0, total, pipe1.Soil.Lk);
                SetSoilLengths(model, lengths, start, end, 2, total, pipe1.Soil.Lf);
                // The search resumes at the element that broke the run, which may itself start a
                // new run.
                start = end;
            }

            return lengths;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSoilLengths(Model model, double[,] length, int start, int end, int h, double hx, double hy)
        {
            // When the run is no longer than twice hy, the two end zones would meet or overlap, so
            // each element's whole length goes into column h and column h+1 stays zero.
            if (hx <= 2 * hy)
            {
                for (int i = start; i < end; ++i)
                {
                    length[i, h] = model.Elements[i].DL.Length;
                    length[i, h + 1] = 0.0;
                }
                return;
            }

            // The forward pass fills column h until the running total would pass hy. Example:
            // pipes 4, 4, 4 with hy 5 give 4 and 1 here, and the backward pass gives 4 and 1,
            // leaving rows [4,0], [1,1], [0,4].
            double x = 0;
            for (int i = start; i < end; ++i)
            {
                var dl = model.Elements[i].DL;
                if (x + dl.Length > hy)
                {
                    // hy - x is the share of this element still inside the zone; elements after it
                    // keep zero in this column.
                    length[i, h] = hy - x;
                    break;
                }
                length[i, h] = dl.Length;
                x += dl.Length;
            }

            x = 0;
            for (int i = end - 1; i >= start; i--)
            {
                var dl = model.Elements[i].DL;
                if (x + dl.Length > hy)
                {
                    length[i, h + 1] = hy - x;
                    return;
                }
                length[i, h + 1] = dl.Length;
                x += dl.Length;
            }
        }

    }
}
