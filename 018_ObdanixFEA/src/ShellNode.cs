/*
 * Represents one mesh node with its position, displacement and rotation components and scalar
 * results, and turns them into a drawable point. The calls run in order: ComputeResult picks the
 * scalar for a plot mode, ComputeColor maps it onto the colour scale using a range supplied by the
 * caller, and GetPositionAndColor or GetPosition then reads the position, deformed for
 * displacement modes, along with that colour.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Obdanix.Helper;
using devDept.Geometry;

namespace Obdanix.FEA
{
  public class ShellNode
  {
    public int id;
    public System.Windows.Media.Media3D.Point3D coor;
    public Color color;
    public double Ux;
    public double Uy;
    public double Uz;
    public double Rx;
    public double Ry;
    public double Rz;
    public double Stress;
    public double Strain;
    public double Compression;
    /// <summary>
    /// Scalar chosen by ComputeResult for the current plot mode and read by ComputeColor.
    /// </summary>
    public double currentResult;

    public ShellNode(int aId, double aX, double aY, double aZ)
    {
      id = aId;
      coor = new System.Windows.Media.Media3D.Point3D(aX, aY, aZ);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ComputeColor(double aMinValue, double aMaxValue, PlotMode aPlotMode)
    {
      // Maps currentResult onto 0..1 within the given range, e.g. 30 in the range 10..50 gives
      // 0.5.
      double normalized = (this.currentResult - aMinValue) / (aMaxValue - aMinValue);
      double value = normalized;
      if (aPlotMode == PlotMode.IsoDisplacement
          || aPlotMode == PlotMode.IsoStress
          || aPlotMode == PlotMode.IsoStrain
          || aPlotMode == PlotMode.IsoCompression)
        value = this.GetIsoLevel(normalized);
      this.color = WPFUtils._GetMapColor(value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private double GetIsoLevel(double g)
    {
      // Quantizes into eight bands of width 0.125 and returns each band's lower edge: 0.3 gives
      // 0.25, 0.99 gives 0.875, 0.1 or any negative gives 0.0, and 1.0 or above gives 1.0.
      double step = 0.125;
      for (int interval = 0; interval < 8; ++interval)
      {
        if (g < (interval + 1) * step)
          return interval == 0 ? 0.0 : interval * step;
      }
      return 1.0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ComputeResult(PlotMode aPlotMode)
    {
      // Reset first, so modes without a case, such as Mesh or Group, leave the result at 0.
      this.currentResult = 0.0;
      switch (aPlotMode)
      {
        case PlotMode.Displacement:
        case PlotMode.IsoDisplacement:
          // Uses the length of the translation vector, e.g. (3, 4, 0) gives 5; the rotations are
          // not included.
          this.currentResult = new System.Windows.Media.Media3D.Vector3D(this.Ux, this.Uy, this.Uz).Length;
          break;
        case PlotMode.Stress:
        case PlotMode.IsoStress:
          this.currentResult = this.Stress;
          break;
        case PlotMode.Strain:
        case PlotMode.IsoStrain:
          this.currentResult = this.Strain;
          break;
        case PlotMode.Compression:
        case PlotMode.IsoCompression:
          this.currentResult = this.Compression;
          break;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PointRGB GetPositionAndColor(PlotMode aPlotMode, double aFactor, ShellGroup aGroup)
    {
      switch (aPlotMode)
      {
        case PlotMode.Displacement:
        case PlotMode.IsoDisplacement:
          // Draws the deformed shape by adding aFactor times the displacement, e.g. X 1.0 with Ux
          // 0.01 and factor 8 gives 1.08.
          return new PointRGB(this.coor.X + aFactor * this.Ux, this.coor.Y + aFactor * this.Uy, this.coor.Z + aFactor * this.Uz, this.color.R, this.color.G, this.color.B);
        case PlotMode.Mesh:
        case PlotMode.Stress:
        case PlotMode.Strain:
        case PlotMode.Compression:
        case PlotMode.IsoStress:
        case PlotMode.IsoStrain:
        case PlotMode.IsoCompression:
          return new PointRGB(this.coor.X, this.coor.Y, this.coor.Z, this.color.R, this.color.G, this.color.B);
        case PlotMode.Group:
          // With no group given, Group mode falls back to the node's own computed colour.
          if (aGroup == null)
            return new PointRGB(this.coor.X, this.coor.Y, this.coor.Z, this.color.R, this.color.G, this.color.B);
          return new PointRGB(this.coor.X, this.coor.Y, this.coor.Z, aGroup.color.R, aGroup.color.G, aGroup.color.B);
        default:
          return null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public devDept.Geometry.Point3D GetPosition(PlotMode aPlotMode, double aFactor)
    {
      // Passes no group and keeps only the coordinates, so the colour part of the result is
      // discarded.
      PointRGB andColor = this.GetPositionAndColor(aPlotMode, aFactor, null);
      return new devDept.Geometry.Point3D(andColor.X, andColor.Y, andColor.Z);
    }
  }
}
