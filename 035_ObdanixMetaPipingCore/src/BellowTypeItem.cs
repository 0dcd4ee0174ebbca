/*
 * Stores the length, mass, pressure area and four stiffness values of one bellow type as plain
 * settable numbers, with no conversion or checks.
 */
using System;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class BellowTypeItem
    {
        public string Description { get; set; } = AnnotationInterpreter.HiddenString(6888);

        /// <summary>
        /// Starts at the enum's zero value, which GetBellowTypeString cannot map, so set it first.
        /// </summary>
        public BellowType Type { get; set; }

        public double Length { get; set; }

        public double DistributedMass { get; set; }

        public double PressureArea { get; set; }

        public double AxialStiffness { get; set; }

        public double LateralStiffness { get; set; }

        public double AngularStiffness { get; set; }

        public double TorsionalStiffness { get; set; }
    }
}
