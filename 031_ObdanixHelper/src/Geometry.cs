using System.Windows.Media.Media3D;

namespace Obdanix.Helper
{
    /// <summary>
    /// Classe regroupant des fonctions de calcul géométrique
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// Vector3D is a struct, so reading this field hands the caller a copy. The field itself is
        /// public and not readonly, though, so any assignment to it changes the value every later
        /// reader sees.
        /// </summary>
        public static Vector3D minusXdirection = new Vector3D(-1, 0, 0);

        /// <summary>
        /// Same rule as the other direction fields: it is a shared, reassignable value, so callers
        /// should not store results into it.
        /// </summary>
        public static Vector3D minusYdirection = new Vector3D(0, -1, 0);

        /// <summary>
        /// Shared, reassignable field; replace it only with a vector pointing down the Z axis, or
        /// callers relying on its meaning will misbehave.
        /// </summary>
        public static Vector3D minusZdirection = new Vector3D(0, 0, -1);

        /// <summary>
        /// Unit vector along X. Reading it yields a copy, but assigning to it changes the value for
        /// every user of this class.
        /// </summary>
        public static Vector3D Xdirection = new Vector3D(1, 0, 0);

        /// <summary>
        /// Unit vector along Y, with the same sharing rule as the other direction fields.
        /// </summary>
        public static Vector3D Ydirection = new Vector3D(0, 1, 0);

        /// <summary>
        /// Unit vector along Z, with the same sharing rule as the other direction fields.
        /// </summary>
        public static Vector3D Zdirection = new Vector3D(0, 0, 1);

        /// <summary>
        /// Zero-length vector. It has no direction, so it cannot be used as a rotation axis or
        /// normalised.
        /// </summary>
        public static Vector3D nulvector = new Vector3D(0, 0, 0);

        /// <summary>
        /// Takes the two components separately rather than as a vector, so callers pass differences
        /// of coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double GetTrigonometricAngle(double dx, double dy)
        {
            double angle = System.Math.Atan2(dy, dx);
            return angle < 0 ? angle + 2 * System.Math.PI : angle;
        }

        /// <summary>
        /// Degrees to radians; 180 maps to Math.PI.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double DegreeToRadian(double angle)
        {
            return angle * System.Math.PI / 180.0;
        }

        /// <summary>
        /// Radians to degrees; Math.PI maps to 180.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double RadianToDegree(double angle)
        {
            return angle * 180.0 / System.Math.PI;
        }

