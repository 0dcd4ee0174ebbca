using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media.Media3D;
using Obdanix.Helper;
using Xunit;
using Interpolation = Obdanix.Helper.Interpolate.Interpolation;
using Extrapolation = Obdanix.Helper.Interpolate.Extrapolation;

namespace MetaPiping.Tests
{
    public class HelperTests
    {
        private const double Tol = 1e-9;

        [Fact]
        public void CompareEqualHonoursTheTolerance()
        {
            Assert.True(Compare.Equal(1.0, 1.0005, 0.001));
            Assert.False(Compare.Equal(1.0, 1.002, 0.001));
            Assert.True(Geometry.Equal(new Point3D(1, 2, 3), new Point3D(1, 2, 3.0005), 0.001));
            Assert.False(Geometry.Equal(new Point3D(1, 2, 3), new Point3D(1, 2.01, 3), 0.001));
            Assert.False(Compare.Equal(new Vector3D(0, 0, 1), new Vector3D(0, 0, -1), 0.001));
            Assert.True(Compare.Equal(0.1 + 0.2, 0.3));
            Assert.False(Compare.Equal(1.0, 1.0 + 1e-6));
        }

        [Fact]
        public void AnglesAndDistances()
        {
            Assert.Equal(Math.PI, Geometry.DegreeToRadian(180), 12);
            Assert.Equal(90, Geometry.RadianToDegree(Math.PI / 2), 12);
            Assert.Equal(3 * Math.PI / 2, Geometry.GetTrigonometricAngle(0, -1), 12);
            Assert.Equal(Math.PI / 2, Geometry.GetVectorsAngle(1, 0, 0, 0, 2, 0), 12);
            Assert.Equal(0, Geometry.GetVectorsAngle(0, 0, 0, 1, 0, 0));
            Assert.Equal(5, Geometry.Distance(new Point3D(1, 1, 1), new Point3D(4, 5, 1)), 12);
            Assert.Equal(Math.PI / 2, Geometry.AngleInRadianBetween3Points(new Point3D(1, 0, 0), new Point3D(0, 0, 0), new Point3D(0, 0, 3)), 12);
        }

        [Fact]
        public void RotationsFollowTheRightHandRule()
        {
            Geometry.RotateZ(1, 0, 5, 90, out double x, out double y, out double z);
            Assert.True(Geometry.Equal(x, y, z, 0, 1, 5, Tol));
            Geometry.RotateX(0, 1, 0, 90, out x, out y, out z);
            Assert.True(Geometry.Equal(x, y, z, 0, 0, 1, Tol));
            Geometry.RotateY(0, 0, 1, 90, out x, out y, out z);
            Assert.True(Geometry.Equal(x, y, z, 1, 0, 0, Tol));
            Geometry.RotateZLine(1, 0, 2, 0, 180, out double x1, out double y1, out double x2, out double y2);
            Assert.True(Geometry.Equal(x1, y1, 0, -1, 0, 0, Tol) && Geometry.Equal(x2, y2, 0, -2, 0, 0, Tol));
            // About the vertical axis through (1,1,0).
            Geometry.RotateAroundAxis(2, 1, 7, 1, 1, 0, 0, 0, 1, 90, out x, out y, out z);
            Assert.True(Geometry.Equal(x, y, z, 1, 2, 7, Tol));
            Assert.True(Compare.Equal(Geometry.RotateAroundAxis(new Vector3D(1, 0, 0), new Vector3D(0, 0, 2), -90), new Vector3D(0, -1, 0), Tol));
        }

        [Fact]
        public void IntersectionsProjectionsAndMirrors()
        {
            Point3D corner = Geometry.IntersectionCoplanarLines(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Point3D(3, 5, 0), new Vector3D(0, -1, 0));
            Assert.True(Geometry.Equal(corner, new Point3D(3, 0, 0), Tol));
            Assert.Equal(new Point3D(0, 0, 0), Geometry.IntersectionCoplanarLines(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Point3D(0, 1, 0), new Vector3D(2, 0, 0)));

            Assert.True(Geometry.Perpendicular(new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(4, 3, 0), 1e-3, out double x, out double y, out double z));
            Assert.True(Geometry.Equal(x, y, z, 4, 0, 0, Tol));
            Assert.False(Geometry.Perpendicular(new Point3D(1, 1, 1), new Point3D(1, 1, 1), new Point3D(4, 3, 0), 1e-3, out x, out y, out z));

            Assert.True(Geometry.PtInSegment(new Point3D(5, 0.0005, 0), new Point3D(0, 0, 0), new Point3D(10, 0, 0), 1e-3));
            Assert.False(Geometry.PtInSegment(new Point3D(10.1, 0, 0), new Point3D(0, 0, 0), new Point3D(10, 0, 0), 1e-3));

            // Plane x = 2: (1, 0, 0, -2).
            Assert.True(Geometry.Mirror(5, 1, 1, 1, 0, 0, -2, out x, out y, out z));
            Assert.True(Geometry.Equal(x, y, z, -1, 1, 1, Tol));
            Assert.True(Geometry.LineInterPlan(new Point3D(0, 1, 1), new Point3D(1, 1, 1), 1, 0, 0, -2, 1e-3, out Point3D hit));
            Assert.True(Geometry.Equal(hit, new Point3D(2, 1, 1), Tol));
            Assert.False(Geometry.LineInterPlan(new Point3D(0, 1, 1), new Point3D(0, 2, 1), 1, 0, 0, -2, 1e-3, out hit));
        }

