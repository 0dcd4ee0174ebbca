/*
 * Describes one thermal transient: its type, label, maximum temperature variation, an optional
 * table TR with six values per row, and the outside air and pipe material values. The constructor
 * fills in defaults for the air and pipe values. Equivalence is split into a history check and a
 * pipe-and-air check that IsEquivalent combines. GetProperties and SetProperties convert the
 * object to and from a property dictionary, writing only values that differ from what a missing
 * key reads back as.
 */
using Obdanix.Helper;
using Obdanix.Wrappers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Obdanix.MetaPiping.Core
{
    public class Transient : PSObject, IEquivalent, ISerializable
    {
        public TransientType Type;
        public string Label;
        public double MaxTemperatureVariation;
        public double OutsideTemperature;
        public double OutsideFilmCoefficient;
        public double PipeConductivity;
        public double PipeDiffusivity;
        public double PipeRoomExpansionCoefficient;
        /// <summary>
        /// Rows of six columns: both the equivalence check and SetProperties loop over columns 0 to
        /// 5, so a narrower array would fail with an index error.
        /// </summary>
        public double[,] TR;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transient()
        {
            // TR is the type GetProperties leaves out and SetProperties assumes when the key is
            // absent.
            Type = TransientType.TR;
            Label = "";
            OutsideTemperature = 293;
            OutsideFilmCoefficient = 8;
            // 11400 / 3,600,000 ≈ 0.0031667.
            PipeConductivity = 11400 / (3600.0 * 1000.0);
            double density = 8300; // kg/m^3
            double specSpecificHeat = 515; // J/kg-K
            // Conductivity divided by density times specific heat: 0.0031667 / (8300 × 515 =
            // 4,274,500) ≈ 7.41e-10.
            PipeDiffusivity = 11400 / 3600.0 / 1000.0 / (density * specSpecificHeat);
            PipeRoomExpansionCoefficient = 16e-6;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalentHistory(object other)
        {
            Transient o = (Transient)other;
            // The same reference skips every field check.
            if (o == this) return true;
            if (o.Type != Type) return false;
            // Doubles here are compared through Compare.Equal with a 1e-9 tolerance rather than
            // exact equality.
            if (!Compare.Equal(o.MaxTemperatureVariation, MaxTemperatureVariation, 1e-9)) return false;

            // Null and empty labels count as equal to each other; any other label must match
            // exactly, using ordinal string equality.
            if (string.IsNullOrEmpty(Label))
            {
                if (!string.IsNullOrEmpty(o.Label)) return false;
            }
            else
            {
                if (Label != o.Label) return false;
            }

            // Tables match only when both exist with the same row count and every cell agrees
            // within tolerance; if only one side has a table, the final line returns false, and
            // two missing tables count as equal.
            if (o.TR != null && TR != null)
            {
                if (TR.GetLength(0) != o.TR.GetLength(0)) return false;
                for (int i = 0; i < o.TR.GetLength(0); i++)
                {
                    for (int j = 0; j < 6; j++)
                    {
                        if (!Compare.Equal(o.TR[i, j], TR[i, j], 1e-9)) return false;
                    }
                }
                return true;
            }
            return o.TR == null && TR == null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalentPipeAndAir(object other)
        {
            Transient o = (Transient)other;
            if (o == this) return true;
            // Only the five air and pipe values are compared here; type, label, variation and
            // table are left to IsEquivalentHistory.
            if (!Compare.Equal(o.OutsideTemperature, OutsideTemperature, 1e-9)) return false;
            if (!Compare.Equal(o.OutsideFilmCoefficient, OutsideFilmCoefficient, 1e-9)) return false;
            if (!Compare.Equal(o.PipeConductivity, PipeConductivity, 1e-9)) return false;
            if (!Compare.Equal(o.PipeDiffusivity, PipeDiffusivity, 1e-9)) return false;
            return Compare.Equal(o.PipeRoomExpansionCoefficient, PipeRoomExpansionCoefficient, 1e-9);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalent(object other)
        {
            // Both halves must hold; the history check runs first and short-circuits.
            return IsEquivalentHistory(other) && IsEquivalentPipeAndAir(other);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            return MemberwiseClone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> info = default;
            if (AnnotationInterpreter.PrepareIssuer(2228)) { }
            else
            {
                info = base.GetProperties(aModel);
                // Each value is written only when it differs from what SetProperties assumes for a
                // missing key (TR for Type, empty for Label, zero for numbers). The constructor's
                // nonzero defaults are therefore always written, while an explicit zero is dropped
                // and still reads back as zero.
                if (Type != TransientType.TR) info.Add(AnnotationInterpreter.HiddenString(1192), Type);
                if (!string.IsNullOrEmpty(Label)) info.Add(AnnotationInterpreter.HiddenString(1048), Label);
                if (MaxTemperatureVariation != 0) info.Add(AnnotationInterpreter.HiddenString(8472), MaxTemperatureVariation);
                if (OutsideTemperature != 0) info.Add(AnnotationInterpreter.HiddenString(8476), OutsideTemperature);
                if (OutsideFilmCoefficient != 0) info.Add(AnnotationInterpreter.HiddenString(8480), OutsideFilmCoefficient);
            }
            if (PipeConductivity != 0) info.Add(AnnotationInterpreter.HiddenString(8484), PipeConductivity);
            if (PipeDiffusivity != 0) info.Add(AnnotationInterpreter.HiddenString(8488), PipeDiffusivity);
            if (PipeRoomExpansionCoefficient != 0) info.Add(AnnotationInterpreter.HiddenString(8492), PipeRoomExpansionCoefficient);
            // Stored as the two-dimensional array itself, while SetProperties reads this key back
            // as a list of row lists.
            if (TR != null) info.Add(AnnotationInterpreter.HiddenString(2436), TR);

            return info;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            if (AnnotationInterpreter.PrepareIssuer(2232)) { }
            else
            {
                base.SetProperties(aProperties, aModel, aVersion);
                object value;
                // Absent keys fall back to TR, null or zero, not to the constructor's values. For
                // example, a transient saved with OutsideTemperature 0 has no key and reads back
                // as 0 rather than 293. An empty label comes back null, which IsEquivalentHistory
                // treats as equal to empty.
                Type = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1192), out value) ? (TransientType)value : TransientType.TR;
                Label = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1048), out value) ? (string)value : null;
                MaxTemperatureVariation = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8472), out value) ? (double)value : 0;
                OutsideTemperature = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8476), out value) ? (double)value : 0;
                OutsideFilmCoefficient = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8480), out value) ? (double)value : 0;
                PipeConductivity = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8484), out value) ? (double)value : 0;
                PipeDiffusivity = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8488), out value) ? (double)value : 0;
                PipeRoomExpansionCoefficient = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8492), out value) ? (double)value : 0;

                // Each row must be a list of at least six boxed doubles, and only the first six
                // are used; two rows give a 2×6 array. When the key is absent, TR keeps whatever
                // table it already held.
                if (aProperties.TryGetValue(AnnotationInterpreter.HiddenString(2436), out value))
                {
                    List<object> outerList = (List<object>)value;
                    TR = new double[outerList.Count, 6];
                    for (int i = 0; i < outerList.Count; i++)
                    {
                        List<object> innerList = (List<object>)outerList[i];
                        for (int j = 0; j < 6; j++)
                        {
                            // The unboxing cast needs a boxed double; an integer-typed value in
                            // the list would throw.
                            TR[i, j] = (double)innerList[j];
                        }
                    }
                }
            }
        }
        internal static bool PushProducer() { return true; }
        internal static bool LoginProducer() { return false; }
    }
}
