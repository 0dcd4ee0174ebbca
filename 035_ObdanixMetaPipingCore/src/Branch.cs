/*
 * Defines a piping element whose Mass is fixed at zero, with a linear mass model, a thickness
 * factor of 1, and effective diameter and thickness read straight from its section. Its
 * constructors and property methods pass everything to Piping unchanged, so a Branch adds no
 * entries of its own to a saved property set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class Branch : Piping
    {
        public override double Mass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Zero here means a branch adds no mass through this property, unlike Pipe, which
                // returns its section's linear mass.
                return 0;
            }
        }

        public override MassModel MassModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return MassModel.Linear;
            }
        }

        public override double ThicknessFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fixed at 1, so in Piping OutsideDiameter equals Section.Diameter and Thickness
                // equals Section.Thickness for a branch, whatever thicknessFactor was loaded.
                return 1;
            }
        }

        public override double EffectiveDiameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Bypasses the effectiveDiameter field that the Piping getter would check, so a
                // stored nonzero override is still saved and loaded but is not returned here.
                return Section.Diameter;
            }
        }

        public override double EffectiveThickness
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Section.Thickness;
            }
        }

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1116);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Branch()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Branch(int line, Node node1, Node node2, Vector3D dl, Material material, Vector3D x, PipeSection section)
            : base(line, node1, node2, dl, material, x, section)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            return base.GetProperties(aModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string,object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
        }
    }
}
