/*
 * Describes a spectrum with an event number, labels, damping, duration, shift, interpolation, a
 * period flag, a coordinate matrix and an ordered list of RLevel. ShallowClone and ShallowCopy
 * leave both copies sharing the RLevels list and the CoorSystem array. DeepClone gives each level
 * its own copy through RLevel.DeepClone but still shares the CoorSystem array. GetProperties and
 * SetProperties extend the base dictionary, leaving out empty or zero values and writing each
 * level as its own dictionary. On reading, those left-out values come back as "" or 0.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core {
	/// <summary>
	/// A shock response (or other) spectrum.
	/// </summary>
	public class RSpectrum : PSObject, IDuplicatable, ISerializable {

		public int Event { get; set; }
		public string Title { get; set; }
		public string Name { get; set; }
		public double Damping { get; set; }
		public double Duration { get; set; }
		public double Shift { get; set; }
		public List<RLevel> RLevels { get; set; }
		public int NbLevels => RLevels.Count;

		public RInterpolationMethod InterpolationMethod { get; set; }
		public bool IsPeriodSpectrum { get; set; }
		public double[,] CoorSystem { get; set; }

		public RSpectrum() {
			RLevels = new List<RLevel>();
		}

		public RSpectrum(int line) : base(line) {
			RLevels = new List<RLevel>();
		}

		public object ShallowClone() {
			return MemberwiseClone();
		}

		public object DeepClone() {
			RSpectrum vRes = (RSpectrum)MemberwiseClone();
			vRes.RLevels = new List<RLevel>();
			foreach (RLevel vLevel in RLevels)
				vRes.RLevels.Add(vLevel.DeepClone());
			return vRes;
		}

		/// <summary>
		/// Every value is copied by reference or value, so afterwards this object and the other use
		/// the same RLevels list and the same CoorSystem array.
		/// </summary>
		public void ShallowCopy(object other) {
			RSpectrum vOther = (RSpectrum)other;
			Event = vOther.Event;
			Title = vOther.Title;
			Name = vOther.Name;
			Damping = vOther.Damping;
			Duration = vOther.Duration;
			Shift = vOther.Shift;
			InterpolationMethod = vOther.InterpolationMethod;
			IsPeriodSpectrum = vOther.IsPeriodSpectrum;
			CoorSystem = vOther.CoorSystem;
			RLevels = vOther.RLevels;
		}

		public override Dictionary<string, object> GetProperties(Model aModel) {
			Dictionary<string, object> vRes = base.GetProperties(aModel);
			vRes.Add("Event", Event);
			if (!string.IsNullOrEmpty(Title)) vRes.Add("Title",Title);
			if (!string.IsNullOrEmpty(Name)) vRes.Add("Name", Name);
			// Only true is written, and SetProperties tests whether the key is present, so the
			// stored value itself is never read back.
			if (IsPeriodSpectrum) vRes.Add("IsPeriodSpectrum", IsPeriodSpectrum);
			// Interpolation is always written because SetProperties reads it without a fallback.
			vRes.Add("Interpolation", InterpolationMethod);
			if (Damping != 0) vRes.Add("Damping", Damping);
			if (Duration != 0) vRes.Add("Duration", Duration);
			if (Shift != 0) vRes.Add("Shift", Shift);
			var vLevels = new List<object>();
			foreach (RLevel vLevel in RLevels) vLevels.Add(vLevel.GetProperties(aModel));
			vRes.Add("Levels", vLevels);
			return vRes;
		}

		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion) {
			base.SetProperties(aProperties, aModel, aVersion);
			// Event, Interpolation and Levels are read with the indexer, so a dictionary missing
			// any of them throws KeyNotFoundException.
			Event = (int)aProperties["Event"];
			// A missing Title or Name becomes an empty string, not null, which GetProperties would
			// again leave out.
			Title = aProperties.TryGetValue("Title", out object vVal) ? (string)vVal : "";
			Name = aProperties.TryGetValue("Name", out vVal) ? (string)vVal : "";
			IsPeriodSpectrum = aProperties.ContainsKey("IsPeriodSpectrum");
			InterpolationMethod = (RInterpolationMethod)aProperties["Interpolation"];
			Damping = aProperties.TryGetValue("Damping", out vVal) ? (double)vVal : 0;
			Duration = aProperties.TryGetValue("Duration", out vVal) ? (double)vVal : 0;
			Shift = aProperties.TryGetValue("Shift", out vVal) ? (double)vVal : 0;
			// A new list, so a list shared through ShallowClone or ShallowCopy is left alone.
			RLevels = new List<RLevel>();
			// Each list element must be a dictionary shaped like RLevel.GetProperties output, and
			// the levels keep their written order.
			var vLevels = (List<object>)aProperties["Levels"];
			foreach (object vJsonLevel in vLevels) {
				RLevel vSRLevel = new RLevel();
				vSRLevel.SetProperties((Dictionary<string, object>)vJsonLevel, aModel, aVersion);
				RLevels.Add(vSRLevel);
			}
		}
	}
}
