/*
 * Models a bellows as a piping element between two nodes and builds its 6x6 symmetric local
 * stiffness matrix. Each term uses the user stiffness chosen by the bellows type, or a large
 * fallback derived from the section and floored by the static minimums. Every term is then scaled
 * by a material ratio for temperature and duration. GetProperties and SetProperties use the same
 * keys, so a bellows round-trips, and ShallowCopy copies the same fields.
 */
namespace Obdanix.MetaPiping.Core
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Media.Media3D;

	using System.Runtime.CompilerServices;

	public class Bellow : Piping, IDuplicatable
	{
		public override MassModel MassModel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return MassModel.HalfAtBoth;
			}
		}

		public BellowType Type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double SA { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double SL { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double SB { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double ST { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public double A { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Floors for the fallback stiffnesses; static, so changing one affects every bellows. Set
		/// by the static constructor.
		/// </summary>
		public static double MinRigTrStiffness;

		public static double MinRigRoStiffness;

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return	"恰巴牂蓴";
			}
		}

		public override string Properties
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.Format("恰巴牂蓴:	{0} ({1}, {2}, {3})", this.Node1.Name, this.Node1.Coor.X, this.Node1.Coor.Y, this.Node1.Coor.Z) + System.Environment.NewLine + string.Format("恰巴牂蓴:	{0} ({1}, {2}, {3})", this.Node2.Name, this.Node2.Coor.X, this.Node2.Coor.Y,this.Node2.Coor.Z) + System.Environment.NewLine + string.Format("恰巴牂蓴:	{0}", this.DL.Length) + System.Environment.NewLine + string.Format("恰巴牂蓴:	{0}", this.Diameter);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override SquareMatrix GetLocalStiffnessMatrix(OperatingCondition oper = null, double duration = 0, PipingCode code = null)
		{
			// E is taken at reference temperature and zero duration. eM stays 1 unless a condition
			// or duration is given, so a property at 90% of E gives eM = 0.9 and SL = 1000 becomes
			// 900.
			var E = Material.GetProperty("?", Material.RefTemperature, 0);
			var eM = 1.0;
			if (oper != null || duration != 0)
				eM = Material.GetProperty("?", oper != null ? oper.Temperature : Material.RefTemperature, duration) / E;

			var L = DL.Length;
			var result = new SquareMatrix(6, MatrixType.Symmetric, 0);
			// Lateral fallback 120·E·Ix/L³, never below MinRigTrStiffness.
			var kryz = Math.Max(MinRigTrStiffness, 120 * E * Section.Ix / Math.Pow(L, 3));

			// Index 0 takes SL for any type whose numeric value is at most 3; index 1 takes it
			// only for Axial or LateralAll.
			result[0, 0] = ((int)Type <= 3
				? SL 
				: kryz) * eM;
			result[1, 1] = (Type == BellowType.Axial || Type == BellowType.LateralAll
				? SL
				: kryz) * eM;

			var kx = Math.Max(MinRigTrStiffness, 10 * E * Section.A / L);
			result[2, 2] = (Type == BellowType.Axial
				? SA
				: kx) * eM;

			var krxy = Math.Max(MinRigRoStiffness, 10 * E * Section.Ix / L);
			result[3, 3] = (Type == BellowType.Axial || Type == BellowType.AngularAll
				? SB
				: krxy) * eM;
			result[4, 4] = (Type == BellowType.Axial || (int)Type >= 4
				? SB
				: krxy) * eM;
			// Torsion uses ST whenever it is nonzero, whatever the type.
			result[5, 5] = (ST != 0
			    ? ST
			    : krxy) * eM;
			// These couple lateral translation with rotation about the element midpoint. They read
			// already scaled terms, so eM is applied once: with L = 2 and result[1,1] = 100,
			// result[1,3] = 100 and result[3,3] grows by 100.
			result[0, 4] = -L * result[0, 0] / 2;
			result[1, 3] = L * result[1, 1] / 2;
			result[3, 3] += L * L * result[1, 1] / 4;
			result[4, 4] += L * L * result[0, 0] / 4;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Bellow()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object ShallowClone()
		{
			// Reference-type fields end up shared between the original and the clone.
			return this.MemberwiseClone();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShallowCopy(object other)
		{
			base.ShallowCopy(other);

			// Throws InvalidCastException if other is not a Bellow.
			var _other	= (Bellow)other;

			this.Type = _other.Type;
			this.SA = _other.SA;
			this.SL = _other.SL;
			this.SB = _other.SB;

			this.ST = _other.ST;

			this.A = _other.A;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, object> GetProperties(Model aModel)
		{
			// 0.1
			var properties = base.GetProperties(aModel);

			// 0.2
			properties.Add("?", this.Type);
			// Zero stiffnesses are left out; SetProperties reads an absent key back as 0, so the
			// values survive a round trip.
			if (this.SA != 0)
				properties.Add("StifAxial", this.SA);
			if (this.SL != 0)
				properties.Add("StifLateral", this.SL);
			if (this.SB != 0)
				properties.Add("StifAngular", this.SB);
			if (this.ST != 0)
				properties.Add("StifTorsion", this.ST);
			if (this.A != 0)
				properties.Add("?", this.A);

			return properties;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
		{
			// 0.1
			base.SetProperties(aProperties, aModel, aVersion);

			// 0.2
			this.Type = (BellowType)aProperties["?"];

			object obj;
			// The unbox needs a boxed double; any other boxed numeric type throws.
			this.SA = aProperties.TryGetValue("StifAxial", out obj) ? (double)obj : 0;
			this.SL = aProperties.TryGetValue("StifLateral", out obj) ? (double)obj : 0;
			this.SB = aProperties.TryGetValue("StifAngular", out obj) ? (double)obj : 0;
			this.ST = aProperties.TryGetValue("StifTorsion", out obj) ? (double)obj : 0;
			this.A = aProperties.TryGetValue("?", out obj) ? (double)obj : 0;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		static Bellow()
		{
			MinRigTrStiffness = 1.751E+10;
			MinRigRoStiffness = 1.13E+09;
		}
    }
}
