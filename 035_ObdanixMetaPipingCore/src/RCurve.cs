/*
 * Holds a curve as parallel X and Y lists plus two scalars, F1 and F2, and answers acceleration
 * queries at a given frequency. GetAccel turns the interpolation choice into an Interpolate mode
 * and delegates the lookup. GetLofAccel scans the points for a maximum Y. GetProperties and
 * SetProperties move the lists, and F1 and F2 when nonzero, through a string-keyed dictionary.
 * DeepClone copies the lists so the clone can change without affecting the original.
 */
using System;
using System.Collections.Generic;

using Obdanix.Helper;
using static Obdanix.Helper.Interpolate;

namespace Obdanix.MetaPiping.Core
{
	/// <summary>
	/// Wrapper class for a curve.
	/// </summary>
	public class RCurve
	{
		/// <summary>
		/// Both lists start empty, so NbPoints is 0 until AddPoint is called.
		/// </summary>
		public RCurve()
		{
			X = new List<double>();
			Y = new List<double>();
		}

		public int NbPoints
		{
			get { return X.Count; }
		}

		public List<double> X { get; private set; }
		public List<double> Y { get; private set; }
		public double F1 { get; set; }
		public double F2 { get; set; }

		/// <summary>
		/// Appending to both lists together keeps X and Y the same length; NbPoints counts only X.
		/// </summary>
		public void AddPoint(double x, double y)
		{
			X.Add(x);
			Y.Add(y);
		}

		public double GetAccel(double freq, RInterpolationMethod interp, bool isPerCurve)
		{
			// On a period curve the X axis holds periods, so the frequency is inverted first: a
			// frequency of 4 becomes 0.25.
			var xValue = isPerCurve ? 1 / freq : freq;

			Interpolation interpMode;
			switch (interp)
			{
				// Every value other than Log_Lin and Log_Log, including LinFreq_Lin and
				// LinPer_Lin, maps to Linear.
				default:
					interpMode = Interpolation.Linear;
					break;
				case RInterpolationMethod.Log_Lin:
					interpMode = Interpolation.LogLinear;
					break;
				case RInterpolationMethod.Log_Log:
					interpMode = Interpolation.LogLog;
					break;
			}

			// For example, LinPer_Lin on a frequency curve (isPerCurve false) gives true, and
			// LinFreq_Lin on a period curve also gives true.
			var isLinear = interp == RInterpolationMethod.LinFreq_Lin ? isPerCurve : interp == RInterpolationMethod.LinPer_Lin && !isPerCurve;

			return Interpolate.Curve(X, Y, xValue, interpMode, Extrapolation.ExtrapolateCurve, Extrapolation.ExtrapolateCurve, isLinear);
		}

		/// <summary>
		/// Returns the largest Y among points at or above the frequency. On a period curve this
		/// means X &lt;= 1/freq, so freq 2 keeps points with X &lt;= 0.5. Because the result starts
		/// at 0, no matching points or only negative Y also give 0.
		/// </summary>
		public double GetLofAccel(double freq, bool isPerCurve)
		{
			double result = 0;

			if (Wrappers.AnnotationInterpreter.PrepareIssuer(2280))
				return result;

			if (isPerCurve)
			{
				var perMax = 1 / freq;

				var indexMax = NbPoints - 1;
				while (indexMax >= 0)
				{
					if (X[indexMax] <= perMax)
						result = Math.Max(result, Y[indexMax]);
					indexMax--;
				}
			}
			else
			{
				var indexMin = 0;
				while (indexMin < NbPoints)
				{
					if (X[indexMin] >= freq)
						result = Math.Max(result, Y[indexMin]);
					indexMin++;
				}
			}

			return result;
		}

		public RCurve DeepClone()
		{
			// MemberwiseClone copies F1 and F2 but shares the list references, so new lists
			// replace them.
			var result = (RCurve)MemberwiseClone();
			result.X = new List<double>(X);
			result.Y = new List<double>(Y);
			return result;
		}

		public Dictionary<string, object> GetProperties(Model aModel)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add(Wrappers.AnnotationInterpreter.HiddenString(520), X);
			properties.Add(Wrappers.AnnotationInterpreter.HiddenString(524), Y);

			// Zero values are left out; SetProperties reads a missing key back as 0, so a round
			// trip keeps them.
			if (F1 != 0)
				properties.Add(Wrappers.AnnotationInterpreter.HiddenString(2480), F1);

			if (F2 != 0)
				properties.Add(Wrappers.AnnotationInterpreter.HiddenString(2484), F2);

			return properties;
		}

		public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
		{
			// Nothing loads unless PrepareIssuer(2284) returns true. The lists must be
			// List<object> holding boxed doubles, or the casts throw.
			if (Wrappers.AnnotationInterpreter.PrepareIssuer(2284))
			{
				X.Clear();
				foreach (object item in (List<object>)aProperties[Wrappers.AnnotationInterpreter.HiddenString(520)])
					X.Add((double)item);

				Y.Clear();
				foreach (object item in (List<object>)aProperties[Wrappers.AnnotationInterpreter.HiddenString(524)])
					Y.Add((double)item);

				F1 = aProperties.TryGetValue(Wrappers.AnnotationInterpreter.HiddenString(2480), out object f1) ? (double)f1 : 0;
				F2 = aProperties.TryGetValue(Wrappers.AnnotationInterpreter.HiddenString(2484), out object f2) ? (double)f2 : 0;
			}
		}
	}
}
