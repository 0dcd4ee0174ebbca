/*
 * Describes one constant spring hanger as a support model, adding a description, displacement
 * limit, sizes and mass to the base support data.
 */
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class ConstantSpringHangerModel : SupportBaseModel
    {
        public string Description { get; set; } = AnnotationInterpreter.HiddenString(0);

        public double MaxDisplacement { get; set; }

        public double HangerSize { get; set; }

        public double CanSize { get; set; }

        public double Mass { get; set; }
    }
}
