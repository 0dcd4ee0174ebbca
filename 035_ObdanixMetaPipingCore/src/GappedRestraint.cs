/*
 * Defines a restraint that differs from AxialRestraint only in its Description text. Saving,
 * loading and copying all go through AxialRestraint, so its dictionary holds the base entries and
 * Direction.
 */
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public class GappedRestraint : AxialRestraint, IDuplicatable
    {
        public override string Description { get { return "GappedRestraint_Description"; } }

        public override string Properties { get { return string.Format("Restraint_Properties_Node", this.Node.Name, this.Node.Coor.X, this.Node.Coor.Y, this.Node.Coor.Z) + ", " + string.Format("Restraint_Properties_Directions", this.Direction.X, this.Direction.Y, this.Direction.Z); } }

        public GappedRestraint()
        {
        }

        /// <summary>
        /// Forwards all arguments unchanged to AxialRestraint.
        /// </summary>
        public GappedRestraint(int line, Node node, CoordinateSystem lcs, string level, double stiffness, Vector3D direction) : base(line, node, lcs, level, stiffness, direction)
        {

        }
    }
}
