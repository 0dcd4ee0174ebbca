/*
 * Combines the per-case result fields of the solved model into one result per load combination.
 * CombineStressRanges copies every case into a block buffer and forms the stress of each case pair
 * at every element node. It keeps the component ranges of the pair sorted first and, for piping
 * elements governed by the model's code, counts equivalent cycles into combiCase.ElementCycles.
 * CombineCaseResults folds the cases one at a time into the caller's array by the combination
 * method. SplitBits breaks an integer into binary digits.
 */
using static Obdanix.Aster.Core.Messages.AccountCandidateMessage;
using static System.Math;
using System;

using DamageTuple = System.Tuple<int, int, double>;
using Qualify = System.Runtime.CompilerServices.MethodImplAttribute;
using Elevate = System.Runtime.CompilerServices.MethodImplOptions;

namespace Obdanix.Aster.Core
{
    #region USINGS

    using Piping = Obdanix.MetaPiping.Core.Piping;
    using PipingCode = Obdanix.MetaPiping.Core.PipingCode;
    using CombiCase = Obdanix.MetaPiping.Core.CombiCase;
    using CombinationMethod = Obdanix.MetaPiping.Core.CombinationMethod;
    using OperatingCondition = Obdanix.MetaPiping.Core.OperatingCondition;
    using Element = Obdanix.MetaPiping.Core.Element;
    using Pipe = Obdanix.MetaPiping.Core.Pipe;
    using Branch = Obdanix.MetaPiping.Core.Branch;
    using Bend = Obdanix.MetaPiping.Core.Bend;
    using Reducer = Obdanix.MetaPiping.Core.Reducer;
    using IMechanicalSolution = Obdanix.MetaPiping.Core.IMechanicalSolution;
    using IAnchorSolution = Obdanix.MetaPiping.Core.IAnchorSolution;
    using IJointSolution = Obdanix.MetaPiping.Core.IJointSolution;
    #endregion USINGS

    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region CombineStressRanges

