/*
 * Models a socket piping element with its mass lumped at its end. It adds no fields, so saving and
 * loading pass straight through to Piping. Properties gives three lines separated by carriage
 * returns: each end node's name and coordinates, then the length of DL.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core {
	public class Socket : Piping, IDuplicatable {
		public override MassModel MassModel {
			get { return MassModel.AtEnd; }
		}

		public override string Description {
			get { return "SOCKET"; }
		}

		public override string Properties {
			get { return string.Format("{0} ({1}, {2}, {3})", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) +
						 "\r" + string.Format("{0} ({1}, {2}, {3})", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) +
						 "\r" + string.Format("Length = {0}", DL.Length); }
		}

		public Socket() {
			Resolver.SingletonInterpreter.Initialize();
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
