/*
 * Base class for dynamic load cases. It fixes the case flags to dynamic, unsigned and
 * non-algebraic, and adds a modal set name that is carried by ShallowCopy and by the property
 * dictionary.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public abstract class DynamicCase : LoadCase
    {
        private string _ModalSetName;
        public string ModalSet { get { return _ModalSetName; } set { _ModalSetName = value; } }

        public override bool IsDynamic
        {
            get { return true; }
        }

        public override bool IsSigned
        {
            get { return false; }
        }

        public override bool IsAlgebraic
        {
            get { return false; }
        }

        public DynamicCase()
            : base()
        { }

        public DynamicCase(int line, int number, string title, char equation)
            : base(line, number, title, equation)
        { }

        public void ShallowCopy(object other)
        {
            // The cast throws if other is not a DynamicCase, before any field is copied.
            var theOther = (DynamicCase)other;

            base.ShallowCopy(other);
            this.ModalSet = theOther.ModalSet;
        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var theProperties = base.GetProperties(aModel);
            // The key is written only for a non-empty name, so a case with no modal set adds
            // nothing to the dictionary.
            if (!string.IsNullOrEmpty(this.ModalSet)) theProperties.Add("ModalSet", this.ModalSet);
            return theProperties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            object theName;
            // A missing key gives an empty name, so a null or empty modal set both come back as
            // empty after a save and reload.
            this.ModalSet = aProperties.TryGetValue("ModalSet", out theName) ? (string)theName : "";
        }
    }
}
