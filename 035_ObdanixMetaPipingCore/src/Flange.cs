/*
 * Models a flange piping element that adds a flange diameter and thickness to what Piping holds.
 * It carries these two values through shallow copying and through the property dictionary used to
 * save and load elements. GetProperties writes each value only when it is nonzero. SetProperties
 * reads a missing key back as zero, so a zero value still survives a round trip.
 */
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core {
	public class Flange : Piping, IDuplicatable {
		// Members
		private double m_FDiameter;
		private double m_FThickness;

		// Operations
		public double FDiameter {
			get { return m_FDiameter; }
			set { m_FDiameter = value; }
		}

		public double FThickness {
			get { return m_FThickness; }
			set { m_FThickness = value; }
		}

		public override string Description{
			get { return "FLANGE"; }
		}

		public override string Properties {
			get { return string.Format("{0} ({1}, {2}, {3})", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) +
						 "\r" + string.Format("{0} ({1}, {2}, {3})", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) +
						 "\r" + string.Format("Length = {0}", DL.Length); }
		}

		public Flange() {
			Resolver.SingletonInterpreter.Initialize();
		}

		public object ShallowClone() {	
			return MemberwiseClone();
		}

		/// <summary>
		/// Copies the base fields first, then the two flange values. The argument must be a Flange,
		/// or the cast throws InvalidCastException.
		/// </summary>
		public void ShallowCopy(object other) {
			base.ShallowCopy(other);
			Flange o = (Flange) other;
			FDiameter = o.FDiameter;
			FThickness = o.FThickness;
		}

		public override Dictionary<string, object> GetProperties(Model aModel) {
			Dictionary<string, object> properties = base.GetProperties(aModel);
			if(FDiameter != 0)
				properties.Add(AnnotationInterpreter.HiddenString(1216), FDiameter);
			if(FThickness != 0)
				properties.Add(AnnotationInterpreter.HiddenString(1220), FThickness);
			return properties;
		}

		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion) {
			base.SetProperties(aProperties, aModel, aVersion);
			object data;
			// A key that is present must hold a boxed double, because the unboxing cast throws for
			// any other type, including a boxed int.
			FDiameter = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1216), out data) ? (double) data : 0;
			FThickness = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1220), out data) ? (double) data : 0;
		}
	}
}
