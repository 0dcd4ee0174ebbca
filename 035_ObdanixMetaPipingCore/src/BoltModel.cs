using System;
using System.Runtime.CompilerServices;
using Obdanix.Resolver;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Bolt thread and nut dimensions; the values are in whatever unit system the last conversion
    /// left them in.
    /// </summary>
    public class BoltModel
    {
        private string _DatabaseSpecification;
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get => _DatabaseSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _DatabaseSpecification = value; }

        private Double _InitializerSpecification;
        public Double Diameter { [MethodImpl(MethodImplOptions.NoInlining)] get => _InitializerSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _InitializerSpecification = value; }

        private Double m_GetterSpecification;
        public Double Pitch { [MethodImpl(MethodImplOptions.NoInlining)] get => m_GetterSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => m_GetterSpecification = value; }

        private Double repositorySpecification;
        public Double ResistantArea { [MethodImpl(MethodImplOptions.NoInlining)] get => repositorySpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => repositorySpecification = value; }

        private Double _RequestSpecification;
        public Double PitchDiameter { [MethodImpl(MethodImplOptions.NoInlining)] get => _RequestSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _RequestSpecification = value; }

        private Double _StateSpecification;
        public Double NutDiameter { [MethodImpl(MethodImplOptions.NoInlining)] get => _StateSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _StateSpecification = value; }

        private Double _WrapperSpecification;
        public Double ThreadHalfAngle { [MethodImpl(MethodImplOptions.NoInlining)] get => _WrapperSpecification; [MethodImpl(MethodImplOptions.NoInlining)] set => _WrapperSpecification = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoltModel()
        {
            SingletonInterpreter.Initialize();

        }

        /// <summary>A copy of the given bolt, in its units.</summary>
        public BoltModel(BoltModel source)
            : this()
        {
            Name = source.Name;
            Diameter = source.Diameter;
            Pitch = source.Pitch;
            ResistantArea = source.ResistantArea;
            PitchDiameter = source.PitchDiameter;
            NutDiameter = source.NutDiameter;
            ThreadHalfAngle = source.ThreadHalfAngle;
        }

        /// <summary>
        /// Converts in place, so calling it twice converts twice; pair each call with
        /// ConvertFromMKS.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertToMKS(Units aUnits)
        {
            Diameter = aUnits.ConvertToMKS(UNIT.Diameter, Diameter);
            // Pitch, pitch diameter and nut diameter are lengths and share the Diameter unit; only
            // ResistantArea uses the Area unit.
            Pitch = aUnits.ConvertToMKS(UNIT.Diameter, Pitch);
            ResistantArea = aUnits.ConvertToMKS(UNIT.Area, ResistantArea);
            PitchDiameter = aUnits.ConvertToMKS(UNIT.Diameter, PitchDiameter);
            NutDiameter = aUnits.ConvertToMKS(UNIT.Diameter, NutDiameter);
        }

        /// <summary>
        /// Builds its own Units from the user's system, whereas ConvertToMKS takes a ready Units
        /// object from the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFromMKS(UNITSYSTEM aUserUnits)
        {
            Units lUnits = new Units(aUserUnits);

            Diameter = lUnits.ConvertFromMKS(UNIT.Diameter, Diameter);
            Pitch = lUnits.ConvertFromMKS(UNIT.Diameter, Pitch);
            ResistantArea = lUnits.ConvertFromMKS(UNIT.Area, ResistantArea);
            PitchDiameter = lUnits.ConvertFromMKS(UNIT.Diameter, PitchDiameter);
            NutDiameter = lUnits.ConvertFromMKS(UNIT.Diameter, NutDiameter);
        }
    }
}
