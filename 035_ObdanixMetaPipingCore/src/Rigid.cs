/*
 * Models a rigid element whose mass is lumped at its end. It is built either empty or from line,
 * nodes, length vector, material, orientation, diameter and an explicit mass, which the second
 * constructor stores in Mass. It has no fields of its own, so its property dictionary is exactly
 * the one Element writes and reads. Its text summary lists both end nodes with their coordinates,
 * then the length of DL.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core {
	public class Rigid : Element, IDuplicatable {
		public override MassModel MassModel {
			get { return MassModel.AtEnd; }
		}

		public override string Description {
			get { return "RIGID"; }
		}

		public override string Properties {
			get { return string.Format("{0} ({1}, {2}, {3})", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) +
						 "\r" + string.Format("{0} ({1}, {2}, {3})", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) +
						 "\r" + string.Format("Length = {0}", DL.Length); }
		}

		public Rigid() {
			Resolver.SingletonInterpreter.Initialize();
		}

		public Rigid(int line, Node node1, Node node2, System.Windows.Media.Media3D.Vector3D dl, Material material, System.Windows.Media.Media3D.Vector3D x, double diameter, double mass)
			: base(line, node1, node2, dl, material, x, diameter) {
			Resolver.SingletonInterpreter.Initialize();
			Mass = mass;
		}

		public object ShallowClone() {	
			return MemberwiseClone();
		}

		public override Dictionary<string, object> GetProperties(Model aModel) {
			return base.GetProperties(aModel);
		}

		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion) {
			base.SetProperties(aProperties, aModel, aVersion);
		}
	}
}