        [Qualify(Elevate.NoInlining)]
        void CombineStressRanges(int resultType, CombiCase combiCase, int elementCount,
            int nodeCount, int componentCount, ref double[] ranges)
        {
            // When WritePrototype returns true nothing below runs, so ranges and ElementCycles are
            // left as they were.
            if (WritePrototype(24)) return;

            // Anything other than a PipingCode as the model's calculation code makes the method
            // return with ranges unchanged.
            PipingCode code = _solvedModel.CalculationCode as PipingCode;
            if (code == null) return;

            double[] results = new double[elementCount * nodeCount * componentCount];

            // A fresh array, so any element that never reaches the cycle count keeps zero.
            combiCase.ElementCycles = new int[elementCount * nodeCount];
            int caseCount = combiCase.Cases.Count;
            // Caps the buffer below at roughly 100 million doubles: 4 cases, 6 components and 2
            // nodes give 100000000/4/6/2 = 2083333 elements per block, and larger models are
            // walked block by block.
            int blockSize = 100000000 / caseCount / componentCount / nodeCount;

            double[,,,] values = new double[caseCount, blockSize, nodeCount, componentCount];
            // One entry per unordered pair, each case with itself included: 3 cases give
            // (0,0),(1,0),(1,1),(2,0),(2,1),(2,2), that is 3*4/2 = 6.
            int pairCount = caseCount * (caseCount + 1) / 2;
            DamageTuple[] pairs = new DamageTuple[pairCount];
            int[] cycles = new int[caseCount];
            double[] difference = new double[componentCount];

            for (int first = 0; first < elementCount; first += blockSize)
            {
                int last = Min(first + blockSize, elementCount);

                for (int caseIndex = 0; caseIndex < caseCount; caseIndex++)
                {
                    int number = combiCase.Cases[caseIndex].Number;
                    double multiplier = combiCase.Multipliers[caseIndex];
                    // Each case field is reread in full for every block, and only the current
                    // block's slice is copied out.
                    ReadCaseField(resultType, number, ref results);

                    // The field is laid out element by element with nodeCount*componentCount
                    // values each, so the block's slice starts at this offset.
                    int index = first * nodeCount * componentCount;
                    for (int element = 0; element < last - first; element++)
                        for (int node = 0; node < nodeCount; node++)
                            for (int component = 0; component < componentCount; component++)
                                values[caseIndex, element, node, component] = multiplier * results[index++];
                }

                // ranges shares that layout, so writing resumes at the same offset and ranges must
                // hold the whole field.
                int position = first * nodeCount * componentCount;

                for (int element = 0; element < last - first; element++)
                {
                    Element item = _solvedModel.Elements[first + element];
                    Piping piping = null;

                    // Only these four element kinds can get a code stress; one switched off for
                    // stress or carrying a code other than the model's takes the generic path and
                    // gets no cycle count.
                    if (item is Pipe || item is Branch || item is Bend || item is Reducer)
                    {
                        piping = (Piping)item;
                        if (piping.StressOff || (piping.PipingCode != null && piping.PipingCode != code))
                            piping = null;
                    }

                    OperatingCondition condition = null;
                    if (piping != null && combiCase.RefCase != null)
                        condition = combiCase.RefCase.GetOperatingCondition(piping);

                    for (int node = 0; node < nodeCount; node++)
                    {
                        int pair = 0;
                        for (int firstCase = 0; firstCase < caseCount; firstCase++)
                        {
                            for (int secondCase = 0; secondCase <= firstCase; secondCase++)
                            {
                                // A zero factor on the diagonal makes the difference the case
                                // value itself, the range from zero to that case.
                                double factor = firstCase != secondCase ? 1 : 0;
                                for (int component = 0; component < componentCount; component++)
                                    difference[component] = values[firstCase, element, node, component]
                                        - factor * values[secondCase, element, node, component];

                                // The generic path uses the resultant of components 3 to 5 of the
                                // difference, so componentCount must be at least 6 there.
                                double stress = piping != null
                                    ? code.CalculateThermalStress(piping, node, condition, difference)
                                    : Sqrt(Pow(difference[3], 2d) + Pow(difference[4], 2d) + Pow(difference[5], 2d));

                                pairs[pair++] = new DamageTuple(firstCase, secondCase, stress);
                            }
                        }

                        // Everything below treats pairs[0] as the pair with the largest stress,
                        // for the reported ranges and as the fatigue reference.
                        Array.Sort(pairs, AdapterAttributeException.k.CompareByRangeDescending);

                        int topFirst = pairs[0].Item1, topSecond = pairs[0].Item2;
                        double sign = topFirst != topSecond ? 1 : 0;
                        // Each component gets the absolute difference of that pair, or the
                        // absolute value of a single case when the pair is diagonal.
                        for (int component = 0; component < componentCount; component++)
                            ranges[position++] = Abs(values[topFirst, element, node, component]
                                - sign * values[topSecond, element, node, component]);

                        if (piping == null) continue;

                        double equivalentCycles = 0d;
                        double maximum = pairs[0].Item3;

                        // A zero top stress would make the ratios below divide by zero, so the
                        // count stays 0.
                        if (maximum != 0d)
                        {
                            for (int caseIndex = 0; caseIndex < caseCount; caseIndex++)
                                cycles[caseIndex] = combiCase.Cases[caseIndex].NbCycles;

                            // Pairs are visited in sorted order; a mixed pair uses up the smaller
                            // remaining count of its two cases, a diagonal pair the rest of its
                            // case. Example: A has 10 cycles, B 7, sorted (A,B) 100, (A,A) 60,
                            // (B,B) 40: (A,B) adds 7 and leaves A 3, (A,A) adds 3*0.6^m, (B,B)
                            // finds 0 and adds nothing.
                            for (int k = 0; k < pairCount; k++)
                            {
                                int one = pairs[k].Item1, other = pairs[k].Item2;
                                int count;

                                if (one != other)
                                {
                                    count = Min(cycles[one], cycles[other]);
                                    cycles[one] -= count;
                                    cycles[other] -= count;
                                }
                                else
                                {
                                    count = cycles[one];
                                    cycles[one] = 0;
                                }

                                if (count != 0)
                                    equivalentCycles += count * Pow(pairs[k].Item3 / maximum, code.FatigueExponent);
                            }
                        }

                        // The sum is truncated toward zero: with m = 5 the example gives 7 +
                        // 3*0.07776 = 7.23, stored as 7.
                        combiCase.ElementCycles[2 * (first + element) + node] = (int)equivalentCycles;
                    }
                }
            }
        }

        #endregion CombineStressRanges

        #region CombineCaseResults

