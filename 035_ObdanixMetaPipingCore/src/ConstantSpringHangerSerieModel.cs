/*
 * Groups constant spring hangers into a series sharing one force range, with the item list
 * starting empty rather than null.
 */
using System.Collections.Generic;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    public class ConstantSpringHangerSerieModel
    {
        public double MaxForce { get; set; }

        public double MinForce { get; set; }

        public List<ConstantSpringHangerModel> Items { get; set; } = new List<ConstantSpringHangerModel>();
    }
}
