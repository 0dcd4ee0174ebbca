namespace Obdanix.Helper
{
    /// <summary>
    /// Classe regroupant des calculs mathématiques particuliers.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// Test l'equalité de deux valeurs à une tolérance près.
        /// </summary>
        /// <param name="val1">Première valeur.</param>
        /// <param name="val2">Seconde valeur.</param>
        /// <param name="tolerance">Tolérance de comparaison ; sans elle, 1e-9, celle que les appelants passent le plus.</param>
        /// <returns>Vrai si les valeurs sont égales.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(double val1, double val2, double tolerance = 1e-9)
        {
            return System.Math.Abs(val1 - val2) <= tolerance;
        }

        /// <summary>
        /// Vérifie l'égalité de deux vecteurs.
        /// </summary>
        /// <param name="val1">Premier vecteur.</param>
        /// <param name="val2">Second vercteur.</param>
        /// <param name="tolerance">Tolérance acceptée sur les composantes.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(System.Windows.Media.Media3D.Vector3D val1, System.Windows.Media.Media3D.Vector3D val2, double tolerance = 1e-9)
        {
            return Equal(val1.X, val2.X, tolerance) && Equal(val1.Y, val2.Y, tolerance) && Equal(val1.Z, val2.Z, tolerance);
        }
    }

    /// <summary>
    /// Classe regroupant des méthodes d'interpolation
    /// </summary>
    public static class Interpolate
    {
        /// <summary>
        /// The prefix of each name applies to one axis and the suffix to the other. Members are
        /// numbered from 0 in declaration order, so Lin_Lin is default(Interpolation); reordering
        /// them changes any stored numeric value.
        /// </summary>
        public enum Interpolation
        {
            Lin_Lin,
            Lin_Log,
            Log_Lin,
            Log_Log,
            // Names the callers use: the first part applies to the ordinates, the second to the abscissas.
            Linear = Lin_Lin,
            Logarithmic = Lin_Log,
            LogLinear = Log_Lin,
            LogLog = Log_Log
        }

        /// <summary>
        /// None is the first member, so it is default(Extrapolation) and matches the
        /// optional-parameter defaults used below. Reordering the members changes both.
        /// </summary>
        public enum Extrapolation
        {
            None,
            Constant,
            Extrapolate,
            // Names the callers use.
            ConstantEnds = Constant,
            LastSlopes = Extrapolate,
            ExtrapolateCurve = Extrapolate
        }

        /// <summary>
        /// Linéaire entre deux points
        /// </summary>
        /// <param name="x0">Abscisse du premier point</param>
        /// <param name="y0">Ordonnée du premier point</param>
        /// <param name="x1">Abscisse du second point</param>
        /// <param name="y1">Ordonnée du second point</param>
        /// <param name="x">Abscisse à interpoler</param>
        /// <param name="method">Méthode d'interpolation</param>
        /// <param name="inverseX">Si le champ X doit être inversé (pour cas spéciaux)</param>
        /// <returns>Ordonnée résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Point(double x0, double y0, double x1, double y1, double x, Interpolation method, bool inverseX)
        {
            if (inverseX)
            {
                x0 = 1 / x0;
                x1 = 1 / x1;
                x = 1 / x;
            }
            // A logarithmic axis falls back to linear where its values are not all positive.
            bool logX = (method == Interpolation.Lin_Log || method == Interpolation.Log_Log) && x0 > 0 && x1 > 0 && x > 0;
            bool logY = (method == Interpolation.Log_Lin || method == Interpolation.Log_Log) && y0 > 0 && y1 > 0;
            if (logX)
            {
                x0 = System.Math.Log10(x0);
                x1 = System.Math.Log10(x1);
                x = System.Math.Log10(x);
            }
            if (x1 == x0)
                return y0;
            double t = (x - x0) / (x1 - x0);
            return logY ? System.Math.Pow(10, System.Math.Log10(y0) + t * (System.Math.Log10(y1) - System.Math.Log10(y0))) : y0 + t * (y1 - y0);
        }

        /// <summary>
        /// Linéaire entre chaque couples de n points
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="x">Vecteur des abscisse à interpoler</param>
        /// <param name="method">Méthode d'interpolation</param>
        /// <param name="belowX">Méthode pour gérer les valeurs d'abscisses sous le tableau</param>
        /// <param name="aboveX">Méthode pour gérer les extra valeurs d'abscisses</param>
        /// <param name="inverseX">Si le champ X doit être inversé (pour cas spéciaux)</param>
        /// <returns>Vecteur ordonnée résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Curve(System.Collections.Generic.IList<double> X, System.Collections.Generic.IList<double> Y, double x, Interpolation method = Interpolation.Lin_Lin, Extrapolation belowX = Extrapolation.None, Extrapolation aboveX = Extrapolation.None, bool inverseX = false)
        {
            int n = System.Math.Min(X.Count, Y.Count);
            if (n < 2)
                return n == 0 ? 0 : Y[0];
            int low = X[0] <= X[n - 1] ? 0 : n - 1, high = n - 1 - low;
            if (x < X[low])
                return Outside(X, Y, x, method, belowX, low, low == 0 ? 1 : n - 2, inverseX);
            if (x > X[high])
                return Outside(X, Y, x, method, aboveX, high, high == 0 ? 1 : n - 2, inverseX);
            for (int i = 0; i < n - 1; i++)
            {
                if ((x - X[i]) * (x - X[i + 1]) <= 0)
                    return Point(X[i], Y[i], X[i + 1], Y[i + 1], x, method, inverseX);
            }
            return 0;
        }

        /// <summary>
        /// Linéaire entre chaque quadruplé de 2 liste d'abscisse et d'un matrice de résultat
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="Z">Matrice des résultats</param>
        /// <param name="x">Abscisse à interpoler</param>
        /// <param name="y">Ordonnée à interpoler</param>
        /// <param name="methodX">Méthode d'interpolation pour X</param>
        /// <param name="methodY">Méthode d'interpolation pour Y</param>
        /// <param name="belowX">Méthode pour gérer les valeurs d'abscisses X sous le tableau</param>
        /// <param name="aboveX">Méthode pour gérer les extra valeurs d'abscisses X</param>
        /// <param name="belowY">Méthode pour gérer les valeurs d'abscisses Y sous le tableau</param>
        /// <param name="aboveY">Méthode pour gérer les extra valeurs d'abscisses Y</param>
        /// <param name="orderXY">Ordre pour la matrice des résultats : vrai si ses lignes suivent Y et ses colonnes X</param>
        /// <returns>Ordonnée résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Plane(double[] X, double[] Y, double[,] Z, double x, double y, Interpolation methodX = Interpolation.Lin_Lin, Interpolation methodY = Interpolation.Lin_Lin, Extrapolation belowX = Extrapolation.None, Extrapolation aboveX = Extrapolation.None, Extrapolation belowY = Extrapolation.None, Extrapolation aboveY = Extrapolation.None, bool orderXY = true)
        {
            var values = new double[Y.Length];
            for (int j = 0; j < Y.Length; j++)
                values[j] = Curve(X, Slice(Z, j, X.Length, orderXY), x, methodX, belowX, aboveX);
            return Curve(Y, values, y, methodY, belowY, aboveY);
        }

        /// <summary>
        /// Inverse un vecteur d'abscisse suivant la méthode choisie afin de retrouver l'ordonné souhaitée
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="y">Ordonnée souhaitée</param>
        /// <param name="methodYX"> Méthode d'interpolation à appliquer</param>
        /// <param name="belowX">Méthode pour les valeurs en dessous de l'abscisse min du tableau</param>
        /// <param name="aboveX">Méthode pour les valeurs au dessus de l'abscisse max du tableau</param>
        /// <returns>Abscisse résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double InverseCurve(System.Collections.Generic.IList<double> X, System.Collections.Generic.IList<double> Y, double y, Interpolation methodYX, Extrapolation belowX = Extrapolation.None, Extrapolation aboveX = Extrapolation.None)
        {
            int n = System.Math.Min(X.Count, Y.Count);
            if (n < 2)
                return n == 0 ? 0 : X[0];
            // X as a function of Y: the axes of the method swap.
            Interpolation swapped = methodYX == Interpolation.Lin_Log ? Interpolation.Log_Lin : methodYX == Interpolation.Log_Lin ? Interpolation.Lin_Log : methodYX;
            for (int i = 0; i < n - 1; i++)
            {
                if (y == Y[i])
                    return X[i];
                if ((y - Y[i]) * (y - Y[i + 1]) <= 0)
                    return Point(Y[i], X[i], Y[i + 1], X[i + 1], y, swapped, false);
            }
            if (y == Y[n - 1])
                return X[n - 1];
            int low = X[0] <= X[n - 1] ? 0 : n - 1, lowNext = low == 0 ? 1 : n - 2;
            bool below = (y - Y[low]) * (Y[lowNext] - Y[low]) < 0;
            int end = below ? low : n - 1 - low, next = end == 0 ? 1 : n - 2;
            Extrapolation mode = below ? belowX : aboveX;
            return mode == Extrapolation.Constant ? X[end] : mode == Extrapolation.Extrapolate ? Point(Y[end], X[end], Y[next], X[next], y, swapped, false) : 0;
        }

        /// <summary>
        /// Inverse un vecteur d'abscisse et d'ordonnées suivant la méthode choisie afin de retrouver l'ordonné souhaitée
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="Z">Matrice des ordonnées, lignes suivant Y et colonnes suivant X</param>
        /// <param name="y">Ordonnée souhaitée</param>
        /// <param name="z">Ordonnée souhaitée</param>
        /// <param name="methodZX">Méthode d'interpolation à appliquer sur X</param>
        /// <param name="methodYZ">Méthode d'interpolation à appliquer sur Y</param>
        /// <param name="belowX">Méthode pour les valeurs en dessous de l'abscisse min du tableau en X</param>
        /// <param name="aboveX">Méthode pour les valeurs au dessus de l'abscisse max du tableau en X</param>
        /// <param name="belowY">Méthode pour les valeurs en dessous de l'abscisse min du tableau en Y</param>
        /// <param name="aboveY">Méthode pour les valeurs au dessus de l'abscisse min du tableau en Y</param>
        /// <returns>Abscisse résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double InversePlane(double[] X, double[] Y, double[,] Z, double y, double z, Interpolation methodZX, Interpolation methodYZ, Extrapolation belowX, Extrapolation aboveX, Extrapolation belowY, Extrapolation aboveY)
        {
            var curve = new double[X.Length];
            for (int i = 0; i < X.Length; i++)
                curve[i] = Curve(Y, Slice(Z, i, Y.Length, false), y, methodYZ, belowY, aboveY);
            return InverseCurve(X, curve, z, methodZX, belowX, aboveX);
        }

        /// <summary>
        /// Takes two curves, Z0 at y0 and Z1 at y1, and returns an array of values for the
        /// requested y.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double[] InterpolateBetweenCurves(double y0, double[] Z0, double y1, double[] Z1, double y, Interpolation methodYZ)
        {
            var result = new double[System.Math.Min(Z0.Length, Z1.Length)];
            for (int i = 0; i < result.Length; i++)
                result[i] = Point(y0, Z0[i], y1, Z1[i], y, methodYZ, false);
            return result;
        }

        /// <summary>
        /// Valeur de la courbe hors du tableau, à l'extrémité end dont next est le point voisin.
        /// </summary>
        private static double Outside(System.Collections.Generic.IList<double> X, System.Collections.Generic.IList<double> Y, double x, Interpolation method, Extrapolation mode, int end, int next, bool inverseX)
        {
            return mode == Extrapolation.Constant ? Y[end] : mode == Extrapolation.Extrapolate ? Point(X[end], Y[end], X[next], Y[next], x, method, inverseX) : 0;
        }

        /// <summary>
        /// Ligne (fixFirst) ou colonne index de la matrice Z.
        /// </summary>
        private static double[] Slice(double[,] Z, int index, int count, bool fixFirst)
        {
            var slice = new double[count];
            for (int k = 0; k < count; k++)
                slice[k] = fixFirst ? Z[index, k] : Z[k, index];
            return slice;
        }
    }
}
