using System;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class PipeBend
    {
        public PipeBend(string aDN)
        {
            DN = aDN;
        }

        public string DN { get; set; } = AnnotationInterpreter.HiddenString(6880);

        /// <summary>
        /// Centerline Bend Radius in the Units specified in the Model
        /// </summary>
        public double LR { get; set; }

        public double SR { get; set; }

        /// <summary>
        /// Mass of the Pipe Bend in the Units specified in the Model
        /// </summary>
        public double Mass { get; set; }

        /// <summary>
        /// Copies every field from the source; a null source throws NullReferenceException.
        /// </summary>
        public void Clone(PipeBend source)
        {
            DN = source.DN;
            LR = source.LR;
            SR = source.SR;
            Mass = source.Mass;
        }

        /// <summary>
        /// Converts LR, SR and Mass in place from currentUnits into the model's unit system;
        /// nothing changes when both systems already match.
        /// </summary>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            Units sourceUnits = default;

            // Skipping conversion for equal systems keeps values from being converted twice.
            if (aModel.Units.UnitSystem != currentUnits)
            {
                sourceUnits = new Units(currentUnits);
                LR = aModel.Units.ConvertFrom(sourceUnits, UNIT.Length, LR);
                SR = aModel.Units.ConvertFrom(sourceUnits, UNIT.Length, SR);
                Mass = aModel.Units.ConvertFrom(sourceUnits, UNIT.Mass, Mass);
            }
        }
    }
}
