/*
 * Keeps a box as two corner points, Min_ and Max_, which are written and read only through paired
 * get and set methods.
 */
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;
using System.Xml.Serialization;

#pragma warning disable 1591		// Compiler warning (part of the documentation is missing)

namespace devDept.Eyeshot.Entities
{
	internal sealed class Box3D 
	{
		Point3D Min_;
		Point3D Max_;


		/// <summary>
		/// The corners are stored exactly as passed, and nothing checks that a lies below b on any
		/// axis.
		/// </summary>
		public Box3D (Point3D a, Point3D b)
		{
			setMin(a);
			setMax(b);
		}

		public Point3D getMin()
		{
			return Min_;
		}

		public void setMin(Point3D a)
		{
			Min_ = a;
		}

		public Point3D getMax()
		{
			return Max_;
		}

		public void setMax(Point3D a)
		{
			Max_ = a;
		}
	}
}
