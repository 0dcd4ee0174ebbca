/*
 * Sorts doubles in descending order by comparing the second argument to the first.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.Reporting.Composer
{
    class ResolverValComp : IComparer<Double>
    {
        public int Compare(Double p, Double s)
        {
            return s.CompareTo(p);

        }
    }
}