        /// <summary>
        /// GetVectorsAngle : Angle entre deux vecteurs
        /// </summary>
        /// <param name="Vec1x">Composante X du premier vecteur</param>
        /// <param name="Vec1y">Composante Y du premier vecteur</param>
        /// <param name="Vec1z">Composante Z du premier vecteur</param>
        /// <param name="Vec2x">Composante X du second vecteur</param>
        /// <param name="Vec2y">Composante Y du second vecteur</param>
        /// <param name="Vec2z">Composante Z du second vecteur</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double GetVectorsAngle(double Vec1x, double Vec1y, double Vec1z, double Vec2x, double Vec2y, double Vec2z)
        {
            double lengths = System.Math.Sqrt((Vec1x * Vec1x + Vec1y * Vec1y + Vec1z * Vec1z) * (Vec2x * Vec2x + Vec2y * Vec2y + Vec2z * Vec2z));
            if (lengths == 0)
                return 0;
            double cos = (Vec1x * Vec2x + Vec1y * Vec2y + Vec1z * Vec2z) / lengths;
            return System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, cos)));
        }

        /// <summary>
        /// GetXDirToVectorAngles : Azimut et Elevation d'un vecteur.
        /// </summary>
        /// <param name="dir">Vecteur.</param>
        /// <param name="ZVertical">Si vrai, l'axe Z est vertical.</param>
        /// <param name="aAzimuth">Sortie de l'azimut du vecteur en radian.</param>
        /// <param name="aElevation">Sortie de l'élevation du vecteur en radian.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetXDirToVectorAngles(Vector3D dir, bool ZVertical, out double aAzimuth, out double aElevation)
        {
            double horizontal = ZVertical ? System.Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y) : System.Math.Sqrt(dir.X * dir.X + dir.Z * dir.Z);
            aAzimuth = ZVertical ? System.Math.Atan2(dir.Y, dir.X) : System.Math.Atan2(-dir.Z, dir.X);
            aElevation = System.Math.Atan2(ZVertical ? dir.Z : dir.Y, horizontal);
        }

        /// <summary>
        /// Calcule la distance entre deux points 3D
        /// </summary>
        /// <param name="x1">Coordonnée X du premier point</param>
        /// <param name="y1">Coordonnée Y du premier point</param>
        /// <param name="z1">Coordonnée Z du premier point</param>
        /// <param name="x2">Coordonnée X du second point</param>
        /// <param name="y2">Coordonnée Y du second point</param>
        /// <param name="z2">Coordonnée Z du second point</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Distance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            return System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1));
        }

        /// <summary>
        /// Calcule la distance entre deux points 3D
        /// </summary>
        /// <param name="aPoint1">Premier point</param>
        /// <param name="aPoint2">Second point</param>
        /// <returns>La distance</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Distance(Point3D aPoint1, Point3D aPoint2)
        {
            return Distance(aPoint1.X, aPoint1.Y, aPoint1.Z, aPoint2.X, aPoint2.Y, aPoint2.Z);
        }

        /// <summary>
        /// Compare deux points 3D avec une tolérance de comparaison
        /// </summary>
        /// <param name="x1">Coordonnée X du premier point</param>
        /// <param name="y1">Coordonnée Y du premier point</param>
        /// <param name="z1">Coordonnée Z du premier point</param>
        /// <param name="x2">Coordonnée X du second point</param>
        /// <param name="y2">Coordonnée Y du second point</param>
        /// <param name="z2">Coordonnée Z du second point</param>
        /// <param name="tolerance">Tolérance de comparaison</param>
        /// <returns>Vrai si les points sont égaux, False sinon</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(double x1, double y1, double z1, double x2, double y2, double z2, double tolerance)
        {
            return Compare.Equal(x1, x2, tolerance) && Compare.Equal(y1, y2, tolerance) && Compare.Equal(z1, z2, tolerance);
        }

        /// <summary>
        /// Compare deux points 3D avec une tolérance de comparaison
        /// </summary>
        /// <param name="aPoint1">Premier point</param>
        /// <param name="aPoint2">Second point</param>
        /// <param name="tolerance">Tolérance de comparaison</param>
        /// <returns>Vrai si les points sont égaux, False sinon</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(Point3D aPoint1, Point3D aPoint2, double tolerance)
        {
            return Equal(aPoint1.X, aPoint1.Y, aPoint1.Z, aPoint2.X, aPoint2.Y, aPoint2.Z, tolerance);
        }

        /// <summary>
        /// Vérifie l'égalité de deux vecteurs
        /// </summary>
        /// <param name="aVector1">Premier vecteur.</param>
        /// <param name="aVector2">Second vecteur.</param>
        /// <param name="tolerance">Tolérance acceptée sur les composantes.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(Vector3D aVector1, Vector3D aVector2, double tolerance)
        {
            return Compare.Equal(aVector1, aVector2, tolerance);
        }

        /// <summary>
        /// Rotation autour de l'axe X
        /// </summary>
        /// <param name="xin">Coordonnée X du point à tourner</param>
        /// <param name="yin">Coordonnée Y du point à tourner</param>
        /// <param name="zin">Coordonnée Z du point à tourner</param>
        /// <param name="angle_degrees">Angle de rotation en degré</param>
        /// <param name="xout">Coordonnée X du point résultat</param>
        /// <param name="yout">Coordonnée Y du point résultat</param>
        /// <param name="zout">Coordonnée Z du point résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateX(double xin, double yin, double zin, double angle_degrees, out double xout, out double yout, out double zout)
        {
            double angle = DegreeToRadian(angle_degrees);
            xout = xin;
            yout = yin * System.Math.Cos(angle) - zin * System.Math.Sin(angle);
            zout = yin * System.Math.Sin(angle) + zin * System.Math.Cos(angle);
        }

        /// <summary>
        /// Rotation autour de l'axe Y
        /// </summary>
        /// <param name="xin">Coordonnée X du point à tourner</param>
        /// <param name="yin">Coordonnée Y du point à tourner</param>
        /// <param name="zin">Coordonnée Z du point à tourner</param>
        /// <param name="angle_degrees">Angle de rotation en degré</param>
        /// <param name="xout">Coordonnée X du point résultat</param>
        /// <param name="yout">Coordonnée Y du point résultat</param>
        /// <param name="zout">Coordonnée Z du point résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateY(double xin, double yin, double zin, double angle_degrees, out double xout, out double yout, out double zout)
        {
            double angle = DegreeToRadian(angle_degrees);
            xout = xin * System.Math.Cos(angle) + zin * System.Math.Sin(angle);
            yout = yin;
            zout = -xin * System.Math.Sin(angle) + zin * System.Math.Cos(angle);
        }

        /// <summary>
        /// Rotation autour de l'axe Z
        /// </summary>
        /// <param name="xin">Coordonnée X du point à tourner</param>
        /// <param name="yin">Coordonnée Y du point à tourner</param>
        /// <param name="zin">Coordonnée Z du point à tourner</param>
        /// <param name="angle_degrees">Angle de rotation en degré</param>
        /// <param name="xout">Coordonnée X du point résultat</param>
        /// <param name="yout">Coordonnée Y du point résultat</param>
        /// <param name="zout">Coordonnée Z du point résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateZ(double xin, double yin, double zin, double angle_degrees, out double xout, out double yout, out double zout)
        {
            RotateZ(xin, yin, angle_degrees, out xout, out yout);
            zout = zin;
        }

        /// <summary>
        /// Rotation autour de l'axe Z
        /// </summary>
        /// <param name="xin">Coordonnée X du vecteur de rotation</param>
        /// <param name="yin">Coordonnée Y du vecteur de rotation</param>
        /// <param name="angle_degrees">Angle de rotation en degré</param>
        /// <param name="xout">Coordonnée X du vecteur résultat</param>
        /// <param name="yout">Coordonnée Y du vecteur résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateZ(double xin, double yin, double angle_degrees, out double xout, out double yout)
        {
            double angle = DegreeToRadian(angle_degrees);
            xout = xin * System.Math.Cos(angle) - yin * System.Math.Sin(angle);
            yout = xin * System.Math.Sin(angle) + yin * System.Math.Cos(angle);
        }

        /// <summary>
        /// Rotation d'une ligne 2D.
        /// </summary>
        /// <param name="xin1">Coordonnée X du départ de la ligne à tourner</param>
        /// <param name="yin1">Coordonnée Y du départ de la ligne à tourner</param>
        /// <param name="xin2">Coordonnée X de la fin de la ligne à tourner</param>
        /// <param name="yin2">Coordonnée Y de la fin de la ligne à tourner</param>
        /// <param name="angle_degrees">Angle de rotation en degré autour de l'axe Z</param>
        /// <param name="xout1">Coordonnée X du départ de la ligne résultat</param>
        /// <param name="yout1">Coordonnée Y du départ de la ligne résultat</param>
        /// <param name="xout2">Coordonnée X de la fin de la ligne résultat</param>
        /// <param name="yout2">Coordonnée Y de la fin de la ligne résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateZLine(double xin1, double yin1, double xin2, double yin2, double angle_degrees, out double xout1, out double yout1, out double xout2, out double yout2)
        {
            RotateZ(xin1, yin1, angle_degrees, out xout1, out yout1);
            RotateZ(xin2, yin2, angle_degrees, out xout2, out yout2);
        }

        /// <summary>
        /// Rotation autour d'un axe arbitraire afin d'orienter suivant une direction.
        /// ATTENTION, l'axe résultat doit être un vecteur normal !
        /// </summary>
        /// <param name="xin">Coordonnée X du point à tourner</param>
        /// <param name="yin">Coordonnée Y du point à tourner</param>
        /// <param name="zin">Coordonnée Z du point à tourner</param>
        /// <param name="a">Coordonnée X du point de l'axe de rotation</param>
        /// <param name="b">Coordonnée Y du point de l'axe de rotation</param>
        /// <param name="c">Coordonnée Z du point de l'axe de rotation</param>
        /// <param name="nu">Coordonnée X de la direction vecteur de rotation</param>
        /// <param name="nv">Coordonnée Y de la direction vecteur de rotation</param>
        /// <param name="nw">Coordonnée Z de la direction vecteur de rotation</param>
        /// <param name="angle_degrees">Angle de rotation en degré</param>
        /// <param name="xout">Coordonnée X du point résultat</param>
        /// <param name="yout">Coordonnée Y du point résultat</param>
        /// <param name="zout">Coordonnée Z du point résultat</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RotateAroundAxis(double xin, double yin, double zin, double a, double b, double c,
                                            double nu, double nv, double nw,
                                            double angle_degrees,
                                            out double xout, out double yout, out double zout)
        {
            Vector3D rotated = RotateAroundAxis(new Vector3D(xin - a, yin - b, zin - c), new Vector3D(nu, nv, nw), angle_degrees);
            xout = a + rotated.X;
            yout = b + rotated.Y;
            zout = c + rotated.Z;
        }

        /// <summary>
        /// Fait tourner le vecteur autour de l'axe. Si l'axe est quelconque faite les bon calculs !
        /// </summary>
        /// <param name="aVector">Vecteur à faire tourner</param>
        /// <param name="aAxis">Vecteur normé servant d'axe de rotation.</param>
        /// <param name="angle_degrees">Angle de rotation en degré.</param>
        /// <returns>Le vecteur résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D RotateAroundAxis(Vector3D aVector, Vector3D aAxis, double angle_degrees)
        {
            // Rodrigues' rotation formula.
            double angle = DegreeToRadian(angle_degrees);
            Vector3D axis = aAxis;
            axis.Normalize();
            return aVector * System.Math.Cos(angle) + Vector3D.CrossProduct(axis, aVector) * System.Math.Sin(angle)
                   + axis * (Vector3D.DotProduct(axis, aVector) * (1 - System.Math.Cos(angle)));
        }

        /// <summary>
        /// Calcule l'intersection de deux droites coplanaires à partir d'un de leur point et de leur vecteurs directeurs.
        /// ATTENTION:
        ///     On ne vérifie pas ici si les droites sont coplanaires.
        ///     Si les droites ne sont pas coplanaires, vous aurez un résultat mais sans garantie.
        ///     Par exemple si elles sont enregistrées dans un même plan.
        ///     Le vecteur résultat sera dans le plan porté par les deux droites.
        /// </summary>
        /// <param name="aPoint1">Point de la première droite.</param>
        /// <param name="aDirection1">Direction du premier vecteur.</param>
        /// <param name="aPoint2">Point de la seconde droite.</param>
        /// <param name="aDirection2">Direction du second vecteur</param>
        /// <returns>Le point de l'intersection des deux vecteurs, (0,0,0) s'ils ne se croisent pas.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Point3D IntersectionCoplanarLines(Point3D aPoint1, Vector3D aDirection1,
                                                        Point3D aPoint2, Vector3D aDirection2)
        {
            Vector3D cross = Vector3D.CrossProduct(aDirection1, aDirection2);
            if (cross.LengthSquared == 0)
                return new Point3D(0, 0, 0);
            double t = Vector3D.DotProduct(Vector3D.CrossProduct(aPoint2 - aPoint1, aDirection2), cross) / cross.LengthSquared;
            return aPoint1 + aDirection1 * t;
        }

        /// <summary>
        /// Calcule l'intersection de deux droites coplanaires à partir de 4 de leurs points.
        /// ATTENTION:
        ///     On ne vérifie pas ici si les droites sont coplanaires.
        ///     Si les droites ne sont pas coplanaires, vous aurez un résultat mais sans garantie.
        ///     Par exemple si elles sont enregistrées dans un même plan.
        ///     Le vecteur résultat sera dans le plan porté par les deux droites.
        /// </summary>
        /// <param name="aPoint1">Point 1 de la première droite.</param>
        /// <param name="aPoint2">Point 2 de la première droite.</param>
        /// <param name="aPoint3">Point 1 de la seconde droite.</param>
        /// <param name="aPoint4">Point 2 seconde droite.</param>
        /// <returns>Le point de l'intersection des deux vecteurs, (0,0,0) s'ils ne se croisent pas.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Point3D IntersectionCoplanarLines(Point3D aPoint1, Point3D aPoint2,
                                                        Point3D aPoint3, Point3D aPoint4)
        {
            return IntersectionCoplanarLines(aPoint1, aPoint2 - aPoint1, aPoint3, aPoint4 - aPoint3);
        }

        /// <summary>
        /// Renvoi le vecteur normal du plan défini par trois points.
        /// </summary>
        /// <param name="aPoint1">Premier point du plan.</param>
        /// <param name="aPoint2">Second point du plan.</param>
        /// <param name="aPoint3">Troisième point du plan.</param>
        /// <returns>Le vecteur</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D GetNormal(Point3D aPoint1, Point3D aPoint2, Point3D aPoint3)
        {
            Vector3D normal = Vector3D.CrossProduct(aPoint2 - aPoint1, aPoint3 - aPoint1);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// Calcule les coordonnées du point appartenant à la droite (aPoint1,aPoint2)
        /// perpendiculaire au point donné aPoint.
        /// </summary>
        /// <param name="aPoint1">En entrée premier point de la droite.</param>
        /// <param name="aPoint2">En entrée second point de la droite.</param>
        /// <param name="aPoint">En entrée le point d'intersection.</param>
        /// <param name="tolerance">En entrée tolérance pour les égalités de réals.</param>
        /// <param name="aX">En sortie coordonnées en X.</param>
        /// <param name="aY">En sortie coordonnées en Y.</param>
        /// <param name="aZ">En sortie coordonnées en Z.</param>
        /// <returns>True si le calcul a bien été effectué.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Perpendicular(Point3D aPoint1, Point3D aPoint2, Point3D aPoint, double tolerance,
                                        out double aX, out double aY, out double aZ)
        {
            return Perpendicular(aPoint1.X, aPoint1.Y, aPoint1.Z, aPoint2.X, aPoint2.Y, aPoint2.Z, aPoint.X, aPoint.Y, aPoint.Z, tolerance, out aX, out aY, out aZ);
        }

        /// <summary>
        /// Calcule les coordonnées du point appartenant à la droite (aPoint1,aPoint2)
        /// perpendiculaire au point donné aPoint.
        /// </summary>
        /// <param name="aPoint1X">En entrée X premier point de la droite.</param>
        /// <param name="aPoint1Y">En entrée Y premier point de la droite.</param>
        /// <param name="aPoint1Z">En entrée Z premier point de la droite.</param>
        /// <param name="aPoint2X">En entrée X second point de la droite.</param>
        /// <param name="aPoint2Y">En entrée Y second point de la droite.</param>
        /// <param name="aPoint2Z">En entrée Z second point de la droite.</param>
        /// <param name="aPointX">En entrée X du point d'intersection.</param>
        /// <param name="aPointY">En entrée Y du point d'intersection.</param>
        /// <param name="aPointZ">En entrée Z du point d'intersection.</param>
        /// <param name="tolerance">En entrée tolérance pour les égalités de réals.</param>
        /// <param name="aX">En sortie coordonnées en X.</param>
        /// <param name="aY">En sortie coordonnées en Y.</param>
        /// <param name="aZ">En sortie coordonnées en Z.</param>
        /// <returns>True si le calcul a bien été effectué.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Perpendicular(double aPoint1X, double aPoint1Y, double aPoint1Z,
                                         double aPoint2X, double aPoint2Y, double aPoint2Z,
                                         double aPointX, double aPointY, double aPointZ, double tolerance,
                                         out double aX, out double aY, out double aZ)
        {
            double dx = aPoint2X - aPoint1X, dy = aPoint2Y - aPoint1Y, dz = aPoint2Z - aPoint1Z;
            double length2 = dx * dx + dy * dy + dz * dz;
            if (System.Math.Sqrt(length2) <= tolerance)
            {
                aX = aPoint1X;
                aY = aPoint1Y;
                aZ = aPoint1Z;
                return false;
            }
            double t = ((aPointX - aPoint1X) * dx + (aPointY - aPoint1Y) * dy + (aPointZ - aPoint1Z) * dz) / length2;
            aX = aPoint1X + t * dx;
            aY = aPoint1Y + t * dy;
            aZ = aPoint1Z + t * dz;
            return true;
        }

        /// <summary>
        /// The result is a four-value tuple without element names, so callers must rely on the
        /// position of each value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static (double, double, double, double) Parallel(double aX1, double aY1, double aX2, double aY2, double aDistance)
        {
            // The line is shifted by aDistance to its left, seen from (aX1,aY1) towards (aX2,aY2).
            double length = System.Math.Sqrt((aX2 - aX1) * (aX2 - aX1) + (aY2 - aY1) * (aY2 - aY1));
            if (length == 0)
                return (aX1, aY1, aX2, aY2);
            double nx = -(aY2 - aY1) / length * aDistance, ny = (aX2 - aX1) / length * aDistance;
            return (aX1 + nx, aY1 + ny, aX2 + nx, aY2 + ny);
        }

        /// <summary>
        /// Renvoi le point miroir par rapport au plan définie par les 3 points.
        /// ATTENTION : Les trois points que vous envoyez doivent former un plan !
        /// </summary>
        /// <param name="aPoint1">Premier point du plan</param>
        /// <param name="aPoint2">Second point du plan.</param>
        /// <param name="aPoint">Point à faire loucher le plan.</param>
        /// <param name="aX">En sortie le point X du point miroir.</param>
        /// <param name="aY">En sortie le point Y du point miroir.</param>
        /// <param name="aZ">En sortie le point Z du point miroir.</param>
        /// <returns>Vrai si le calcul a bien été effectué.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Mirror(Point3D aPoint1, Point3D aPoint2, Point3D aPoint, double tolerance,
                                  out double aX, out double aY, out double aZ)
        {
            // Symmetric of aPoint through its projection on the line (aPoint1, aPoint2).
            bool done = Perpendicular(aPoint1, aPoint2, aPoint, tolerance, out double footX, out double footY, out double footZ);
            aX = done ? 2 * footX - aPoint.X : aPoint.X;
            aY = done ? 2 * footY - aPoint.Y : aPoint.Y;
            aZ = done ? 2 * footZ - aPoint.Z : aPoint.Z;
            return done;
        }

        /// <summary>
        /// Renvoi le point miroir par rapport au plan défini par l'équation Ax + By + Cz + D = 0.
        /// Où (A,B,C) est la normale du plan et D est la distance du plan par rapport à la globale.
        /// Donc si la distance est 0, le plan passe par l'origine du repère global !
        /// </summary>
        /// <param name="aX">Point à tester en X.</param>
        /// <param name="aY">Point à tester en Y.</param>
        /// <param name="aZ">Point à tester en Z.</param>
        /// <param name="aNx">Normale du plan en X.</param>
        /// <param name="aNy">Normale du plan en Y.</param>
        /// <param name="aNz">Normale du plan en Z.</param>
        /// <param name="aNd">Distance du plan à la globale.</param>
        /// <param name="aMirroredX">Point en sortie en X.</param>
        /// <param name="aMirroredY">Point en sortie en Y.</param>
        /// <param name="aMirroredZ">Point en sortie en Z.</param>
        /// <returns>Vrai si le calcul a bien été effectué.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Mirror(double aX, double aY, double aZ,
                                  double aNx, double aNy, double aNz, double aNd,
                                  out double aMirroredX, out double aMirroredY, out double aMirroredZ)
        {
            double norm2 = aNx * aNx + aNy * aNy + aNz * aNz;
            if (norm2 == 0)
            {
                aMirroredX = aX;
                aMirroredY = aY;
                aMirroredZ = aZ;
                return false;
            }
            double k = 2 * (aNx * aX + aNy * aY + aNz * aZ + aNd) / norm2;
            aMirroredX = aX - k * aNx;
            aMirroredY = aY - k * aNy;
            aMirroredZ = aZ - k * aNz;
            return true;
        }

        /// <summary>
        /// Point3D overload; it matches the ten-argument overload that takes separate coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool PtInSegment(Point3D aPoint, Point3D aPoint1, Point3D aPoint2, double tolerance)
        {
            return PtInSegment(aPoint.X, aPoint.Y, aPoint.Z, aPoint1.X, aPoint1.Y, aPoint1.Z, aPoint2.X, aPoint2.Y, aPoint2.Z, tolerance);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool PtInSegment(double aPointX, double aPointY, double aPointZ,
                                       double aPoint1X, double aPoint1Y, double aPoint1Z,
                                       double aPoint2X, double aPoint2Y, double aPoint2Z, double tolerance)
        {
            // True when the point lies within tolerance of the segment.
            double dx = aPoint2X - aPoint1X, dy = aPoint2Y - aPoint1Y, dz = aPoint2Z - aPoint1Z;
            double length2 = dx * dx + dy * dy + dz * dz;
            double t = length2 == 0 ? 0 : ((aPointX - aPoint1X) * dx + (aPointY - aPoint1Y) * dy + (aPointZ - aPoint1Z) * dz) / length2;
            t = System.Math.Max(0, System.Math.Min(1, t));
            return Distance(aPointX, aPointY, aPointZ, aPoint1X + t * dx, aPoint1Y + t * dy, aPoint1Z + t * dz) <= tolerance;
        }

        /// <summary>
        /// Retourne le point d'intersection entre une droite et un plan
        /// </summary>
        /// <param name="aPoint1">Premier point de la droite</param>
        /// <param name="aPoint2">Second point de la droite</param>
        /// <param name="aA">Paramètre A du plan</param>
        /// <param name="aB">Paramètre B du plan</param>
        /// <param name="aC">Paramètre C du plan</param>
        /// <param name="aD">Paramètre D du plan</param>
        /// <param name="aTolerance">Tolérance de comparaison</param>
        /// <param name="aIntersection">Point d'intersection</param>
        /// <returns>Vrai si le calcul a bien été effectué.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool LineInterPlan(Point3D aPoint1, Point3D aPoint2, double aA, double aB, double aC, double aD, double aTolerance, out Point3D aIntersection)
        {
            Vector3D direction = aPoint2 - aPoint1;
            double denominator = aA * direction.X + aB * direction.Y + aC * direction.Z;
            if (System.Math.Abs(denominator) <= aTolerance)
            {
                aIntersection = default;
                return false;
            }
            double t = -(aA * aPoint1.X + aB * aPoint1.Y + aC * aPoint1.Z + aD) / denominator;
            aIntersection = aPoint1 + direction * t;
            return true;
        }

        /// <summary>
        ///  Normalisation d'un vecteur
        /// </summary>
        /// <param name="aX"> X du vecteur</param>
        /// <param name="aY"> Y du vecteur</param>
        /// <param name="aZ"> Z du vecteur</param>
        /// <param name="aTolerance"> Tolerance de calcul</param>
        /// <returns>Le vecteur normalisé</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D NormalizeValues(double aX, double aY, double aZ, double aTolerance)
        {
            double length = System.Math.Sqrt(aX * aX + aY * aY + aZ * aZ);
            if (length <= aTolerance)
                return new Vector3D(0, 0, 0);
            return new Vector3D(aX / length, aY / length, aZ / length);
        }

        /// <summary>
        /// Renvoi un booléen qui indique que les points sont colinéaires.
        /// Trois points colinéaires sont tous alignés sur la même droite.
        /// Lorsque trois points sont colinéaires, l'angle entre les trois points est 0 ou 180 degrés.
        /// </summary>
        /// <param name="aPoint1">Premier point à tester.</param>
        /// <param name="aPoint2">Second point à tester.</param>
        /// <param name="aPoint3">Troisième point à tester.</param>
        /// <param name="aAngleTolerance">Tolérance en radian.</param>
        /// <returns>True si les points sont colinéaires sinon false.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool PointsColinear(Point3D aPoint1, Point3D aPoint2, Point3D aPoint3, double aAngleTolerance)
        {
            Vector3D v1 = aPoint2 - aPoint1, v2 = aPoint3 - aPoint1;
            if (v1.LengthSquared == 0 || v2.LengthSquared == 0)
                return true;
            double angle = GetVectorsAngle(v1.X, v1.Y, v1.Z, v2.X, v2.Y, v2.Z);
            return angle <= aAngleTolerance || angle >= System.Math.PI - aAngleTolerance;
        }

        /// <summary>
        /// Renvoi un booléen qui indique que les points sont coplanaires.
        /// Quatre points coplanaires sont tous dans un même plan.
        /// </summary>
        /// <param name="aPoint1">Premier point.</param>
        /// <param name="aPoint2">Second point.</param>
        /// <param name="aPoint3">Troisième point.</param>
        /// <param name="aPoint4">Quatrième point.</param>
        /// <param name="aTolerance">Tolérance pour la compraison des réals</param>
        /// <returns>True si les points sont coplanaires, false sinon.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool PointsCoplanar(Point3D aPoint1, Point3D aPoint2, Point3D aPoint3, Point3D aPoint4,
                                          double aTolerance)
        {
            Vector3D normal = Vector3D.CrossProduct(aPoint2 - aPoint1, aPoint3 - aPoint1);
            if (normal.Length <= aTolerance)
                return true;
            return System.Math.Abs(Vector3D.DotProduct(normal, aPoint4 - aPoint1)) / normal.Length <= aTolerance;
        }

        /// <summary>
        /// Calcul l'angle trigonométrique entre trois points.
        /// </summary>
        /// <param name="aPoint1">Premier point.</param>
        /// <param name="aPoint2">Second point.</param>
        /// <param name="aPoint3">Troisième point.</param>
        /// <returns>L'angle résultat en radian</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double AngleInRadianBetween3Points(Point3D aPoint1, Point3D aPoint2, Point3D aPoint3)
        {
            return AngleInRadianBetween3Points(aPoint1.X, aPoint1.Y, aPoint1.Z, aPoint2.X, aPoint2.Y, aPoint2.Z, aPoint3.X, aPoint3.Y, aPoint3.Z);
        }

        /// <summary>
        /// Calcul l'angle trigonométrique entre trois points.
        /// </summary>
        /// <param name="aP1x">Point 1 en X.</param>
        /// <param name="aP1y">Point 1 en Y.</param>
        /// <param name="aP1z">Point 1 en Z</param>
        /// <param name="aP2x">Point 2 en X.</param>
        /// <param name="aP2y">Point 2 en Y.</param>
        /// <param name="aP2z">Point 2 en Z</param>
        /// <param name="aP3x">Point 3 en X.</param>
        /// <param name="aP3y">Point 3 en Y.</param>
        /// <param name="aP3z">Point 3 en Z</param>
        /// <returns>L'angle résultat en radian</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double AngleInRadianBetween3Points(double aP1x, double aP1y, double aP1z,
                                                         double aP2x, double aP2y, double aP2z,
                                                         double aP3x, double aP3y, double aP3z)
        {
            // Angle at the second point, between the directions to the first and the third.
            return GetVectorsAngle(aP1x - aP2x, aP1y - aP2y, aP1z - aP2z, aP3x - aP2x, aP3y - aP2y, aP3z - aP2z);
        }

        /// <summary>
        /// Compute the distance (length), azimuth (azimuth to x-axis), and elevation (elevation to xy-plane) from the cartesian to the spherical polar coordinates system.
        /// </summary>
        /// <param name="dx">X component of the direction vector.</param>
        /// <param name="dy">Y component of the direction vector.</param>
        /// <param name="dz">Z component of the direction vector.</param>
        /// <param name="zVertical">True if the Z axis is vertical.</param>
        /// <param name="length">The length of the direction vector.</param>
        ///  <param name="azimuth">The azimuth of the direction vector.</param>
        ///  <param name="elevation">The elevation of the direction vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CartesianToPolarCoordinates(double dx, double dy, double dz, bool zVertical, out double length, out double azimuth, out double elevation)
        {
            length = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
            GetXDirToVectorAngles(new Vector3D(dx, dy, dz), zVertical, out azimuth, out elevation);
            azimuth = RadianToDegree(azimuth);
            elevation = RadianToDegree(elevation);
        }

        /// <summary>
        /// Compute the cartesian coordinates from distance, azimuth (azimuth to x-axis), and elevation (elevation to xy-plane) in the spherical polar system.
        /// </summary>
        /// <param name="length">The length of the direction vector.</param>
        /// <param name="azimuth">The heading of the direction vector.</param>
        /// <param name="elevation">The elevation of the direction vector.</param>
        /// <param name="zVertical">True if the Z axis is vertical.</param>
        /// <param name="dx">X component of the direction vector.</param>
        /// <param name="dy">Y component of the direction vector.</param>
        /// <param name="dz">Z component of the direction vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PolarToCartesianCoordinates(double length, double azimuth, double elevation, bool zVertical, out double dx, out double dy, out double dz)
        {
            double az = DegreeToRadian(azimuth), el = DegreeToRadian(elevation);
            double horizontal = length * System.Math.Cos(el);
            dx = horizontal * System.Math.Cos(az);
            dy = zVertical ? horizontal * System.Math.Sin(az) : length * System.Math.Sin(el);
            dz = zVertical ? length * System.Math.Sin(el) : -horizontal * System.Math.Sin(az);
        }

        /// <summary>
        /// The named tuple elements (xCercle, yCercle, xStart, yStart, xEnd, yEnd) form part of the
        /// public signature. Renaming them breaks callers that read the elements by name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static (double xCercle, double yCercle, double xStart, double yStart, double xEnd, double yEnd) ArcBetween2Segments(double x1, double y1, double x2, double y2, double x3, double y3, double radius, double tolerance)
        {
            // Fillet of the given radius in the corner (x2,y2) between the segments 1-2 and 2-3.
            double u1x = x1 - x2, u1y = y1 - y2, u2x = x3 - x2, u2y = y3 - y2;
            double l1 = System.Math.Sqrt(u1x * u1x + u1y * u1y), l2 = System.Math.Sqrt(u2x * u2x + u2y * u2y);
            if (l1 <= tolerance || l2 <= tolerance)
                return default;
            u1x /= l1; u1y /= l1; u2x /= l2; u2y /= l2;
            double half = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, u1x * u2x + u1y * u2y))) / 2;
            if (System.Math.Sin(half) <= tolerance || System.Math.Cos(half) <= tolerance)
                return default;
            double tangent = radius / System.Math.Tan(half), bisector = radius / System.Math.Sin(half);
            double bx = u1x + u2x, by = u1y + u2y, bl = System.Math.Sqrt(bx * bx + by * by);
            return (x2 + bx / bl * bisector, y2 + by / bl * bisector, x2 + u1x * tangent, y2 + u1y * tangent, x2 + u2x * tangent, y2 + u2y * tangent);
        }
    }
}
