using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public partial class Vector
    {
        /// <summary>The three coordinates of a WPF vector (Element.GetRotationMatrix).</summary>
        public Vector(Vector3D v)
        {
            Size = 3;
            val = new[] { v.X, v.Y, v.Z };
        }
    }
}
