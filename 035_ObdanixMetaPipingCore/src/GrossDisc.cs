/*
 * Holds one stress value for a model object, compares instances by that value alone, and adds it
 * to the base class's property dictionary for saving and loading.
 */
using Obdanix.Wrappers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Obdanix.MetaPiping.Core
{
    public class GrossDisc : PSObject, IEquivalent, ISerializable
    {
        public double Stress;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GrossDisc() { }
        public GrossDisc(int line, double aStress) : base(line)
        {
            Stress = aStress;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalent(object other)
        {
            // Exact double equality with no tolerance; other must be a GrossDisc for the cast to
            // succeed.
            return ((GrossDisc)other).Stress == Stress;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            return MemberwiseClone();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> info = base.GetProperties(aModel);
            // Added after the base properties under the same key that SetProperties reads back.
            info.Add(AnnotationInterpreter.HiddenString(8496), Stress);
            return info;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // The key is required and its value must be a boxed double; a boxed integer would fail
            // this unboxing cast.
            Stress = (double)aProperties[AnnotationInterpreter.HiddenString(8496)];
        }
        internal static bool SelectProducer() { return true; }
        internal static bool DestroyProducer() { return false; }
    }
}
