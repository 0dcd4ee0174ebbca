/*
 * Models a valve that can be split into up to three sub-elements by two optional intermediate
 * nodes, PB and PC; PC counts only when PB is set. NbSubElements, IntermediaryNodes and MassNode
 * all follow that chain, and the mass sits on the last node present: PC, else PB, else Node2.
 * Offset places each node relative to Node1 along DL, with PC pushed sideways by BL. PB and PC are
 * saved as node indices and resolved through aModel.Nodes on loading, so the model's nodes must be
 * loaded before SetProperties runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core {
	public class Valve : Piping, ICompoundElement, IDuplicatable {
		// Members
		private ValveType m_Type;
		private Node m_PB;
		private Node m_PC;
		private Vector3D m_BL;
		private bool m_IsStemEmpty;

		// Operations
		public override MassModel MassModel {
			get { return MassModel.AtEnd; }
		}

		public ValveType Type {
			get { return m_Type; }
			set { m_Type = value; }
		}

		public Node PB {
			get { return m_PB; }
			set { m_PB = value; }
		}

		public Node PC {
			get { return m_PC; }
			set { m_PC = value; }
		}

		public Vector3D BL {
			get { return m_BL; }
			set { m_BL = value; }
		}

		public bool IsStemEmpty {
			get { return m_IsStemEmpty; }
			set { m_IsStemEmpty = value; }
		}

		public override string Description{
			get { return "VALVE"; }
		}

		public override string Properties{
			get { return string.Format("{0} ({1}, {2}, {3})", Node1.Name, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z) +
						 "\r" + string.Format("{0} ({1}, {2}, {3})", Node2.Name, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) +
						 "\r" + string.Format("Length = {0}", DL.Length) +
						 "\r" + string.Format("Diameter = {0}", Diameter); }
		}

		public Valve() {
			Resolver.SingletonInterpreter.Initialize();
		}

		public Valve(int line, Node node1, Node node2, ValveType type, Vector3D dl, Material material, Vector3D x, PipeSection section, double mass, double thicknessFactor)
			: base(line, node1, node2, dl, material, x, section) {
			Type = type;
			this.mass = mass;
			ThicknessFactor = thicknessFactor;
		}

		public object ShallowClone() {	
			return MemberwiseClone();
		}

		public void ShallowCopy(object other) {
			base.ShallowCopy(other);
			Valve o = (Valve)other;
			Type = o.Type;
			PB = o.PB;
			PC = o.PC;
			BL = o.BL;
			IsStemEmpty = o.IsStemEmpty;
		}

		/// <summary>
		/// Example: with PB set and PC null the count is 2. With PC set but PB null it stays 1,
		/// because PC is only checked inside the PB branch.
		/// </summary>
		public int NbSubElements {
			get { int nb = 1;
				  if (PB != null) {
					  nb = 2;
					  if(PC != null)
						  nb = 3;
				  }
				  return nb; }
		}

		public List<Node> IntermediaryNodes {
			get { List<Node> nodes = new List<Node>(); if(PB != null) {
					nodes.Add(PB); if(PC != null)
					nodes.Add(PC); }
				  return nodes; }
		}
		public Node MassNode {
			get { return PB != null ?
						(PC != null ?
						 PC :
						 PB) :
						(Node2); }
		}

		/// <summary>
		/// Example: with DL = (2,0,0) and BL = (0,1,0), Node2 gives (2,0,0), PB gives (1,0,0) and
		/// PC gives (1,1,0). Any other node, Node1 included, gives the zero vector. Node2 is tested
		/// first, so it wins if the same node is also PB.
		/// </summary>
		public Vector3D Offset(Node node) {
			if (node == Node2) {
				return DL;
			}
			if (node == PB) {
				return DL / 2;
			}
			if (node == PC) {
				return DL / 2 + BL;
			}
			return new Vector3D(0, 0, 0);
		}

		public override Dictionary<string, object> GetProperties(Model aModel) {
			Dictionary<string, object> properties = base.GetProperties(aModel);
			properties.Add(AnnotationInterpreter.HiddenString(1192), Type);
			if (PB != null) {
				properties.Add(AnnotationInterpreter.HiddenString(1196), PB.Index);
			}
			// BL and the stem flag are written only when PC exists. The flag key is added only
			// when true, so on reading its mere presence marks an empty stem.
			if(PC != null) {
				properties.Add(AnnotationInterpreter.HiddenString(1200), PC.Index);
				properties.Add(AnnotationInterpreter.HiddenString(1204), BL);
				if(IsStemEmpty)
				properties.Add(AnnotationInterpreter.HiddenString(1208), IsStemEmpty);
			}

			return properties;
		}

		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion) {
			base.SetProperties(aProperties, aModel, aVersion);
			// The type is read with the indexer, so a dictionary missing that key throws
			// KeyNotFoundException, unlike the optional keys below.
			Type = (ValveType) aProperties[AnnotationInterpreter.HiddenString(1192)];
			object intermediaryIndex;
			PB = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1196), out intermediaryIndex) ? aModel.Nodes[(int) intermediaryIndex] : null;
			PC = aProperties.TryGetValue(AnnotationInterpreter.HiddenString(1200), out intermediaryIndex) ? aModel.Nodes[(int) intermediaryIndex] : null;
			if (PC != null) {
				// BL is read back by parsing a string, so the stored value must be a string in a
				// format Vector3D.Parse accepts.
				BL = Vector3D.Parse((string)aProperties[AnnotationInterpreter.HiddenString(1204)]);
				IsStemEmpty = aProperties.ContainsKey(AnnotationInterpreter.HiddenString(1208));
			}
		}
	}
}
