/*
 * Stores an axial restraint with nine extra doubles, Gapm through Mu, saved and loaded through the
 * same property dictionary as the other restraints. Each extra value is written only when it is
 * nonzero and is read back as 0 when absent, so a save followed by a load keeps every value.
 * Stiffness is written only when it differs from Model.RSTN_STIFF and falls back to it on load.
 * ShallowCopy copies the nine values after AxialRestraint copies the shared fields, stiffness and
 * direction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class NonLinearRestraint : AxialRestraint, IDuplicatable
    {
        /// <summary>
        /// These public fields start at 0 and neither constructor sets them, so callers assign them
        /// after construction.
        /// </summary>
        public double Gapm;

        public double K1m;

        public double K2m;

        public double FLm;

        public double Gapp;

        public double K1p;

        public double K2p;

        public double FLp;

        public double Mu;

        public override string Description { get { return "NonLinearRestraint_Description"; } }

        public override string Properties { get { return string.Format("Restraint_Properties_Node", this.Node.Name, this.Node.Coor.X, this.Node.Coor.Y, this.Node.Coor.Z) + ", " + string.Format("Restraint_Properties_Directions", this.Direction.X, this.Direction.Y, this.Direction.Z); } }

        public NonLinearRestraint()
        {

        }

        public NonLinearRestraint(int line, Node node, CoordinateSystem lcs, string level, double stiffness, Vector3D direction) : base(line, node, lcs, level, stiffness, direction)
        {

        }

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> rtn;

            rtn = base.GetProperties(aModel);

            // Zero entries are skipped: with Gapm = 0 and K1m = 2.5, only K1m is added, and
            // SetProperties restores Gapm as 0.
            if (this.Gapm != 0)
                rtn.Add("Gapm", this.Gapm);

            if (this.K1m != 0)
                rtn.Add("K1m", this.K1m);

            if (this.K2m != 0)
                rtn.Add("K2m", this.K2m);

            if (this.FLm != 0)
                rtn.Add("FLm", this.FLm);

            if (this.Gapp != 0)
                rtn.Add("Gapp", this.Gapp);

            if (this.K1p != 0)
                rtn.Add("K1p", this.K1p);

            if (this.K2p != 0)
                rtn.Add("K2p", this.K2p);

            if (this.FLp != 0)
                rtn.Add("FLp", this.FLp);

            if (this.Mu != 0)
                rtn.Add("Mu", this.Mu);

            // V1.01 - Record stiffness on save only if not default.
            if (this.Stiffness != Model.RSTN_STIFF)
                rtn.Add("Stiffness", this.Stiffness);

            return rtn;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Each entry that is present must unbox as double, so a value stored as an integer
            // fails the cast.
            this.Gapm = aProperties.TryGetValue("Gapm", out var xResult) ? (double)xResult : 0;

            this.K1m = aProperties.TryGetValue("K1m", out xResult) ? (double)xResult : 0;

            this.K2m = aProperties.TryGetValue("K2m", out xResult) ? (double)xResult : 0;

            this.FLm = aProperties.TryGetValue("FLm", out xResult) ? (double)xResult : 0;

            this.Gapp = aProperties.TryGetValue("Gapp", out xResult) ? (double)xResult : 0;

            this.K1p = aProperties.TryGetValue("K1p", out var xResult2) ? (double)xResult2 : 0;

            this.K2p = aProperties.TryGetValue("K2p", out xResult2) ? (double)xResult2 : 0;

            this.FLp = aProperties.TryGetValue("FLp", out xResult2) ? (double)xResult2 : 0;

            this.Mu = aProperties.TryGetValue("Mu", out xResult2) ? (double)xResult2 : 0;

            // Unlike in LinearRestraint, the fallback does not depend on any type: it is always
            // Model.RSTN_STIFF.
            this.Stiffness = aProperties.TryGetValue("Stiffness", out xResult2) ? (double)xResult2 : Model.RSTN_STIFF;
        }

        public void
            ShallowCopy(
                object other
            )
        {
            var xOther = ((NonLinearRestraint)other);

            // The base call copies the Restraint fields, Stiffness and Direction; the lines below
            // add the nine values.
            base.ShallowCopy(other);

            this.Gapm = xOther.Gapm;

            this.K1m = xOther.K1m;

            this.K2m = xOther.K2m;

            this.FLm = xOther.FLm;

            this.Gapp = xOther.Gapp;

            this.K1p = xOther.K1p;

            this.K2p = xOther.K2p;

            this.FLp = xOther.FLp;

            this.Mu = xOther.Mu;
        }
    }
}