        /// <summary>
        /// Folds the scaled cases of combiCase into combined in place, reading the first case
        /// straight into combined and the rest through a scratch buffer.
        /// </summary>
        [Qualify(Elevate.NoInlining)]
        void CombineCaseResults(int resultType, CombiCase combiCase, int elementCount,
            int nodeCount, int componentCount, ref double[] combined)
        {
            // combined is left untouched when WritePrototype returns true.
            if (WritePrototype(28)) return;

            int size = elementCount * nodeCount * componentCount;
            double[] results = new double[size];

            int number = combiCase.Cases[0].Number;
            double multiplier = combiCase.Multipliers[0];
            ReadCaseField(resultType, number, ref combined);

            // A multiplier of exactly 1 skips the scaling pass.
            if (multiplier != 1d)
            {
                for (int i = 0; i < size; i++)
                    combined[i] *= multiplier;
            }

            // Sets the start value for the method: Absolute stores magnitudes, SRSS squares,
            // MaxAlgebraic and MinAlgebraic clamp at zero so the envelope always includes zero,
            // and the other methods start from the raw scaled values.
            switch (combiCase.Method)
            {
                case CombinationMethod.Absolute:
                    for (int i = 0; i < size; i++)
                        combined[i] = Abs(combined[i]);
                    break;
                case CombinationMethod.SRSS:
                    for (int i = 0; i < size; i++)
                        combined[i] = Pow(combined[i], 2d);
                    break;
                case CombinationMethod.MaxAlgebraic:
                    for (int i = 0; i < size; i++)
                        combined[i] = Max(combined[i], 0d);
                    break;
                case CombinationMethod.MinAlgebraic:
                    for (int i = 0; i < size; i++)
                        combined[i] = Min(combined[i], 0d);
                    break;
            }

            // With a single case this loop is skipped and only the start value remains, still
            // square-rooted below for SRSS.
            for (int caseIndex = 1; caseIndex < combiCase.Cases.Count; caseIndex++)
            {
                number = combiCase.Cases[caseIndex].Number;
                multiplier = combiCase.Multipliers[caseIndex];
                ReadCaseField(resultType, number, ref results);

                if (multiplier != 1d)
                {
                    for (int i = 0; i < size; i++)
                        results[i] *= multiplier;
                }

                // A method with no branch here leaves combined as the first case.
                switch (combiCase.Method)
                {
                    case CombinationMethod.Algebraic:
                        for (int i = 0; i < size; i++)
                            combined[i] += results[i];
                        break;
                    case CombinationMethod.Absolute:
                        for (int i = 0; i < size; i++)
                            combined[i] += Abs(results[i]);
                        break;
                    case CombinationMethod.SRSS:
                        for (int i = 0; i < size; i++)
                            combined[i] += Pow(results[i], 2d);
                        break;
                    // Keeps the signed value of larger magnitude, so 3 against -5 gives -5.
                    case CombinationMethod.MaxAbsolute:
                        for (int i = 0; i < size; i++)
                            if (Abs(results[i]) > Abs(combined[i])) combined[i] = results[i];
                        break;
                    // Each run of three values is a vector, replaced whole when the new one is
                    // longer: (1,2,2) of length 3 gives way to (0,0,4) of length 4. Values past
                    // the last full triple are never compared.
                    case CombinationMethod.MaxResultant:
                        for (int vector = 0; vector < size / 3; vector++)
                        {
                            int index = vector * 3;
                            double current = Sqrt(Pow(combined[index], 2d) + Pow(combined[index + 1], 2d) + Pow(combined[index + 2], 2d));
                            double candidate = Sqrt(Pow(results[index], 2d) + Pow(results[index + 1], 2d) + Pow(results[index + 2], 2d));

                            if (current < candidate)
                            {
                                combined[index] = results[index];
                                combined[index + 1] = results[index + 1];
                                combined[index + 2] = results[index + 2];
                            }
                        }
                        break;
                    case CombinationMethod.MaxAlgebraic:
                        for (int i = 0; i < size; i++)
                            if (results[i] > combined[i]) combined[i] = results[i];
                        break;
                    case CombinationMethod.MinAlgebraic:
                        for (int i = 0; i < size; i++)
                            if (results[i] < combined[i]) combined[i] = results[i];
                        break;
                }
            }

            // The sum of squares becomes its root: 3 and 4 give 9+16 = 25, then 5.
            if (combiCase.Method == CombinationMethod.SRSS)
            {
                for (int i = 0; i < size; i++)
                    combined[i] = Sqrt(combined[i]);
            }
        }

        #endregion CombineCaseResults

        #region SplitBits

        /// <summary>
        /// Writes the lowest count binary digits of value into bits, least significant first: count
        /// 4 and value 6 give 0,1,1,0. Higher digits are dropped, and bits must hold count entries.
        /// A negative value yields 0 and -1 digits because the C# remainder keeps the dividend's
        /// sign.
        /// </summary>
        [Qualify(Elevate.NoInlining)]
        void SplitBits(int count, int value, ref int[] bits)
        {
            for (int i = 0; i < count; i++)
            {
                bits[i] = value % 2;
                value /= 2;
            }
        }

        #endregion SplitBits
    }
}
