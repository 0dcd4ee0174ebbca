/*
 * Holds a single length change attached to a line, compares two instances by that value, and moves
 * it into and out of the name/value dictionary used by the base class for serialization, where
 * SetProperties reads back the entry that GetProperties writes.
 */
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A class that represents a ColdSpring
    /// </summary>
    public class ColdSpring : PSObject, IEquivalent, ISerializable
    {
      
      public double LengthChange;

        public ColdSpring() : base(){}

        public ColdSpring(int line, double aLengthChange) : base(line)
        {
            LengthChange = aLengthChange;
        }
        
            /// <summary>
            /// Casts other straight to ColdSpring, so an object of another type throws; the same
            /// reference returns true without comparing.
            /// </summary>
            public bool IsEquivalent(object other) {
            var otherCold = (ColdSpring)other;
            if (otherCold == this) return true;
            return 
                Helper.Compare.Equal(otherCold.LengthChange, LengthChange); 
        }

        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Core.Model aModel)
        {
            var properties = base.GetProperties(aModel);
            properties.Add(AnnotationInterpreter.HiddenString(1036), LengthChange);
            return properties;
        }

        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties,
            Core.Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            LengthChange = (double)aProperties[AnnotationInterpreter.HiddenString(1036)];
        }
    }
}
