/*
 * Represents a restraint acting in several directions at one node, with three translational and
 * three rotational stiffnesses. Its persistence follows the same omit-default pattern as Anchor
 * but uses different model defaults: RSTN_STIFF for Kx, Ky and Kz, and ROTR_STIFF for the
 * rotations. GetProperties writes only stiffnesses that differ from these defaults, and
 * SetProperties fills every absent key with them. ShallowCopy copies the base state, then the six
 * values.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class MultiRestraint : Restraint, IDuplicatable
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

		public override string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return "TYPE 15 Multi-directional Restraint"; } }
		public override string Properties { [MethodImpl(MethodImplOptions.NoInlining)] get
											  {
												  // Produces the same fixed-width line as Anchor: the
												  // node name, then X, Y and Z with four decimals in
												  // columns of 12, 10 and 12 characters.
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
		public MultiRestraint()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MultiRestraint(int line, Node node, CoordinateSystem lcs, string level)
			: base(line, node, lcs, level)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> aPropertyCache = base.GetProperties(aModel);
            // Comparison uses exact floating-point equality, so a stiffness that differs from
            // RSTN_STIFF only by a tiny rounding error is still written. A value exactly equal to
            // the default is omitted and later restored from the default.
            if (Kx != Model.RSTN_STIFF)
            {
                aPropertyCache.Add("Kx", Kx);
            }
            if (Ky != Model.RSTN_STIFF)
            {
                aPropertyCache.Add("Ky", Ky);
            }
            if (Kz != Model.RSTN_STIFF)
            {
                aPropertyCache.Add("Kz", Kz);
            }
            if (Krx != Model.ROTR_STIFF)
            {
                aPropertyCache.Add("Krx", Krx);
            }
            if (Kry != Model.ROTR_STIFF)
            {
                aPropertyCache.Add("Kry", Kry);
            }
            if (Krz != Model.ROTR_STIFF)
            {
                aPropertyCache.Add("Krz", Krz);
            }
            return aPropertyCache;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // Base properties are read first, then each stiffness. For example, a dictionary
            // holding only base entries yields Kx = Ky = Kz = RSTN_STIFF and Krx = Kry = Krz =
            // ROTR_STIFF.
            base.SetProperties(aProperties, aModel, aVersion);
            object aValue;
            Kx = aProperties.TryGetValue("Kx", out aValue) ? (double)aValue : Model.RSTN_STIFF;
            Ky = aProperties.TryGetValue("Ky", out aValue) ? (double)aValue : Model.RSTN_STIFF;
            Kz = aProperties.TryGetValue("Kz", out aValue) ? (double)aValue : Model.RSTN_STIFF;
            Krx = aProperties.TryGetValue("Krx", out aValue) ? (double)aValue : Model.ROTR_STIFF;
            Kry = aProperties.TryGetValue("Kry", out aValue) ? (double)aValue : Model.ROTR_STIFF;
            Krz = aProperties.TryGetValue("Krz", out aValue) ? (double)aValue : Model.ROTR_STIFF;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShallowCopy(object other)
		{
			base.ShallowCopy(other);
			// Other must be a MultiRestraint; passing an Anchor fails the cast even though both
			// classes have the same six property names.
			MultiRestraint source = (MultiRestraint)other;
			Kx = source.Kx;
			Ky = source.Ky;
			Kz = source.Kz;
			Krx = source.Krx;
			Kry = source.Kry;
			Krz = source.Krz;
		}
	}
}
