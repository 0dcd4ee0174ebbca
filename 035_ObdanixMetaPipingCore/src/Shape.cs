using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;

using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// A closed outline is stored as a list of points in the local XY plane. Z is the same for every
  /// point that the factory methods here create.
  /// </summary>
  public class Shape : List<Point3D> {
    #region Member declarations
    private static List<double> m_Sin16;
    private static List<double> m_Cos16;
    private static List<double> m_Sin24;
    private static List<double> m_Cos24;
    private static List<double> m_Sin32;
    private static List<double> m_Cos32;
    private string m_Name;
    private double m_Thickness;
    #endregion Member declarations

    #region Public properties
    public String Name {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.m_Name; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { this.m_Name = value; }
    }

    public double Thickness {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.m_Thickness; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { this.m_Thickness = value; }
    }
    #endregion Public properties

    #region Public methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    static Shape() {
      // These three segment counts are cached once. CreateLocalCircleShape recomputes the tables
      // for any other count on every call.
      ComputeSinCos(16, out m_Sin16, out m_Cos16);
      ComputeSinCos(24, out m_Sin24, out m_Cos24);
      ComputeSinCos(32, out m_Sin32, out m_Cos32);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ComputeSinCos(int aNbSegments, out List<double> aSin, out List<double> aCos) {
      double step = default;
      int i = default;
      aSin = new List<double>();
      aCos = new List<double>();
      for (i = 0; i < aNbSegments; i++) {
        step = 2 * Math.PI / aNbSegments;
        aSin.Add(Math.Sin(i * step));
        aCos.Add(Math.Cos(i * step));
      }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Shape CreateLocalCircleShape(double aRay, double aDefaultZValue, int aNbSegments = 16) {
      List<double> sines = default;
      List<double> cosines = default;
      Shape shape = default;
      double current_x = default;
      double current_y = default;
      int i = default;
      if (aNbSegments == 16) {
        sines=m_Sin16;
        cosines=m_Cos16;
      } else if (aNbSegments == 24) {
        sines=m_Sin24;
        cosines=m_Cos24;
      } else if (aNbSegments == 32) {
        sines=m_Sin32;
        cosines=m_Cos32;
      } else {
        ComputeSinCos(aNbSegments, out sines, out cosines);
      }
      shape=new Shape();
      for (i = 0; i < aNbSegments; i++) {
        current_x=aRay * cosines[i];
        current_y=aRay * sines[i];
        shape.Add(new Point3D(current_x, current_y, aDefaultZValue));
      }
      return shape;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Shape RotateShape(Shape aSource, double aAngleInDegre) {
      Shape rotatedShape = new Shape();
      double X = 0;
      double Y = 0;
      double Z = 0;
      foreach (Point3D current in aSource) {
        Helper.Geometry.RotateZ(current.X, current.Y, current.Z, aAngleInDegre, out X, out Y, out Z);
        rotatedShape.Add(new Point3D(X, Y, Z));
      }
      return rotatedShape;
    }

    ///<summary>
    /// Crée la section locale d'une poutre.
    ///</summary>
    /// <param name="aSection">Section à créer.</param>
    /// <param name="aDefaultZValue">Valeur par défaut pour Z.</param>
    /// <param name="aNbCircleSegments">Nombre de segments pour le cercle.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Shape CreateLocalBeamSection(BeamSection aSection, double aDefaultZValue, int aNbCircleSegments = 16) {
      double lRadiusDecrease = 0.001f;
      double lHalfH = aSection.H / 2;
      double lHalfB = aSection.B / 2;
      double lTf = aSection.Tf;
      double lTw = aSection.Tw;
      double lAngle = 0;
      Shape lSection = new Shape();
      Shape lSectionToAdd = default;
      Shape lSectionToAdd1 = default;
      BeamSectionType lType = aSection.Type;
      if (lType == BeamSectionType.NonStandard) {
        lSection=CreateLocalCircleShape(lRadiusDecrease, aDefaultZValue, aNbCircleSegments);
      } else if (lType == BeamSectionType.Plate) {
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB, aDefaultZValue));
      } else if (lType == BeamSectionType.Channel) {
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lHalfB, aDefaultZValue));
        // The web lies along the -B side with thickness Tw. Each flange is Tf thick along X.
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB + lTw, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, -lHalfB + lTw, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB, aDefaultZValue));
      } else if (lType == BeamSectionType.I) {
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lHalfB, aDefaultZValue));
        // The web is centered on Y = 0 with a half-width of Tw / 2.
        lSection.Add(new Point3D(-lHalfH + lTf, lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, -lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB, aDefaultZValue));
      } else if (lType == BeamSectionType.Round) {
        // The outer ring and the reversed inner ring are each closed by repeating their first
        // point. Each ring runs in the opposite direction to the other, which marks the inner ring
        // as the hole. With 16 segments this gives 16 + 1 + 16 + 1 = 34 points.
        lSectionToAdd=CreateLocalCircleShape(lHalfH, aDefaultZValue, aNbCircleSegments);
        lSectionToAdd1=CreateLocalCircleShape(lHalfH - lTf, aDefaultZValue, aNbCircleSegments);
        lSectionToAdd1.Reverse();
        foreach (Point3D current in lSectionToAdd) {
          lSection.Add(current);
        }
        // lSectionToAdd1 was reversed in place above, so its [0] below is the first point of the
        // reversed inner ring.
        lSection.Add(lSectionToAdd[0]);
        foreach (Point3D current in lSectionToAdd1) {
          lSection.Add(current);
        }
        lSection.Add(lSectionToAdd1[0]);
      } else if (lType == BeamSectionType.Tee) {
        // The stem is built along +X and then turned 180°, so it points toward -X.
        lAngle=180;
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lTw / 2, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB, aDefaultZValue));
      } else if (lType == BeamSectionType.Rect) {
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB, aDefaultZValue));
        // This repeats the first corner to close the outer loop before the inner loop starts. The
        // inner loop runs in the opposite direction and is closed the same way.
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB + lTf, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, -lHalfB + lTf, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH - lTf, lHalfB - lTf, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lHalfB - lTf, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB + lTf, aDefaultZValue));
      } else if ((lType == BeamSectionType.EqualAngle || lType == BeamSectionType.UnequalAngle)) {
        if (aSection.Type == BeamSectionType.EqualAngle) {
          // An equal angle uses H for both legs, so B is ignored.
          lHalfB=lHalfH;
        }
        // Both legs are Tf thick. After the 45° turn, the corner sits at the bottom-left with the
        // legs spread symmetrically.
        lAngle=45;
        lSection.Add(new Point3D(-lHalfH, -lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, lHalfB, aDefaultZValue));
        lSection.Add(new Point3D(-lHalfH + lTf, -lHalfB + lTf, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB + lTf, aDefaultZValue));
        lSection.Add(new Point3D(lHalfH, -lHalfB, aDefaultZValue));
      }
      // Only Tee and the angle profiles are rotated. All other types keep their build orientation.
      if (lAngle != 0) {
        return RotateShape(lSection, lAngle);
      } else {
        return lSection;
      }
    }

    ///<summary>
    /// Calcule les bornes de la forme.
    ///</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Rect CalculateBounds() {
      // This value is a sentinel. If no point lowered it, the shape is taken as empty and a zero
      // Rect comes back. A shape whose X coordinates are all at or beyond this value is treated
      // the same way.
      double fMinX = 9.9999999E+07;
      double fMaxX = -9.9999999E+07;
      double fMinY = 9.9999999E+07;
      double fMaxY = -9.9999999E+07;
      foreach (Point3D current in this) {
        fMinX=Math.Min(fMinX, current.X);
        fMaxX=Math.Max(fMaxX, current.X);
        fMinY=Math.Min(fMinY, current.Y);
        fMaxY=Math.Max(fMaxY, current.Y);
      }
      if (fMinX == 9.9999999E+07) {
        return new Rect(0, 0, 0, 0);
      } else {
        return new Rect(fMinX, fMaxX, fMinY, fMaxY);
      }
    }

    ///<summary>
    /// Donne la normale de la forme (estimée avec les trois premiers points).
    ///</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Vector3D CalculateNormal() {
      // The normal uses only the first three points, so it depends on their order and on the
      // winding. A reversed winding flips the result. Fewer than three points, or three points in
      // a line within 0.001, give the null vector.
      if (Count <= 2 || Geometry.PointsColinear(this[0], this[1], this[2], 0.001)) {
        return Geometry.nulvector;
      } else {
        return Geometry.GetNormal(this[0], this[1], this[2]);
      }
    }

    ///<summary>
    /// Translation des points de la forme par les vecteurs directeurs.
    ///</summary>
    /// <param name="aDX">Vecteur x.</param>
    /// <param name="aDY">Vecteur y.</param>
    /// <param name="aDZ">Vecteur z.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Translate(double aDX, double aDY, double aDZ) {
      int i = default;
      Point3D current = default;
      for (i = 0; i < Count; i++) {
        // Point3D is a struct, so the changed copy must be written back into the list.
        current=this[i];
        current.X += aDX;
        current.Y += aDY;
        current.Z += aDZ;
        this[i]=current;
      }
    }

    ///<summary>
    /// Translation des points de la forme par la normale de la forme.
    ///</summary>
    /// <param name="aValue">Pour la translation.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NormalTranslate(double aValue) {
      // The normal is computed once before the loop, so the offset is the same for every point.
      // With no usable normal the shape is left unchanged.
      Vector3D normal = CalculateNormal();
      int i = default;
      Point3D current = default;
      if (normal == Obdanix.Helper.Geometry.nulvector)
        return;
      for (i = 0; i < Count; i++) {
        current=this[i];
        current.X += normal.X * aValue;
        current.Y += normal.Y * aValue;
        current.Z += normal.Z * aValue;
        this[i]=current;
      }
    }

    ///<summary>
    /// Réflexion selon X.
    ///</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MirrorX() {
      int i = default;
      Point3D current = default;
      // Negating Y reflects the shape across the X axis and reverses its winding, which also flips
      // CalculateNormal.
      for (i = 0; i < Count; i++) {
        current=this[i];
        current.Y= -current.Y;
        this[i]=current;
      }
    }

    ///<summary>
    /// Réflexion selon Y.
    ///</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MirrorY() {
      int i = default;
      Point3D current = default;
      i=0;
      // Negating X reflects the shape across the Y axis and also reverses its winding.
      while (i < Count) {
        current=this[i];
        current.X= -current.X;
        this[i]=current;
        i++;
      }
    }

    ///<summary>
    /// Crée un rectangle local.
    ///</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Shape CreateLocalRectangle(double aX1, double aY1, double aX2, double aY2, double aDefaultZValue, bool aX1ToX2First=true) {
      Shape shape = default;
      shape=new Shape();
      if (aX1ToX2First) {
        shape.Add(new Point3D(aX1, aY1, aDefaultZValue));
        shape.Add(new Point3D(aX2, aY1, aDefaultZValue));
        shape.Add(new Point3D(aX2, aY2, aDefaultZValue));
        shape.Add(new Point3D(aX1, aY2, aDefaultZValue));
      } else {
        shape.Add(new Point3D(aX1, aY1, aDefaultZValue));
        shape.Add(new Point3D(aX1, aY2, aDefaultZValue));
        shape.Add(new Point3D(aX2, aY2, aDefaultZValue));
        shape.Add(new Point3D(aX2, aY1, aDefaultZValue));
      }
      return shape;
    }
    #endregion Public methods
  }
}
