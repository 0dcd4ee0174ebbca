/*
 * Stores an axial restraint whose LinearRestraintType picks its default stiffness. On save, Type
 * is always written and Stiffness only when it differs from that default. On load, Type is read
 * first so that a missing Stiffness falls back to the right default. ShallowCopy copies Type after
 * AxialRestraint has copied the shared fields, stiffness and direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public class LinearRestraint : AxialRestraint, IDuplicatable
    {
        public LinearRestraintType Type { get; set; }

        public override string Description { get { return "Restraint_Description"; } }

        public override string Properties { get { return string.Format("Restraint_Properties_Node", this.Node.Name, this.Node.Coor.X, this.Node.Coor.Y, this.Node.Coor.Z) + ", " + string.Format("Restraint_Properties_Directions", this.Direction.X, this.Direction.Y, this.Direction.Z); } }

        public LinearRestraint()
        {

        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            var rtn = base.GetProperties(aModel);

            rtn.Add("Type", this.Type);

            // V1.01 - Record stiffness on save only if not default.
            var xDefaultStiff = this.Type == LinearRestraintType.Restraint ? Model.RSTN_STIFF : this.Type == LinearRestraintType.Snubber ? Model.SNUB_STIFF : Model.ROTR_STIFF;

            // Example: a Snubber whose Stiffness equals Model.SNUB_STIFF writes no Stiffness
            // entry. The Restraint type uses RSTN_STIFF, and every other type uses ROTR_STIFF.
            if (this.Stiffness != xDefaultStiff)
                rtn.Add("Stiffness", this.Stiffness);

            return rtn;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // The entry must unbox as int before the enum cast, and this line must run before the
            // default is chosen below.
            this.Type = (LinearRestraintType)(int)aProperties["Type"];

            var xDefaultStiff = this.Type == LinearRestraintType.Restraint ? Model.RSTN_STIFF : this.Type == LinearRestraintType.Snubber ? Model.SNUB_STIFF : Model.ROTR_STIFF;

            this.Stiffness = aProperties.TryGetValue("Stiffness", out var xResult) ? (double)xResult : xDefaultStiff;
        }

        public void
            ShallowCopy(
                object other
            )
        {
            var xOther = ((LinearRestraint)other);

            base.ShallowCopy(other);

            this.Type = xOther.Type;
        }
    }
}
