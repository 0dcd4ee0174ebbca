/*
 * Holds one level of a spectrum as a name, a phase, one curve for each of the X, Y and Z axes and
 * the offsets DX, DY and DZ. Axes may share one curve object. DeepClone, GetProperties and
 * SetProperties each keep that sharing: a clone shares one cloned curve, writing stores a "Same…"
 * flag instead of repeating the curve, and reading points the axis back at the curve already
 * built.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core {
	public class RLevel {
		public string Name { get; set; }

		public int Phase { get; set; }

		public RCurve XCurve { get; set; }

		public RCurve YCurve { get; set; }

		public RCurve ZCurve { get; set; }

		public double DX { get; set; }

		public double DY { get; set; }

		public double DZ { get; set; }

		public RLevel DeepClone() {
			RLevel vRes = (RLevel)MemberwiseClone();
			vRes.XCurve = XCurve.DeepClone();

			// The comparison uses the source's references, so if Y shares X's curve, the clone's Y
			// shares the new X clone rather than getting a second copy.
			if (YCurve == XCurve) vRes.YCurve = vRes.XCurve;
			else vRes.YCurve = YCurve.DeepClone();

			// X is tested first, so when all three axes share one curve, Z follows X; if only Y
			// and Z share, Z gets Y's clone.
			if (ZCurve == XCurve) vRes.ZCurve = vRes.XCurve;
			else if (ZCurve == YCurve) vRes.ZCurve = vRes.YCurve;
			else vRes.ZCurve = ZCurve.DeepClone();

			return vRes;
		}

		public Dictionary<string, object> GetProperties(Model aModel) {

			Dictionary<string, object> vRes = new Dictionary<string, object>();
			vRes.Add("Name", Name);
			if (Phase != 0) vRes.Add("Phase", Phase);
			vRes.Add("XCurve", XCurve.GetProperties(aModel));
			if (YCurve != XCurve)
				vRes.Add("YCurve", YCurve.GetProperties(aModel));
			else vRes.Add("SameYCurve", true);
			// Example: with X, Y and Z all one curve, this writes XCurve, SameYCurve and
			// SameZCurveAsX only.
			if (ZCurve != XCurve && ZCurve != YCurve)
				vRes.Add("ZCurve", ZCurve.GetProperties(aModel));
			else {
				if (ZCurve == XCurve)
					vRes.Add("SameZCurveAsX", true);
				else
					vRes.Add("SameZCurveAsY", true);
			}

			if (DX != 0) vRes.Add("DX", DX);
			if (DY != 0) vRes.Add("DY", DY);
			if (DZ != 0) vRes.Add("DZ", DZ);

			return vRes;
		}

		public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion) {

			Name = (string)aProperties["Name"];
			// An absent Phase reads as 0, matching GetProperties, which leaves out a zero Phase.
			Phase = aProperties.TryGetValue("Phase", out object vVal) ? (int)vVal : 0;

			XCurve = new RCurve();
			XCurve.SetProperties((Dictionary<string, object>)aProperties["XCurve"], aModel, aVersion);
			if (aProperties.ContainsKey("SameYCurve"))
				YCurve = XCurve;
			else {
				YCurve = new RCurve();
				YCurve.SetProperties((Dictionary<string, object>)aProperties["YCurve"], aModel, aVersion);
			}

			// The keys are tested in the same order GetProperties writes them, so X's curve wins
			// when Z matches both.
			if (aProperties.ContainsKey("SameZCurveAsX"))
				ZCurve = XCurve;
			else if (aProperties.ContainsKey("SameZCurveAsY"))
				ZCurve = YCurve;
			else {
				ZCurve = new RCurve();
				ZCurve.SetProperties((Dictionary<string, object>)aProperties["ZCurve"], aModel, aVersion);
			}

			DX = aProperties.TryGetValue("DX", out vVal) ? (double)vVal : 0;
			DY = aProperties.TryGetValue("DY", out vVal) ? (double)vVal : 0;
			DZ = aProperties.TryGetValue("DZ", out vVal) ? (double)vVal : 0;
		}
	}
}
