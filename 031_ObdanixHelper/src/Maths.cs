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
        /// <param name="tolerance">Tolérance de comparaison.</param>
        /// <returns>Vrai si les valeurs sont égales.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(double val1, double val2, double tolerance)
        {
            return true;
        }

        /// <summary>
        /// Vérifie l'égalité de deux vecteurs.
        /// </summary>
        /// <param name="val1">Premier vecteur.</param>
        /// <param name="val2">Second vercteur.</param>
        /// <param name="tolerance">Tolérance acceptée sur les composantes.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Equal(System.Windows.Media.Media3D.Vector3D val1, System.Windows.Media.Media3D.Vector3D val2, double tolerance)
        {
            return true;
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
            Log_Log
        }

        /// <summary>
        /// None is the first member, so it is default(Extrapolation) and matches the
        /// optional-parameter defaults used below. Reordering the members changes both.
        /// </summary>
        public enum Extrapolation
        {
            None,
            Constant,
            Extrapolate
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
            return default;
        }

        /// <summary>
        /// Linéaire entre chaque couples de n points
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="x">Vecteur des abscisse à interpoler</param>
        /// <param name="method">Méthode d'interpolation</param>
        /// <param name="aboveX">Méthode pour gérer les extra valeurs d'abscisses</param>
        /// <param name="inverseX">Si le champ X doit être inversé (pour cas spéciaux)</param>
        /// <returns>Vecteur ordonnée résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Curve(System.Collections.Generic.IList<double> X, System.Collections.Generic.IList<double> Y, double x, Interpolation method, Extrapolation aboveX = Extrapolation.None, bool inverseX = false)
        {
            return default;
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
        /// <param name="aboveX">Méthode pour gérer les extra valeurs d'abscisses X</param>
        /// <param name="aboveY">Méthode pour gérer les extra valeurs d'abscisses Y</param>
        /// <param name="orderXY">Ordre pour la matrice des résultats</param>
        /// <returns>Ordonnée résultat</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Plane(double[] X, double[] Y, double[,] Z, double x, double y, Interpolation methodX, Interpolation methodY, Extrapolation aboveX = Extrapolation.None, Extrapolation aboveY = Extrapolation.None, bool orderXY = true)
        {
            return default;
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
            return default;
        }

        /// <summary>
        /// Inverse un vecteur d'abscisse et d'ordonnées suivant la méthode choisie afin de retrouver l'ordonné souhaitée
        /// </summary>
        /// <param name="X">Liste des abscisses</param>
        /// <param name="Y">Liste des ordonnées</param>
        /// <param name="Z">Matrice des ordonnées</param>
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
        public static double InversePlane(double[] X, double[] Y, double[][] Z, double y, double z, Interpolation methodZX, Interpolation methodYZ, Extrapolation belowX, Extrapolation aboveX, Extrapolation belowY, Extrapolation aboveY)
        {
            return default;
        }

        /// <summary>
        /// Takes two curves, Z0 at y0 and Z1 at y1, and returns an array of values for the
        /// requested y.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double[] InterpolateBetweenCurves(double y0, double[] Z0, double y1, double[] Z1, double y, Interpolation methodYZ)
        {
            return default;
        }
    }
}
