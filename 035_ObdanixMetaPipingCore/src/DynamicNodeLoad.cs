/*
 * Holds one node's dynamic load: a force vector and a moment vector, each tied to a time-history
 * function index.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class DynamicNodeLoad : PSObject, IEquivalent
    {
        // Force vector and function
        public Vector3D Force;
        public int ForceFunction;

        // Moment vector and function
        public Vector3D Moment;
        public int MomentFunction;

        public bool IsEquivalent(object other)
        {
            var theOther = (DynamicNodeLoad)other;

            // The same instance is equivalent at once. Otherwise both vectors must match within a
            // tolerance of 1e-09, and both function indexes must match exactly.
            if ((object)theOther == (object)this) return true;
            if (!Obdanix.Helper.Compare.Equal(theOther.Force, Force, 1e-09)) return false;
            if (theOther.ForceFunction != ForceFunction) return false;
            if (!Obdanix.Helper.Compare.Equal(theOther.Moment, Moment, 1e-09)) return false;
            return theOther.MomentFunction == MomentFunction;
        }
    }

}
