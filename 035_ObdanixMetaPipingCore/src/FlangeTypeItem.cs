/*
 * Stores the dimensions, hub, bolt pattern and mass of one flange type as settable values; the
 * type comes from the only constructor, and every numeric value stays zero until assigned.
 */
using System;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class FlangeTypeItem
    {
        /// <summary>
        /// Each item is tied to a FlangeType when created, though Type can still be reassigned
        /// later.
        /// </summary>
        public FlangeTypeItem(FlangeType aType)
        {
            Type = aType;
        }

        public string Description { get; set; } = AnnotationInterpreter.HiddenString(6885);

        public FlangeType Type { get; set; }

        public double Length { get; set; }

        public double Mass { get; set; }

        public double ThicknessFactor { get; set; }

        public double OutsideDiameter { get; set; }

        public double Thickness { get; set; }

        public double HubLength { get; set; }

        public double HubDiameter0 { get; set; }

        public double HubDiameter1 { get; set; }

        /// <summary>
        /// The bolt count is an integer, unlike the other measurements, which are doubles.
        /// </summary>
        public int BoltNumber { get; set; }

        public double HoleDiameter { get; set; }

        public double BoltCircleDiameter { get; set; }

        public double RaisedDiameter { get; set; }

        public double InsideDiameter { get; set; }
    }
}
