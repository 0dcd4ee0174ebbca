/*
 * Holds only a list of group names, null until assigned.
 */
using System.Collections.Generic;

namespace Obdanix.FEA
{
    public class ResultParams
    {
        public List<string> Groups { get; set; }
    }
}
