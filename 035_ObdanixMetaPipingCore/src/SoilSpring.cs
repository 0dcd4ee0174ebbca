/*
 * Plain data holder pairing a Node with eight double coefficients named as in Soil and a Vector3D
 * axis, with no logic.
 */
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class SoilSpring
    {
        public Node Node;
        public double Kh;
        public double Kd;
        public double Ku;
        public double Ff;
        public double Gh;
        public double Gd;
        public double Gu;
        public double Gf;
        public Vector3D Axis;
    }
}
