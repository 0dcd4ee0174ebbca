/*
 * Adds a stiffness value and a direction vector to the shared restraint data, for restraints that
 * act along one axis. GetProperties, SetProperties and ShallowCopy each run the Restraint version
 * first and then handle Direction, so the base entries are already in the dictionary before
 * Direction is added or read. Stiffness is held and copied here, but these methods do not write or
 * read it.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public abstract class AxialRestraint : Restraint, IDuplicatable
    {
        public double Stiffness { get; set; }

        public Vector3D Direction { get; set; }

        public override string Properties { get { return string.Format("Restraint_Properties_Node", this.Node.Name, this.Node.Coor.X, this.Node.Coor.Y, this.Node.Coor.Z) + ", " + string.Format("Restraint_Properties_Directions", this.Direction.X, this.Direction.Y, this.Direction.Z); } }

        public AxialRestraint()
        {
        }

        public AxialRestraint(int line, Node node, CoordinateSystem lcs, string level, double stiffness, Vector3D direction)
            : base(line, node, lcs, level)
        {
            Stiffness = stiffness;
            Direction = direction;
        }

        /// <summary>
        /// Stiffness is left out here; LinearRestraint and NonLinearRestraint add it with their own
        /// defaults.
        /// </summary>
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var rtn = base.GetProperties(aModel);

            rtn.Add("Direction", this.Direction);

            return rtn;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // The entry must be a string in Vector3D's text form, such as "0,0,1"; any other boxed
            // type fails the cast.
            this.Direction = System.Windows.Media.Media3D.Vector3D.Parse((string)aProperties["Direction"]);
        }

        public void
            ShallowCopy(
                object other
            )
        {
            var xOther = ((AxialRestraint)other);

            base.ShallowCopy(other);

            this.Stiffness = xOther.Stiffness;

            this.Direction = xOther.Direction;
        }
    }
}
