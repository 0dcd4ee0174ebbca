/*
 * Defines two fluid value records built on PSObject: an operating condition with temperature and
 * pressure, and a content density. Each compares by value through Compare.Equal, after first
 * checking whether both references are the same object. Each also round-trips its numbers through
 * a property dictionary that the base class creates and fills first. GetProperties and
 * SetProperties work as a pair, so a key written by one must be read back under the same name by
 * the other.
 */
using Obdanix.Helper;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Operating Condition
    /// </summary>
    public class OperatingCondition : PSObject, IEquivalent, ISerializable
    {
        /// <summary>
        /// Temperature
        /// </summary>
        public double Temperature;

        /// <summary>
        /// Pressure
        /// </summary>
        public double Pressure;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OperatingCondition(): base()
        {
        }

        public OperatingCondition(int line, double aTemperature, double aPressure) : base(line)
        {
            Temperature = aTemperature;
            Pressure = aPressure;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalent(object other)
        {
            var condition = (OperatingCondition)other;
            // The same instance is equivalent at once; otherwise both numbers must pass
            // Compare.Equal, so conditions that differ only in pressure are not equivalent.
            return (condition == this) ? true :
                   Compare.Equal(condition.Temperature, Temperature) &&
                   Compare.Equal(condition.Pressure, Pressure);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> ps = base.GetProperties(aModel);
            ps.Add($"Temperature", Temperature);
            // A zero pressure is left out of the dictionary; SetProperties restores the missing
            // key as 0.0, so the value still round-trips.
            if (Pressure != 0.0)
                ps.Add($"Pressure", Pressure);
            return ps;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // GetProperties always writes Temperature, so the indexer expects the key and throws
            // KeyNotFoundException when it is absent; the stored object must unbox as a double.
            Temperature = (double)aProperties[$"Temperature"];
            Pressure = aProperties.TryGetValue($"Pressure", out var value) ? (double)value : 0.0;
        }
    }

    /// <summary>
    /// Content Density
    /// </summary>
    public class ContentDensity : PSObject, IEquivalent, ISerializable
    {
        /// <summary>
        /// Density
        /// </summary>
        public double Density;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContentDensity() : base()
        {
        }

        public ContentDensity(int line, double aDensity) : base(line)
        {
            Density = aDensity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEquivalent(object other)
        {
            var density = (ContentDensity)other;
            // The same object is equivalent at once; otherwise the two densities are compared with
            // Compare.Equal.
            return (density == this) ? true :
                   Compare.Equal(density.Density, Density);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> ps = base.GetProperties(aModel);
            ps.Add($"Density", Density);
            return ps;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            // Density has no default here, so the key must be present and hold a boxed double.
            Density = (double)aProperties[$"Density"];
        }
    }
}
