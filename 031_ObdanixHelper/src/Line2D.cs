using System.Windows;

namespace Obdanix.Helper
{
    /// <summary>
    /// Classe représentant une droite 2D qui peut tourner autour de l'axe des Z.
    /// </summary>
    public class Line2D
    {
        /// <summary>
        /// Stores the start of the line, which X1 and Y1 expose through their accessors.
        /// </summary>
        private Point m_Start;

        /// <summary>
        /// Stores the end of the line, which X2 and Y2 expose through their accessors.
        /// </summary>
        private Point m_End;
        /// <summary>
        /// Point is the WPF 2D struct, so X1 works on a copy of the stored coordinate rather than
        /// on a shared object.
        /// </summary>
        public double X1
        {
            get
            {
                return m_Start.X;
            }
            set
            {
                m_Start.X = value;
            }
        }

        public double Y1
        {
            get
            {
                return m_Start.Y;
            }
            set
            {
                m_Start.Y = value;
            }
        }

        public double X2
        {
            get
            {
                return m_End.X;
            }
            set
            {
                m_End.X = value;
            }
        }

        public double Y2
        {
            get
            {
                return m_End.Y;
            }
            set
            {
                m_End.Y = value;
            }
        }

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="aX1">Composante X du départ de la ligne</param>
        /// <param name="aY1">Composante Y du départ de la ligne</param>
        /// <param name="aX2">Composante X de la seconde extrémité de la ligne</param>
        /// <param name="aY2">Composante Y de la seconde extrémité de la ligne</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Line2D(double aX1, double aY1, double aX2, double aY2)
        {
            m_Start = new Point(aX1, aY1);
            m_End = new Point(aX2, aY2);
        }

        /// <summary>
        /// Rotation de la ligne par rapport à son centre et autour d l'axe Z
        /// </summary>
        /// <param name="aAngleInRadian">Angle de rotation en radian.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Rotate(double aAngleInRadian)
        {
            Point center = new Point((m_Start.X + m_End.X) / 2, (m_Start.Y + m_End.Y) / 2);
            m_Start = RotateAround(m_Start, center, aAngleInRadian);
            m_End = RotateAround(m_End, center, aAngleInRadian);
        }

        private static Point RotateAround(Point aPoint, Point aCenter, double aAngleInRadian)
        {
            double dx = aPoint.X - aCenter.X, dy = aPoint.Y - aCenter.Y;
            return new Point(aCenter.X + dx * System.Math.Cos(aAngleInRadian) - dy * System.Math.Sin(aAngleInRadian),
                             aCenter.Y + dx * System.Math.Sin(aAngleInRadian) + dy * System.Math.Cos(aAngleInRadian));
        }
    }
}
