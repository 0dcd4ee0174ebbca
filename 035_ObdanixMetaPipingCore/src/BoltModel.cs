/*
 * Describes a bolt by name and thread dimensions and converts those dimensions between a user unit
 * system and MKS. Both constructors run SingletonInterpreter.Initialize before any property is
 * set. The conversion methods rewrite the properties in place, so the object holds one unit system
 * at a time and callers must track which one.
 */
using System;
using System.Runtime.CompilerServices;
using Obdanix.Resolver;

namespace Obdanix.MetaPiping.Core
{
    public class BoltModel
    {
        private string m_Name;
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Name; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Name = value; }

        private Double m_Diameter;
        public Double Diameter { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Diameter; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Diameter = value; }

        private Double m_Pitch;
        public Double Pitch { [MethodImpl(MethodImplOptions.NoInlining)] get => m_Pitch; [MethodImpl(MethodImplOptions.NoInlining)] set => m_Pitch = value; }

        private Double m_ResistantArea;
        public Double ResistantArea { [MethodImpl(MethodImplOptions.NoInlining)] get => m_ResistantArea; [MethodImpl(MethodImplOptions.NoInlining)] set => m_ResistantArea = value; }

        private Double m_PitchDiameter;
        public Double PitchDiameter { [MethodImpl(MethodImplOptions.NoInlining)] get => m_PitchDiameter; [MethodImpl(MethodImplOptions.NoInlining)] set => m_PitchDiameter = value; }

        private Double m_NutDiameter;
        public Double NutDiameter { [MethodImpl(MethodImplOptions.NoInlining)] get => m_NutDiameter; [MethodImpl(MethodImplOptions.NoInlining)] set => m_NutDiameter = value; }

        private Double m_ThreadHalfAngle;
        public Double ThreadHalfAngle { [MethodImpl(MethodImplOptions.NoInlining)] get => m_ThreadHalfAngle; [MethodImpl(MethodImplOptions.NoInlining)] set => m_ThreadHalfAngle = value; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoltModel()
        {
            // This runs on every construction, including through the copy constructor's this()
            // call.
            SingletonInterpreter.Initialize();

        }

        /// <summary>A copy of the given bolt, in its units.</summary>
        public BoltModel(BoltModel source)
            : this()
        {
            // A null source throws NullReferenceException here. Values are copied as they stand,
            // with no unit conversion.
            Name = source.Name;
            Diameter = source.Diameter;
            Pitch = source.Pitch;
            ResistantArea = source.ResistantArea;
            PitchDiameter = source.PitchDiameter;
            NutDiameter = source.NutDiameter;
            ThreadHalfAngle = source.ThreadHalfAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertToMKS(Units aUnits)
        {
            // Pitch, pitch diameter and nut diameter are converted with the same UNIT.Diameter
            // kind as the diameter, and the resistant area with UNIT.Area. ThreadHalfAngle and
            // Name are left unchanged. Each call converts again, so calling it twice on the same
            // values applies the conversion twice.
            Diameter = aUnits.ConvertToMKS(UNIT.Diameter, Diameter);
            Pitch = aUnits.ConvertToMKS(UNIT.Diameter, Pitch);
            ResistantArea = aUnits.ConvertToMKS(UNIT.Area, ResistantArea);
            PitchDiameter = aUnits.ConvertToMKS(UNIT.Diameter, PitchDiameter);
            NutDiameter = aUnits.ConvertToMKS(UNIT.Diameter, NutDiameter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFromMKS(UNITSYSTEM aUserUnits)
        {
            // Unlike ConvertToMKS, which takes a ready Units object, this builds its own from
            // aUserUnits. The same five properties are converted, and the half angle again stays
            // unchanged.
            Units lUnits = new Units(aUserUnits);

            Diameter = lUnits.ConvertFromMKS(UNIT.Diameter, Diameter);
            Pitch = lUnits.ConvertFromMKS(UNIT.Diameter, Pitch);
            ResistantArea = lUnits.ConvertFromMKS(UNIT.Area, ResistantArea);
            PitchDiameter = lUnits.ConvertFromMKS(UNIT.Diameter, PitchDiameter);
            NutDiameter = lUnits.ConvertFromMKS(UNIT.Diameter, NutDiameter);
        }
    }
}
