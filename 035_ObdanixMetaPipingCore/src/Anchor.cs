/*
 * Models a fully fixed support point as a Restraint carrying six stiffnesses, three translational
 * and three rotational. GetProperties and SetProperties form a dictionary round trip. When
 * writing, values equal to the model's anchor defaults are left out. When reading, any missing key
 * falls back to the same default, so the stored form stays small while the restored values match.
 * ShallowCopy copies the base restraint state first, then the six stiffnesses.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
	public class Anchor : Restraint, IDuplicatable
	{
		#region Properties

		public double Kx { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public double Ky { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public double Kz { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public double Krx { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public double Kry { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public double Krz { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		#endregion

		#region Overrides

		public override string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return "TYPE 17 Anchor"; } }
		public override string Properties { [MethodImpl(MethodImplOptions.NoInlining)] get
											  {
												  // Alignment and precision place each coordinate in a
												  // fixed column with four decimals; X = 3.5 becomes "
												  // 3.5000" in 12 characters, and Y uses a
												  // 10-character width.
												  return string.Format("  {0}   {1,12:f4} {2,10:f4} {3,12:f4}"
																	   , this.Node.Name
																	   , this.Node.Coor.X
																	   , this.Node.Coor.Y
																	   , this.Node.Coor.Z
																	  );
											  }
									}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Anchor()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Anchor(int line, Node node, CoordinateSystem lcs, string level)
			: base(line, node, lcs, level)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, object> GetProperties(Model aModel)
        {
			Dictionary<string, object> aPropertyCache = base.GetProperties(aModel);
			// Translational terms are compared with ANCH_TSTIFF and rotational ones, from Krx on,
			// with ANCH_RSTIFF. These defaults must match the ones SetProperties falls back to, or
			// a write followed by a read would change the values.
			if (Kx != Model.ANCH_TSTIFF)
			{
				aPropertyCache.Add("Kx", Kx);
			}
			if (Ky != Model.ANCH_TSTIFF)
			{
				aPropertyCache.Add("Ky", Ky);
			}
			if (Kz != Model.ANCH_TSTIFF)
			{
				aPropertyCache.Add("Kz", Kz);
			}
			if (Krx != Model.ANCH_RSTIFF)
			{
				aPropertyCache.Add("Krx", Krx);
			}
			if (Kry != Model.ANCH_RSTIFF)
			{
				aPropertyCache.Add("Kry", Kry);
			}
			if (Krz != Model.ANCH_RSTIFF)
			{
				aPropertyCache.Add("Krz", Krz);
			}
			return aPropertyCache;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
			base.SetProperties(aProperties, aModel, aVersion);
			object aValue;
			// Unboxing with (double) needs the stored object to be a boxed double; a boxed int or
			// float under these keys throws InvalidCastException.
			Kx = aProperties.TryGetValue("Kx", out aValue) ? (double)aValue : Model.ANCH_TSTIFF;
			Ky = aProperties.TryGetValue("Ky", out aValue) ? (double)aValue : Model.ANCH_TSTIFF;
			Kz = aProperties.TryGetValue("Kz", out aValue) ? (double)aValue : Model.ANCH_TSTIFF;
			Krx = aProperties.TryGetValue("Krx", out aValue) ? (double)aValue : Model.ANCH_RSTIFF;
			Kry = aProperties.TryGetValue("Kry", out aValue) ? (double)aValue : Model.ANCH_RSTIFF;
			Krz = aProperties.TryGetValue("Krz", out aValue) ? (double)aValue : Model.ANCH_RSTIFF;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShallowCopy(object other)
		{
			base.ShallowCopy(other);
			// The cast throws InvalidCastException when other is not an Anchor or a subclass of
			// it, and by then base.ShallowCopy has already run.
			Anchor source = (Anchor)other;
			Kx = source.Kx;
			Ky = source.Ky;
			Kz = source.Kz;
			Krx = source.Krx;
			Kry = source.Kry;
			Krz = source.Krz;
		}
	}
}