        [Fact]
        public void NormalsColinearityAndCoplanarity()
        {
            Assert.True(Compare.Equal(Geometry.GetNormal(new Point3D(0, 0, 0), new Point3D(2, 0, 0), new Point3D(0, 3, 0)), new Vector3D(0, 0, 1), Tol));
            Assert.True(Compare.Equal(Geometry.NormalizeValues(0, 3, 4, 1e-9), new Vector3D(0, 0.6, 0.8), Tol));
            Assert.Equal(new Vector3D(0, 0, 0), Geometry.NormalizeValues(1e-12, 0, 0, 1e-9));
            Assert.True(Geometry.PointsColinear(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(-5, 0.0001, 0), 0.001));
            Assert.False(Geometry.PointsColinear(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0), 0.001));
            Assert.True(Geometry.PointsCoplanar(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0), new Point3D(5, 5, 0.0001), 0.001));
            Assert.False(Geometry.PointsCoplanar(new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0), new Point3D(5, 5, 1), 0.001));
        }

        [Fact]
        public void PolarCoordinatesRoundTripAndFollowTheVerticalAxis()
        {
            Geometry.CartesianToPolarCoordinates(1, 1, Math.Sqrt(2), true, out double length, out double azimuth, out double elevation);
            Assert.Equal(2, length, 12);
            Assert.Equal(45, azimuth, 9);
            Assert.Equal(45, elevation, 9);
            Geometry.PolarToCartesianCoordinates(length, azimuth, elevation, true, out double dx, out double dy, out double dz);
            Assert.True(Geometry.Equal(dx, dy, dz, 1, 1, Math.Sqrt(2), Tol));

            // Y vertical: the elevation is taken from Y.
            Geometry.GetXDirToVectorAngles(new Vector3D(0, 1, 0), false, out double az, out double el);
            Assert.Equal(Math.PI / 2, el, 12);
            Geometry.PolarToCartesianCoordinates(1, 90, 0, false, out dx, out dy, out dz);
            Assert.True(Geometry.Equal(dx, dy, dz, 0, 0, -1, Tol));
        }

        [Fact]
        public void ParallelAndArcBetweenSegments()
        {
            var offset = Geometry.Parallel(0, 0, 10, 0, 2);
            Assert.Equal((0.0, 2.0, 10.0, 2.0), offset);
            var arc = Geometry.ArcBetween2Segments(0, 10, 0, 0, 10, 0, 2, 1e-6);
            Assert.True(Geometry.Equal(arc.xCercle, arc.yCercle, 0, 2, 2, 0, Tol));
            Assert.True(Geometry.Equal(arc.xStart, arc.yStart, 0, 0, 2, 0, Tol));
            Assert.True(Geometry.Equal(arc.xEnd, arc.yEnd, 0, 2, 0, 0, Tol));
            Assert.Equal(default, Geometry.ArcBetween2Segments(0, 10, 0, 0, 0, -10, 2, 1e-6));
        }

        [Fact]
        public void CurveInterpolatesInsideAndExtrapolatesAsAsked()
        {
            double[] x = { 0, 10, 20 }, y = { 0, 100, 300 };
            Assert.Equal(50, Interpolate.Curve(x, y, 5));
            Assert.Equal(0, Interpolate.Curve(x, y, 30));
            Assert.Equal(300, Interpolate.Curve(x, y, 30, Interpolation.Linear, Extrapolation.ConstantEnds, Extrapolation.ConstantEnds, false));
            Assert.Equal(500, Interpolate.Curve(x, y, 30, Interpolation.Linear, Extrapolation.None, Extrapolation.LastSlopes, false), 9);
            Assert.Equal(-50, Interpolate.Curve(x, y, -5, Interpolation.Linear, Extrapolation.ExtrapolateCurve, Extrapolation.None, false), 9);
        }

        [Fact]
        public void LogarithmicAndInverseAbscissaModes()
        {
            // Log ordinate: geometric mean halfway.
            Assert.Equal(10, Interpolate.Point(0, 1, 1, 100, 0.5, Interpolation.LogLinear, false), 9);
            // Log abscissa: 10 lies halfway between 1 and 100.
            Assert.Equal(5, Interpolate.Point(1, 0, 100, 10, 10, Interpolation.Logarithmic, false), 9);
            Assert.Equal(10, Interpolate.Point(1, 1, 100, 100, 10, Interpolation.LogLog, false), 9);
            // Linear in 1/x: 1/x = 0.75 lies halfway between 1 and 0.5.
            Assert.Equal(5, Interpolate.Point(1, 0, 2, 10, 1 / 0.75, Interpolation.Linear, true), 9);
            // A log axis with a zero value falls back to linear.
            Assert.Equal(50, Interpolate.Point(0, 0, 1, 100, 0.5, Interpolation.LogLinear, false), 9);
        }

        [Fact]
        public void InverseCurveFindsTheAbscissaOnADecreasingCurve()
        {
            double[] cycles = { 10, 100, 1000 }, strains = { 3, 2, 1 };
            Assert.Equal(550, Interpolate.InverseCurve(cycles, strains, 1.5, Interpolation.Linear), 9);
            Assert.Equal(100, Interpolate.InverseCurve(cycles, strains, 2, Interpolation.Linear));
            // Above the first strain: below the table, None gives 0.
            Assert.Equal(0, Interpolate.InverseCurve(cycles, strains, 4, Interpolation.Linear, Extrapolation.None, Extrapolation.ConstantEnds));
            // Below the last strain: above the table.
            Assert.Equal(1000, Interpolate.InverseCurve(cycles, strains, 0.5, Interpolation.Linear, Extrapolation.None, Extrapolation.ConstantEnds));
            Assert.Equal(1450, Interpolate.InverseCurve(cycles, strains, 0.5, Interpolation.Linear, Extrapolation.None, Extrapolation.LastSlopes), 9);
        }

        [Fact]
        public void PlaneAndInversePlaneReadRowsAlongY()
        {
            double[] x = { 0, 10 }, y = { 0, 100 };
            // Rows follow y, columns follow x.
            double[,] z = { { 0, 10 }, { 100, 110 } };
            Assert.Equal(52, Interpolate.Plane(x, y, z, 2, 50), 9);
            Assert.Equal(25, Interpolate.Plane(x, y, z, 2, 50, orderXY: false), 9);
            Assert.Equal(110, Interpolate.Plane(x, y, z, 20, 200, Interpolation.Linear, Interpolation.Linear, Extrapolation.None, Extrapolation.ConstantEnds, Extrapolation.None, Extrapolation.ConstantEnds), 9);
            Assert.Equal(5, Interpolate.InversePlane(x, y, z, 50, 55, Interpolation.Linear, Interpolation.Linear, Extrapolation.None, Extrapolation.None, Extrapolation.None, Extrapolation.None), 9);
            Assert.Equal(new[] { 5.0, 15.0 }, Interpolate.InterpolateBetweenCurves(0, new[] { 0.0, 10 }, 1, new[] { 10.0, 20 }, 0.5, Interpolation.Linear));
        }

        [Fact]
        public void Line2DRotatesAboutItsCentre()
        {
            var line = new Line2D(0, 0, 2, 0);
            line.Rotate(Math.PI / 2);
            Assert.True(Geometry.Equal(line.X1, line.Y1, 0, 1, -1, 0, Tol));
            Assert.True(Geometry.Equal(line.X2, line.Y2, 0, 1, 1, 0, Tol));
        }

        [Fact]
        public void CryptographyRoundTrips()
        {
            byte[] key = new byte[16], iv = new byte[16];
            key[0] = 7;
            byte[] clear = Encoding.UTF8.GetBytes("pipe 42");
            byte[] cipher = Cryptography.Encrypt(clear, key, iv);
            Assert.NotEqual(clear, cipher);
            Assert.Equal(clear, Cryptography.Decrypt(cipher, key, iv));

            string text = Convert.ToBase64String(clear);
            string encrypted = Cryptography.Encrypt(text, "secret");
            Assert.Equal(text, Cryptography.Decrypt(encrypted, "secret"));
            Assert.ThrowsAny<CryptographicException>(() => Cryptography.Decrypt(encrypted, "wrong"));
        }

        [Fact]
        public void Converters()
        {
            var culture = CultureInfo.InvariantCulture;
            Assert.Equal(Visibility.Visible, new VisibilityConverter().Convert(true, null, null, culture));
            Assert.Equal(Visibility.Visible, new InverseVisibilityConverter().Convert(false, null, null, culture));
            Assert.Equal(Visibility.Collapsed, new MultiVisibilityConverter().Convert(new object[] { true, false }, null, null, culture));
            Assert.Equal(false, new InverseBoolConverter().Convert(true, null, null, culture));
            Assert.Equal(true, new EnumBooleanConverter().Convert(Visibility.Hidden, null, "Hidden", culture));
            Assert.Equal(Visibility.Hidden, new EnumBooleanConverter().ConvertBack(true, typeof(Visibility), "Hidden", culture));
            Assert.Equal("", new BlankZeroIntConverter().Convert(0, null, null, culture));
            Assert.Equal(0, new BlankZeroIntConverter().ConvertBack("", null, null, culture));
        }
    }
}
