/*
 * Holds the fields shared by every load case and moves them to and from a property dictionary
 * keyed by strings from AnnotationInterpreter.HiddenString. GetProperties starts from the base
 * dictionary, always adds Number, and adds each other field only when it differs from the default
 * that SetProperties assumes for a missing key. SetProperties restores those fields and falls back
 * to the same defaults. Both methods must use the same key ids for a round trip to work. RefCase
 * is saved as its Number and looked up again in the model's static cases on load.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

using Obdanix.Resolver;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Stand for Static or Dynamic Case
    /// </summary>
    public abstract class LoadCase : PSObject, ISerializable
    {
        #region Properties

        public int Number { get; set; }

        public string Title { get; set; }

        public char Equation { get; set; }

        public int NbCycles { get; set; }

        public char Level { get; set; }
        public double Duration { get; set; }

        public virtual bool IsDynamic { get; set; }

        public virtual bool IsSigned { get; set; }

        public virtual bool IsAlgebraic { get; set; }

        public StaticCase RefCase { get; set; }

        public string Memo { get; set; }

        public bool CheckFasteners { get; set; }
        #endregion

        #region Ctor
        public LoadCase()
            : base()
        {
        }

        public LoadCase(int line, int number, string title, char equation)
            : base(line)
        {
            Number = number;
            Title = title;
            Equation = equation;
        }

        #endregion

        #region IDeepClonable Members

        public object DeepClone()
        {
            return null;
        }

        #endregion

        #region IShallowCopy Members

        /// <summary>
        /// Casts other to LoadCase, so any other type throws InvalidCastException. RefCase is
        /// copied as a reference, so both cases then point to the same StaticCase object.
        /// </summary>
        public void ShallowCopy(object other)
        {
            LoadCase loadCase = (LoadCase)other;
            this.Line = loadCase.Line;
            this.Number = loadCase.Number;
            this.Title = loadCase.Title;
            this.Equation = loadCase.Equation;
            this.NbCycles = loadCase.NbCycles;
            this.Level = loadCase.Level;
            this.Duration = loadCase.Duration;
            this.RefCase = loadCase.RefCase;
            this.Memo = loadCase.Memo;
            this.CheckFasteners = loadCase.CheckFasteners;
        }
        #endregion
        #region PSObject implementation
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> kReturn;

            // When PrepareIssuer(2244) returns true, callers get null instead of a dictionary and
            // must handle that.
            if (AnnotationInterpreter.PrepareIssuer(2244))
                return null;

            // The base entries come first, so Add throws ArgumentException if any key below
            // repeats one the base already wrote.
            kReturn = base.GetProperties(aModel);

            kReturn.Add(AnnotationInterpreter.HiddenString(8500), this.Number);
            if (!string.IsNullOrEmpty(this.Title))
                kReturn.Add(AnnotationInterpreter.HiddenString(3820), this.Title);
            // Each optional field is skipped at its default. For example, NbCycles 0 is not
            // written, and SetProperties reads the missing key back as 0.
            if (this.Equation != ' ')
                kReturn.Add(AnnotationInterpreter.HiddenString(8516), this.Equation);
            if (this.NbCycles != 0)
                kReturn.Add(AnnotationInterpreter.HiddenString(8520), this.NbCycles);
            if (this.Level != ' ')
                kReturn.Add(AnnotationInterpreter.HiddenString(4160), this.Level);
            if (this.Duration != 0d)
                kReturn.Add(AnnotationInterpreter.HiddenString(8524), this.Duration);
            // Only the referenced case's Number is stored, not the object.
            if (this.RefCase != null)
                kReturn.Add(AnnotationInterpreter.HiddenString(1808), this.RefCase.Number);

            if (!string.IsNullOrEmpty(this.Memo))
                kReturn.Add(AnnotationInterpreter.HiddenString(8528), this.Memo);

            if (this.CheckFasteners)
                kReturn.Add(AnnotationInterpreter.HiddenString(8532), this.CheckFasteners);

            return kReturn;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            if (AnnotationInterpreter.PrepareIssuer(2248))
                return;

            base.SetProperties(aProperties, aModel, aVersion);

            // Number is required here, since the indexer throws KeyNotFoundException when the key
            // is absent.
            this.Number = (int)aProperties[AnnotationInterpreter.HiddenString(8500)];
            this.Title = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(3820), out object xVal) ? (string)xVal : "";
            // Equation and Level are read as strings and keep only the first character, so an
            // empty string throws IndexOutOfRangeException.
            this.Equation = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8516), out xVal) ? ((string)xVal)[0] : ' ';
            this.NbCycles = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8520), out xVal) ? (int)xVal : 0;
            this.Level = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(4160), out xVal) ? ((string)xVal)[0] : ' ';
            this.Duration = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8524), out xVal) ? (double)xVal : 0;
            // The static case is found by number in aModel.StaticCases, so those cases must be
            // loaded before this call. With no match, Find leaves RefCase unset.
            this.RefCase = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1808), out xVal) ? aModel.StaticCases.Find(sc => sc.Number == (int)xVal) : null;
            this.Memo = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8528), out xVal) ? (string)xVal : "";
            this.CheckFasteners = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(8532), out xVal) ? (bool)xVal : false;
        }
        #endregion
    }
}
