using System;
using System.Runtime.Serialization;
using devDept.Geometry;
using devDept.Geometry.Entities;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Definition of a spherical surface.
	/// </summary>
	[Serializable()]
	public class SphericalSurface : RevolvedSurface
	{
		#region Constructors
		/// <summary>
		/// Instances a new SphericalSurface.
		/// </summary>
		/// <param name="primitive"></param>
		public SphericalSurface(GSphericalSurface primitive)
			: base((GRevolvedSurface)primitive)
		{ }

		/// <see cref="Clone"/>
		protected SphericalSurface(SphericalSurface another)
			: base(another)
		{ }

		/// <summary>
		/// Only sets the entity nature; the primitive stays unassigned until the caller sets it, as
		/// the surrogate constructor does.
		/// </summary>
		internal SphericalSurface(entityNatureType a)
			: base(a)
		{ }

		/// <summary>
		/// Deserialization Constructor. Used internally for files serialization.
		/// </summary>
		/// <param name="surrogate">Surrogated object</param>
		protected internal SphericalSurface(SphericalSurfaceSurrogate surrogate)
			: this(entityNatureType.NurbsSurface)
		{
			// Surrogates older than version 10 hold the raw sphere data, so the geometric sphere
			// is rebuilt from its parts; from version 10 on, the stored primitive is used as is.
			// The control points are cast to a two-dimensional Point4D array to match the
			// constructor.
			primitive = surrogate.Version < 10 ? new GSphericalSurface(surrogate.p, surrogate.U, surrogate.DegreeV, surrogate.KnotVectorV, surrogate.ControlPoints.ToArray() as Point4D[,]
				, surrogate.Generatrix.primitive as IGCurve, surrogate.Radius, surrogate.SeamPlane) : surrogate.Primitive;
		}

		/// <summary>
		/// Used in case of custom deserialization.
		/// </summary>
		public SphericalSurface(SerializationInfo info, StreamingContext ctxt)
			: base(info, ctxt)
		{ }
		#endregion

		#region Properties
		/// <summary>
		/// Gets the underlying GSphericalSurface.
		/// </summary>
		public new GSphericalSurface Primitive { get { return (GSphericalSurface)primitive; } }
		#endregion

		#region Methods

		/// <see cref="Entity.Clone"/>
		override public object Clone()
		{
			// Goes through the copy constructor so the result keeps the SphericalSurface type
			// instead of a plain RevolvedSurface.
			return new SphericalSurface(this);
		}

		/// <summary>
		/// Gets the radius of the sphere.
		/// </summary>
		public double Radius { get { return Primitive.Radius; } }
		#endregion

		/// <summary>
		/// Converts an entity into its corresponding surrogate. Used internally during serialization.
		/// </summary>
		/// <returns></returns>
		public override EntitySurrogate ConvertToSurrogate()
		{
			// Returns a sphere-specific surrogate so loading can come back through the surrogate
			// constructor.
			return new SphericalSurfaceSurrogate(this);
		}
	}
}
