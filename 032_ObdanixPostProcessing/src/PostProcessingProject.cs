/*
 * Turns five kinds of post-processing items (load-case groups, rating curves, nodes, restraints
 * and pipe elements) into string-keyed dictionaries and rebuilds them from such dictionaries. Each
 * class pairs GetProperties, which writes optional entries only when they differ from their
 * defaults, with SetProperties, which puts those same defaults back when a key is missing. Nodes
 * and elements are stored by name only and are found again in model.Model when read back.
 * RatingCurve also turns its sorted temperature–pressure points into a pressure for any
 * temperature by linear interpolation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Obdanix.MetaPiping.Core;
using Obdanix.PostProcessing.Connections;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// A numbered entry with six group slots, per-slot factors, a combination method and optional
    /// output settings.
    /// </summary>
    public class PostGroup {
		/// <summary>Six case or group slots with their factors, empty (0) until set.</summary>
		public PostGroup()
		{
			// SetProperties fills these arrays by position from index 0, so stored lists are
			// expected to hold at most six entries.
			this.Groups = new int[6];
			this.Multipliers = new double[6];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetProperties()
		{
			#region Context

			Dictionary<string, object> dictionary = null;
			if (!ProcessMapping.FindUtils(56))
			{
				dictionary = new Dictionary<string, object>();
				dictionary.Add(ProcessMapping.HiddenString(1108), this.Number);
				dictionary.Add(ProcessMapping.HiddenString(1112), this.Groups);
				// Multipliers are written only if at least one is non-zero, so an all-zero array
				// is left out, and SetProperties then leaves the array as it is.
				if ((from m in this.Multipliers
					where m != (double) 0
					select m).Any<double>())
				{
					dictionary.Add(ProcessMapping.HiddenString(1116), this.Multipliers);
				}
				// Zero is the default reference case; SetProperties maps a missing key back to 0.
				if (this.RefCase != 0)
				{
					dictionary.Add(ProcessMapping.HiddenString(1120), this.RefCase);
				}
				// Multiply is the default method and is not stored; a missing key reads back as
				// Multiply.
				if (this.Method != GroupCombinationMethod.Multiply)
				{
					dictionary.Add(ProcessMapping.HiddenString(1124), this.Method);
				}
			}
			// Only a true flag is written; on reading, the key being present is enough to mean
			// true, whatever its value.
			if (this.DisableOutput)
			{
				dictionary.Add(ProcessMapping.HiddenString(1128), this.DisableOutput);
			}
			// A space stands for "no level", so it is left out and restored when the key is
			// missing.
			if (this.Level != ' ')
			{
				dictionary.Add(ProcessMapping.HiddenString(1132), this.Level);
			}
			if (!string.IsNullOrEmpty(this.Title))
			{
				dictionary.Add(ProcessMapping.HiddenString(1136), this.Title);
			}
			if (!string.IsNullOrEmpty(this.AddLines))
			{
				dictionary.Add(ProcessMapping.HiddenString(1140), this.AddLines);
			}
			return dictionary;
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProperties(Dictionary<string, object> properties, PostModel model, int version)
		{
			#region Context

			if (!(ProcessMapping.FindUtils(60))) return;
			this.Number = (int) properties[ProcessMapping.HiddenString(1108)];
			int index = 0;
			// Groups are copied in list order; if there are fewer than six, the remaining slots
			// keep their current values, which are 0 on a new instance.
			foreach (object group in (List<object>) properties[ProcessMapping.HiddenString(1112)])
			{
				this.Groups[index] = (int) group;
				index++;
			}
			if (properties.TryGetValue(ProcessMapping.HiddenString(1116), out var value))
			{
				index = 0;
				foreach (object multiplier in (List<object>) value)
				{
					this.Multipliers[index] = (double) multiplier;
					index++;
				}
			}
			// Each optional field falls back to the same default that GetProperties skips, so a
			// round trip gives back equal values.
			this.Method = properties.TryGetValue(ProcessMapping.HiddenString(1124), out value) ? ((GroupCombinationMethod) value) : GroupCombinationMethod.Multiply;
			this.DisableOutput = properties.ContainsKey(ProcessMapping.HiddenString(1128));
			// The stored level is read as a string and only its first character is kept; for
			// example "AB" gives 'A'.
			this.Level = properties.TryGetValue(ProcessMapping.HiddenString(1132), out value) ? ((string) value)[0] : ' ';
			this.RefCase = properties.TryGetValue(ProcessMapping.HiddenString(1120), out value) ? ((int) value) : 0;
			// A missing Title or AddLines becomes "" rather than null; GetProperties treats both
			// the same way and leaves them out.
			this.Title = properties.TryGetValue(ProcessMapping.HiddenString(1136), out value) ? ((string) value) : "";
			this.AddLines = properties.TryGetValue(ProcessMapping.HiddenString(1140), out value) ? ((string) value) : "";
			#endregion
		}

		#region Members
		public int[] Groups;
		public int RefCase;
		/// <summary>
		/// Type and IsDynamic are neither written by GetProperties nor read by SetProperties, so
		/// they are lost in a dictionary round trip.
		/// </summary>
		public GroupType Type;
		public bool IsDynamic;
		#endregion
		#region PropertyMembers

		public int Number { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double[] Multipliers { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public GroupCombinationMethod Method { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public bool DisableOutput { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public char Level { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string AddLines { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion
		#region Mapping
		internal static bool RestartFilter()
		{
			return true;
		}

		internal static bool StartFilter()
		{
			return false;
        }

        #endregion
    }

    /// <summary>
    /// A named curve of temperature-to-pressure points, stored in ascending temperature order.
    /// </summary>
    public class RatingCurve
    {
		public RatingCurve()
		{
			// SortedList keeps the keys ascending, and GetRatedPressure depends on that order to
			// find the bracketing pair.
			this.Values = new SortedList<double, double>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetProperties()
		{
			#region Context

			var dictionary = new Dictionary<string, object>();
			dictionary.Add(ProcessMapping.HiddenString(1144), this.Name);
			if (!string.IsNullOrEmpty(this.Title))
			{
				dictionary.Add(ProcessMapping.HiddenString(1136), this.Title);
			}
			// Each point becomes its own two-entry dictionary, emitted in ascending temperature
			// order.
			var points = new List<Dictionary<string, double>>();
			for (int index = 0; index < this.Values.Count; index++)
			{
				var point = new Dictionary<string, double>();
				point[ProcessMapping.HiddenString(1148)] = this.Values.Keys[index];
				point[ProcessMapping.HiddenString(1152)] = this.Values.Values[index];
				points.Add(point);
			}
			dictionary.Add(ProcessMapping.HiddenString(1156), points);
			return dictionary;
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProperties(Dictionary<string, object> properties, PostModel model, int version)
		{
			#region Context

			if (ProcessMapping.FindUtils(68)) return;
			this.Name = (string) properties[ProcessMapping.HiddenString(1144)];
			this.Title = properties.TryGetValue(ProcessMapping.HiddenString(1136), out var value) ? ((string) value) : "";
			// Points are added to the existing list without clearing it, and SortedList.Add throws
			// ArgumentException for a temperature already present.
			foreach (Dictionary<string, object> point in (List<object>) properties[ProcessMapping.HiddenString(1156)])
			{
				this.Values.Add((double) point[ProcessMapping.HiddenString(1148)], (double) point[ProcessMapping.HiddenString(1152)]);
			}
			#endregion
		}

		#region PropertyMembers

		public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public SortedList<double, double> Values { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion
		#region Methods

		/// <summary>
		/// Scans the keys until the first one above temperature. For points (20,100) and (100,80)
		/// at 60, lower is (20,100) and upper is (100,80), giving 100 + (80-100)·(60-20)/(100-20) =
		/// 90.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double GetRatedPressure(double temperature)
		{
			double lowerTemperature = double.NaN;
			double upperTemperature = double.NaN;
			double lowerPressure = 0;
			double upperPressure = 0;
			for (int index = 0; index < this.Values.Count; index++)
			{
				double key = this.Values.Keys[index];
				double pressure = this.Values.Values[index];
				if (key <= temperature)
				{
					lowerTemperature = key;
					lowerPressure = pressure;
				}
				else
				{
					upperTemperature = key;
					upperPressure = pressure;
					break;
				}
			}
			// No key is at or below temperature: the result is the first point's pressure with no
			// extrapolation, or NaN when the curve is empty.
			if (double.IsNaN(lowerTemperature))
			{
				return double.IsNaN(upperTemperature) ? double.NaN : upperPressure;
			}
			// Temperature is at or above the last key, so the last pressure is held flat.
			if (double.IsNaN(upperTemperature))
			{
				return lowerPressure;
			}
			// The denominator is positive because the upper key is greater than temperature, which
			// is at least the lower key. An exact key match gives that key's pressure.
			return lowerPressure + (upperPressure - lowerPressure) * (temperature - lowerTemperature) / (upperTemperature - lowerTemperature);
		}

		internal static bool ResolveFilter()
		{
			return true;
		}

		internal static bool CalcFilter()
		{
			return false;
        }

        #endregion
    }

    /// <summary>
    /// Refers to a model node by its name, with an optional title.
    /// </summary>
    public class PostNode {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetProperties()
		{
			var dictionary = new Dictionary<string, object>();
			// Only the node's name is stored, and SetProperties looks the Node object up again
			// from it.
			dictionary.Add(ProcessMapping.HiddenString(1160), this.Node.Name);
			if (!string.IsNullOrEmpty(this.Title))
			{
				dictionary.Add(ProcessMapping.HiddenString(1136), this.Title);
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProperties(Dictionary<string, object> properties, PostModel model, int version)
		{
			#region Context

			// Takes the first node in model.Model.Nodes whose name equals the stored one.
			// GetProperties later reads Node.Name, so it needs a node to have been found.
			this.Node = model.Model.Nodes.Find(n => n.Name == (string) properties[ProcessMapping.HiddenString(1160)]);
			this.Title = properties.TryGetValue(ProcessMapping.HiddenString(1136), out var value) ? ((string)value) : "";
			#endregion
		}

		#region PropertyMembers

		public Node Node { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion
		#region Mapping

		internal static bool PatchFilter()
		{
			return true;
		}

		internal static bool ComputeFilter()
		{
			return false;
		}

		#endregion
    }

	/// <summary>
	/// Refers to a model node as a restraint point, with a Local flag and an optional title.
	/// </summary>
	public class PostRestraint
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetProperties()
		{
			var dictionary = new Dictionary<string, object>();
			dictionary.Add(ProcessMapping.HiddenString(1160), this.Node.Name);
			// Local is written only when true; SetProperties treats the key being present as true.
			if (this.Local)
			{
				dictionary.Add(ProcessMapping.HiddenString(1164), this.Local);
			}
			if (!string.IsNullOrEmpty(this.Title))
			{
				dictionary.Add(ProcessMapping.HiddenString(1136), this.Title);
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProperties(Dictionary<string, object> properties, PostModel model, int version)
		{
			#region Context

			this.Node = model.Model.Nodes.Find(n => n.Name == (string) properties[ProcessMapping.HiddenString(1160)]);
			this.Local = properties.ContainsKey(ProcessMapping.HiddenString(1164));
			this.Title = properties.TryGetValue(ProcessMapping.HiddenString(1136), out var value) ? ((string)value) : "";
			#endregion
		}

		#region PropertyMembers

		public Node Node { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public bool Local { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion
		#region Mapping
		internal static bool WriteFilter()
		{
			return true;
		}

		internal static bool LogoutFilter()
		{
			return false;
		}

		#endregion
    }

    /// <summary>
    /// Refers to a model element, with an optional extremity number and title.
    /// </summary>
    public class PostElement {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetProperties()
		{
			#region Context

			var dictionary = new Dictionary<string, object>();
			// The element key is Node1's name, a separator string, then Node2's name. The order
			// counts: an element stored as A-then-B is only matched by an element whose Node1 is
			// A.
			dictionary.Add(ProcessMapping.HiddenString(1168), ((this.Element.Node1.Name + ProcessMapping.HiddenString(48)) + this.Element.Node2.Name));
			// Extremity 0 is the default; it is left out here and restored as 0 when the key is
			// missing.
			if (this.Extremity != 0)
			{
				dictionary.Add(ProcessMapping.HiddenString(1172), this.Extremity);
			}
			if (!string.IsNullOrEmpty(this.Title))
			{
				dictionary.Add(ProcessMapping.HiddenString(1136), this.Title);
			}
			return dictionary;
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetProperties(Dictionary<string, object> properties, PostModel model, int version)
		{
			#region Context

			// Rebuilds the same joined key for each element in turn and keeps the first exact
			// match with the stored string.
			this.Element = model.Model.Elements.Find(e => ((e.Node1.Name + ProcessMapping.HiddenString(48)) + e.Node2.Name) == ((string)properties[ProcessMapping.HiddenString(1168)]));
			this.Extremity = properties.TryGetValue(ProcessMapping.HiddenString(1172), out var value) ? ((int) value) : 0;
			this.Title = properties.TryGetValue(ProcessMapping.HiddenString(1136), out value) ? ((string)value) : "";
			#endregion
		}

		#region PropertyMembers

		public Element Element { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public int Extremity { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion
		#region Mapping
		/// <summary>
		/// Like the other Mapping helpers in this file, this pair returns fixed values, one true
		/// and one false, and uses no instance state.
		/// </summary>
		internal static bool ReflectFilter()
		{
			return true;
		}

		internal static bool ManageFilter()
		{
			return false;
		}

		#endregion
    }
}
