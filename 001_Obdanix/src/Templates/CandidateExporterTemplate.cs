/*
 * Supplies a comparer that sorts doubles from largest to smallest; constructing it first calls
 * ProcessFactory.Bootstrap, and two static helpers return fixed results.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.Common;

namespace Obdanix.Templates
{
    // ReSharper disable once UnusedMember.Global
    internal class CandidateExporterTemplate : IComparer<double>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CandidateExporterTemplate"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CandidateExporterTemplate()
        {
            ProcessFactory.Bootstrap();
        }

        #endregion
        #region Sorting Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(double p, double s)
        {
            // The arguments are swapped so larger values come first: Compare(1.0, 3.0) calls
            // 3.0.CompareTo(1.0), which is positive, so 3.0 sorts before 1.0.
            return s.CompareTo(p);
        }

        #endregion

        internal static bool ConnectRef()
        {
            return true;
        }
        internal static bool PostRef()
        {
            return false;
        }
    }

}
