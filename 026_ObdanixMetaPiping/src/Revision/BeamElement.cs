/*
 * Holds one beam element's values as plain properties on top of ElementBased, with no logic of its
 * own: type, two end node names, DX, DY, DZ, L, section, material and label.
 */
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using System;

namespace Obdanix.MetaPiping.Revision
{
    public class BeamElement : ElementBased
    {
        #region Properties

        public string Type { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        public double DX { get; set; }
        public double DY { get; set; }
        public double DZ { get; set; }
        public double L { get; set; }
        public string Section { get; set; }
        public string MaterialName { get; set; }
        public string Label { get; set; }

        #endregion
        #region Method
        /// <summary>
        /// Sets nothing, so strings start as null and doubles as zero.
        /// </summary>
        public BeamElement()
        {


        }
        #endregion
    }
}
