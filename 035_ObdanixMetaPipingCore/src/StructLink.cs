/*
 * Extends Anchor with three Vector3D axes, X, Y and Z. It keeps Anchor's description, property
 * text and dictionary methods unchanged, so only ShallowCopy handles the axes.
 */
using System.Windows.Media.Media3D;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
	public class StructLink : Anchor, IDuplicatable
	{
		#region Properties
		
		public Vector3D X { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public Vector3D Y { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public Vector3D Z { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShallowCopy(object other)
		{
			base.ShallowCopy(other);
			StructLink source = (StructLink)other;
			// Vector3D is a struct, so each assignment copies the three components rather than
			// sharing a reference.
			X = source.X;
			Y = source.Y;
			Z = source.Z;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StructLink()
        {
        }
	}
}
