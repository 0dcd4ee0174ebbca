/*
 * Groups a cycle count, two integer codes, a title, a cool-down switch and references to a
 * reference, pressure, moment and thermal load case. GetProperties writes only the fields that
 * differ from their defaults, and it writes each case as its Number. SetProperties turns those
 * numbers back into objects by searching the given Model. The referenced cases must therefore be
 * in that model before SetProperties runs, or the references come back null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obdanix.MetaPiping.Core
{
    public class LoadSet : PSObject, ISerializable, IDuplicatable
    {
        private int _NbCycles;
        public int NbCycles
        {
            get => _NbCycles;
            set => _NbCycles = value;
        }

        private int _Status;
        public int Flag
        {
            get => _Status;
            set => _Status = value;
        }

        private int _Operating;
        public int Situation
        {
            get => _Operating;
            set => _Operating = value;
        }

        /// <summary>
        /// RefCase and PressureCase must be static cases and ThermalCase a thermal case, but
        /// MomentCase accepts any LoadCase. This matches the lists searched in SetProperties.
        /// </summary>
        private StaticCase _Ref;
        public StaticCase RefCase
        {
            get => _Ref;
            set => _Ref = value;
        }

        private StaticCase _Pressure;
        public StaticCase PressureCase
        {
            get => _Pressure;
            set => _Pressure = value;
        }

        private LoadCase _Moment;
        public LoadCase MomentCase
        {
            get => _Moment;
            set => _Moment = value;
        }

        private ThermalCase _Thermal;
        public ThermalCase ThermalCase
        {
            get => _Thermal;
            set => _Thermal = value;
        }

        private bool _Delta_T;
        public bool CoolDown
        {
            get => _Delta_T;
            set => _Delta_T = value;
        }

        private string _Title;
        public string Title
        {
            get => _Title;
            set => _Title = value;
        }

        public LoadSet() : base() { }

        public LoadSet(int line) : base(line) { }


        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        public object DeepClone()
        {
            return null;
        }

        public void ShallowCopy(object other)
        {
            // Only the fields declared in this class are copied, and the cast throws if other is
            // not a LoadSet. The four case references end up shared between both sets rather than
            // duplicated.
            LoadSet lLoadSet = (LoadSet)other;
            this.NbCycles = lLoadSet.NbCycles;
            this.Flag = lLoadSet.Flag;
            this.Situation = lLoadSet.Situation;
            this.RefCase = lLoadSet.RefCase;
            this.PressureCase = lLoadSet.PressureCase;
            this.MomentCase = lLoadSet.MomentCase;
            this.ThermalCase = lLoadSet.ThermalCase;
            this.CoolDown = lLoadSet.CoolDown;
            this.Title = lLoadSet.Title;
        }


        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // Zero counts and codes, null cases, a false CoolDown and an empty Title are left out.
            // SetProperties maps each missing key back to that default, so a round trip keeps
            // them. Example: NbCycles 0 writes no NB_CYCLES key and reads back as 0. A null Title
            // reads back as "".
            Dictionary<string, object> lProperties = base.GetProperties(aModel);
            if (this._NbCycles != 0) lProperties.Add("NB_CYCLES", _NbCycles);
            if (this._Status != 0) lProperties.Add("FLAG", Flag);
            if (this._Operating != 0) lProperties.Add("SITUATION", Situation);
            // Cases are stored by Number, not as objects, so the set can be rebuilt against the
            // model's own case instances.
            if (this.RefCase != null) lProperties.Add("REF", RefCase.Number);
            if (this._Pressure != null) lProperties.Add("PRESSURE", this.PressureCase.Number);
            if (this._Moment != null) lProperties.Add("MOMENT", this.MomentCase.Number);
            if (this._Thermal != null) lProperties.Add("THERMAL", this.ThermalCase.Number);
            // The key is written only when true, and its value is never read back: SetProperties
            // tests presence alone.
            if (this._Delta_T) lProperties.Add("COOLDOWN", CoolDown);
            if (!string.IsNullOrEmpty(Title)) lProperties.Add("TITLE", Title);
            return lProperties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            //Only for some loadset we can add some NB_Cycles ... So default is 0
            object lValue;
            this.NbCycles = aProperties.TryGetValue("NB_CYCLES", out lValue) ? (int)lValue : 0;
            this.Flag = aProperties.TryGetValue("FLAG", out lValue) ? (int)lValue : 0;
            this.Situation = aProperties.TryGetValue("SITUATION", out lValue) ? (int)lValue : 0;
            // List.Find returns null when no static case has that number, so an unknown number
            // quietly leaves the reference empty.
            this.RefCase = aProperties.TryGetValue("REF", out lValue) ? aModel.StaticCases.Find(sc => sc.Number == ((int)lValue)) : null;
            this.PressureCase = aProperties.TryGetValue("PRESSURE", out lValue) ? aModel.StaticCases.Find(sc => sc.Number == ((int)lValue)) : null;
            // Moment cases are searched across all load cases of the model, not one typed list,
            // which is why the property is typed LoadCase.
            this.MomentCase = aProperties.TryGetValue("MOMENT", out lValue) ? aModel.GetAllLoadCases().Find(lc => lc.Number == ((int)lValue)) : null;
            this.ThermalCase = aProperties.TryGetValue("THERMAL", out lValue) ? aModel.ThermalCases.Find(tc => tc.Number == ((int)lValue)) : null;
            // Any COOLDOWN entry turns cool-down on, whatever value it holds.
            this.CoolDown = aProperties.ContainsKey("COOLDOWN");
            this.Title = aProperties.TryGetValue("TITLE", out lValue) ? (string)lValue : "";
        }
    }


}
