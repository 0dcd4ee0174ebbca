/*
 * Holds one piping element's values as plain properties on top of ElementBased, with no logic:
 * type, two end node names, DX, DY, DZ, L, diameter, thickness, densities, label and bend radius.
 */
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using System;

namespace Obdanix.MetaPiping.Revision
{
    public class PipingElement : ElementBased
    {
        #region Properties

        public string Type { get; set; }
        public string Node1 { get; set; }
        public string Node2 { get; set; }
        public double DX { get; set; }
        public double DY { get; set; }
        public double DZ { get; set; }
        public double L { get; set; }
        public double Diameter { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// Both densities and BendRadius are strings, not numbers, as OperatingDensity and
        /// TestDensity are in SectionBased.
        /// </summary>
        public string OperatingDensity { get; set; }
        public string TestDensity { get; set; }
        public string Label { get; set; }
        public string BendRadius { get; set; }




        #endregion
        #region Method
        public PipingElement()
        {


        }

        #endregion
    }


}
